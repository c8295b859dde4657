using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // Controle do processador, no padrao do modo de jogo: muda, mede o que aconteceu.
    //
    // Quem faz isso e o proprio Windows: ele liga o turbo e trava o clock conforme o
    // plano de energia. O folga so escreve os mesmos valores. Por isso cada perfil
    // mostra quanto o clock sobe depois de aplicar, em MHz, e nao so que trocou.

    // Leitura do clock pelos contadores de desempenho do Windows (PDH).
    internal sealed class CpuMeter : IDisposable {

        [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
        static extern uint PdhOpenQuery(string source, IntPtr user, out IntPtr query);
        [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
        static extern uint PdhAddEnglishCounter(IntPtr query, string path, IntPtr user, out IntPtr counter);
        [DllImport("pdh.dll")]
        static extern uint PdhCollectQueryData(IntPtr query);
        [DllImport("pdh.dll")]
        static extern uint PdhGetFormattedCounterValue(IntPtr counter, uint format, IntPtr type, out Fmt value);
        [DllImport("pdh.dll")]
        static extern uint PdhCloseQuery(IntPtr query);

        /// <summary>
        /// Matches the layout of PDH_FMT_COUNTERVALUE: a 4-byte status, then the union aligned to 8
        /// bytes, so the double sits at offset 8 and the whole struct is 16 bytes. Moving either
        /// offset reads garbage.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        struct Fmt {
            [FieldOffset(0)] public uint Status;
            [FieldOffset(8)] public double Value;
        }

        const uint FormatDouble = 0x200;

        IntPtr query, perf, freq, limit, utility;
        readonly bool fake = CpuPower.Fake;
        /// <summary>
        /// The fixed seed makes the simulated readings repeat the same sequence on every run.
        /// </summary>
        readonly Random rnd = new Random(7);     // so pro modo simulado
        public int Nominal = 3600;

        public CpuMeter() {
            if (fake) return;
            try {
                // If the query cannot be opened, Take returns empty samples with Ok false.
                if (PdhOpenQuery(null, IntPtr.Zero, out query) != 0) { query = IntPtr.Zero; return; }
                perf = Add("\\Processor Information(_Total)\\% Processor Performance");
                freq = Add("\\Processor Information(_Total)\\Processor Frequency");
                limit = Add("\\Processor Information(_Total)\\% Performance Limit");
                utility = Add("\\Processor Information(_Total)\\% Processor Utility");
                // A primeira coleta so serve de base: os contadores de taxa precisam de duas.
                PdhCollectQueryData(query);
            } catch { query = IntPtr.Zero; }
        }

        IntPtr Add(string path) {
            IntPtr counter;
            if (PdhAddEnglishCounter(query, path, IntPtr.Zero, out counter) != 0) return IntPtr.Zero;
            return counter;
        }

        double Get(IntPtr counter, double def) {
            if (counter == IntPtr.Zero) return def;
            Fmt v;
            // Status 0 and 1 are the PDH valid and new-data codes. Any other status, or a failed
            // call, gives the caller's default instead of a half-formed value.
            if (PdhGetFormattedCounterValue(counter, FormatDouble, IntPtr.Zero, out v) != 0 || v.Status > 1) return def;
            return v.Value;
        }

        public CpuSample Take() {
            if (fake) return Simulate();
            CpuSample s = new CpuSample();
            if (query == IntPtr.Zero) return s;
            try {
                if (PdhCollectQueryData(query) != 0) return s;
                double f = Get(freq, 0);
                // Only a reading above 200 is taken as the nominal clock. Otherwise the last good
                // value stays, starting from 3600.
                if (f > 200) Nominal = (int)Math.Round(f);
                s.Perf = (float)Get(perf, 0);
                // The effective clock comes from the nominal clock scaled by % Processor
                // Performance. For example, 3600 MHz at 112% gives 4032 MHz.
                s.Mhz = Nominal * s.Perf / 100f;
                // A missing limit counter reads as 100, meaning nothing is holding the clock.
                s.Limit = (float)Get(limit, 100);
                // Utility can exceed 100 on this counter, so it is capped to fit the scale.
                s.Load = (float)Math.Min(100, Get(utility, 0));
                // A zero performance reading means the counter is missing or the read failed, so
                // the sample is marked unusable and the page ignores it.
                s.Ok = s.Perf > 0;
            } catch { }
            return s;
        }

        // Simulado: segue o plano de exemplo, sem turbo fica abaixo de 100%.
        CpuSample Simulate() {
            CpuSettings set = CpuPower.Read();
            float jitter = (float)(rnd.NextDouble() - 0.5);
            // jitter lies in [-0.5, 0.5). Boost off stays near 97.5%, a minimum of 100% near 108%
            // ±2, and anything else near 101% ±3.
            float perfNow = set.BoostAc == 0 ? 97.5f + jitter : set.MinAc >= 100 ? 108f + jitter * 4f : 101f + jitter * 6f;
            return new CpuSample { Ok = true, Perf = perfNow, Mhz = Nominal * perfNow / 100f, Limit = 100f, Load = 6f + jitter * 4f };
        }

        /// <summary>
        /// Closing the query also frees the counters added to it. Clearing the handle makes a
        /// second Dispose do nothing.
        /// </summary>
        public void Dispose() {
            if (query == IntPtr.Zero) return;
            try { PdhCloseQuery(query); } catch { }
            query = IntPtr.Zero;
        }
    }

    // Programas que mostram a temperatura da CPU, quando estao instalados.
    internal static class CpuTemp {

        public static string Source() { return null; }

        public static string Tool() {
            // Only these fixed install paths are checked. The first match decides the name.
            foreach (string path in new[] { "C:\\Program Files\\HWiNFO64\\HWiNFO64.EXE", "C:\\Program Files\\HWiNFO\\HWiNFO64.EXE" })
                if (File.Exists(path)) return "HWiNFO";
            if (File.Exists("C:\\Program Files\\AMD\\RyzenMaster\\bin\\AMD Ryzen Master.exe")) return "Ryzen Master";
            return null;
        }
    }

    // Logo depois de trocar, 15 segundos pra confirmar: sem resposta o perfil volta sozinho.
    internal sealed class CpuPowerPage : Page {

        /// <summary>
        /// Used for both the timer interval and the number shown in the dialog text.
        /// </summary>
        const int KeepSeconds = 15;
        // 5 leituras: 5 segundos antes e 5 depois, media pra ninguem ler um instante ao acaso.
        const int MeasureSamples = 5;

        CpuSettings now;
        CpuRecord record;
        CpuProfile current = CpuProfile.None;
        float peak;                          // o clock mais alto ja visto: e o que a CPU alcanca
        List<CpuSample> afterSamples;        // leituras do +5 s, viram a media do perfil aplicado
        readonly Meters meters = new Meters();
        readonly RowList list = new RowList();
        readonly Btn reset = new Btn(L.T("Voltar ao padrão"), false);
        string cpuName = "";                 // nome curto da CPU, so no resumo
        int nominal = 3600;

        readonly List<CpuSample> window = new List<CpuSample>();

        public override string Tab { get { return L.T("Controle do processador"); } }
        public override bool InTabs { get { return false; } }

        // Captura de tela: as variantes "quiet" e "keep" aplicam o perfil silencioso uma vez.
        bool shotDone;
        // Geracao do laco ao vivo: sair da tela encerra o `while` do anterior.
        volatile int liveGen;

        // Antes de aplicar: media das leituras da janela; depois: as 5 leituras seguintes.
        CpuSample before, after;
        string changedTo = "";

        public CpuPowerPage(MainForm host) : base(host) {
            // So a leitura: a CPU nao tem interruptor comum, o plano de energia e que manda.
            meters.DangerIndex = -1;
            meters.Titles[0] = L.T("Clock efetivo");
            meters.Titles[1] = L.T("Desempenho");
            meters.Titles[2] = L.T("Limite de desempenho");
            Controls.Add(meters);
            Controls.Add(list);
            Controls.Add(reset);
            reset.Visible = false;
            secondary.Click += delegate { Host.Show(typeof(HardwarePage)); };
            reset.Click += delegate { ResetAll(); };
        }

        public override bool Back() { Host.Show(typeof(HardwarePage)); return true; }

        protected override void LayoutBody() {
            // Tela baixa: medidores compactos, sobra lugar pro resumo e a lista.
            meters.Compact = Height < Theme.S(560f);
            meters.Bounds = new Rectangle(Left0, Theme.S(204f), ContentWidth, meters.Height);
            list.Bounds = ListArea(meters.Bottom + Theme.S(18f));
            PlaceReset();
        }

        void PlaceReset() {
            reset.Location = new Point(secondary.Left - Theme.S(10f) - reset.Width, secondary.Top);
            // The footer is narrowed only when reset is visible so the text does not run under the
            // button. Max keeps the width from going negative.
            if (reset.Visible) footer.Width = Math.Max(0, reset.Left - Theme.S(16f) - Left0);
        }

        public override void Open() {
            Buttons(null, L.T("Voltar"));
            footer.Set(CpuPower.Fake ? L.T("Modo simulado: plano de exemplo, pra teste.") : "", Theme.Tertiary);
            PlaceReset();
            // The reading placeholder shows only before the first read. Reopening keeps the last
            // summary until Reload finishes.
            if (now == null) {
                sentence.Set(new[] {
                    new[] { Run.Gray(L.T("Lendo o plano")) },
                    new[] { Run.Gray(L.T("de energia…")) }
                });
                lead.Set("", Theme.Secondary);
            }
            Reload();
            Cascade(meters, list);
            // So quem esta na tela mede.
            StartLive();
        }
        /// <summary>
        /// Bumping the generation ends the live loop at its next check, within about a second.
        /// </summary>
        public override void Close() { liveGen++; }

        void Reload() {
            new Thread(delegate () {
                CpuSettings s = CpuPower.Read();
                CpuRecord r = CpuPower.Record();
                CpuProfile c = CpuPower.Current();
                string name = "";
                try { name = Hardware.Get().CpuShort; } catch { }
                // All four fields are set together on the UI thread, so Render never mixes an old
                // plan with a new profile.
                Ui(delegate {
                    now = s; record = r; current = c; cpuName = name;
                    Render();
                    // shotDone makes the capture apply the quiet profile only once. The "quiet"
                    // variant keeps it at once, and "keep" leaves the confirmation open.
                    if (!shotDone && (Host.ShotVariant == "quiet" || Host.ShotVariant == "keep")) {
                        shotDone = true;
                        Use(CpuProfile.Quiet, Host.ShotVariant == "quiet");
                    }
                });
            }) { IsBackground = true }.Start();
        }

        // Megahertz com separador de milhar
        string Mhz(float mhz) { return ((int)Math.Round(mhz)).ToString("N0", L.Culture) + " MHz"; }

        // CPU ja maxada: escolher Para jogos nao ganha nada e lista vira Aplicar em duas linhas
        // iguais, que e o folga vendendo o que nao tem.
        bool AlreadyMax { get { return current == CpuProfile.None && CpuPower.Matches(now, CpuProfile.Game); } }

        void Render() {
            if (now == null) return;
            // Reset shows only when a record exists to go back to.
            reset.Visible = now.Ok && record != null;
            PlaceReset();
            if (!now.Ok) {
                sentence.Set(new[] {
                    new[] { Run.Black(L.T("Não deu pra ler")) },
                    new[] { Run.Gray(L.T("o plano de energia.")) }
                });
                lead.Set(L.T("O Windows não respondeu."), Theme.Secondary);
                list.SetRows(new List<Row>());
                return;
            }

            string chip = cpuName.Length > 0 ? cpuName : L.T("Processador");
            if (current == CpuProfile.Quiet || (current == CpuProfile.None && CpuPower.Matches(now, CpuProfile.Quiet))) {
                sentence.Set(new[] {
                    new[] { Run.Black(chip) },
                    new[] { Run.Gray(L.T("no modo ")), Run.Black(L.T("silencioso e frio")) }
                });
            } else if (current == CpuProfile.Game || AlreadyMax) {
                sentence.Set(new[] {
                    new[] { Run.Black(chip) },
                    new[] { Run.Gray(L.T("já no ")), Run.Black(L.T("máximo pra jogos")) }
                });
            } else {
                sentence.Set(new[] {
                    new[] { Run.Black(chip) },
                    new[] { Run.Gray(L.T("no plano ")), Run.Black(now.SchemeName.Length > 0 ? now.SchemeName : L.T("atual")) }
                });
            }
            lead.Set(L.F("Clock nominal de {0}", Hardware.Ghz(nominal)) + (now.Autonomous ? L.T(" · quem escolhe o clock é o próprio processador, o Windows só passa os limites") : ""), Theme.Secondary);

            List<Row> rows = new List<Row>();

            // The peak counts only when it is more than 50 MHz over nominal. For example, a peak
            // of 4500 with a nominal of 3600 gives (900 / 4500) × 100 = 20% below. Without a peak,
            // 10 is used, which matches the fallback wording.
            float runsTo = peak > nominal + 50 ? peak : 0;
            int below = runsTo > 0 ? (int)Math.Round((runsTo - nominal) / runsTo * 100) : 10;
            // CPU ja maxada no plano (boost agressivo, minimo 100%): "Para jogos" fica
            // marcada como em uso e as duas linhas iguais deixam de vender uma outra mudanca.
            Row gameRow = Profile(CpuProfile.Game, AlreadyMax
                ? L.T("Seu plano já está no máximo: turbo agressivo e clock mínimo em 100%. Não tem o que ganhar aqui.")
                : L.F("Turbo agressivo e mínimo em 100%: passa de {0} quando o jogo pede. Quase o mesmo FPS do Equilibrado.", Hardware.Ghz(nominal)));
            // Turned into an info row, so no Apply action is offered.
            if (AlreadyMax) { gameRow.Kind = RowKind.Info; gameRow.Right = L.T("Já está assim"); gameRow.RightColor = Theme.Brand; }
            rows.Add(gameRow);
            rows.Add(Profile(CpuProfile.Quiet, L.F("Sem turbo: o clock para em {0}, {1}. Menos calor e ventoinha baixa, ótimo pra notebook.", Hardware.Ghz(nominal),
                runsTo > 0 ? L.F("{0}% abaixo do pico medido", below) : L.T("uns 10% abaixo do turbo"))));
            rows.Add(Profile(CpuProfile.None, record != null && record.SchemeName.Length > 0
                ? L.F("Volta pro plano {0} do jeito que estava.", record.SchemeName)
                : L.T("O seu plano de energia, do jeito que você deixou.")));

            rows.Add(Proof());

            rows.Add(new Row {
                Kind = RowKind.Switch, Title = L.T("Perfil de jogo só enquanto joga"),
                Detail = GameWatch.Current != null && Config.CpuGameProfile
                    ? L.F("Jogando {0} agora · volta sozinho quando o jogo fechar", GameWatch.Current)
                    : L.T("Liga o Desempenho máximo quando um jogo abre e volta quando ele fecha"),
                On = Config.CpuGameProfile, Clicked = ToggleGameOnly
            });

            // Numeros do plano, em leitura: sao o que o "Para jogos" deixa `a mostra.
            rows.Add(new Row { Title = L.T("Turbo (boost)"), Right = CpuPower.BoostName(now.BoostAc) + (now.BoostDc != now.BoostAc ? L.F(" · {0} na bateria", CpuPower.BoostName(now.BoostDc).ToLower(L.Culture)) : "") });
            rows.Add(new Row { Title = L.T("Estado mínimo do processador"), Right = now.MinAc + "%" + (now.MinDc != now.MinAc ? L.F(" · {0}% na bateria", now.MinDc) : "") });
            rows.Add(new Row { Title = L.T("Estado máximo do processador"), Right = now.MaxAc + "%" + (now.MaxDc != now.MaxAc ? L.F(" · {0}% na bateria", now.MaxDc) : "") });
            rows.Add(new Row { Title = L.T("Preferência de energia (EPP)"), Detail = L.T("0 é desempenho total, 100 é economia total"), Right = now.EppAc + (now.EppDc != now.EppAc ? L.F(" · {0} na bateria", now.EppDc) : "") });
            rows.Add(new Row { Title = L.T("Plano ativo"), Right = now.SchemeName.Length > 0 ? now.SchemeName : "–" });

            string tool = CpuTemp.Tool();
            rows.Add(new Row {
                Title = L.T("Temperatura do processador"),
                Detail = tool != null ? L.F("O Windows não informa sem um driver extra; o {0} mostra.", tool) : L.T("O Windows não informa sem um driver extra."),
                Right = "–"
            });
            list.SetRows(rows);
        }

        Row Profile(CpuProfile p, string detail) {
            // The profile in use shows "Em uso" with no action. Tag carries the profile to the
            // click handler.
            bool mine = p == current;
            Row r = new Row { Title = CpuPower.ProfileName(p), Detail = detail, Tag = p };
            if (mine) { r.Kind = RowKind.Info; r.Right = L.T("Em uso"); r.RightColor = Theme.Brand; }
            else {
                r.Kind = RowKind.Action; r.ActionText = L.T("Aplicar");
                r.Clicked = delegate (Row x) { Use((CpuProfile)x.Tag, false); };
            }
            return r;
        }

        Row Proof() {
            Row r = new Row { Title = L.T("Medido antes e depois") };
            if (before == null) {
                r.Detail = L.T("Ao trocar de perfil, o folga mede 5 s antes e 5 s depois pelos contadores do Windows");
                return r;
            }
            string head = L.F("Antes: {0} ({1}%)", Mhz(before.Mhz), (int)Math.Round(before.Perf));
            // After is null while the post-change readings are still being collected.
            if (after == null) { r.Detail = head + " · " + L.T("medindo o depois…"); return r; }
            r.Detail = head + " · " + L.F("Depois: {0} ({1}%)", Mhz(after.Mhz), (int)Math.Round(after.Perf)) + (changedTo.Length > 0 ? " · " + changedTo : "");
            // Ganho em MHz, nao em Desempenho.
            int gain = before.Mhz > 0 ? (int)Math.Round((after.Mhz - before.Mhz) / before.Mhz * 100) : 0;
            // Gain is relative to the before clock. For example, 3500 → 4200 MHz shows +20%. A
            // zero before clock shows 0 rather than dividing by zero.
            r.Right = (gain > 0 ? "+" : "") + gain + "%";
            r.RightColor = Theme.Secondary;
            return r;
        }

        // Media das leituras validas: uma falha no meio do caminho nao zera.
        static CpuSample Average(List<CpuSample> xs) {
            // Returns null when no reading is valid. Callers treat a null before or after as "not
            // measured yet".
            List<CpuSample> ok = xs.Where(x => x.Ok).ToList();
            if (ok.Count == 0) return null;
            return new CpuSample {
                Ok = true,
                Mhz = ok.Average(x => x.Mhz), Perf = ok.Average(x => x.Perf),
                Limit = ok.Average(x => x.Limit), Load = ok.Average(x => x.Load)
            };
        }

        // So o que muda: turbo, limites de clock e EPP; sem mudanca nenhuma, o plano ativo.
        static List<KeyValuePair<string, string>> Diff(CpuSettings a, CpuSettings b) {
            List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();
            // Only the AC values are compared, so a change that touches only battery values falls
            // through to the plan-name row.
            if (a.BoostAc != b.BoostAc)
                rows.Add(new KeyValuePair<string, string>(L.T("Turbo (boost)"), CpuPower.BoostName(a.BoostAc) + " → " + CpuPower.BoostName(b.BoostAc)));
            if (a.MinAc != b.MinAc)
                rows.Add(new KeyValuePair<string, string>(L.T("Estado mínimo do processador"), a.MinAc + "% → " + b.MinAc + "%"));
            if (a.MaxAc != b.MaxAc)
                rows.Add(new KeyValuePair<string, string>(L.T("Estado máximo do processador"), a.MaxAc + "% → " + b.MaxAc + "%"));
            if (a.EppAc != b.EppAc)
                rows.Add(new KeyValuePair<string, string>(L.T("Preferência de energia (EPP)"), a.EppAc + " → " + b.EppAc));
            if (rows.Count == 0)
                rows.Add(new KeyValuePair<string, string>(L.T("Plano ativo"), a.SchemeName + " → " + b.SchemeName));
            return rows;
        }

        // Volta ao perfil que o usuario tinha antes.
        static void Return(CpuProfile prior) {
            // None means putting back the saved plan. Any other profile is applied again and
            // confirmed only when Apply reports no error.
            if (prior == CpuProfile.None) CpuPower.Restore(); else if (CpuPower.Apply(prior, false) == null) CpuPower.Confirm();
        }

        // autoKeep: confirma sem perguntar.
        void Use(CpuProfile p, bool autoKeep) { Use(p, autoKeep, null); }
        void Use(CpuProfile p, bool autoKeep, Action kept) {
            // Nothing can change until the plan has been read successfully.
            if (now == null || !now.Ok) return;
            CpuProfile prior = current;

            if (p == CpuProfile.None) {
                // Going back to default has no confirmation timer. It is undone from the
                // notification instead.
                if (prior == CpuProfile.None) return;
                MeasureBefore();
                CpuPower.Restore();
                changedTo = L.T("padrão");
                MeasureAfter();
                Host.Notify(L.T("Processador de volta ao padrão"), delegate { Return(prior); Reload(); });
                Reload();
                return;
            }

            // was and neu are read around Apply only to build the change list in the dialog.
            CpuSettings was = now;
            bool inSession = record != null && record.State == "sessao";

            MeasureBefore();
            string error = CpuPower.Apply(p, false);
            // On an error nothing was applied, so there is nothing to confirm. Reload shows the
            // real state.
            if (error != null) { Host.Say(error); Reload(); return; }

            CpuSettings neu = CpuPower.Read();
            changedTo = CpuPower.ProfileName(p).ToLower(L.Culture);
            MeasureAfter();
            Reload();

            // autoKeep confirms at once, with no dialog and no timer.
            if (autoKeep) { CpuPower.Confirm(); Reload(); return; }

            // Both the timer and the dialog buttons end here, and all of them run on the UI
            // thread. The first one sets decided, and any later one returns without acting.
            bool decided = false;
            Confirm ask = null;
            System.Windows.Forms.Timer wait = new System.Windows.Forms.Timer { Interval = KeepSeconds * 1000 };
            // Closes at most once: ask is cleared after closing the dialog, and the timer is
            // stopped before it is disposed so it cannot tick again.
            Action close = delegate { wait.Stop(); wait.Dispose(); if (ask != null) { Host.CloseConfirm(ask); ask = null; } };
            Action revert = delegate {
                if (decided) return;
                decided = true;
                close();
                // While a game session is active and the profile being replaced was Game, revert
                // applies Game again rather than the plain restore. If that apply fails, it falls
                // back to Restore.
                if (inSession && prior == CpuProfile.Game && GameWatch.Current != null) {
                    // Estava num jogo, o que sai e o perfil de jogo: reaplica o que ja estava antes da sessao.
                    if (CpuPower.Apply(CpuProfile.Game, true) != null) CpuPower.Restore();
                } else if (inSession) CpuPower.Restore();
                else Return(prior);
                Host.Notify(L.T("Processador voltou como estava"), null);
                Reload();
            };
            // The cancel handler clears ask before reverting, so close does not try to close a
            // dialog that is already closing.
            ask = Host.AskConfirm(
                L.T("Manter estes ajustes?"),
                L.F("Se você não confirmar, o processador volta como estava em {0} segundos.", KeepSeconds),
                Diff(was, neu), null, L.T("Manter"),
                delegate {
                    if (decided) return; decided = true; ask = null; close();
                    CpuPower.Confirm();
                    // A kept callback replaces the usual notification and its undo.
                    if (kept != null) kept(); else
                        Host.Notify(L.F("Processador em {0}", CpuPower.ProfileName(p)),
                            delegate { Return(prior); Reload(); });
                    Reload();
                }, delegate { ask = null; revert(); });
            // This revert runs before the timer is started, and close disposes the timer, so no
            // tick can follow.
            if (ask == null) { revert(); return; }   // janela saiu na frente: nao deixa aplicado e abandonado
            // Captura de tela nao espera o prazo; na maquina normal sao 15 s.
            if (Host.ShotPath != null) return;
            // Revert stops the timer on the first tick, so the timeout fires at most once.
            wait.Tick += delegate { revert(); };
            wait.Start();
        }

        // O antes e a media das ultimas leituras ao vivo; no modo simulado, uma leitura na hora.
        void MeasureBefore() {
            // Clearing after marks the proof row as still measuring.
            before = Average(window);
            after = null;
            if (before == null && CpuPower.Fake) using (CpuMeter m = new CpuMeter()) before = m.Take();
        }

        void MeasureAfter() {
            // The simulated mode has no live readings to wait for, so it takes the five samples
            // immediately from a fresh meter.
            if (CpuPower.Fake) {
                using (CpuMeter m = new CpuMeter())
                after = Average(Enumerable.Range(0, MeasureSamples).Select(i => m.Take()).ToList());
                return;
            }
            afterSamples = new List<CpuSample>();
        }

        void ToggleGameOnly(Row row) {
            // Here now is the new toggle state, and it hides the settings field of the same name.
            bool now = !Config.CpuGameProfile;
            if (!now) {
                Config.CpuGameProfile = false;
                Config.Save();
                CpuRecord rec = CpuPower.Record();
                if (rec != null && rec.State == "sessao") {
                    CpuPower.SessionEnd();
                }
                Host.Say(L.T("Perfil de jogo automático desligado"));
                Reload();
                return;
            }
            // Liga so depois de testar o perfil de jogo: aplica, pede confirmacao e,
            // sem jogo aberto, volta ao perfil de antes.
            Action turnOn = delegate {
                Config.CpuGameProfile = true;
                // Turning the option on also turns on game sessions, since the CPU profile only
                // switches while a session is running.
                if (!Config.GameSession) {
                    // Sem a sessao de jogo ligada, a opcao nao faria nada.
                    Config.GameSession = true;
                    GameWatch.Apply();
                    Host.ApplyTray();
                }
                Config.Save();
            };
            // CPU ja no plano de jogo: o teste "aplicar sustenta?" nao mede nada, ja esta
            // aplicado. Liga o perfil de jogo sem fingir um teste que nao existe.
            if (AlreadyMax || current == CpuProfile.Game) {
                turnOn();
                Host.Say(AlreadyMax ? L.T("Ligado. Seu plano já está no máximo, então nos jogos nada muda.") : L.T("Ligado. O perfil de jogo liga sozinho quando um jogo abrir."));
                Reload();
                return;
            }
            CpuProfile prior = current;
            // turnOn runs only if the user presses Keep. On a timeout or a cancel the option stays
            // off. With no game open, the tested Game profile is undone right away.
            Use(CpuProfile.Game, false, delegate {
                turnOn();
                if (GameWatch.Current == null) Return(prior);
                Host.Say(L.T("Testado e pronto: o perfil de jogo liga sozinho quando um jogo abrir."));
            });
        }

        void ResetAll() {
            // With no record there is nothing to restore.
            if (CpuPower.Record() == null) { Host.Say(L.T("O processador já está no padrão.")); return; }
            CpuProfile prior = current;
            MeasureBefore();
            CpuPower.Restore();
            changedTo = L.T("padrão");
            MeasureAfter();
            // Undo is offered only when a profile was in use before the reset.
            Host.Notify(L.T("Processador de volta ao padrão"), prior == CpuProfile.None ? null : (Action)delegate { Return(prior); Reload(); });
            Reload();
        }

        void StartLive() {
            // Each start takes a new generation. A loop from an earlier open sees the mismatch and
            // exits on its next check.
            int my = ++liveGen;
            new Thread(delegate () {
                // The PDH query is opened and closed on this thread and lives exactly as long as
                // the loop.
                using (CpuMeter m = new CpuMeter()) {
                    // No modo simulado, mostra uma leitura logo de cara.
                    if (CpuPower.Fake) { CpuSample first = m.Take(); Ui(delegate { Show(first, m.Nominal); }); }
                    while (my == liveGen && !Host.IsDisposed) {
                        Thread.Sleep(1000);
                        // Checked again after the sleep so a closed page does not take one more
                        // reading.
                        if (my != liveGen) break;
                        CpuSample s = m.Take();
                        // Copied now so the UI shows the nominal that belongs to this sample, not
                        // one from a later Take.
                        int nom = m.Nominal;
                        // The delegate may run after Close, so the generation is checked again on
                        // the UI thread.
                        Ui(delegate { if (my == liveGen) Show(s, nom); });
                    }
                }
            }) { IsBackground = true }.Start();
        }

        void Show(CpuSample s, int nom) {
            // Unusable readings feed neither the rolling window nor the after measurement.
            if (!s.Ok) return;
            bool moved = nom != nominal;
            nominal = nom;
            // The window holds the last MeasureSamples valid readings. It becomes the "before"
            // average instantly, with no wait.
            window.Add(s);
            while (window.Count > MeasureSamples) window.RemoveAt(0);
            // O pico so sobe, e so com folga de 50 MHz pra nao redesenhar a toa.
            if (s.Mhz > peak + 50f) { peak = s.Mhz; moved = true; }
            // After a change, the next MeasureSamples valid readings fill this list, about 5 s at
            // one per second. Their average becomes "after".
            if (afterSamples != null) {
                afterSamples.Add(s);
                if (afterSamples.Count >= MeasureSamples) { after = Average(afterSamples); afterSamples = null; moved = true; }
            }
            // The clock gauge treats 125% of nominal as full: 3600 MHz gives a 4500 MHz scale.
            // Faster readings push the fraction above 1.
            float full = nominal * 1.25f;            // escala do relogio: o maximo com turbo
            meters.Values[0] = Mhz(s.Mhz);
            meters.Fracs[0] = (float)(s.Mhz / full);
            meters.Details[0] = L.F("nominal {0}", Hardware.Ghz(nominal));
            meters.Values[1] = (int)Math.Round(s.Perf) + "%";
            // Same 125% scale as the clock gauge, so the two bars line up.
            meters.Fracs[1] = (float)(s.Perf / 125);
            // The half-point margins here and below keep rounding noise near 100% from flipping
            // the label.
            meters.Details[1] = s.Perf > 100.5 ? L.T("acima de 100% é o turbo") : L.T("do clock nominal");
            meters.Values[2] = (int)Math.Round(s.Limit) + "%";
            meters.Fracs[2] = (float)(s.Limit / 100);
            meters.Details[2] = s.Limit >= 99.5 ? L.T("nada segurando o clock") : L.T("calor ou energia segurando o clock");
            meters.Glide();
            // Redesenha o resumo so quando o nominal, o pico ou o depois mudaram.
            if (moved) Render();
        }
    }
}
