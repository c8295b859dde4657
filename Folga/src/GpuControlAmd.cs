/*
 * Reads and changes AMD graphics card tuning through the driver's ADLX library by calling
 * interface pointers through their slot tables. Read, Apply and ResetFactory each take the static
 * gate lock and open a Session. The Session starts ADLX once per process, picks one GPU, gets the
 * tuning services, and releases every pointer it collected when disposed. Read fills a GpuState
 * from range, value and default triples for each knob. Apply only touches values the caller set
 * and gathers the driver's refusals into one message. The integer passed to Slot is a position in
 * an interface's table, as listed in the constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Folga {
    // Ajuste da placa pelo driver (AMD Software: Adrenalin), ADLX.
    sealed class GpuControlAmd : IGpuBackend {

        /// <summary>
        /// Pointers for one operation. Sys comes from the process-wide static, while Gpu and Tuning
        /// belong to this session. A non-null Error means the fields after the failing step were
        /// left unset.
        /// </summary>
        sealed class Session : IDisposable {
            public IntPtr Sys;
            public IntPtr Gpu;
            public IntPtr Tuning;
            public string Error;
            /// <summary>
            /// Every pointer added here gets exactly one Release call in Dispose, in the reverse of
            /// the order it was added.
            /// </summary>
            readonly List<IntPtr> owned = new List<IntPtr>();
            /// <summary>
            /// Shared by all sessions. The process-exit handler sets it back to zero, so an Open
            /// after termination reports an error.
            /// </summary>
            static IntPtr sys;
            static string initError;
            /// <summary>
            /// Set before any attempt, so a failed start is permanent for the process and is never
            /// retried, even after the driver changes.
            /// </summary>
            static bool initTried;

            /// <summary>
            /// Loads the DLL that matches the process bitness, resolves three exports, asks for the
            /// full version and passes it to the initialize call. It has no lock of its own; the
            /// shown callers reach it through Open inside lock(gate).
            /// </summary>
            static void InitOnce() {
                if (initTried) return;
                initTried = true;
                IntPtr dll = LoadLibrary(Environment.Is64BitProcess ? "amdadlx64.dll" : "amdadlx32.dll");
                if (dll == IntPtr.Zero) {
                    initError = L.T("O driver da AMD não tem o ADLX (atualize o AMD Software).");
                    return;
                }
                var version = Export<VersionFn>(dll, "ADLXQueryFullVersion");
                var init = Export<InitFn>(dll, "ADLXInitialize");
                var term = Export<TermFn>(dll, "ADLXTerminate");
                ulong ver;
                // The || short-circuits, so version is only called once all three exports were
                // found.
                if (version == null || init == null || term == null || version(out ver) != 0) {
                    initError = L.T("O ADLX do driver não respondeu.");
                    return;
                }
                int r = init(ver, out sys);
                if (r != 0) {
                    initError = L.T("O ADLX não iniciou: ") + Code(r); sys = IntPtr.Zero;
                    return;
                }
                // Terminate is registered only after a successful start. It takes the same gate,
                // so it cannot run in the middle of a Read or Apply.
                AppDomain.CurrentDomain.ProcessExit += delegate {
                    lock (gate) { try { term(); } catch { } sys = IntPtr.Zero; }
                };
            }

            /// <summary>
            /// Never returns null. On failure it returns a session with Error set, and the pointers
            /// already taken stay in owned so Dispose still releases them. Slot 1 of the system
            /// gives the GPU list and slot 8 gives the tuning services.
            /// </summary>
            public static Session Open() {
                var s = new Session();
                InitOnce();
                if (sys == IntPtr.Zero) { s.Error = initError ?? L.T("O ADLX do driver não respondeu."); return s; }
                s.Sys = sys;

                IntPtr raw;
                if (Slot<FnP>(s.Sys, 1)(s.Sys, out raw) != 0) { s.Error = L.T("O driver não listou a placa."); return s; }
                s.owned.Add(raw);
                // The chosen GPU is kept, and the list pointer itself is also released at dispose.
                s.Gpu = Pick(raw);
                if (s.Gpu == IntPtr.Zero) { s.Error = L.T("O driver não listou a placa."); return s; }
                s.owned.Add(s.Gpu);

                if (Slot<FnP>(s.Sys, 8)(s.Sys, out s.Tuning) != 0) { s.Error = L.T("Essa placa não tem ajustes pelo driver."); return s; }
                s.owned.Add(s.Tuning);
                return s;
            }

            /// <summary>
            /// Scores each GPU: +1 if it reports itself external, +2 if its name matches the
            /// hardware GPU string, so a name match beats the external flag. Because the comparison
            /// is a strict &gt;, ties keep the earlier entry. For example, a matching integrated
            /// card scores 2 and a non-matching external card scores 1, so the integrated card
            /// wins. At most 16 entries are examined. GPUs that were not chosen are released at
            /// once, and the result is Zero if none could be fetched.
            /// </summary>
            static IntPtr Pick(IntPtr gpus) {
                uint n = Slot<FnSize>(gpus, 3)(gpus);
                string hw = "";
                // If the hardware lookup fails, hw stays empty and only the external flag counts.
                try { hw = (Hardware.Get().Gpu ?? "").Trim(); } catch { }
                List<IntPtr> keep = new List<IntPtr>();
                IntPtr best = IntPtr.Zero;
                int bestScore = -1;
                for (uint i = 0; i < n && i < 16; i++) {
                    IntPtr g;
                    if (Slot<FnAt>(gpus, 11)(gpus, i, out g) != 0 || g == IntPtr.Zero) continue;
                    keep.Add(g);
                    bool external;
                    int score = (Slot<FnB>(g, 6)(g, out external) == 0 && external) ? 1 : 0;
                    IntPtr np;
                    string nm = (Slot<FnP>(g, 7)(g, out np) == 0) ? (Marshal.PtrToStringAnsi(np) ?? "").Trim() : "";
                    // Matches a substring in either direction, so "AMD Radeon RX 7600" and "Radeon
                    // RX 7600" match each other. An empty name on either side skips the match.
                    if (hw.Length > 0 && nm.Length > 0 &&
                        (hw.IndexOf(nm, StringComparison.OrdinalIgnoreCase) >= 0 ||
                         nm.IndexOf(hw, StringComparison.OrdinalIgnoreCase) >= 0))
                        score += 2;
                    if (score > bestScore) { best = g; bestScore = score; }
                }
                foreach (IntPtr g in keep) if (g != best) { try { Slot<FnRelease>(g, 1)(g); } catch { } }
                return best;
            }

            /// <summary>
            /// Returns the same pointer so calls can be chained. Zero is not recorded.
            /// </summary>
            public IntPtr Own(IntPtr p) { if (p != IntPtr.Zero) owned.Add(p); return p; }

            /// <summary>
            /// Slot 2 queries another interface by its name string. The new pointer is owned, and
            /// the original pointer is not released here.
            /// </summary>
            public IntPtr QI(IntPtr o, string iid) {
                if (o == IntPtr.Zero) return IntPtr.Zero;
                IntPtr p;
                if (Slot<FnQI>(o, 2)(o, iid, out p) != 0) return IntPtr.Zero;
                return Own(p);
            }

            /// <summary>
            /// Fetches the tuning object for the selected GPU from a tuning-services slot, then
            /// queries the named interface. Both the base object and the queried pointer are
            /// released at dispose.
            /// </summary>
            public IntPtr Tool(int slot, string iid) {
                IntPtr t;
                if (Slot<FnGP>(Tuning, slot)(Tuning, Gpu, out t) != 0) return IntPtr.Zero;
                Own(t);
                return QI(t, iid);
            }

            /// <summary>
            /// Returns false both when the call fails and when it reports no support.
            /// </summary>
            public bool Supports(int slot) {
                bool b;
                return Slot<FnGB>(Tuning, slot)(Tuning, Gpu, out b) == 0 && b;
            }

            public void Dispose() {
                // Walking backwards releases derived objects before the objects they came from. A
                // throw on one release does not stop the others.
                for (int i = owned.Count - 1; i >= 0; i--) { try { Slot<FnRelease>(owned[i], 1)(owned[i]); } catch { } }
                owned.Clear();
            }
        }

        // ---- interfaces IADLX: antes de cada ponteiro, o endereço da tabela de slots
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnAt(IntPtr self, uint i, out IntPtr p);
        /// <summary>
        /// Interface methods use StdCall and return an ADLX result code. bool outputs are
        /// marshalled as one byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnB(IntPtr self, [MarshalAs(UnmanagedType.U1)] out bool b);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnG(IntPtr self, IntPtr gpu);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnGB(IntPtr self, IntPtr gpu, [MarshalAs(UnmanagedType.U1)] out bool b);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnGP(IntPtr self, IntPtr gpu, out IntPtr p);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnI(IntPtr self, out int v);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnP(IntPtr self, out IntPtr p);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnQI(IntPtr self, [MarshalAs(UnmanagedType.LPWStr)] string iid, out IntPtr p);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnR(IntPtr self, out IntRange r);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnRR(IntPtr self, out IntRange a, out IntRange b);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnRelease(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnSetB(IntPtr self, [MarshalAs(UnmanagedType.U1)] bool v);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnSetI(IntPtr self, int v);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnSetP(IntPtr self, IntPtr list);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate uint FnSize(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int FnValid(IntPtr self, IntPtr list, out int errorIndex);
        /// <summary>
        /// Matches the three consecutive ints that the range slots fill: Min, Max, Step.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] struct IntRange { public int Min; public int Max; public int Step; }
        /// <summary>
        /// The three library exports use Cdecl, unlike the interface methods.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int InitFn(ulong version, out IntPtr system);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int TermFn();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int VersionFn(out ulong version);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr LoadLibrary(string name);
        [DllImport("kernel32", CharSet = CharSet.Ansi)]
        static extern IntPtr GetProcAddress(IntPtr module, string name);
        /// <summary>
        /// Indexed by ADLX result code for messages. Timings is indexed by the value read from the
        /// VRAM timing slot.
        /// </summary>
        static readonly string[] Results = { "OK", "ALREADY_ENABLED", "ALREADY_INITIALIZED", "FAIL", "INVALID_ARGS", "BAD_VER", "UNKNOWN_INTERFACE", "TERMINATED", "ADL_INIT_ERROR", "NOT_FOUND", "INVALID_OBJECT", "ORPHAN_OBJECTS", "NOT_SUPPORTED", "PENDING_OPERATION", "GPU_INACTIVE", "GPU_IN_USE", "TIMEOUT_OPERATION", "NOT_ACTIVE", "RESET_NEEDED" };
        static readonly string[] Timings = { "DEFAULT", "FAST_TIMING", "FAST_TIMING_LEVEL_2", "AUTOMATIC", "MEMORYTIMING_LEVEL_1", "MEMORYTIMING_LEVEL_2" };

        // ADLXGPUTuningServices1 — métodos IADLXInterface primeiro
        const int TsIsAtFactory = 4, TsReset = 5, TsSupGfx = 8, TsSupFan = 10, TsSupPower = 11, TsGfx = 14, TsVram = 15, TsFan = 16, TsPower = 17, Ts1Sam = 18;
        // IADLXManualGraphicsTuning2_1
        const int GxMinRange = 3, GxMin = 4, GxMaxRange = 6, GxMax = 7, GxSetMax = 8, GxVoltRange = 9, GxVolt = 10, GxSetVolt = 11, GxMinDef = 12, GxMaxDef = 13, GxVoltDef = 14;
        // IADLXManualPowerTuning1
        const int PwRange = 3, PwGet = 4, PwSet = 5, PwTdcSup = 6, PwTdcRange = 7, PwTdc = 8, PwDef = 10, PwTdcDef = 11;
        // IADLXManualFanTuning1
        const int FnRanges = 3, FnStates = 4, FnIsValid = 6, FnSetStates = 7, FnZeroSup = 8, FnZero = 9, FnSetZero = 10, FnDefStates = 23, FnZeroDef = 27;
        /// <summary>
        /// ListSize and ListAt are slots on a fan-state list. The St constants are slots on a
        /// single point of the fan curve.
        /// </summary>
        const int ListSize = 3, ListAt = 11, StGetSpeed = 3, StSetSpeed = 4, StGetTemp = 5, StSetTemp = 6;
        // IADLXManualVRAMTuning2_1
        const int VrTimingSup = 3, VrTiming = 5, VrMaxRange = 7, VrMax = 8, VrMaxDef = 10;
        /// <summary>
        /// Slots on the object returned by Ts1Sam.
        /// </summary>
        const int SamSup = 3, SamOn = 4;

        /// <summary>
        /// Serializes all ADLX use, including termination at process exit.
        /// </summary>
        static readonly object gate = new object();

        // ---- sessão: um ADLX por processo (o DLL pertence ao driver e
        // não se descarrega), um Release por ponteiro acessado
        static string Code(int r) { return r >= 0 && r < Results.Length ? "ADLX_" + Results[r] : "ADLX " + r; }
        /// <summary>
        /// Accepts codes 0 to 2, which Results names OK, ALREADY_ENABLED and ALREADY_INITIALIZED,
        /// so setting a value that is already in place counts as success. Read-side calls compare
        /// with 0 strictly.
        /// </summary>
        static bool Ok(int r) { return r >= 0 && r <= 2; }

        /// <summary>
        /// Reads the table address from the object's first word, then the entry at index times
        /// pointer size. On 64-bit, index 7 reads offset 56. The index must fit the layout of the
        /// interface the pointer actually is.
        /// </summary>
        static T Slot<T>(IntPtr obj, int index) where T : class {
            IntPtr vt = Marshal.ReadIntPtr(obj);
            return Marshal.GetDelegateForFunctionPointer(Marshal.ReadIntPtr(vt, index * IntPtr.Size), typeof(T)) as T;
        }

        /// <summary>
        /// Returns null when the module does not export the name.
        /// </summary>
        static T Export<T>(IntPtr module, string name) where T : class {
            IntPtr p = GetProcAddress(module, name);
            return p == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(p, typeof(T)) as T;
        }

        /// <summary>
        /// Only checks that the 64-bit library exists under System32, without loading it. Any
        /// exception gives false.
        /// </summary>
        public static bool Present {
            get {
                try { return File.Exists(Environment.ExpandEnvironmentVariables("%WINDIR%\\System32\\amdadlx64.dll")); }
                catch { return false; }
            }
        }

        public string Vendor { get { return "amd"; } }

        /// <summary>
        /// Sensor readings come from GpuSensors, not from ADLX.
        /// </summary>
        public GpuReading Sensors(string gpu) { return GpuSensors.Read(gpu); }

        /// <summary>
        /// Gives fallback on a non-zero result. Callers pass -1 where valid values are never
        /// negative.
        /// </summary>
        static int I(IntPtr o, int slot, int fallback) {
            int v;
            return Slot<FnI>(o, slot)(o, out v) == 0 ? v : fallback;
        }

        /// <summary>
        /// A failed call and a false value both give false.
        /// </summary>
        static bool B(IntPtr o, int slot) {
            bool v;
            return Slot<FnB>(o, slot)(o, out v) == 0 && v;
        }

        /// <summary>
        /// All three calls must succeed, otherwise k is left untouched and false is returned. Step
        /// is raised to at least 1. Supported needs a non-empty range that contains the default:
        /// 500..3000 with default 2500 passes, 0..0 does not. The current value is not checked
        /// against the range.
        /// </summary>
        static bool Knob(GpuKnob k, IntPtr o, int range, int value, int def) {
            IntRange r;
            int v, d;
            if (Slot<FnR>(o, range)(o, out r) != 0
                || Slot<FnI>(o, value)(o, out v) != 0
                || Slot<FnI>(o, def)(o, out d) != 0) return false;
            k.Min = r.Min; k.Max = r.Max; k.Step = Math.Max(1, r.Step);
            k.Value = v; k.Default = d;
            k.Supported = r.Max > r.Min && d >= r.Min && d <= r.Max;
            return k.Supported;
        }

        /// <summary>
        /// Copies a fan-state list into parallel temperature and speed arrays, accepting 1 to 16
        /// points. Each point is released right away in finally instead of being owned. A -1 from a
        /// failed read rejects the whole curve, and the arrays may then be partly filled.
        /// </summary>
        static bool Curve(IntPtr list, out int[] temps, out int[] speeds) {
            temps = speeds = new int[0];
            if (list == IntPtr.Zero) return false;
            uint n = Slot<FnSize>(list, ListSize)(list);
            if (n == 0 || n > 16) return false;
            temps = new int[n]; speeds = new int[n];
            for (uint i = 0; i < n; i++) {
                IntPtr st;
                if (Slot<FnAt>(list, ListAt)(list, i, out st) != 0) return false;
                try {
                    temps[i] = I(st, StGetTemp, -1);
                    speeds[i] = I(st, StGetSpeed, -1);
                } finally { Slot<FnRelease>(st, 1)(st); }
                if (temps[i] < 0 || speeds[i] < 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Collects names, driver info and every readable knob into a new GpuState. A session error
        /// returns a state holding only Why.
        /// </summary>
        public GpuState Read() {
            lock (gate) {
                using (var s = Session.Open()) {
                    var state = new GpuState();
                    if (s.Error != null) { state.Why = s.Error; return state; }
                    IntPtr p;
                    // Slot 7 of the GPU gives its name, the same slot Pick uses.
                    if (Slot<FnP>(s.Gpu, 7)(s.Gpu, out p) == 0) state.Name = Marshal.PtrToStringAnsi(p) ?? "";
                    IntPtr d = s.QI(s.Gpu, "IADLXGPU2");
                    if (d != IntPtr.Zero) {
                        if (Slot<FnP>(d, 22)(d, out p) == 0) state.Product = Marshal.PtrToStringAnsi(p) ?? "";
                        if (Slot<FnP>(d, 31)(d, out p) == 0) state.Driver = Marshal.PtrToStringAnsi(p) ?? "";
                        // Takes the board power from the product string. A word like "150W" gives
                        // 150, and only two- or three-digit numbers with word boundaries on both
                        // sides match.
                        var m = Regex.Match(state.Product, @"\b(\d{2,3})W\b");
                        if (m.Success) state.BoardWatts = int.Parse(m.Groups[1].Value);
                    }
                    bool atFactory;
                    // Counts as at factory when the call fails, as well as when the driver says
                    // so.
                    state.AtFactory = Slot<FnGB>(s.Tuning, TsIsAtFactory)(s.Tuning, s.Gpu, out atFactory) != 0 || atFactory;

                    if (s.Supports(TsSupGfx)) {
                        IntPtr gfx = s.Tool(TsGfx, "IADLXManualGraphicsTuning2_1");
                        if (gfx != IntPtr.Zero) {
                            Knob(state.MaxClock, gfx, GxMaxRange, GxMax, GxMaxDef);
                            Knob(state.MinClock, gfx, GxMinRange, GxMin, GxMinDef);
                            Knob(state.Voltage, gfx, GxVoltRange, GxVolt, GxVoltDef);
                        }
                    }

                    // VRAM tuning is not gated by a Supports check, only by Tool succeeding.
                    IntPtr vram = s.Tool(TsVram, "IADLXManualVRAMTuning2_1");
                    if (vram != IntPtr.Zero) {
                        Knob(state.VramMax, vram, VrMaxRange, VrMax, VrMaxDef);
                        state.MemTimingSupported = B(vram, VrTimingSup);
                        int t = I(vram, VrTiming, -1);
                        state.MemTiming = (t >= 0 && t < Timings.Length) ? Timings[t] : "";
                    }

                    if (s.Supports(TsSupFan)) {
                        IntPtr fan = s.Tool(TsFan, "IADLXManualFanTuning1");
                        if (fan != IntPtr.Zero) {
                            IntRange tr, sr;
                            // The ranges slot fills the speed range first, then the temperature
                            // range.
                            if (Slot<FnRR>(fan, FnRanges)(fan, out sr, out tr) == 0
                                && Slot<FnP>(fan, FnStates)(fan, out p) == 0) {
                                s.Own(p);
                                IntPtr dp;
                                if (Slot<FnP>(fan, FnDefStates)(fan, out dp) == 0) {
                                    s.Own(dp);
                                    state.FanSpeedMin = sr.Min; state.FanSpeedMax = sr.Max;
                                    state.FanTempMin = tr.Min; state.FanTempMax = tr.Max;
                                    // Needs both the current and default curves, equal point
                                    // counts, and non-empty speed and temperature ranges.
                                    state.FanSupported =
                                        Curve(p, out state.FanTemps, out state.FanSpeeds)
                                        && Curve(dp, out state.FanTempsDefault, out state.FanSpeedsDefault)
                                        && state.FanTemps.Length == state.FanTempsDefault.Length
                                        && sr.Max > sr.Min && tr.Max > tr.Min;
                                }
                            }
                            state.ZeroRpmSupported = B(fan, FnZeroSup);
                            if (state.ZeroRpmSupported) {
                                // zeroDef starts true. If reading the current state fails, &&
                                // skips the default read, zeroDef stays true and support is turned
                                // off.
                                bool zero, zeroDef = true;
                                state.ZeroRpmSupported = Slot<FnB>(fan, FnZero)(fan, out zero) == 0
                                    && Slot<FnB>(fan, FnZeroDef)(fan, out zeroDef) == 0;
                                state.ZeroRpm = zero; state.ZeroRpmDefault = zeroDef;
                            }
                        }
                    }

                    if (s.Supports(TsSupPower)) {
                        IntPtr pw = s.Tool(TsPower, "IADLXManualPowerTuning1");
                        if (pw != IntPtr.Zero) {
                            Knob(state.Power, pw, PwRange, PwGet, PwDef);
                            // TDC is read only when the power tool reports TDC support.
                            if (B(pw, PwTdcSup)) Knob(state.Tdc, pw, PwTdcRange, PwTdc, PwTdcDef);
                        }
                    }

                    // Smart access memory is reached through the extended services interface. If
                    // it is missing, the Sam fields keep their defaults.
                    IntPtr svc = s.QI(s.Tuning, "IADLXGPUTuningServices1");
                    IntPtr sam;
                    if (svc != IntPtr.Zero && Slot<FnGP>(svc, Ts1Sam)(svc, s.Gpu, out sam) == 0) {
                        s.Own(sam);
                        state.SamSupported = B(sam, SamSup);
                        state.Sam = state.SamSupported && B(sam, SamOn);
                    }

                    // Only power, maximum clock, voltage and fan curve make the card adjustable.
                    // Minimum clock, VRAM, TDC, zero RPM and SAM do not.
                    state.Ok = state.Power.Supported || state.MaxClock.Supported
                             || state.Voltage.Supported || state.FanSupported;
                    if (!state.Ok) state.Why = L.T("O driver não deixa ajustar essa placa.");
                    return state;
                }
            }
        }

        // só o que foi pedido
        public string Apply(GpuSettings t) {
            // Applies power, then clock and voltage, then fan. A failure in one group does not
            // stop later groups. Returns null on success, or one message listing each refusal.
            lock (gate) {
                using (var s = Session.Open()) {
                    if (s.Error != null) return s.Error;
                    var errors = new List<string>();
                    // Records a failure only for codes outside Ok, adding its readable code.
                    Action<string, int> chk = delegate(string what, int r) { if (!Ok(r)) errors.Add(what + " (" + Code(r) + ")"); };

                    if (t.Power.HasValue) {
                        IntPtr pw = s.Tool(TsPower, "IADLXManualPowerTuning1");
                        if (pw == IntPtr.Zero) errors.Add(L.T("limite de energia"));
                        else chk(L.T("limite de energia"), Slot<FnSetI>(pw, PwSet)(pw, t.Power.Value));
                    }

                    // Only maximum clock and voltage are written here; minimum clock is not.
                    if (t.MaxMhz.HasValue || t.MilliVolts.HasValue) {
                        IntPtr gfx = s.Tool(TsGfx, "IADLXManualGraphicsTuning2_1");
                        if (gfx == IntPtr.Zero) errors.Add(L.T("clock e tensão"));
                        else {
                            if (t.MaxMhz.HasValue) chk(L.T("clock máximo"), Slot<FnSetI>(gfx, GxSetMax)(gfx, t.MaxMhz.Value));
                            if (t.MilliVolts.HasValue) chk(L.T("tensão"), Slot<FnSetI>(gfx, GxSetVolt)(gfx, t.MilliVolts.Value));
                        }
                    }

                    if (t.FanTemps != null || t.ZeroRpm.HasValue) {
                        IntPtr fan = s.Tool(TsFan, "IADLXManualFanTuning1");
                        if (fan == IntPtr.Zero) errors.Add(L.T("ventoinha"));
                        else {
                            // Curve errors are added to the list, and zero RPM is still attempted
                            // afterwards.
                            if (t.FanTemps != null) errors.AddRange(SetCurve(s, fan, t.FanTemps, t.FanSpeeds));
                            if (t.ZeroRpm.HasValue) chk(L.T("parada da ventoinha"), Slot<FnSetB>(fan, FnSetZero)(fan, t.ZeroRpm.Value));
                        }
                    }
                    return errors.Count == 0 ? null : L.F("O driver recusou: {0}.", string.Join(", ", errors.ToArray()));
                }
            }
        }

        /// <summary>
        /// Edits the driver's current state list in place rather than building a new one, so the
        /// point count must equal the current count. Each point gets its temperature, then its
        /// speed, and speeds is read at the same positions as temps. The list is validated before
        /// it is sent back, and the first failure returns at once.
        /// </summary>
        static List<string> SetCurve(Session x, IntPtr f, int[] temps, int[] speeds) {
            var err = new List<string>();
            IntPtr cur;
            int r = Slot<FnP>(f, FnStates)(f, out cur);
            if (r != 0) { err.Add(L.T("ventoinha") + " (" + Code(r) + ")"); return err; }
            x.Own(cur);
            uint n = Slot<FnSize>(cur, ListSize)(cur);
            if (n != (uint)temps.Length) { err.Add(L.T("ventoinha (número de pontos)")); return err; }
            for (uint i = 0; i < n; i++) {
                IntPtr st;
                if (Slot<FnAt>(cur, ListAt)(cur, i, out st) != 0) { err.Add(L.T("ventoinha")); return err; }
                x.Own(st);
                int a = Slot<FnSetI>(st, StSetTemp)(st, temps[i]);
                int c = Slot<FnSetI>(st, StSetSpeed)(st, speeds[i]);
                if (!Ok(a) || !Ok(c)) { err.Add(L.F("curva da ventoinha inválida no ponto {0}", i + 1)); return err; }
            }
            int bad;
            r = Slot<FnValid>(f, FnIsValid)(f, cur, out bad);
            // bad is zero-based, so adding 1 gives the point number shown: bad 2 reports point 3.
            if (!Ok(r) || bad >= 0) { err.Add(L.F("curva da ventoinha inválida no ponto {0}", bad + 1)); return err; }
            r = Slot<FnSetP>(f, FnSetStates)(f, cur);
            if (!Ok(r)) err.Add(L.T("ventoinha") + " (" + Code(r) + ")");
            return err;
        }

        /// <summary>
        /// Calls the tuning-services reset slot for the selected GPU. Returns null on success, or a
        /// message with the result code.
        /// </summary>
        public string ResetFactory() {
            lock (gate) {
                using (var s = Session.Open()) {
                    if (s.Error != null) return s.Error;
                    int r = Slot<FnG>(s.Tuning, TsReset)(s.Tuning, s.Gpu);
                    return Ok(r) ? null : L.F("O driver recusou o reset de fábrica ({0}).", Code(r));
                }
            }
        }
    }
}
