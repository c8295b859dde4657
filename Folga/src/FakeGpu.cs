/*
 * Simulates a GPU backend in memory. Apply and ResetFactory change a few private settings. Read
 * reports those settings as knobs with fixed ranges and defaults. Sensors derives power,
 * temperature, clocks and fan speed from the same settings. Each method that touches the settings
 * holds one lock, so a reading never mixes values from a half-applied change, and fan curve arrays
 * are copied on the way in and out.
 */
using System;
using System.Linq;

namespace Folga
{
    /// <summary>
    /// Симулятор видеокарты для работы интерфейса без железа. Отдаёт
    /// правдоподобные показания, зависящие от текущих настроек.
    /// </summary>
    internal sealed class FakeGpu : IGpuBackend
    {
        /// <summary>
        /// Guards every mutable setting below and is held by each read, apply, reset and sensor
        /// call.
        /// </summary>
        private readonly object gate = new object();

        public string Vendor { get { return "amd"; } }

        /// <summary>
        /// The GPU identifier is ignored, so every id gets the same simulated card.
        /// </summary>
        public GpuReading Sensors(string gpu) { return Sensors(); }
        private int power;
        private int maxMhz = 2865, mv = 1200;
        /// <summary>
        /// Factory fan curve: temperature thresholds in °C, paired by index with fan percentages in
        /// Speeds. The live curve starts as copies, so changing it leaves these defaults intact.
        /// </summary>
        private static readonly int[] Temps = { 30, 50, 61, 72, 80 };
        private static readonly int[] Speeds = { 20, 31, 42, 53, 76 };
        private int[] temps = (int[])Temps.Clone(), speeds = (int[])Speeds.Clone();
        private bool zero = true;

        /// <summary>Единственный экземпляр симулятора.</summary>
        public static readonly FakeGpu Instance = new FakeGpu();

        public GpuState Read()
        {
            lock (gate)
            {
                return new GpuState
                {
                    Ok = true,
                    Name = "AMD Radeon RX 7600",
                    Product = "D74510 NAVI33 XL A0 GDDR6 18Gbps 8GB 135W",
                    Driver = "26.6.4",
                    BoardWatts = 135,
                    Power = new GpuKnob { Supported = true, Min = -6, Max = 12, Value = power, Default = 0 },
                    Tdc = new GpuKnob { Supported = true, Min = -10, Max = 0, Value = 0, Default = 0 },
                    MaxClock = new GpuKnob { Supported = true, Min = 255, Max = 3000, Value = maxMhz, Default = 2865 },
                    MinClock = new GpuKnob { Supported = true, Min = 255, Max = 3000, Value = 255, Default = 255 },
                    Voltage = new GpuKnob { Supported = true, Min = 675, Max = 1200, Value = mv, Default = 1200 },
                    VramMax = new GpuKnob { Supported = true, Min = 2250, Max = 2400, Step = 2, Value = 2250, Default = 2250 },
                    FanSupported = true, FanTemps = (int[])temps.Clone(), FanSpeeds = (int[])speeds.Clone(),
                    FanTempsDefault = (int[])Temps.Clone(), FanSpeedsDefault = (int[])Speeds.Clone(),
                    FanSpeedMin = 20, FanSpeedMax = 100, FanTempMin = 25, FanTempMax = 100,
                    ZeroRpmSupported = true, ZeroRpm = zero, ZeroRpmDefault = true,
                    MemTimingSupported = true, MemTiming = "DEFAULT",
                    SamSupported = true, Sam = false,
                    // Заводское состояние: все значения совпадают со значениями по умолчанию.
                    AtFactory = power == 0 && maxMhz == 2865 && mv == 1200 && zero
                        && temps.SequenceEqual(Temps) && speeds.SequenceEqual(Speeds),
                };
            }
        }

        public string Apply(GpuSettings t)
        {
            lock (gate)
            {
                if (t.Power.HasValue) power = t.Power.Value;
                if (t.MaxMhz.HasValue) maxMhz = t.MaxMhz.Value;
                if (t.MilliVolts.HasValue) mv = t.MilliVolts.Value;
                // Both curve arrays are replaced together from copies, and FanSpeeds is read
                // whenever FanTemps is set.
                if (t.FanTemps != null) { temps = (int[])t.FanTemps.Clone(); speeds = (int[])t.FanSpeeds.Clone(); }
                if (t.ZeroRpm.HasValue) zero = t.ZeroRpm.Value;
            }
            // Always returns null, and values are stored as given.
            return null;
        }

        public string ResetFactory()
        {
            lock (gate)
            {
                power = 0; maxMhz = 2865; mv = 1200;
                temps = (int[])Temps.Clone(); speeds = (int[])Speeds.Clone(); zero = true;
            }
            return null;
        }

        public GpuReading Sensors()
        {
            lock (gate)
            {
                // Потребление — меньшее из потолка по напряжению и лимита мощности.
                double vr = mv / 1200.0;
                // The voltage ceiling scales with the square of the voltage ratio: 132 W at 1200
                // mV, and 132 × 0.5625 ≈ 74 W at 900 mV.
                double cap = 132 * vr * vr;
                // The power limit is the 135 W board power shifted by the percentage offset; for
                // example, +12 gives 151.2 W.
                double limited = 135.0 * (100 + power) / 100.0;
                int watts = (int)Math.Round(Math.Min(cap, limited));
                // This uses integer math, so with defaults 132 W gives 30 + 3696/100 = 66 °C.
                int temp = 30 + watts * 28 / 100;
                // Zero-RPM stops the fan only below 55 °C. Otherwise the fan starts at the first
                // curve speed.
                int fan = zero && temp < 55 ? 0 : speeds[0];
                // Each threshold reached overwrites fan, so with ascending thresholds 66 °C passes
                // 30, 50 and 61 and ends at 42%.
                for (var i = 0; i < temps.Length; i++) if (temp >= temps[i]) fan = speeds[i];
                // Core clock is capped at 2655 MHz and drops 75 MHz when the power limit, not the
                // voltage ceiling, is the smaller value.
                return new GpuReading
                {
                    Temp = temp, Hotspot = temp + 14, MemTemp = temp + 6,
                    PowerW = watts, CoreMhz = Math.Min(maxMhz, 2655) - (cap > limited ? 75 : 0),
                    MemMhz = 2250, Load = 97,
                    FanPercent = fan, FanRpm = fan * 33, MilliVolts = Math.Min(mv, 1150)
                };
            }
        }
    }
}
