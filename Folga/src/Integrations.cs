/*
 * Data types for tuning the graphics card. GpuKnob holds one adjustable value with the driver's
 * range, its step and a tighter safe range, and clamps requests into that range. GpuState gathers
 * what was read from the card: each knob, the fan curve, zero-RPM, memory timing and the settings
 * left out. GpuSettings holds only the values to write, where null means leave the field alone. It
 * is built from the current values (Of) or the defaults (Factory), layered with Over, and saved
 * and loaded through ToDict and FromDict.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Folga
{
    // Um ajuste da placa de vídeo: faixa do driver, passo e faixa segura.
    internal sealed class GpuKnob
    {
        public bool Supported;
        public int Min, Max, Step = 1, Value, Default;
        public int SafeMin, SafeMax;
        /// <summary>
        /// Clamps to the safe range first, then snaps down to the step grid counted from Min. If
        /// that falls under SafeMin it moves up one step, and if the result would pass SafeMax the
        /// unsnapped value is kept. Example with Min 0, Step 25, safe 55–120: 130 becomes 120,
        /// which snaps to 100; 55 snaps to 50, under the minimum, so it becomes 75.
        /// </summary>
        public int Clamp(int v)
        {
            v = Math.Max(SafeMin, Math.Min(SafeMax, v));
            if (Step > 1)
            {
                int s = Min + ((v - Min) / Step) * Step;
                if (s < SafeMin) s += Step;
                if (s <= SafeMax) v = s;
            }
            return v;
        }
    }

    internal sealed class GpuState
    {
        public bool Ok;
        public bool Fake;                 // confirmado que ignora o comando
        public string Vendor = "", Why = "";
        public string Name = "", Product = "", Driver = "";
        public int BoardWatts;
        public bool AtFactory = true;
        public GpuKnob Power = new GpuKnob();
        public GpuKnob Tdc = new GpuKnob();
        public GpuKnob MaxClock = new GpuKnob();
        public GpuKnob MinClock = new GpuKnob();
        public GpuKnob Voltage = new GpuKnob();
        public GpuKnob VramMax = new GpuKnob();
        public bool FanSupported;
        public int[] FanTemps = new int[0], FanSpeeds = new int[0];
        public int FanSpeedMin, FanSpeedMax;
        public int FanTempMin, FanTempMax;
        public int[] FanTempsDefault = new int[0], FanSpeedsDefault = new int[0];
        public bool ZeroRpmSupported, ZeroRpm, ZeroRpmDefault;
        public bool MemTimingSupported;
        public string MemTiming = "";
        public bool SamSupported, Sam;
        public GpuKnob ClockOffset = new GpuKnob();
        /// <summary>
        /// Starts at -1 for both value and default, so a fixed fan speed reads as Auto until the
        /// card reports otherwise.
        /// </summary>
        public GpuKnob FanFixed = new GpuKnob { Value = -1, Default = -1 };
        // Ajustes que ficaram de fora
        public List<KeyValuePair<string, string>> Missing = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Strips the vendor and brand words for a compact label, so "AMD Radeon RX 7800 XT"
        /// becomes "RX 7800 XT". An empty result falls back to the generic translated name.
        /// </summary>
        public string Short { get { string s = Name.Replace("AMD ", "").Replace("Radeon ", "").Replace("NVIDIA ", "").Replace("GeForce ", "").Trim(); return s.Length > 0 ? s : L.T("placa de vídeo"); } }
    }

    // Os valores que se escrevem na placa: sem campo, deixa como está; sem a curva de
    // temperaturas, a velocidade da ventoinha também não encosta.
    internal sealed class GpuSettings
    {
        public int? Power, MaxMhz, MilliVolts;
        public int? ClockOffset;   // MHz somados ao clock estável (VF curve)
        public int? FanFixed;      // RPM fixo da ventoinha (-1/null = Auto)
        public int[] FanTemps, FanSpeeds;
        public bool? ZeroRpm;
        /// <summary>
        /// FanSpeeds is not checked: fan speeds only travel together with FanTemps, so a curve
        /// counts as present by its temperatures.
        /// </summary>
        public bool Empty { get { return Power == null && MaxMhz == null && MilliVolts == null && ClockOffset == null && FanFixed == null && FanTemps == null && ZeroRpm == null; } }

        /// <summary>
        /// Copies only the supported knobs, leaving the rest null. The fan arrays are cloned, so
        /// later edits to the state's arrays don't reach these settings.
        /// </summary>
        public static GpuSettings Of(GpuState s)
        {
            GpuSettings x = new GpuSettings();
            if (s.Power.Supported) x.Power = s.Power.Value;
            if (s.MaxClock.Supported) x.MaxMhz = s.MaxClock.Value;
            if (s.Voltage.Supported) x.MilliVolts = s.Voltage.Value;
            if (s.FanSupported) { x.FanTemps = (int[])s.FanTemps.Clone(); x.FanSpeeds = (int[])s.FanSpeeds.Clone(); }
            if (s.ZeroRpmSupported) x.ZeroRpm = s.ZeroRpm;
            if (s.ClockOffset.Supported) x.ClockOffset = s.ClockOffset.Value;
            if (s.FanFixed.Supported) x.FanFixed = s.FanFixed.Value;
            return x;
        }

        public static GpuSettings Factory(GpuState s)
        {
            GpuSettings x = new GpuSettings();
            if (s.Power.Supported) x.Power = s.Power.Default;
            if (s.MaxClock.Supported) x.MaxMhz = s.MaxClock.Default;
            if (s.Voltage.Supported) x.MilliVolts = s.Voltage.Default;
            if (s.FanSupported) { x.FanTemps = (int[])s.FanTempsDefault.Clone(); x.FanSpeeds = (int[])s.FanSpeedsDefault.Clone(); }
            if (s.ZeroRpmSupported) x.ZeroRpm = s.ZeroRpmDefault;
            if (s.ClockOffset.Supported) x.ClockOffset = s.ClockOffset.Default;
            // The app treats Auto as factory for the fixed fan, whatever the knob's stored default
            // is.
            if (s.FanFixed.Supported) x.FanFixed = -1; // fábrica do app = Auto
            return x;
        }

        /// <summary>
        /// Fields set here win, and null fields take b's value. Fan speeds follow whichever side
        /// supplied the temperatures, so a curve is never made of one side's temperatures and the
        /// other's speeds.
        /// </summary>
        public GpuSettings Over(GpuSettings b)
        {
            return new GpuSettings { Power = Power ?? b.Power, MaxMhz = MaxMhz ?? b.MaxMhz, MilliVolts = MilliVolts ?? b.MilliVolts,
                ZeroRpm = ZeroRpm ?? b.ZeroRpm, ClockOffset = ClockOffset ?? b.ClockOffset, FanFixed = FanFixed ?? b.FanFixed,
                FanTemps = FanTemps ?? b.FanTemps, FanSpeeds = FanTemps != null ? FanSpeeds : b.FanSpeeds };
        }

        // Nomes dos campos no JSON, para ir e voltar sem perder nada
        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            if (Power != null) d["powerPercent"] = Power.Value;
            if (MaxMhz != null) d["maxMhz"] = MaxMhz.Value;
            if (MilliVolts != null) d["milliVolts"] = MilliVolts.Value;
            // Pairs the arrays by index, which needs FanSpeeds to be at least as long as FanTemps.
            // Temperatures {40,70} with speeds {30,80} give [[40,30],[70,80]].
            if (FanTemps != null && FanSpeeds != null) d["fanCurve"] = FanTemps.Select((x, i) => new int[] { x, FanSpeeds[i] }).ToArray();
            if (ZeroRpm != null) d["zeroRpm"] = ZeroRpm.Value;
            if (ClockOffset != null) d["clockOffsetMhz"] = ClockOffset.Value;
            if (FanFixed != null) d["fanFixed"] = FanFixed.Value;
            return d;
        }

        public static GpuSettings FromDict(Dictionary<string, object> d)
        {
            GpuSettings g = new GpuSettings();
            if (d == null) return g;
            object o;
            // Only exact int or bool values are accepted, and a key of any other type is skipped
            // and left null.
            if (d.TryGetValue("powerPercent", out o) && o is int) g.Power = (int)o;
            if (d.TryGetValue("maxMhz", out o) && o is int) g.MaxMhz = (int)o;
            if (d.TryGetValue("milliVolts", out o) && o is int) g.MilliVolts = (int)o;
            if (d.TryGetValue("zeroRpm", out o) && o is bool) g.ZeroRpm = (bool)o;
            if (d.TryGetValue("clockOffsetMhz", out o) && o is int) g.ClockOffset = (int)o;
            if (d.TryGetValue("fanFixed", out o) && o is int) g.FanFixed = (int)o;
            if (d.TryGetValue("fanCurve", out o) && o is object[])
            {
                List<object[]> pts = new List<object[]>();
                // Points that aren't two-integer pairs are dropped. If none remain, the curve
                // stays null, meaning leave it as it is.
                foreach (object p in (object[])o) { object[] q = p as object[]; if (q != null && q.Length == 2 && q[0] is int && q[1] is int) pts.Add(q); }
                if (pts.Count > 0) { g.FanTemps = pts.Select(p => (int)p[0]).ToArray(); g.FanSpeeds = pts.Select(p => (int)p[1]).ToArray(); }
            }
            return g;
        }
    }

    // Uma opção de perfil pronta para a placa de vídeo
    internal sealed class GpuProfile
    {
        public string Id, Title, Detail, Phrase;
        public GpuSettings Settings;
    }
}
