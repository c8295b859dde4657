using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Folga {
    // Ajuste da placa de vídeo: limite de energia, clock, tensão e ventoinha.
    // Os limites do driver valem sempre, afunilados pelas margens do folga.
    internal static class GpuControl {
        public const int MaxUndervoltMv = 100;
        public const int MinMilliVolts = 1100;
        private const float MinClockShare = 0.7f;
        public const int MaxClockDownMhz = 500;
        public const int FanFixedFloor = 30;
        public const int ProfilePowerCut = 6;
        private const string FanKey = "gpuVentoinhaFixa";

        // Simular sem placa: FOLGA_FAKE_GPU=1 simula uma placa, e o prefixo
        // "nvidia" (FOLGA_FAKE_GPU=nvidia-rtx-5090) uma placa NVIDIA.
        public static bool ForceFake;
        public static string FakeMode {
            get {
                string mode = (Environment.GetEnvironmentVariable("FOLGA_FAKE_GPU") ?? "")
                              .Trim().ToLowerInvariant();
                if (mode == "0") mode = "";
                if (mode == "real") return "";
                // "0" turns the variable off but still lets ForceFake enable the simulator. "real"
                // disables simulation even when ForceFake is set.
                if (mode.Length == 0 && ForceFake) return "1";
                return mode;
            }
        }
        public static bool Fake { get { return FakeMode.Length > 0; } }

        // Quem é o quê pelo nome que a placa devolve.
        public static bool IsAmd(string gpu) {
            // Substring match on the name the card reports, ignoring case.
            return gpu != null && (gpu.IndexOf("AMD", StringComparison.OrdinalIgnoreCase) >= 0
                                   || gpu.IndexOf("Radeon", StringComparison.OrdinalIgnoreCase) >= 0);
        }
        public static bool IsNvidia(string gpu) {
            return gpu != null && (gpu.IndexOf("NVIDIA", StringComparison.OrdinalIgnoreCase) >= 0
                                   || gpu.IndexOf("GeForce", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        // O controle serve a qual placa: o modo falso, o da NVIDIA, o da AMD
        // ou nenhum.
        public static IGpuBackend For(string gpu) {
            string fake = FakeMode;
            // Simulation is checked before the real cards, so it also works on a PC that has a
            // supported card.
            if (fake.StartsWith("nvidia")) return GpuControlNvidia.Simulated(fake);
            if (fake.Length > 0) return FakeGpu.Instance;
            if (IsNvidia(gpu) && GpuControlNvidia.Present) return GpuControlNvidia.Real;
            if (IsAmd(gpu) && GpuControlAmd.Present) return new GpuControlAmd();
            return null;
        }

        // Placa cujo ajuste o folga entende e que está pronta pra conversar.
        public static bool Available(string gpu) { return For(gpu) != null; }

        static string GpuName() {
            try { return Hardware.Get().Gpu; } catch { return ""; }
        }
        static IGpuBackend Backend() { return For(GpuName()); }

        public static GpuReading Sensors() {
            string gpu = GpuName();
            IGpuBackend backend = For(gpu);
            // With no backend the generic sensor reader is used. Any failure gives an empty
            // reading.
            try { return backend != null ? backend.Sensors(gpu) : GpuSensors.Read(gpu); }
            catch { return new GpuReading(); }
        }

        // ----------------------------------------------------------- leitura

        static readonly object gate = new object();  // uma mexida por vez

        // Aviso de segurança pra quem estiver com o folga aberto.
        public static event Action<string> Safety;
        public static void RaiseSafety(string text) {
            var ev = Safety; if (ev != null) ev(text);
        }

        // Roda como administrador?
        public static bool Admin {
            get {
                try { return new System.Security.Principal.WindowsPrincipal(
                    System.Security.Principal.WindowsIdentity.GetCurrent())
                    .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator); }
                catch { return false; }
            }
        }

        public static GpuState Read() {
            lock (gate) {
                IGpuBackend backend = Backend();
                GpuState s;
                if (backend == null)
                    s = new GpuState { Why = L.T("O folga ajusta placas AMD Radeon e NVIDIA GeForce.") };
                else
                    try { s = backend.Read(); }
                    catch (Exception e) { s = new GpuState { Why = L.T("O driver não respondeu: ") + e.Message }; }
                s.Fake = Fake;   // o simulador do desenvolvimento sempre leva a marcação
                if (backend != null) s.Vendor = backend.Vendor;
                // Limits also runs on the placeholder state built when there is no backend or the
                // driver fails. So every knob of a new GpuState must be usable here.
                Limits(s);
                return s;
            }
        }

        // O que o driver aceita, afunilado pelas margens do folga.
        static void Limits(GpuState s) {
            GpuKnob p = s.Power;
            // Power keeps the full driver range; no folga margin narrows it.
            p.SafeMin = p.Min;
            p.SafeMax = p.Max;

            GpuKnob mc = s.MaxClock;
            mc.SafeMax = Math.Min(mc.Max, mc.Default);   // clock máximo: só pra baixo
            // Clock floor is 70% of the default but not below the driver minimum. Default 2500 MHz
            // with driver 500–3000 gives a safe range of 1750–2500.
            mc.SafeMin = Math.Min(mc.SafeMax, Math.Max(mc.Min, (int)(mc.Default * MinClockShare)));

            GpuKnob v = s.Voltage;
            v.SafeMax = Math.Min(v.Max, v.Default);       // tensão: só pra baixo
            // Voltage floor is the highest of the driver minimum, 1100 mV and the default minus
            // 100 mV. It is then capped at SafeMax so the range never inverts. Default 1150 with
            // driver 800–1200 gives 1100–1150. Default 1050 makes both ends 1050, so no undervolt
            // is offered.
            v.SafeMin = Math.Min(v.SafeMax, Math.Max(Math.Max(v.Min, MinMilliVolts), v.Default - MaxUndervoltMv));

            GpuKnob off = s.ClockOffset;                  // o offset é negativo pra ter sentido
            off.SafeMax = Math.Min(off.Max, 0);
            // Driver range −1000…+1000 gives a safe range of −500…0.
            off.SafeMin = Math.Min(off.SafeMax, Math.Max(off.Min, -MaxClockDownMhz));

            GpuKnob fix = s.FanFixed;                     // -1 é o AUTO, nunca o mínimo
            fix.SafeMax = fix.Max;
            // Driver 0–100 gives 30–100, so a fixed speed can't go under 30%.
            fix.SafeMin = Math.Min(fix.SafeMax, Math.Max(fix.Min, FanFixedFloor));

            // Read-only values: the safe range collapses to the current value.
            foreach (GpuKnob k in new[] { s.MinClock, s.VramMax, s.Tdc })
                k.SafeMin = k.SafeMax = k.Value;          // leitura, nada pra mexer
        }

        // Um pedido do dono, sujeito aos limites lidos da placa.
        public static GpuSettings Clamp(GpuState s, GpuSettings want) {
            var o = new GpuSettings();
            if (want.Power.HasValue && s.Power.Supported) o.Power = s.Power.Clamp(want.Power.Value);
            if (want.MaxMhz.HasValue && s.MaxClock.Supported) o.MaxMhz = s.MaxClock.Clamp(want.MaxMhz.Value);
            if (want.MilliVolts.HasValue && s.Voltage.Supported) o.MilliVolts = s.Voltage.Clamp(want.MilliVolts.Value);
            if (want.ZeroRpm.HasValue && s.ZeroRpmSupported) o.ZeroRpm = want.ZeroRpm;
            if (want.ClockOffset.HasValue && s.ClockOffset.Supported) o.ClockOffset = s.ClockOffset.Clamp(want.ClockOffset.Value);
            if (want.FanFixed.HasValue && s.FanFixed.Supported)
                o.FanFixed = want.FanFixed.Value < 0 ? -1 : s.FanFixed.Clamp(want.FanFixed.Value);

            int n = s.FanTempsDefault.Length;
            // The curve is taken only when both arrays have exactly as many points as the factory
            // curve; any other length drops it silently. FanTemps and FanSpeeds leave here either
            // both set or both null, which Changes relies on.
            if (want.FanTemps != null && want.FanSpeeds != null && s.FanSupported
                && n > 0 && want.FanTemps.Length == n && want.FanSpeeds.Length == n)
            {
                var ts = new int[n]; var sp = new int[n];
                for (int i = 0; i < n; i++) {
                    // Each point may start at most 8 °C later and spin at most 15 points slower
                    // than the factory point. Factory temps 40/50/60 with a wanted 45/45/45 give
                    // 45/46/47 after the ordering step below.
                    int tLo = s.FanTempsDefault[i] + 8;
                    int sLo = s.FanSpeedsDefault[i] - 15;
                    ts[i] = Math.Max(s.FanTempMin, Math.Min(Math.Min(s.FanTempMax, tLo), want.FanTemps[i]));
                    sp[i] = Math.Max(Math.Max(s.FanSpeedMin, sLo), Math.Min(s.FanSpeedMax, want.FanSpeeds[i]));
                    if (i > 0) {                            // a curva só sobe com a temperatura
                        ts[i] = Math.Max(ts[i], ts[i - 1] + 1);
                        sp[i] = Math.Max(sp[i], sp[i - 1]);
                    }
                }
                // Pushing temperatures up to keep them strictly increasing can carry the last
                // point past FanTempMax. Then the whole curve is dropped and the fan is left as it
                // is.
                if (ts[n - 1] <= s.FanTempMax) { o.FanTemps = ts; o.FanSpeeds = sp; }
            }
            return o;
        }

        // A diferença entre o que a placa usa e o que foi pedido. O que coincide
        // não vai ao driver, assim um revert nunca danifica o que não mudou.
        public static GpuSettings Changes(GpuState s, GpuSettings t) {
            var o = new GpuSettings();
            // A value equal to the current one is left out.
            if (t.Power.HasValue && t.Power != s.Power.Value) o.Power = t.Power;
            if (t.MaxMhz.HasValue && t.MaxMhz != s.MaxClock.Value) o.MaxMhz = t.MaxMhz;
            if (t.MilliVolts.HasValue && t.MilliVolts != s.Voltage.Value) o.MilliVolts = t.MilliVolts;
            if (t.ZeroRpm.HasValue && t.ZeroRpm != s.ZeroRpm) o.ZeroRpm = t.ZeroRpm;
            if (t.ClockOffset.HasValue && t.ClockOffset != s.ClockOffset.Value) o.ClockOffset = t.ClockOffset;
            if (t.FanFixed.HasValue && t.FanFixed != s.FanFixed.Value) o.FanFixed = t.FanFixed;
            // The curve goes as a whole if either temperatures or speeds differ. FanSpeeds must be
            // set whenever FanTemps is.
            if (t.FanTemps != null
                && (!t.FanTemps.SequenceEqual(s.FanTemps) || !t.FanSpeeds.SequenceEqual(s.FanSpeeds))) {
                o.FanTemps = t.FanTemps; o.FanSpeeds = t.FanSpeeds;
            }
            return o;
        }

        // ------------------------------------------------- texto e os perfis

        public static string Pct(int pct) { return (pct > 0 ? "+" : pct < 0 ? "−" : "") + Math.Abs(pct) + "%"; }

        // Limite de potência em watts: a potência total da placa escalada pelo
        // porcento pedido.
        public static int Watts(GpuState s, int pct) { return (int)Math.Round(s.BoardWatts * (MaxUndervoltMv + pct) / 100.0); }

        // Como o limite de potência é mostrado ao dono: o porcento e, quando a
        // placa informa a potência total, o valor aproximado em watts.
        public static string PowerText(GpuState s, int pct) {
            if (s.BoardWatts <= 0) return Pct(pct);
            return L.F("{0} · cerca de {1} W", Pct(pct), Watts(s, pct));
        }

        public static string Mhz(int v) { return v.ToString("N0", L.Culture) + " MHz"; }
        public static string Mv(int v) { return v.ToString("N0", L.Culture) + " mV"; }
        public static string Offset(int v) { return (v > 0 ? "+" : v < 0 ? "−" : "") + Math.Abs(v).ToString("N0", L.Culture) + " MHz"; }
        public static string FanFixedText(int v) { return v >= 0 ? L.F("fixa em {0}%", v) : L.T("automática"); }
        public static string CurveText(int[] temps, int[] speeds) {
            return string.Join(" · ", temps.Select((x, i) => x + " °C " + speeds[i] + "%").ToArray());
        }

        // Cada mudança em texto: o nome e o antes → depois.
        public static List<KeyValuePair<string, string>> Describe(GpuState s, GpuSettings c) {
            var o = new List<KeyValuePair<string, string>>();
            if (c.Power.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Limite de energia"),
                Pct(s.Power.Value) + " → " + Pct(c.Power.Value)
                + (s.BoardWatts > 0 ? L.F(" (cerca de {0} W)", Watts(s, c.Power.Value)) : "")));
            if (c.MaxMhz.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Clock máximo"),
                Mhz(s.MaxClock.Value) + " → " + Mhz(c.MaxMhz.Value)));
            if (c.MilliVolts.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Tensão máxima"),
                Mv(s.Voltage.Value) + " → " + Mv(c.MilliVolts.Value)));
            if (c.FanTemps != null) o.Add(new KeyValuePair<string, string>(L.T("Ventoinha"),
                FanName(s, s.FanTemps, s.FanSpeeds) + " → " + FanName(s, c.FanTemps, c.FanSpeeds)));
            if (c.ZeroRpm.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Parar a ventoinha no frio"),
                c.ZeroRpm.Value ? L.T("sim") : L.T("não")));
            if (c.ClockOffset.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Clock do processador gráfico"),
                Offset(s.ClockOffset.Value) + " → " + Offset(c.ClockOffset.Value)));
            // Both fan entries share the label "Ventoinha".
            if (c.FanFixed.HasValue) o.Add(new KeyValuePair<string, string>(L.T("Ventoinha"),
                FanFixedText(s.FanFixed.Value) + " → " + FanFixedText(c.FanFixed.Value)));
            return o;
        }

        // Os três jeitos da ventoinha:
        //   0 de fábrica      o que a placa traz
        //   1 mais silenciosa entra um pouco mais tarde e gira um pouco mais baixo
        //   2 mais fria       entra mais cedo e gira bem mais rápido
        public static readonly string[] FanNames = new[] { "de fábrica", "mais silenciosa", "mais fria" };

        public static void FanCurve(GpuState s, int kind, out int[] temps, out int[] speeds) {
            int n = s.FanTempsDefault.Length;
            temps = (int[])s.FanTempsDefault.Clone();
            speeds = (int[])s.FanSpeedsDefault.Clone();
            for (int i = 0; i < n; i++) {
                if (kind == 1) {                 // mais silenciosa: entra tarde, gira mais baixo
                    temps[i] += 4;
                    // The last point keeps its factory speed, so the top of the quieter curve
                    // still reaches the same speed. Kind 0, or any other value, returns the
                    // factory curve.
                    if (i < n - 1) speeds[i] -= 3;
                } else if (kind == 2) {          // mais fria: entra cedo, gira forte
                    temps[i] -= 3;
                    speeds[i] += 10;
                }
            }
            // Passa pelo mesmo caminho do dono: nunca sai fora da faixa da placa.
            var c = Clamp(s, new GpuSettings { FanTemps = temps, FanSpeeds = speeds });
            if (c.FanTemps != null) { temps = c.FanTemps; speeds = c.FanSpeeds; }
        }

        // Qual jeito a ventoinha está fazendo agora (-1 se a curva é outra).
        public static int FanKind(GpuState s, int[] temps, int[] speeds) {
            // Presets are checked in order, so a curve equal to the factory one is reported as 0.
            for (int k = 0; k < FanNames.Length; k++) {
                int[] t; int[] sp; FanCurve(s, k, out t, out sp);
                if (t.SequenceEqual(temps) && sp.SequenceEqual(speeds)) return k;
            }
            return -1;
        }

        public static string FanName(GpuState s, int[] temps, int[] speeds) {
            int k = FanKind(s, temps, speeds);
            return k >= 0 ? L.T(FanNames[k]) : CurveText(temps, speeds);
        }

        // ---------------------------------------------------- os perfis prontos

        public static List<GpuProfile> Profiles(GpuState s) {
            var list = new List<GpuProfile>();
            if (s.Power.Supported && s.Power.SafeMin < s.Power.Default) {
                // Quiet cuts 6 points below the default but never below −6%: default 0 gives −6,
                // default 10 gives 4. Clamp then keeps the result in the driver range.
                var a = new GpuSettings { Power = s.Power.Clamp(Math.Max(s.Power.Default - 6, -6)) };
                list.Add(new GpuProfile {
                    Id = "quiet", Title = L.T("Mais silenciosa e fria"),
                    Phrase = L.T("no modo silencioso"),
                    Detail = s.BoardWatts > 0
                        ? L.F("Uns {0} W no máximo em vez de {1} W: mais fria e calma, com um pouco menos de FPS.", Watts(s, a.Power.Value), s.BoardWatts)
                        : L.F("Limite de energia em {0}: mais fria e calma, com um pouco menos de FPS.", Pct(a.Power.Value)),
                    Settings = a });
            }
            if (s.Voltage.Supported && s.Voltage.SafeMin < s.Voltage.Default) {
                // 50 mV below the default, but not below 1100 mV: default 1150 gives 1100.
                int mv = s.Voltage.Clamp(Math.Max(s.Voltage.Default - 50, MinMilliVolts));
                list.Add(new GpuProfile {
                    Id = "undervolt", Title = L.T("Undervolt leve"),
                    Phrase = L.T("com undervolt leve"),
                    Detail = L.F("Tensão máxima de {0} pra {1} no mesmo clock: menos calor e consumo, mesmo desempenho.", Mv(s.Voltage.Default), Mv(mv)),
                    Settings = new GpuSettings { MilliVolts = mv } });
            }
            list.Add(new GpuProfile {
                Id = "factory", Title = L.T("Padrão de fábrica"),
                Phrase = L.T("no padrão de fábrica"),
                Detail = L.T("Do jeito que a placa veio."),
                Settings = null });
            return list;
        }

        // Nome de um perfil pelo id. "custom" não é perfil que a lista devolve:
        // é um ajuste que não casa com nenhum perfil.
        public static string ProfileTitle(string id) {
            // Titles must stay the same as those in Profiles.
            switch (id) {
                case "quiet":     return L.T("Mais silenciosa e fria");
                case "undervolt": return L.T("Undervolt leve");
                case "factory":   return L.T("Padrão de fábrica");
                case "custom":    return L.T("Ajustes próprios da placa");
                default:          return null;
            }
        }

        public static bool Conservative(GpuState s, GpuSettings t) {
            if (t == null) return true;
            // These all make a target not conservative: power below −6%, voltage under 1100 mV,
            // clock above default, a positive offset, any fixed fan speed, or a curve that starts
            // later or spins slower than factory. A null target (factory) is conservative.
            if (t.Power.HasValue && t.Power.Value < -6) return false;
            if (t.MilliVolts.HasValue && t.MilliVolts.Value < MinMilliVolts) return false;
            if (t.MaxMhz.HasValue && t.MaxMhz.Value > s.MaxClock.Default) return false;
            if (t.ClockOffset.HasValue && t.ClockOffset.Value > 0) return false;
            if (t.FanFixed.HasValue && t.FanFixed.Value >= 0) return false;
            if (t.FanTemps != null) for (int i = 0; i < t.FanTemps.Length; i++) {
                // A curve longer than the factory curve is never conservative.
                if (i >= s.FanTempsDefault.Length || t.FanTemps[i] > s.FanTempsDefault[i]
                    || t.FanSpeeds[i] < s.FanSpeedsDefault[i]) return false;
            }
            return true;
        }

        public static GpuSettings Target(GpuState s, GpuProfile p) {
            GpuSettings d = GpuSettings.Factory(s);
            return p.Settings == null ? d : p.Settings.Over(d);
        }

        // Perfil do que a placa usa agora. Um ajuste à parte (nem de fábrica nem
        // igual a um perfil) é `null`.
        public static GpuProfile Current(GpuState s) {
            var all = Profiles(s);
            // At factory the last entry, the factory profile, is returned. Otherwise it is the
            // first profile whose target shows no differences.
            if (s.AtFactory) return all.Last();   // de fábrica, o perfil que desfaz tudo é este
            foreach (var p in all)
                if (p.Settings != null && Changes(s, Target(s, p)).Empty) return p;
            return null;
        }

        // ------------------------------------------------------ memória e volta

        // O que era antes das mexidas. Guardado na primeira vez e nunca trocado.
        static string Suffix { get { return Fake ? "-simulado" : ""; } }
        public static string OriginalPath { get { return System.IO.Path.Combine(Json.Dir, "controle-original" + Suffix + ".json"); } }

        // O andamento de uma aplicação: marcado antes de falar com o driver e
        // limpo quando a placa confirma.
        public static string StatePath { get { return System.IO.Path.Combine(Json.Dir, "controle-estado" + Suffix + ".json"); } }

        // Os arquivos de controle são lidos inteiros, mexidos e regravados
        // inteiros, sob o mesmo lock do resto e com repetição. Se ainda não der
        // pra ler, falha com a mensagem.
        static Dictionary<string, object> ReadFile(string path) {
            // Any read error counts as an empty file. This is only used for reading, never as the
            // base of a write.
            try {
                if (System.IO.File.Exists(path))
                    return Json.Read(path) as Dictionary<string, object>
                        ?? new Dictionary<string, object>();
            } catch { }
            return new Dictionary<string, object>();
        }
        static void WriteKey(string path, string key, object value) {
            // C# lock is reentrant, so callers already holding gate (Apply, Run, FanAuto) can
            // write here without deadlocking.
            lock (gate) {
                Dictionary<string, object> d = null;
                // Up to three reads, 100 ms apart. A file that exists but can't be read or isn't a
                // JSON object leaves d null and throws. The file is then never overwritten holding
                // one key only, so the other keys ("gpu", the fan flag) are kept.
                for (int t = 0; t < 3 && d == null; t++) {
                    if (t > 0) Thread.Sleep(100);
                    try {
                        d = System.IO.File.Exists(path)
                            ? Json.Read(path) as Dictionary<string, object>
                            : new Dictionary<string, object>();
                    } catch { }
                }
                if (d == null) throw new System.IO.IOException(L.T("Não deu pra ler o arquivo de controle da placa."));
                if (value == null) d.Remove(key);
                else d[key] = value;
                Json.Write(path, new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(d));
            }
        }

        static Dictionary<string, object> Section(string path) {
            object v;
            if (!ReadFile(path).TryGetValue("gpu", out v)) return null;
            return v as Dictionary<string, object>;
        }
        static string Now { get { return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"); } }

        static void SaveOriginalOnce(GpuState s) {
            // Written only once. Later changes never replace the first recorded settings.
            if (Section(OriginalPath) != null) return;     // já foi gravado na primeira vez
            var o = GpuSettings.Of(s).ToDict();
            // RestoreOriginal compares this name with the card it finds.
            o["name"] = s.Name;            // pra não reaplicar nada em placa trocada
            o["driver"] = s.Driver;
            o["atFactory"] = s.AtFactory;  // pra Restaurar saber que era de fábrica
            o["saved"] = Now;
            WriteKey(OriginalPath, "gpu", o);
        }
        public static GpuSettings Original() {
            var d = Section(OriginalPath);
            return d == null ? null : GpuSettings.FromDict(d);
        }
        static bool OriginalWasFactory() {
            object v;
            var d = Section(OriginalPath);
            // A missing record, or a missing or non-boolean flag, counts as factory, so
            // RestoreOriginal falls back to the driver reset.
            return d == null || !d.TryGetValue("atFactory", out v) || !(v is bool) || (bool)v;
        }

        static void Mark(string phase, GpuSettings t) {
            // Clearing removes only the "gpu" entry; the fan flag is kept.
            if (phase == null) { WriteKey(StatePath, "gpu", null); return; }
            var o = new Dictionary<string, object>() { { "fase", phase }, { "quando", Now } };
            if (t != null) o["ajuste"] = t.ToDict();
            WriteKey(StatePath, "gpu", o);
        }
        public static void MarkStable() {
            lock (gate) {
                Dictionary<string, object> s = Section(StatePath);
                var stable = new Dictionary<string, object>() { { "fase", "estavel" }, { "quando", Now } };
                object ajuste;
                // The pending settings are kept under "estavel", which also makes Pending false.
                if (s != null && s.TryGetValue("ajuste", out ajuste)) stable["ajuste"] = ajuste;
                // A failed write is ignored; the session record is still updated.
                try { WriteKey(StatePath, "gpu", stable); } catch { }
                MarkSession();
            }
        }

        // O que está no ar agora entra na memória da sessão.
        static void MarkSession() {
            // The simulator never writes to the session log.
            if (Fake) return;
            try {
                GpuState after = Read();
                if (!after.Ok) return;
                GpuProfile now = Current(after);
                // Só entra o ajuste fora do padrão de fábrica: o perfil ou "custom".
                string key = "gpu";
                // Nothing is logged at factory. Otherwise the value is the matching profile id, or
                // "custom" when no profile matches.
                string value = after.AtFactory ? null
                    : (now != null && now.Settings == null) ? null
                    : "gpu:" + (now != null ? now.Id : "custom");
                SessionLog.MarkPart(key, value);
            } catch { }
        }

        // A ventoinha da placa de vídeo de volta ao automático. `true` se o
        // driver aceitou.
        public static bool FanAuto() {
            lock (gate) {
                IGpuBackend b = Backend();
                if (b == null) return false;
                string err;
                try { err = b.Apply(new GpuSettings { FanFixed = -1 }); }
                catch (Exception e) { err = e.Message; }
                if (err != null) return false;
                // O arquivo só é tocado com a ventoinha confirmada de volta no
                // automático.
                try { WriteKey(StatePath, FanKey, null); } catch { }
                MarkSession();
                return true;
            }
        }

        // Ela só está fixa por causa do folga quando é ele quem registra isto:
        // a fixa posta por qualquer outro programa fica intocada.
        static bool FanFixedByUs() {
            object v;
            return ReadFile(StatePath).TryGetValue(FanKey, out v) && v is bool && (bool)v;
        }

        // Ficou gravado um pedido de "aplicando" sem a placa ter confirmado: o
        // PC caiu no meio. Toda aplicação grava a marca antes de falar com o
        // driver.
        public static bool Pending() {
            object f;
            var s = Section(StatePath);
            return s != null && s.TryGetValue("fase", out f) && f as string == "aplicando";
        }
        static string AdminHint(string err) {
            // The hint is added only to an error, and only when not running as administrator.
            return err == null || Admin ? err
                : err + " " + L.T("Pode ser que precise de administrador: abra o folga instalado, que já roda como administrador.");
        }

        // Aplica só a diferença: o que não mexeu em nada não vai ao driver.
        public static string Apply(GpuState before, GpuSettings wanted) {
            lock (gate) {
                IGpuBackend b = Backend();
                if (b == null) return L.T("Essa placa não deixa ajustar por aqui.");
                // Clamp first, then diff against the current state, so only values that really
                // change reach the driver.
                GpuSettings t = Changes(before, Clamp(before, wanted));
                if (t.Empty) return null;
                try {
                    SaveOriginalOnce(before);
                    // Order matters: the original is saved and the "aplicando" mark written before
                    // the driver is touched. If either write throws, the driver call never
                    // happens. The mark is not cleared here: MarkStable or a successful Run
                    // replaces it, otherwise the next start resets the card to factory.
                    Mark("aplicando", t);          // antes de qualquer toque na placa
                    if (t.FanFixed.HasValue && t.FanFixed.Value >= 0)
                        WriteKey(StatePath, FanKey, true);
                    return AdminHint(b.Apply(t));
                } catch (Exception e) { return L.T("O driver não aceitou: ") + e.Message; }
            }
        }

        static string Run(Func<IGpuBackend, string> act) {
            lock (gate) {
                IGpuBackend b = Backend();
                if (b == null) {
                    // With no backend the call counts as done and returns null.
                    try { Mark(null, null); } catch { }   // sem placa: só limpa a marca
                    return null;
                }
                string err;
                try { err = act(b); }
                catch (Exception e) { err = e.Message; }
                // On error the mark is left in place, so the next start treats the change as
                // unfinished.
                if (err == null) {
                    try {
                        Mark(null, null);              // está na mão do driver a partir daqui
                        // Ventoinha de volta no automático: o registro de fixa sai junto.
                        try {
                            GpuState after = Read();
                            // The fan flag is cleared only when the card reads back as automatic
                            // (−1).
                            if (after.Ok && after.FanFixed.Value < 0)
                                WriteKey(StatePath, FanKey, null);
                        } catch { }
                    } catch { }
                    MarkSession();
                }
                return AdminHint(err);
            }
        }

        // Volta a placa ao estado `before`. Se o driver recusar, volta ao padrão
        // de fábrica do driver.
        public static string Revert(GpuState before) {
            return Run(b => {
                // A factory state is restored by the driver reset rather than by applying its
                // values. Otherwise the full earlier settings are applied, not a difference. A
                // refusal falls back to the reset, whose result is what gets returned.
                if (before.AtFactory) return b.ResetFactory();
                string err;
                try { err = b.Apply(GpuSettings.Of(before)); }
                catch (Exception e) { err = e.Message; }
                return err != null ? b.ResetFactory() : null;
            });
        }

        // Volta ao padrão de fábrica do driver. `null` = deu certo.
        public static string ResetFactory() { return Run(b => b.ResetFactory()); }

        // A placa como estava antes das mexidas do folga. Era de fábrica, não há
        // original guardado ou a placa é outra: reset do driver. Senão, o
        // original dentro dos limites da placa atual.
        public static string RestoreOriginal() {
            GpuSettings o = Original();
            if (o == null || OriginalWasFactory()) return ResetFactory();
            GpuState s = Read();
            object nm;
            var d = Section(OriginalPath);
            // The original is applied only to a card with the same name. A failed read or a
            // missing name also falls back to the driver reset.
            if (!s.Ok || d == null || !d.TryGetValue("name", out nm) || nm as string != s.Name)
                return ResetFactory();
            var target = InDriverRange(s, o);
            return Run(b => b.Apply(target));
        }

        // Baixa cada valor do original aos limites da placa atual.
        static GpuSettings InDriverRange(GpuState s, GpuSettings o) {
            // Values are fitted to the driver's Min/Max, not to the folga margins. An original
            // outside those margins is kept as long as the driver allows it.
            Func<GpuKnob, int?, int?> fit = (k, v) =>
                v.HasValue && k.Supported ? (int?)Math.Max(k.Min, Math.Min(k.Max, v.Value)) : null;
            // Only power, max clock, voltage, clock offset, zero-RPM and the fan curve are carried
            // over from the original.
            var t = new GpuSettings {
                Power = fit(s.Power, o.Power), MaxMhz = fit(s.MaxClock, o.MaxMhz), MilliVolts = fit(s.Voltage, o.MilliVolts),
                ClockOffset = fit(s.ClockOffset, o.ClockOffset) };
            if (s.ZeroRpmSupported) t.ZeroRpm = o.ZeroRpm;
            // The curve is all or nothing: one point outside the current ranges drops it.
            if (s.FanSupported && o.FanTemps != null && o.FanSpeeds != null
                && o.FanTemps.Length == s.FanTempsDefault.Length && o.FanSpeeds.Length == o.FanTemps.Length
                && o.FanTemps.All(x => x >= s.FanTempMin && x <= s.FanTempMax)
                && o.FanSpeeds.All(x => x >= s.FanSpeedMin && x <= s.FanSpeedMax)) {
                t.FanTemps = o.FanTemps; t.FanSpeeds = o.FanSpeeds;
            }
            return t;
        }

        // Ao abrir o folga: se um ajuste ficou pela metade por queda de energia
        // ou travamento do PC, volta ao padrão de fábrica. A ventoinha fixada
        // pelo folga volta pro automático.
        public static string RecoverOnStart() {
            // No unfinished change: only a fixed fan left by folga is handled.
            if (!Pending()) {
                if (!FanFixedByUs()) return null;
                GpuState s = Read();
                if (!s.Ok || !s.FanFixed.Supported) return null;
                // Já no automático: só o registro sai.
                if (s.FanFixed.Value < 0) {
                    try { WriteKey(StatePath, FanKey, null); } catch { }
                    return null;
                }
                // If the driver refuses, the flag stays and the next start tries again.
                if (!FanAuto()) return null;
                return L.T("A ventoinha da placa de vídeo voltou pro automático: fixa, ela só fica com o folga aberto.");
            }
            // Up to three reset attempts, 5 s apart. Without a backend the attempt counts as
            // failed instead of clearing the mark, so the mark stays and the next start tries
            // again.
            for (int tentativa = 0; tentativa < 3; tentativa++) {
                if (tentativa > 0) Thread.Sleep(5000);   // o driver nem sempre já voltou
                if (Backend() != null && ResetFactory() == null)
                    return L.T("Um ajuste da placa de vídeo não foi confirmado (o PC travou ou reiniciou). A placa voltou ao padrão de fábrica.");
            }
            return L.T("Um ajuste da placa de vídeo ficou pela metade e não voltou ao padrão. Reinicie o PC ou use o reset de fábrica do driver.");
        }

        public static string ToJson(GpuState s) {
            Func<GpuKnob, object> dict = k => new Dictionary<string, object> {
                { "supported", k.Supported }, { "min", k.Min }, { "max", k.Max }, { "step", k.Step },
                { "value", k.Value }, { "default", k.Default }, { "safeMin", k.SafeMin }, { "safeMax", k.SafeMax } };
            var o = new Dictionary<string, object> {
                { "ok", s.Ok }, { "simulado", s.Fake }, { "why", s.Why }, { "name", s.Name }, { "product", s.Product }, { "driver", s.Driver },
                { "admin", Admin }, { "atFactory", s.AtFactory }, { "boardWatts", s.BoardWatts },
                { "powerPercent", dict(s.Power) }, { "tdcPercent", dict(s.Tdc) },
                { "maxMhz", dict(s.MaxClock) }, { "minMhz", dict(s.MinClock) }, { "milliVolts", dict(s.Voltage) },
                { "vramMaxMhz", dict(s.VramMax) }, { "fan", new Dictionary<string, object> {
                    { "supported", s.FanSupported },
                    { "speedRange", new[] { s.FanSpeedMin, s.FanSpeedMax } },
                    { "tempRange", new[] { s.FanTempMin, s.FanTempMax } },
                    { "curve", s.FanTemps.Select((x, i) => new[] { x, s.FanSpeeds[i] }).ToArray() },
                    { "curveDefault", s.FanTempsDefault.Select((x, i) => new[] { x, s.FanSpeedsDefault[i] }).ToArray() },
                    { "zeroRpmSupported", s.ZeroRpmSupported },
                    { "zeroRpm", s.ZeroRpm }, { "zeroRpmDefault", s.ZeroRpmDefault } } }, { "memTimingSupported", s.MemTimingSupported }, { "memTiming", s.MemTiming }, { "samSupported", s.SamSupported }, { "sam", s.Sam },
                { "vendor", s.Vendor },
                { "clockOffsetMhz", dict(s.ClockOffset) }, { "fanFixed", dict(s.FanFixed) },
                { "missing", s.Missing.Select(m => m.Key + ": " + m.Value).ToArray() },
                { "pending", Pending() },
                { "originalSaved", Original() != null }
            };
            // Profiles go out clamped to the card, and "conservative" is judged on those clamped
            // values.
            if (s.Ok) o["profiles"] = Profiles(s).Select(p => new Dictionary<string, object> {
                { "id", p.Id },
                { "settings", p.Settings == null ? null : Clamp(s, p.Settings).ToDict() },
                { "conservative", Conservative(s, p.Settings == null ? null : Clamp(s, p.Settings)) } }).ToArray();
            GpuProfile now = s.Ok ? Current(s) : null;
            // A null Current (a custom setting) goes out as "".
            o["profile"] = now != null ? now.Id : "";   // "" = ajuste à parte
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(o);
        }
    }
}
