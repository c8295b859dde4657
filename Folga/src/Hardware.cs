/*
 * Gathers a one-time description of the machine and supplies live load readings. Hardware.Get
 * builds an HwInfo on first use under a lock and returns the same object on every later call. Load
 * runs each WMI, registry or native probe in its own try, so a failure leaves only that part at
 * its default. LiveCounters keeps state between calls: the previous system times for CPU load, and
 * one performance counter per 3D engine instance. Both are rates that need an earlier reading, so
 * the constructor takes a first one. GPU load prefers the vendor sensors and otherwise falls back
 * to the engine counters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga
{
    /// <summary>
    /// The PC's hardware, probed once through WMI and the registry and then cached. Every probe
    /// has its own try, so a failure leaves only its part empty; Get never throws or returns null.
    /// </summary>
    internal static class Hardware
    {
        /// <summary>
        /// gate serializes Get so that concurrent first calls run Load only once. Cached reads the
        /// field without the lock and stays null until a load finishes.
        /// </summary>
        static readonly object gate = new object();
        static HwInfo cached;

        [DllImport("kernel32.dll")]
        static extern bool IsProcessorFeaturePresent(int feature);

        public static HwInfo Cached { get { return cached; } }

        public static HwInfo Get()
        {
            // Load also writes cached itself, so a direct call to Load replaces what Get returns
            // afterwards.
            lock (gate) return cached ?? (cached = Load());
        }

        public static string Ghz(double mhz)
        {
            // Non-positive input shows a dash. 3600 MHz gives 3.6 GHz formatted with L.Culture, so
            // the decimal mark follows that culture.
            return mhz <= 0 ? "–" : (mhz / 1000).ToString("0.0", L.Culture) + " GHz";
        }

        // Memória comprometida (RAM + arquivo de paginação em uso), em bytes; 0 se não deu pra ler.
        public static long CommitUsed()
        {
            try
            {
                var m = new LiveCounters.MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(LiveCounters.MEMORYSTATUSEX)) };
                // Commit in use is the total page-file figure minus the available one. A failed
                // call falls through to 0.
                if (LiveCounters.GlobalMemoryStatusEx(ref m)) return (long)(m.ullTotalPageFile - m.ullAvailPageFile);
            }
            catch { }
            return 0;
        }

        static List<ManagementObject> Wmi(string q) { return Details.Query(@"root\cimv2", q); }
        static string Str(ManagementObject o, string p) { return Details.Str(o, p); }
        static long Long(ManagementObject o, string p) { return Details.Long(o, p); }

        /// <summary>
        /// Must not call Firmware.Get: Firmware.Load calls Hardware.Get under its own lock.
        /// </summary>
        public static HwInfo Load()
        {
            var h = new HwInfo();
            // Starts from Environment.ProcessorCount, and WMI overwrites it when the processor
            // query returns a row.
            h.Threads = Environment.ProcessorCount;
            try
            {
                // Take(1) keeps only the first processor reported, so on a machine with several
                // sockets the first one describes the CPU.
                foreach (var p in Wmi("SELECT Name, NumberOfCores, NumberOfLogicalProcessors, MaxClockSpeed, SocketDesignation, L2CacheSize, L3CacheSize, VirtualizationFirmwareEnabled FROM Win32_Processor").Take(1))
                {
                    h.Cpu = Str(p, "Name");
                    // Strips trademark marks, the words CPU and Processor, any N-Core tag and
                    // everything from @ onward. A name like "Vendor(R) Model(TM) 8-Core Processor
                    // @ 3.60GHz" becomes "Vendor Model".
                    h.CpuShort = Regex.Replace(h.Cpu, @"\s*(\(R\)|\(TM\)|CPU|Processor|\d+-Core|@.*$)", "", RegexOptions.IgnoreCase).Trim();
                    h.Cores = (int)Long(p, "NumberOfCores");
                    h.Threads = (int)Long(p, "NumberOfLogicalProcessors");
                    h.MaxMhz = (int)Long(p, "MaxClockSpeed");
                    h.Socket = Str(p, "SocketDesignation");
                    long l2 = Long(p, "L2CacheSize"), l3 = Long(p, "L3CacheSize");
                    // Cache sizes arrive in KB and are multiplied by 1024 before Format.Size. A
                    // zero size is left out, and the separator appears only when both sizes are
                    // present.
                    h.Cache = string.Join(" · ", new[] { l2 > 0 ? "L2 " + Format.Size(l2 * 1024) : "", l3 > 0 ? "L3 " + Format.Size(l3 * 1024) : "" }.Where(s => s.Length > 0));
                    // Any value other than the string "True" is reported as virtualization turned
                    // off in the firmware.
                    bool virt = Str(p, "VirtualizationFirmwareEnabled") == "True";
                    h.Features = L.T(virt ? "virtualização ligada" : "virtualização desligada na BIOS");
                }
                // Sits outside the loop, so it runs even when the processor query returned no row.
                h.CpuDetail = L.F("{0} núcleos, {1} threads · {2} de base", h.Cores, h.Threads, Ghz(h.MaxMhz))
                    + (h.Socket.Length > 0 ? L.F(" · soquete {0}", h.Socket) : "");
            }
            catch { }
            try
            {
                var ext = new List<string>();
                // PF_AVX2 (40) and PF_AVX512F (41) exist from Windows 10 on.
                if (IsProcessorFeaturePresent(40)) ext.Add("AVX2");
                if (IsProcessorFeaturePresent(41)) ext.Add("AVX-512");
                // Instruction sets go in front of the virtualization text, joined by a dot
                // separator when both are present.
                if (ext.Count > 0) h.Features = string.Join(", ", ext) + (h.Features.Length > 0 ? " · " + h.Features : "");
            }
            catch { }
            // Each remaining probe has its own catch, so a missing WMI namespace or registry key
            // blanks only its own part.
            try { Gpu(h); } catch { }
            try { Memory(h); } catch { }
            try
            {
                foreach (var b in Wmi("SELECT Manufacturer, Product FROM Win32_BaseBoard").Take(1))
                    h.Board = (Str(b, "Manufacturer") + " " + Str(b, "Product")).Trim();
                foreach (var b in Wmi("SELECT SMBIOSBIOSVersion, ReleaseDate FROM Win32_BIOS").Take(1))
                {
                    // When ReleaseDate doesn't parse, Cim gives MinValue and the date part is left
                    // off the BIOS line.
                    DateTime d = Cim(Str(b, "ReleaseDate"));
                    h.Bios = "BIOS " + Str(b, "SMBIOSBIOSVersion") + (d > DateTime.MinValue ? L.F(" · de {0}", d.ToString("d", L.Culture)) : "");
                }
            }
            catch { }
            try
            {
                foreach (var o in Wmi("SELECT Caption, Version, LastBootUpTime FROM Win32_OperatingSystem").Take(1))
                {
                    h.Os = Str(o, "Caption").Replace("Microsoft ", "");
                    h.Boot = Cim(Str(o, "LastBootUpTime"));
                    // When the OS row exists but its boot time doesn't parse, Boot is set to now
                    // rather than left at DateTime.MinValue.
                    if (h.Boot == DateTime.MinValue) h.Boot = DateTime.Now;
                    h.OsDetail = L.F("versão {0} · ", Str(o, "Version")) + L.F("Boot em {0}", h.Boot.ToString("g", L.Culture));
                }
                foreach (var c in Wmi("SELECT PCSystemType FROM Win32_ComputerSystem").Take(1))
                    h.Laptop = Long(c, "PCSystemType") == 2;
            }
            catch { }
            if (h.Os.Length == 0) h.Os = Environment.OSVersion.VersionString;
            try { Battery(h); } catch { }
            try { Disks(h); } catch { }
            try
            {
                Screen s = Screen.PrimaryScreen;
                Display.Output o = Display.All().FirstOrDefault();
                // Size comes from Screen.PrimaryScreen and the rate from the first entry of
                // Display.All. The rate part is omitted when no display is listed or its rate
                // isn't positive.
                h.Display = s.Bounds.Width + " × " + s.Bounds.Height + (o != null && o.Hz > 0 ? L.F(" a {0} Hz", o.Hz) : "");
            }
            catch { }
            // A null description from PciLink.Describe is stored as an empty string.
            try { h.Pcie = PciLink.Describe(PciLink.For(h.Gpu), PciLink.PlatformGen(h.Board, h.Cpu)) ?? ""; } catch { }
            cached = h;
            return h;
        }

        // WMI datetime: "20240115000000.000000+000".
        static DateTime Cim(string s)
        {
            // Parses only the first 14 characters, in the yyyyMMddHHmmss pattern, as local time,
            // ignoring the fraction and the offset. Shorter or unparsable input gives
            // DateTime.MinValue, which the callers test for.
            DateTime d;
            return s.Length >= 14 && DateTime.TryParseExact(s.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out d)
                ? d : DateTime.MinValue;
        }

        static void Gpu(HwInfo h)
        {
            // A placa dedicada vem antes da integrada: a que tem mais memória no registro.
            var all = Wmi("SELECT Name, DriverVersion, DriverDate FROM Win32_VideoController")
                .Select(v => new { V = v, Vram = Vram(Str(v, "Name")) }).OrderByDescending(x => x.Vram).ToList();
            // With no controllers the GPU fields keep their defaults. Otherwise the one with the
            // most registry VRAM wins, and ties keep WMI order because OrderByDescending is
            // stable.
            if (all.Count == 0) return;
            var g = all[0];
            h.Gpu = Str(g.V, "Name");
            // Only a leading vendor word is removed from the short name.
            h.GpuShort = Regex.Replace(h.Gpu, @"^(NVIDIA|AMD|Intel\(R\))\s+", "", RegexOptions.IgnoreCase);
            string n = h.Gpu.ToLowerInvariant();
            // Vendor is found by lowercase substring checks, tried in this order, and is left
            // empty when none matches.
            h.GpuVendor = n.Contains("nvidia") || n.Contains("geforce") ? "nvidia" : n.Contains("amd") || n.Contains("radeon") ? "amd" : n.Contains("intel") ? "intel" : "";
            h.GpuDriverRaw = Str(g.V, "DriverVersion");
            h.GpuDriverDate = Cim(Str(g.V, "DriverDate"));
            h.Vram = g.Vram;
            h.GpuDetail = (h.Vram > 0 ? L.F("{0} de VRAM · ", Format.Size(h.Vram)) : "") + L.F("driver {0}", h.GpuDriverRaw);
        }

        // A memória de vídeo pelo registro: o AdapterRAM do WMI para em 4 GB.
        static long Vram(string name)
        {
            try
            {
                // Looks through every subkey of this Class key for a DriverDesc equal to the WMI
                // name, ignoring case. The first match that has a qwMemorySize value wins. A
                // missing key, no match or any error gives 0.
                using (var cls = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}"))
                {
                    if (cls == null) return 0;
                    foreach (var k in cls.GetSubKeyNames())
                        using (var key = cls.OpenSubKey(k))
                        {
                            if (key == null || !string.Equals(key.GetValue("DriverDesc") as string, name, StringComparison.OrdinalIgnoreCase)) continue;
                            object v = key.GetValue("HardwareInformation.qwMemorySize");
                            if (v != null) return Convert.ToInt64(v);
                        }
                }
            }
            catch { }
            return 0;
        }

        static void Memory(HwInfo h)
        {
            var m = new LiveCounters.MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(LiveCounters.MEMORYSTATUSEX)) };
            // Total comes from GlobalMemoryStatusEx. The sum of module capacities is used only
            // when that call didn't fill it.
            try { if (LiveCounters.GlobalMemoryStatusEx(ref m)) h.RamTotal = (long)m.ullTotalPhys; } catch { }
            foreach (var a in Wmi("SELECT MemoryDevices FROM Win32_PhysicalMemoryArray").Take(1)) h.RamSlots = (int)Long(a, "MemoryDevices");
            int i = 0;
            long sum = 0;
            foreach (var st in Wmi("SELECT Capacity, ConfiguredClockSpeed, SMBIOSMemoryType, Manufacturer, PartNumber FROM Win32_PhysicalMemory"))
            {
                i++;
                long cap = Long(st, "Capacity");
                sum += cap;
                // RamStick, RamMhz and RamKind end up describing the last module enumerated.
                // RamKind keeps its earlier value when the type code is none of the three mapped
                // here.
                h.RamStick = cap;
                h.RamMhz = (int)Long(st, "ConfiguredClockSpeed");
                long t = Long(st, "SMBIOSMemoryType");
                h.RamKind = t == 34 ? "DDR5" : t == 26 ? "DDR4" : t == 24 ? "DDR3" : h.RamKind;
                // Each module adds a pair to Sticks: a numbered label and a description of size,
                // kind, maker and part number.
                h.Sticks.Add(new[] { L.F("Pente {0}", i), (Format.Size(cap) + " " + h.RamKind + " · " + (Str(st, "Manufacturer") + " " + Str(st, "PartNumber")).Trim()).Trim() });
            }
            h.RamSticks = i;
            if (h.RamTotal == 0) h.RamTotal = sum;
            h.RamTitle = Format.Size(h.RamTotal) + (h.RamKind.Length > 0 ? " " + h.RamKind : "");
            h.RamDetail = (h.RamMhz > 0 ? h.RamMhz + " MHz" : "") + (i > 0 ? (h.RamMhz > 0 ? " · " : "") + L.P(i, "{0} pente", "{0} pentes") : "");
            // A single module on a board that reports more than one slot adds the one-channel
            // note.
            if (i == 1 && h.RamSlots > 1) h.RamDetail += " · " + L.T("um canal só");
        }

        static void Battery(HwInfo h)
        {
            long design = 0, full = 0;
            foreach (var b in Details.Query(@"root\wmi", "SELECT DesignedCapacity FROM BatteryStaticData").Take(1)) design = Long(b, "DesignedCapacity");
            foreach (var b in Details.Query(@"root\wmi", "SELECT FullChargedCapacity FROM BatteryFullChargedCapacity").Take(1)) full = Long(b, "FullChargedCapacity");
            // Both capacities come from root\wmi. If either is missing or zero, no battery is
            // recorded and Laptop is left as it was.
            if (design <= 0 || full <= 0) return;
            h.Laptop = true;
            // Health is full capacity over design capacity as a rounded percent capped at 100, so
            // 42000 against 50000 gives 84. The Wh text divides by 1000, so 42000 shows as 42.
            h.BatteryHealth = (int)Math.Min(100, Math.Round(100.0 * full / design));
            h.Battery = L.F("Saúde {0}% · segura {1} de {2} Wh", h.BatteryHealth, (full / 1000.0).ToString("0", L.Culture), (design / 1000.0).ToString("0", L.Culture));
        }

        static void Disks(HwInfo h)
        {
            var disks = Details.Query(@"root\Microsoft\Windows\Storage", "SELECT DeviceId, FriendlyName, MediaType, BusType, Size, HealthStatus FROM MSFT_PhysicalDisk");
            var counters = Details.Query(@"root\Microsoft\Windows\Storage", "SELECT DeviceId, Temperature, Wear FROM MSFT_StorageReliabilityCounter");
            foreach (var d in disks)
            {
                long media = Long(d, "MediaType"), bus = Long(d, "BusType"), health = Long(d, "HealthStatus");
                // A disk counts as SSD by media type 4 or bus type 17, and as HD by media type 3.
                // HasSsd and HasHdd accumulate across all disks.
                bool ssd = media == 4 || bus == 17;
                if (ssd) h.HasSsd = true; else if (media == 3) h.HasHdd = true;
                var info = new DiskInfo { Name = Str(d, "FriendlyName"), Healthy = health == 0 };
                string kind = bus == 17 ? "SSD NVMe" : ssd ? "SSD" : media == 3 ? "HD" : "";
                // HealthStatus 0 reads as good, 1 as a warning, and any other value as bad.
                string detail = (kind.Length > 0 ? kind + " · " : "") + Format.Size(Long(d, "Size")) + " · " + L.T(health == 0 ? "saúde boa" : health == 1 ? "saúde com aviso" : "saúde ruim");
                // Reliability counters are matched to the disk by DeviceId. A zero temperature or
                // wear value is left out.
                var c = counters.FirstOrDefault(x => Str(x, "DeviceId") == Str(d, "DeviceId"));
                if (c != null)
                {
                    long t = Long(c, "Temperature"), wear = Long(c, "Wear");
                    if (t > 0) info.Temperature = (int)t;
                    if (wear > 0) detail += L.F(" · {0}% de desgaste", wear);
                }
                info.Detail = detail;
                h.Disks.Add(info);
            }
        }
    }

    /// <summary>
    /// Live CPU, GPU and memory numbers for the meters and the tray: CPU load from the system
    /// times, clock from the performance counter, GPU load from the vendor sensors or else
    /// Windows' GPU counters, VRAM in use from those counters.
    /// </summary>
    internal sealed class LiveCounters : IDisposable
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MEMORYSTATUSEX
        {
            public uint dwLength, dwMemoryLoad;
            public ulong ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll")]
        public static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX m);
        [DllImport("kernel32.dll")]
        static extern bool GetSystemTimes(out long idle, out long kernel, out long user);

        readonly string gpu;
        /// <summary>
        /// A lastIdle of -1 means there is no earlier reading yet, so the first Cpu call returns 0.
        /// </summary>
        long lastIdle = -1, lastTotal;
        PerformanceCounter perf;
        // Windows' GPU counters: one per 3D engine instance (they come and go with processes)
        // and the dedicated memory in use of each adapter.
        readonly Dictionary<string, PerformanceCounter> engines = new Dictionary<string, PerformanceCounter>();
        readonly List<PerformanceCounter> vram = new List<PerformanceCounter>();

        /// <summary>
        /// Primes Cpu and Engines so the first Take already has an earlier reading to diff against.
        /// Counters that can't be created are left null or kept out of the lists.
        /// </summary>
        public LiveCounters(string gpu)
        {
            this.gpu = gpu ?? "";
            // perf reports percent of the base clock, which Take scales by the maxMhz it is given.
            try { perf = new PerformanceCounter("Processor Information", "% Processor Performance", "_Total"); } catch { perf = null; }
            try
            {
                // VRAM counters are created only here, so adapters that appear later get none.
                foreach (string n in new PerformanceCounterCategory("GPU Adapter Memory").GetInstanceNames())
                    vram.Add(new PerformanceCounter("GPU Adapter Memory", "Dedicated Usage", n));
            }
            catch { }
            Cpu();
            Engines();
        }

        // Carga da GPU pelos contadores do Windows: a soma dos processos em cada motor 3D, o
        // motor mais ocupado. Instâncias novas ganham contador e as que sumiram saem; as que
        // ficam guardam a leitura anterior, que a taxa precisa.
        float Engines()
        {
            var load = new Dictionary<string, float>();
            try
            {
                // Only instances whose names end in engtype_3D are read.
                var names = new HashSet<string>(new PerformanceCounterCategory("GPU Engine").GetInstanceNames().Where(n => n.EndsWith("engtype_3D")));
                foreach (string n in engines.Keys.Where(n => !names.Contains(n)).ToList())
                {
                    engines[n].Dispose();
                    engines.Remove(n);
                }
                foreach (string n in names)
                {
                    PerformanceCounter c;
                    // A counter created here has no earlier sample, so its first NextValue gives
                    // 0. A process that just appeared adds nothing until the next call.
                    if (!engines.TryGetValue(n, out c)) engines[n] = c = new PerformanceCounter("GPU Engine", "Utilization Percentage", n);
                    // pid_1234_luid_0x…_phys_0_eng_0_engtype_3D: o motor é o que vem depois do processo.
                    string engine = n.Substring(Math.Max(0, n.IndexOf("_luid_")));
                    float v;
                    load.TryGetValue(engine, out v);
                    try { load[engine] = v + c.NextValue(); } catch { }
                }
            }
            catch { }
            // Returns the busiest engine's total, capped at 100: two processes at 30 and 25 on one
            // engine give 55.
            return load.Count == 0 ? 0 : Math.Min(100, load.Values.Max());
        }

        // Carga da CPU entre duas leituras, pela diferença dos tempos do sistema.
        float Cpu()
        {
            try
            {
                long idle, kernel, user;
                if (!GetSystemTimes(out idle, out kernel, out user)) return 0;
                long total = kernel + user;
                float pct = 0;
                if (lastIdle >= 0 && total > lastTotal)
                    pct = (float)Math.Max(0, Math.Min(100, 100.0 * (1 - (double)(idle - lastIdle) / (total - lastTotal))));
                lastIdle = idle;
                lastTotal = total;
                return pct;
            }
            catch { return 0; }
        }

        public Sample Take(int maxMhz)
        {
            var s = new Sample { Cpu = Cpu() };
            // Scales the base clock by the counter's percent, so 3600 MHz at 110% gives 3.96 GHz.
            try { if (perf != null && maxMhz > 0) s.CpuGhz = maxMhz * perf.NextValue() / 100f / 1000f; } catch { }
            try
            {
                var m = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX)) };
                if (GlobalMemoryStatusEx(ref m))
                {
                    s.Ram = m.dwMemoryLoad;
                    s.RamTotal = (long)m.ullTotalPhys;
                    s.RamUsed = (long)(m.ullTotalPhys - m.ullAvailPhys);
                }
            }
            catch { }
            // Os sensores da placa valem mais; sem eles, a carga vem dos contadores do Windows.
            s.Gpu = Engines();
            try
            {
                // Engines still runs on every sample, so its counters always hold a recent
                // previous reading. A negative sensor Load is ignored and the counter value stays.
                GpuReading r = GpuSensors.Read(gpu);
                if (r != null && r.Load >= 0) s.Gpu = r.Load;
            }
            catch { }
            // VramUsed is the largest raw dedicated usage of any single adapter, not the sum
            // across adapters.
            foreach (PerformanceCounter c in vram)
                try { s.VramUsed = Math.Max(s.VramUsed, c.RawValue); } catch { }
            return s;
        }

        public void Dispose()
        {
            // Every counter is disposed with failures ignored, then the collections are emptied so
            // nothing is disposed twice.
            try { if (perf != null) perf.Dispose(); } catch { }
            perf = null;
            foreach (PerformanceCounter c in engines.Values.Concat(vram))
                try { c.Dispose(); } catch { }
            engines.Clear();
            vram.Clear();
        }
    }
}
