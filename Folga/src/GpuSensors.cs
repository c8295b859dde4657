/*
 * Reads live GPU telemetry into a GpuReading, choosing NVIDIA's NVML or AMD's ADL 2 by a substring
 * test on the adapter name. Each library is set up lazily by a one-shot probe (NvReady, AdlReady),
 * and its outcome, success or failure, is cached in static fields and never retried. Read and
 * AdlRaw take the gate lock and then call Locked variants, which assume the lock is held and share
 * the cached context, adapter index and device handle. Failures yield an empty or partly filled
 * result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Folga {
    // Direct GPU telemetry: AMD over the ADL 2 driver API (raw PMLog block),
    // NVIDIA over NVML. A missing driver surfaces as a caught exception.
    internal static class GpuSensors {
        /// <summary>
        /// Signature of the allocation callback that ADL2_Main_Control_Create receives; alloc
        /// supplies it, backed by Marshal.AllocHGlobal.
        /// </summary>
        private delegate IntPtr AdlAlloc(int size);

        /// <summary>
        /// Number of 8-byte sensor records in the PMLog buffer; AdlRawLocked sizes that buffer as 4
        /// + 256 * 8 = 2052 bytes.
        /// </summary>
        private const int MaxSensors = 256;
        /// <summary>
        /// Held in a static field so the delegate stays reachable for as long as native code may
        /// call it; a delegate collected by the GC would leave ADL holding a dangling function
        /// pointer.
        /// </summary>
        private static readonly AdlAlloc alloc = size => Marshal.AllocHGlobal(size);

        // ---------------- AMD (ADL 2) ----------------

        [DllImport("atiadlxx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADL2_Main_Control_Create(AdlAlloc callback, int connectedOnly, out IntPtr context);

        [DllImport("atiadlxx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADL2_Adapter_NumberOfAdapters_Get(IntPtr context, out int count);

        [DllImport("atiadlxx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADL2_Adapter_AdapterInfo_Get(IntPtr context, IntPtr info, int size);

        [DllImport("atiadlxx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADL2_Adapter_Active_Get(IntPtr context, int adapter, out int active);

        [DllImport("atiadlxx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ADL2_New_QueryPMLogData_Get(IntPtr context, int adapter, IntPtr output);

        /// <summary>
        /// adlTried limits AdlReady to one probe; adl is the context it creates and adlAdapter the
        /// chosen adapter index, -1 while none has been found.
        /// </summary>
        private static bool adlTried;
        private static IntPtr adl = IntPtr.Zero;
        private static int adlAdapter = -1;

        // Serializes all NVML/ADL access.
        private static readonly object gate = new object();

        /// <summary>
        /// Pack = 1 with fixed-length ByValTStr fields defines the unmanaged layout, and
        /// Marshal.SizeOf of this struct is the stride used to walk the array ADL fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        private struct AdapterInfo {
            public int iSize;
            public int iAdapterIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strUDID;
            public int iBusNumber;
            public int iDeviceNumber;
            public int iFunctionNumber;
            public int iVendorID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strAdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strDisplayName;
            public int iPresent;
            public int iExist;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strDriverPath;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strDriverPathExt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strPNPString;
            public int iOSDisplayIndex;
        }

        /// <summary>
        /// Returns whether an active adapter was found. The flag is set before the first native
        /// call, so a non-zero status, zero adapters or a thrown exception is remembered, and later
        /// calls return the cached answer at once. The first adapter with vendor ID 1002 that ADL
        /// reports as active wins; if none matches, adlAdapter stays -1.
        /// </summary>
        private static bool AdlReady() {
            if (adlTried)
                return adlAdapter >= 0;
            adlTried = true;
            try {
                if (ADL2_Main_Control_Create(alloc, 1, out adl) != 0)
                    return false;
                int n;
                if (ADL2_Adapter_NumberOfAdapters_Get(adl, out n) != 0 || n <= 0)
                    return false;
                int size = Marshal.SizeOf(typeof(AdapterInfo));
                // One contiguous buffer for n structs, e.g. n = 3 gives 3 * SizeOf(AdapterInfo)
                // bytes, freed in the finally whether or not the query succeeds.
                IntPtr buf = Marshal.AllocHGlobal(size * n);
                try {
                    if (ADL2_Adapter_AdapterInfo_Get(adl, buf, size * n) != 0)
                        return false;
                    for (int i = 0; i < n; i++) {
                        // Record i starts i * size bytes into the buffer; doing the arithmetic on
                        // ToInt64 keeps addresses intact in a 64-bit process.
                        AdapterInfo a = (AdapterInfo)Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + i * size), typeof(AdapterInfo));
                        int active;
                        if (a.iVendorID == 1002 && ADL2_Adapter_Active_Get(adl, a.iAdapterIndex, out active) == 0 && active != 0) {
                            adlAdapter = a.iAdapterIndex;
                            break;
                        }
                    }
                } finally {
                    Marshal.FreeHGlobal(buf);
                }
            } catch {
                adlAdapter = -1;
            }
            return adlAdapter >= 0;
        }

        // Raw 8-byte record per sensor after a 4-byte size header: {supported, value}.
        public static Dictionary<int, int> AdlRaw() {
            // Takes gate so outside callers get the same serialized access as Read; the map holds
            // one entry per supported sensor index.
            lock (gate) {
                return AdlRawLocked();
            }
        }

        /// <summary>
        /// Caller must hold gate; ReadLocked calls this directly because it already holds the lock.
        /// Returns an empty map when ADL is unavailable, the query returns non-zero or an exception
        /// occurs.
        /// </summary>
        private static Dictionary<int, int> AdlRawLocked() {
            Dictionary<int, int> raw = new Dictionary<int, int>();
            if (AdlReady() == false)
                return raw;
            const int size = 4 + MaxSensors * 8;
            IntPtr buf = Marshal.AllocHGlobal(size);
            try {
                // Zeroes every 4-byte word so any slot the call leaves untouched reads as
                // supported = 0.
                for (int i = 0; i < size; i += 4)
                    Marshal.WriteInt32(buf, i, 0);
                // The leading int carries the total buffer size, 2052.
                Marshal.WriteInt32(buf, 0, size);
                if (ADL2_New_QueryPMLogData_Get(adl, adlAdapter, buf) != 0)
                    return raw;
                // Record i sits at offset 4 + 8i: for i = 8 the supported flag is read at byte 68
                // and the value at byte 72. Only records with a non-zero flag enter the map.
                for (int i = 0; i < MaxSensors; i++) {
                    int supported = Marshal.ReadInt32(buf, 4 + i * 8);
                    int value = Marshal.ReadInt32(buf, 8 + i * 8);
                    if (supported != 0)
                        raw[i] = value;
                }
            } catch {
            } finally {
                Marshal.FreeHGlobal(buf);
            }
            return raw;
        }

        /// <summary>
        /// Each NVML call returns 0 on success, the only status ReadLocked accepts as a valid
        /// reading.
        /// </summary>
        [DllImport("nvml.dll", EntryPoint = "nvmlInit_v2")]
        private static extern int NvmlInit();

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetHandleByIndex_v2")]
        private static extern int NvmlDevice(uint index, out IntPtr device);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetTemperature")]
        private static extern int NvmlTemp(IntPtr device, int sensor, out uint value);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetFanSpeed")]
        private static extern int NvmlFan(IntPtr device, out uint percent);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetClockInfo")]
        private static extern int NvmlClock(IntPtr device, int type, out uint mhz);

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetPowerUsage")]
        private static extern int NvmlPower(IntPtr device, out uint milliwatts);

        /// <summary>
        /// Two unsigned percentages filled by NVML; only gpu is read, as the Load value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NvmlUtil {
            public uint gpu;
            public uint memory;
        }

        [DllImport("nvml.dll", EntryPoint = "nvmlDeviceGetUtilizationRates")]
        private static extern int NvmlUtilization(IntPtr device, out NvmlUtil util);

        /// <summary>
        /// nvTried limits NvReady to one probe; nvDevice is the handle of device index 0,
        /// IntPtr.Zero when unavailable.
        /// </summary>
        private static bool nvTried;
        private static IntPtr nvDevice = IntPtr.Zero;

        /// <summary>
        /// Initializes NVML and looks up device 0 only; a failed init or lookup leaves nvDevice
        /// zero, and since nvTried is already set the attempt is not repeated.
        /// </summary>
        private static bool NvReady() {
            if (nvTried)
                return nvDevice != IntPtr.Zero;
            nvTried = true;
            try {
                if (NvmlInit() == 0)
                    NvmlDevice(0, out nvDevice);
            } catch {
                nvDevice = IntPtr.Zero;
            }
            return nvDevice != IntPtr.Zero;
        }

        // ---------------- Public entry ----------------

        public static GpuReading Read(string gpuName) {
            // Shares gate with AdlRaw so the lazy probes and cached handles are never used by two
            // threads at once.
            lock (gate) {
                return ReadLocked(gpuName);
            }
        }

        /// <summary>
        /// Any exception, including a null gpuName failing at IndexOf, is swallowed and the reading
        /// built so far is returned.
        /// </summary>
        private static GpuReading ReadLocked(string gpuName) {
            GpuReading gr = new GpuReading();
            try {
                // A case-insensitive match on either word selects NVML; every other name goes to
                // the ADL path.
                bool nvidia = gpuName.IndexOf("NVIDIA", StringComparison.OrdinalIgnoreCase) >= 0
                    || gpuName.IndexOf("GeForce", StringComparison.OrdinalIgnoreCase) >= 0;
                if (nvidia) {
                    if (NvReady() == false)
                        return gr;
                    uint v;
                    // Each metric is set only when its own call returns 0, so one failing query
                    // does not stop the others.
                    if (NvmlTemp(nvDevice, 0, out v) == 0)
                        gr.Temp = (int)v;
                    if (NvmlFan(nvDevice, out v) == 0)
                        gr.FanPercent = (int)v;
                    if (NvmlClock(nvDevice, 0, out v) == 0)
                        gr.CoreMhz = (int)v;
                    if (NvmlClock(nvDevice, 2, out v) == 0)
                        gr.MemMhz = (int)v;
                    // Milliwatts to watts by integer division, truncating: 215750 becomes 215.
                    if (NvmlPower(nvDevice, out v) == 0)
                        gr.PowerW = (int)(v / 1000);
                    NvmlUtil u;
                    if (NvmlUtilization(nvDevice, out u) == 0)
                        gr.Load = (int)u.gpu;
                } else {
                    Dictionary<int, int> raw = AdlRawLocked();
                    if (raw.Count == 0)
                        return gr;
                    // Yields -1 for any index the driver did not mark supported, so the AMD path
                    // stores -1 for each missing metric.
                    Func<int, int> g = i => { int v; return raw.TryGetValue(i, out v) ? v : -1; };
                    gr.CoreMhz = g(1);
                    gr.MemMhz = g(2);
                    gr.Temp = g(8);
                    gr.Hotspot = g(27);
                    gr.MemTemp = g(9);
                    gr.FanRpm = g(14);
                    gr.FanPercent = g(15);
                    // Index 52 is used when positive, otherwise 23; if 52 is absent g returns -1
                    // and index 23 is taken, which may itself be -1.
                    gr.PowerW = g(52) > 0 ? g(52) : g(23);
                    gr.Load = g(19);
                    gr.MilliVolts = g(21);
                }
            } catch {
            }
            return gr;
        }
    }
}
