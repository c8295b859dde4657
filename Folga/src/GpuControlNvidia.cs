/*
 * Controls an NVIDIA card through nvml.dll, which is loaded at run time and bound one function at
 * a time, or simulates a card when the mode string starts with "nvidia". Reading probes the power
 * limit, the fans and the graphics clock offset. It marks each as supported or explains why it is
 * missing, and caches the board's power range and fan count for the write paths. Apply and
 * ResetFactory re-read first, so every write uses limits read in the same locked call. Setting a
 * fixed fan speed starts a two-second timer that hands the fans back to automatic when the card
 * gets hot or its temperature stops reading. The exit handlers also hand the fans back, but only
 * while that timer is running.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // A placa NVIDIA, falando direto com o driver dela (nvml.dll).
    // Lê os limites da placa, em vez de chutar número igual pra todo
    // mundo: cada placa tem os dela. O clock é um deslocamento em
    // cima do que ela já faz.
    internal sealed class GpuControlNvidia : IGpuBackend {
        /// <summary>
        /// Written into the version field of every ClockOffset before it is passed to the driver,
        /// for both reading and writing.
        /// </summary>
        private const uint OffsetVersion = 16777240u;
        /// <summary>
        /// Status codes returned by every nvml call. Only Ok counts as success; Why turns the
        /// others into text for the user.
        /// </summary>
        private const int Ok = 0;
        private const int InvalidArgument = 2;
        private const int NotSupported = 3;
        private const int NoPermission = 4;
        private const int FunctionNotFound = 13;
        private const int GpuLost = 15;
        /// <summary>
        /// Values for ClockOffset.type. Read, Apply and ResetFactory only ever request
        /// ClockGraphics.
        /// </summary>
        private const int ClockGraphics = 0;
        private const int ClockMem = 2;
        /// <summary>
        /// Architecture code from getArch; the clock offset needs a value of at least this.
        /// </summary>
        private const int Pascal = 4;
        /// <summary>
        /// FanPolicyAuto is what FanAutoLocked writes and then reads back to confirm the change.
        /// </summary>
        private const int FanPolicyAuto = 0;
        private const int FanPolicyManual = 1;
        /// <summary>
        /// Sane rejects an offset range whose ends go beyond ±3000 MHz.
        /// </summary>
        private const int AbsurdMhz = 3000;
        /// <summary>
        /// Simulated board: ResetFactory restores FakeDefaultMw, and FakeAutoFan is both the
        /// percentage after a return to automatic and the lowest simulated automatic speed.
        /// </summary>
        private const int FakeDefaultMw = 115000;
        private const int FakeMinMw = 58000;
        private const int FakeMaxMw = 126000;
        private const int FakeAutoFan = 38;

        /// <summary>
        /// Created lazily under the instances lock, so every caller gets the same object. The empty
        /// mode does not start with "nvidia", so this instance talks to the real driver.
        /// </summary>
        public static GpuControlNvidia Real {
            get { lock (instances) return real ?? (real = new GpuControlNvidia("")); }
        }

        /// <summary>
        /// One cached instance per mode string, so simulated settings persist between calls that
        /// use the same mode.
        /// </summary>
        public static GpuControlNvidia Simulated(string mode) {
            lock (instances) {
                GpuControlNvidia sim;
                if (!sims.TryGetValue(mode, out sim))
                    sims[mode] = sim = new GpuControlNvidia(mode);
                return sim;
            }
        }

        // Se tem biblioteca NVIDIA instalada. O driver pode rodar e não
        // conter essa peça: o aviso avisa pra quem tem NVIDIA e driver
        // ruim, não pra Radeon, iGPU Intel ou PC sem GPU dedicada.
        public static bool Present {
            // Only checks whether the file exists in two places and never loads it; any exception
            // while expanding or checking counts as absent.
            get {
                try {
                    return File.Exists(Environment.ExpandEnvironmentVariables(@"%WINDIR%\System32\nvml.dll"))
                        || File.Exists(Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\NVIDIA Corporation\NVSMI\nvml.dll"));
                } catch { return false; }
            }
        }

        private static GpuControlNvidia real;
        private static readonly System.Collections.Generic.Dictionary<string, GpuControlNvidia> sims
            = new System.Collections.Generic.Dictionary<string, GpuControlNvidia>();
        private static readonly object instances = new object();
        /// <summary>
        /// Serializes reading, writing, the fan return and simulated sensors, because the device
        /// handle, cached limits and fan count are shared between them.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Simulation flags: fakeOld reports driver 512.95, which is below both the 520 and 555
        /// thresholds, and exposes no fan calls; fakeUser makes Admin false.
        /// </summary>
        private readonly bool fake;
        private readonly bool fakeOld;
        private readonly bool fakeUser;
        /// <summary>
        /// Ready loads the library only once. After the first attempt it just reports whether a
        /// device was found and never retries.
        /// </summary>
        private bool tried;
        private string error = "";
        private IntPtr module = IntPtr.Zero;
        private IntPtr device = IntPtr.Zero;
        /// <summary>
        /// Simulated state: FakeSet changes it in Apply and ResetFactory, and Sensors and FanNow
        /// read it.
        /// </summary>
        private int fakePowerMw = 115000;
        private int fakeFanPercent = 38;
        private int fakeCore;
        private bool fakeFanManual;
        /// <summary>
        /// Set by ReadLocked only when the driver reports a consistent power range; Apply converts
        /// percentages to milliwatts with these values.
        /// </summary>
        private uint minMw;
        private uint maxMw;
        private uint defMw;
        /// <summary>
        /// Fan count from the last read that found fan control; the loops in Apply and
        /// FanAutoLocked cover indices 0 to fans-1, so zero means they do nothing.
        /// </summary>
        private int fans;
        /// <summary>
        /// Each instance registers both exit hooks. FanBackToAuto does nothing unless the watch
        /// timer is running.
        /// </summary>
        private GpuControlNvidia(string mode) {
            fake = mode.StartsWith("nvidia");
            fakeOld = (mode == "nvidia-old");
            fakeUser = (mode == "nvidia-user");
            Application.ApplicationExit += delegate { FanBackToAuto(); };
            AppDomain.CurrentDomain.ProcessExit += delegate { FanBackToAuto(); };
        }

        public string Vendor { get { return "nvidia"; } }

        // ---- chamadas de baixo nível -----------------------------------

        private T Bind<T>(string name) where T : class {
            // Looks up an export of the loaded module by name. Null means the function is missing
            // or could not be wrapped, and callers treat that as not supported.
            IntPtr p = GetProcAddress(module, name);
            if (p == IntPtr.Zero) return null;
            try { return Marshal.GetDelegateForFunctionPointer(p, typeof(T)) as T; }
            catch { return null; }
        }

        // Acha a placa certa — não a primeira: num PC com mais de uma
        // placa a primeira podia ser a errada. Com mais de uma, anda pelas
        // placas até bater no nome que o Windows reconhece. O Windows chama
        // a placa de um jeito e o driver de outro, então basta um nome
        // conter o outro.
        private bool PickDevice(FnHandle handle) {
            // If the count function is missing, fails or reports zero, the total is taken as 1 so
            // index 0 is still tried; the loop never looks past 16 cards.
            FnCount count = Bind<FnCount>("nvmlDeviceGetCount_v2");
            uint total;
            if (count == null || count(out total) != 0 || total == 0) total = 1;
            string want = "";
            // Any failure while getting the name Windows uses leaves want empty, which turns off
            // name matching.
            try { want = (Hardware.Get().Gpu ?? "").Trim(); } catch { }
            IntPtr first = IntPtr.Zero;
            for (uint i = 0; i < total && i < 16; i++) {
                IntPtr h;
                if (handle(i, out h) != 0) continue;
                // The first handle obtained is kept as the fallback when no name matches.
                if (first == IntPtr.Zero) first = h;
                // Uma placa só não tem com o que confundir: nome não
                // conta como requisito.
                if (total == 1 || want.Length == 0 || getName == null) break;
                StringBuilder b = new StringBuilder(96);
                // A card whose name cannot be read is skipped, not treated as an error.
                if (getName(h, b, 96) != 0) continue;
                string have = b.ToString().Trim();
                if (have.Length == 0) continue;
                // Matching in either direction: "NVIDIA GeForce RTX 4060" and "NVIDIA GeForce RTX
                // 4060 Laptop GPU" match because the longer name contains the shorter.
                if (have.IndexOf(want, StringComparison.OrdinalIgnoreCase) >= 0
                    || want.IndexOf(have, StringComparison.OrdinalIgnoreCase) >= 0) {
                        device = h;
                    return true;
                }
            }
            // Nenhum nome bateu: cai na primeira, como estava — o certo
            // seria melhor, mas recusar esconderia a GPU inteira.
            device = first;
            // Fails only when no index produced a handle at all.
            return first != IntPtr.Zero;
        }

        /// <summary>
        /// Always true in simulation. Otherwise it first tries the normal DLL search, then the
        /// NVSMI folder.
        /// </summary>
        private bool Ready() {
            if (fake) return true;
            if (tried) return device != IntPtr.Zero;
            tried = true;
            try {
                module = LoadLibraryW("nvml.dll");
                if (module == IntPtr.Zero) {
                    module = LoadLibraryW(Environment.ExpandEnvironmentVariables(
                        @"%ProgramFiles%\NVIDIA Corporation\NVSMI\nvml.dll"));
                }
                if (module == IntPtr.Zero) {
                    error = L.T("Driver da NVIDIA não encontrado (sem nvml.dll).");
                    return false;
                }
                FnVoid init = Bind<FnVoid>("nvmlInit_v2");
                FnHandle handle = Bind<FnHandle>("nvmlDeviceGetHandleByIndex_v2");
                // Bound before PickDevice because PickDevice uses it to compare names.
                getName = Bind<FnDevText>("nvmlDeviceGetName");
                // A missing init or handle function, a failed init, or no usable card leaves
                // device at zero, so every later Ready call returns false.
                if (init == null || handle == null || init() != Ok || !PickDevice(handle)) {
                    device = IntPtr.Zero;
                    error = L.T("O driver da NVIDIA não respondeu.");
                    return false;
                }
                // Every function from here on is optional; each stays null when the driver lacks
                // it, and the read and write paths check for that before calling.
                driverVersion = Bind<FnText>("nvmlSystemGetDriverVersion");
                getArch = Bind<FnDevU>("nvmlDeviceGetArchitecture");
                getPowerRange = Bind<FnDevUU>("nvmlDeviceGetPowerManagementLimitConstraints");
                getPowerDefault = Bind<FnDevU>("nvmlDeviceGetPowerManagementDefaultLimit");
                getPowerLimit = Bind<FnDevU>("nvmlDeviceGetPowerManagementLimit");
                setPowerLimit = Bind<FnDevSetU>("nvmlDeviceSetPowerManagementLimit");
                getNumFans = Bind<FnDevU>("nvmlDeviceGetNumFans");
                getFanRange = Bind<FnDevUU>("nvmlDeviceGetMinMaxFanSpeed");
                getFanSpeed = Bind<FnDevIU>("nvmlDeviceGetFanSpeed_v2");
                getFanPolicy = Bind<FnDevIU>("nvmlDeviceGetFanControlPolicy_v2");
                setFanSpeed = Bind<FnDevSetIU>("nvmlDeviceSetFanSpeed_v2");
                setFanPolicy = Bind<FnDevSetIU>("nvmlDeviceSetFanControlPolicy");
                setFanDefault = Bind<FnDevI>("nvmlDeviceSetDefaultFanSpeed_v2");
                getTemp = Bind<FnDevTemp>("nvmlDeviceGetTemperature");
                getOffsets = Bind<FnDevOffset>("nvmlDeviceGetClockOffsets");
                setOffsets = Bind<FnDevOffset>("nvmlDeviceSetClockOffsets");
            } catch (Exception) {
                device = IntPtr.Zero;
                error = L.T("O driver da NVIDIA não respondeu.");
            }
            return device != IntPtr.Zero;
        }

        // O Administrador decide; na simulação, o modo "nvidia-user" faz
        // papel de conta comum.
        private bool Admin { get { return fake ? !fakeUser : GpuControl.Admin; } }


        /// <summary>
        /// Takes the digits before the first dot: "566.36" gives 566 and "512.95" gives 512. A
        /// version that does not parse gives 0, and 0 passes neither driver threshold.
        /// </summary>
        private static int DriverMajor(string v) {
            int dot = v.IndexOf('.');
            int n;
            return int.TryParse(dot > 0 ? v.Substring(0, dot) : v, out n) ? n : 0;
        }

        // ---- leitura ---------------------------------------------------

        public GpuState Read() {
            lock (gate) {
                GpuState s = new GpuState();
                try { ReadLocked(s); }
                catch (Exception) { s = new GpuState { Why = L.T("O driver da NVIDIA não respondeu.") }; }
                return s;
            }
        }

        /// <summary>
        /// Also refreshes minMw, maxMw, defMw and fans, which the write paths rely on; that is why
        /// Apply and ResetFactory call it first.
        /// </summary>
        private void ReadLocked(GpuState s) {
            if (!Ready()) { s.Why = error; return; }
            int pascal;
            if (fake) {
                s.Name = "NVIDIA GeForce RTX 4060";
                s.Driver = fakeOld ? "512.95" : "566.36";
                // The simulated architecture is above the Pascal threshold, so only the simulated
                // driver version decides the clock knob.
                pascal = 8;
            } else {
                StringBuilder b = new StringBuilder(96);
                if (getName != null && getName(device, b, 96) == Ok) s.Name = b.ToString();
                b = new StringBuilder(96);
                if (driverVersion != null && driverVersion(b, 96) == Ok) s.Driver = b.ToString();
                uint arch;
                // An unknown architecture becomes 0. The clock knob then stays off, and the
                // missing-feature message does not blame the card's age.
                pascal = (getArch != null && getArch(device, out arch) == Ok) ? (int)arch : 0;
            }
            s.Ok = true;

            // The major version gates fan control (520 and up) and the clock offset (555 and up).
            int major = DriverMajor(s.Driver);

            uint min = 0, max = 0, def = 0, uct = 0;
            // Os quatro juntos valem: card sem algum deles, o limite de
            // energia pelo driver fica de fora.
            bool power = fake ? (Set(out min, 58000, out max, 126000)
                                 && Set(out def, 115000, out uct, (uint)fakePowerMw))
                              : (getPowerRange != null && getPowerDefault != null && setPowerLimit != null && getPowerLimit != null
                                 && getPowerRange(device, out min, out max) == Ok
                                 && getPowerDefault(device, out def) == Ok
                                 && getPowerLimit(device, out uct) == Ok);
            // The knob is in percent relative to the default. With the simulated
            // 58000/115000/126000 mW, Min is ceil(-49.57)=-49, Max is floor(9.57)=9 and Value is
            // 0; rounding inward keeps every offered percentage inside the board's range.
            if (power && min > 0 && min < max && def >= min && def <= max) {
                minMw = min; maxMw = max; defMw = def;
                s.BoardWatts = (int)Math.Round(def / 1000.0);
                s.Power = new GpuKnob {
                    Supported = true, Default = 0,
                    Min = (int)Math.Ceiling((min - (double)def) * 100 / def),
                    Max = (int)Math.Floor((max - (double)def) * 100 / def),
                    Value = (int)Math.Round((uct - (double)def) * 100 / def)
                };
            } else {
                s.Missing.Add(new System.Collections.Generic.KeyValuePair<string, string>(L.T("Limite de energia"), L.T("Esta placa não deixa mudar o limite de energia pelo driver")));
            }

            uint fanCount = 0, pmin = 0, pmax = 0;
            // Ventoinha: valores absolutos em percentagem, na faixa da placa.
            // Todos os chamados ou nenhum — placa sem um deles não dá pra
            // devolver ao automático.
            bool fanCalls = fake ? !fakeOld : (getNumFans != null && getFanRange != null && setFanSpeed != null
                                   && setFanDefault != null && setFanPolicy != null && getFanPolicy != null);
            // Simulated board: two fans with a range from 30 to 100 percent.
            if (fake) { fanCount = 2; pmin = 30; pmax = 100; }
            // In simulation the driver calls are skipped; the range must still be non-empty and
            // the driver 520 or newer.
            if (fanCalls
                && (fake || (getNumFans(device, out fanCount) == Ok && fanCount > 0
                             && getFanRange(device, out pmin, out pmax) == Ok))
                // Só controla a ventoinha a partir do driver 520.
                && pmax > pmin && major >= 520) {
                fans = (int)fanCount;
                // Default -1 stands for automatic. Value is -1 while the driver runs the fans,
                // otherwise the current percentage; Max never exceeds 100.
                s.FanFixed = new GpuKnob {
                    Supported = true, Min = (int)pmin, Max = (int)Math.Min(100, pmax),
                    Step = 5, Default = -1, Value = FanNow()
                };
            }
            else
                s.Missing.Add(new System.Collections.Generic.KeyValuePair<string, string>(L.T("Ventoinha"),
                    major > 0 && major < 520 ? L.T("Precisa do driver 520 ou mais novo")
                                             : L.T("O driver não deixa controlar a ventoinha desta placa")));

            // Clock pelo driver: só a partir do 555 e de placa Pascal
            // pra cima.
            ClockOffset o;
            // Sane also has to accept the range the driver reports. The simulated range is -500 to
            // 1000 MHz, with the current offset held in fakeCore.
            if (major >= 555 && pascal >= Pascal
                && (fake || (getOffsets != null && setOffsets != null))
                && OffsetRead(ClockGraphics, out o) && Sane(o)) {
                s.ClockOffset = new GpuKnob {
                    Supported = true, Min = o.minClockOffsetMHz, Max = o.maxClockOffsetMHz, Step = 5,
                    Default = 0, Value = o.clockOffsetMHz
                };
            } else s.Missing.Add(new System.Collections.Generic.KeyValuePair<string, string>(L.T("Clock do processador gráfico"),
                major > 0 && major < 555 ? L.T("Precisa do driver 555 ou mais novo")
                : pascal > 0 && pascal < Pascal ? L.T("Esta placa é antiga demais pro ajuste pelo driver")
                : L.T("O driver não deixa mudar o clock desta placa")));

            // An unsupported knob counts as at factory; the fan counts only when it is automatic
            // (Value -1).
            s.AtFactory = (!s.Power.Supported || s.Power.Value == 0)
                          && s.FanFixed.Value < 0
                          && (!s.ClockOffset.Supported || s.ClockOffset.Value == 0);
        }

        // A ventoinha como o driver sabe: é manual se a política de alguma
        // ventoinha disser isso; aí vale a percentagem da primeira.
        private int FanNow() {
            // The fans count as manual if any fan's policy reads 1; the percentage then comes from
            // fan 0 alone.
            if (fake) return fakeFanManual ? fakeFanPercent : -1;
            uint count, p;
            bool manual = false;
            if (getNumFans != null && getNumFans(device, out count) == Ok)
                for (uint i = 0; i < count; i++)
                    if (getFanPolicy(device, i, out p) == Ok && p == 1) manual = true;
            if (!manual) return -1;
            return getFanSpeed != null && getFanSpeed(device, 0, out p) == Ok ? (int)p : -1;
        }

        /// <summary>
        /// Lets the simulated path assign out values inside a boolean expression; always true.
        /// </summary>
        private static bool Set(out uint a, uint va, out uint b, uint vb) { a = va; b = vb; return true; }
        /// <summary>
        /// Example: -500..1000 passes. 0..0 fails because min must be strictly below max, and
        /// -5000..1000 fails the ±3000 bound.
        /// </summary>
        private static bool Sane(ClockOffset o) {
            return o.minClockOffsetMHz < o.maxClockOffsetMHz
                && Math.Abs(o.minClockOffsetMHz) <= AbsurdMhz
                && Math.Abs(o.maxClockOffsetMHz) <= AbsurdMhz;
        }
        /// <summary>
        /// The struct must carry the version and type before the call; the driver fills in the
        /// range and the current offset. In simulation, graphics reports -500..1000 with fakeCore,
        /// and other types report -1000..1500.
        /// </summary>
        private bool OffsetRead(int type, out ClockOffset o) {
            o = new ClockOffset { version = OffsetVersion, type = type, pstate = 0 };
            if (fake) {
                if (type == ClockGraphics) { o.minClockOffsetMHz = -500; o.maxClockOffsetMHz = 1000;
                                             o.clockOffsetMHz = fakeCore; }
                else { o.minClockOffsetMHz = -1000; o.maxClockOffsetMHz = 1500; }
                return true;
            }
            return getOffsets != null && getOffsets(device, ref o) == Ok;
        }

        // Código do driver em português de usuário: o que dá pra fazer de
        // fato. Dizer "erro 2" não ajuda ninguém.
        private static string Why(int code) {
            if (code == NoPermission) return L.T("o Windows pediu administrador");
            if (code == NotSupported || code == FunctionNotFound) return L.T("o driver não aceita esse ajuste nesta placa");
            if (code == InvalidArgument) return L.T("o driver recusou o valor");
            if (code == GpuLost) return L.T("a placa parou de responder");
            return L.F("erro {0} do driver", code);
        }

        // ---- escrita ---------------------------------------------------

        // Erro do driver é estado conhecido: vira aviso por item, nunca
        // exceção.
        public string Apply(GpuSettings t) {
            lock (gate) {
                try { return ApplyLocked(t); }
                catch (Exception) { return L.T("O driver da NVIDIA não respondeu."); }
            }
        }

        /// <summary>
        /// Changes with no value, or for a knob the fresh read marked unsupported, are skipped
        /// without a message.
        /// </summary>
        private string ApplyLocked(GpuSettings t) {
            GpuState s = new GpuState();
            ReadLocked(s);
            if (!s.Ok) return s.Why;
            if (!Admin) return L.T("Precisa abrir o folga como administrador");

            System.Collections.Generic.List<string> problems = new System.Collections.Generic.List<string>();
            if (t.Power.HasValue && s.Power.Supported) {
                // Example with defMw 115000: -20 gives 92000 mW; +15 gives 132250, which the clamp
                // below brings down to maxMw 126000.
                long uct = (long)Math.Round(defMw * (100 + t.Power.Value) / 100.0);
                // Encosta na placa antes de cruzar a fronteira do driver: o
                // driver corrige o que passa, mas o número que o folga
                // mostrou tinha que bater com o que aconteceu.
                uct = Math.Max(minMw, Math.Min(maxMw, uct));
                // After clamping, the value lies between minMw and maxMw, and the read guaranteed
                // minMw > 0, so the cast to uint is in range.
                int pk = fake ? FakeSet(ref fakePowerMw, (int)uct) : setPowerLimit(device, (uint)uct);
                if (pk != Ok) problems.Add(L.F("Limite de energia: {0}", Why(pk)));
            }
            if (t.ClockOffset.HasValue && s.ClockOffset.Supported) {
                // Clamped to the range the driver reported in this same call.
                int offset = Math.Max(s.ClockOffset.Min, Math.Min(s.ClockOffset.Max, t.ClockOffset.Value));
                // Writing needs the same version and type as reading, for performance state 0.
                ClockOffset o = new ClockOffset { version = OffsetVersion, type = ClockGraphics, pstate = 0,
                                                   clockOffsetMHz = offset };
                int ck = fake ? FakeSet(ref fakeCore, offset) : setOffsets(device, ref o);
                if (ck != Ok) problems.Add(L.F("Clock: {0}", Why(ck)));
            }
            if (t.FanFixed.HasValue && s.FanFixed.Supported) {
                // A negative value asks to hand the fans back to the driver.
                if (t.FanFixed.Value < 0) {
                    // Devolver pra placa: as posições de fábrica voltam e o
                    // programa de fora pode mandar na ventoinha de novo.
                    string back = FanAutoLocked();
                    if (back != null) problems.Add(back);
                }
                else {
                    // The floor is the board minimum or 30, whichever is higher. With range
                    // 30..100, a request of 10 becomes 30 and 120 becomes 100.
                    int fan = Math.Max(Math.Max(s.FanFixed.Min, 30), Math.Min(s.FanFixed.Max, t.FanFixed.Value));
                    // The same speed goes to each fan; the first refusal stops the loop and is
                    // reported once.
                    for (uint i = 0; i < (uint)fans; i++) {
                        int fk = fake ? FakeSet(ref fakeFanPercent, fan) : setFanSpeed(device, i, (uint)fan);
                        if (fk != Ok) { problems.Add(L.F("Ventoinha: {0}", Why(fk))); break; }
                    }
                    // The watch only starts when no problem has occurred so far, including power
                    // and clock problems.
                    if (problems.Count == 0) {
                        if (fake) fakeFanManual = true;
                        StartWatch();
                    }
                }
            }
            // Any failure, even in power or clock, sends the fans back to automatic. Its result is
            // not checked here, and the messages are joined with " · ".
            if (problems.Count > 0) {
                // Parte que falhou junto com outra que passou: a ventoinha
                // fica no automático.
                FanAutoLocked();
                return string.Join(" · ", problems.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Simulated write: stores the value and reports success.
        /// </summary>
        private static int FakeSet(ref int field, int value) { field = value; return Ok; }

        // Volta a ventoinha pra decisão da placa. Null só se o driver
        // confirmou a política automática em todas as ventoinhas.
        private string FanAutoLocked() {
            StopWatch();
            if (fake) { fakeFanManual = false; fakeFanPercent = FakeAutoFan; return null; }
            if (setFanDefault == null || setFanPolicy == null) return null;
            bool ok = true;
            for (uint i = 0; i < (uint)fans; i++) {
                setFanDefault(device, i);
                setFanPolicy(device, i, FanPolicyAuto);
                uint p;
                if (getFanPolicy != null && getFanPolicy(device, i, out p) == Ok && p != FanPolicyAuto) ok = false;
            }
            return ok ? null : L.T("A ventoinha não confirmou a volta pro automático. Reinicie o PC pra garantir.");
        }

        // Devolve a ventoinha fixa pro automático, se a vigia estiver ligada.
        // True só se o driver confirmou.
        private bool FanBackToAuto() {
            try {
                lock (gate) { return watch != null && FanAutoLocked() == null; }
            } catch { return false; }
        }

        // ---- volta de fábrica ------------------------------------------

        // Lê uma vez e devolve cada ajuste suportado ao valor de fábrica.
        public string ResetFactory() {
            lock (gate) {
                try {
                    GpuState s = new GpuState();
                    ReadLocked(s);
                    if (!s.Ok) return s.Why;
                    if (!Admin) return L.T("Precisa abrir o folga como administrador");
                    System.Collections.Generic.List<string> problems
                        = new System.Collections.Generic.List<string>();

                    if (s.FanFixed.Supported) {
                        string back = FanAutoLocked();
                        if (back != null) problems.Add(back);
                    }
                    if (s.Power.Supported) {
                        int k = fake ? FakeSet(ref fakePowerMw, FakeDefaultMw)
                                     : setPowerLimit(device, defMw);
                        if (k != Ok) problems.Add(L.F("Limite de energia: {0}", Why(k)));
                    }
                    if (s.ClockOffset.Supported) {
                        ClockOffset o = new ClockOffset { version = OffsetVersion, type = ClockGraphics,
                                                          pstate = 0, clockOffsetMHz = 0 };
                        int k = fake ? FakeSet(ref fakeCore, 0) : setOffsets(device, ref o);
                        if (k != Ok) problems.Add(L.F("Clock: {0}", Why(k)));
                    }
                    return problems.Count > 0 ? string.Join(" · ", problems.ToArray()) : null;
                } catch (Exception) { return L.T("O driver da NVIDIA não respondeu."); }
            }
        }

        // ---- sensores --------------------------------------------------


        // Os sensores da GPU do sistema; na simulação, números derivados
        // dos ajustes feitos.
        public GpuReading Sensors(string gpu) {
            if (!fake) return GpuSensors.Read(gpu);
            lock (gate) {
            int watts = fakePowerMw / 1000;
            int heat = Math.Min(112, watts);
            int temp = FakeTemp(heat);
            int fanNow = fakeFanManual ? fakeFanPercent : Math.Max(FakeAutoFan, temp - 20);
            return new GpuReading {
                Temp = temp,
                PowerW = heat,
                CoreMhz = 2610 + fakeCore - (watts < 112 ? 90 : 0),
                MemMhz = 2125,
                Load = 97,
                FanPercent = fanNow,
                FanRpm = fanNow * 30
            };
            }
        }

        // Crescimento com o calor, pra a simulação parecer uma placa de
        // verdade e não duas frases fixas.
        private static int FakeTemp(int watts) {
            int forced;
            if (int.TryParse(Environment.GetEnvironmentVariable("FOLGA_FAKE_GPU_TEMP"), out forced))
                return forced;
            return 30 + watts * 30 / 100;
        }

        /// <summary>
        /// Called from the timer thread without holding the lock; any failure or missing function
        /// gives -1.
        /// </summary>
        private int TempC() {
            if (fake) return FakeTemp(Math.Min(112, fakePowerMw / 1000));
            try {
                uint t;
                return Ready() && getTemp != null && getTemp(device, 0, out t) == Ok ? (int)t : -1;
            } catch { return -1; }
        }

        // ---- vigia: ventoinha fixa -------------------------------------

        // Com a ventoinha fixa, a vigia lê a temperatura a cada dois
        // segundos e devolve a ventoinha pro automático ao chegar aqui,
        // ou quando a temperatura para de responder.
        public const int HotC = 83;

        /// <summary>
        /// Non-null only while a fixed fan speed is active. watching keeps timer callbacks from
        /// overlapping, and badReads counts consecutive failed temperature reads.
        /// </summary>
        private System.Threading.Timer watch;
        private int watching;
        private int badReads;

        private void StartWatch() {
            if (watch != null) return;
            badReads = 0;
            watch = new System.Threading.Timer(delegate {
                // A tick is dropped while the previous one is still running.
                if (Interlocked.Exchange(ref watching, 1) == 1) return;
                try {
                    int temp = TempC();
                    // A good read resets the count, so only three failures in a row, about six
                    // seconds, count as lost.
                    if (temp >= 0) badReads = 0;
                    bool lost = (temp < 0) && (++badReads >= 3);
                    if (temp < HotC && !lost) return;
                    // StopWatch may have cleared the timer in the meantime, in which case there is
                    // nothing to hand back.
                    if (watch == null) return;
                    // This goes through StopWatch, which clears the timer, so the safety message
                    // is raised once per fixed-fan session.
                    bool back = FanBackToAuto();
                    // A frase só diz que voltou quando o driver confirmou.
                    GpuControl.RaiseSafety(back
                        ? (lost ? L.T("A temperatura da placa parou de responder: a ventoinha voltou pro automático.")
                                : L.F("A placa chegou a {0} °C: a ventoinha voltou pro automático.", HotC))
                        : L.T("A ventoinha fixa não voltou pro automático. Reinicie o PC pra devolver ao driver."));
                } finally {
                    Interlocked.Exchange(ref watching, 0);
                }
            }, null, 2000, 2000);
        }

        /// <summary>
        /// Disposing stops further ticks, though a tick already running still finishes and sees
        /// watch as null.
        /// </summary>
        private void StopWatch() {
            if (watch == null) return;
            watch.Dispose();
            watch = null;
        }

        // ---- nomes ------------------------------------------------------

        // Cada uma fica nula quando o driver em execução não tem a função:
        // aí a chamada simplesmente não existe.
        private FnText driverVersion;
        private FnDevText getName;
        private FnDevU getArch, getPowerLimit, getPowerDefault, getNumFans;
        private FnDevUU getPowerRange, getFanRange;
        private FnDevSetU setPowerLimit;
        private FnDevIU getFanSpeed, getFanPolicy;
        private FnDevSetIU setFanSpeed, setFanPolicy;
        private FnDevI setFanDefault;
        private FnDevTemp getTemp;
        private FnDevOffset getOffsets, setOffsets;

        /// <summary>
        /// Each signature returns the driver's status code and passes results back through out or
        /// ref parameters.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnText(StringBuilder text, uint length);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnHandle(uint index, out IntPtr device);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnVoid();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnCount(out uint count);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevU(IntPtr device, out uint value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevI(IntPtr device, uint index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevUU(IntPtr device, out uint a, out uint b);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevSetU(IntPtr device, uint value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevIU(IntPtr device, uint index, out uint value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevSetIU(IntPtr device, uint index, uint value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevTemp(IntPtr device, int sensor, out uint value);
        /// <summary>
        /// The field order is the layout the driver reads through ref, so version must stay first
        /// and the order must not change.
        /// </summary>
        private struct ClockOffset {
            public uint version;
            public int type, pstate, clockOffsetMHz, minClockOffsetMHz, maxClockOffsetMHz;
        }
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevOffset(IntPtr device, ref ClockOffset info);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FnDevText(IntPtr device, StringBuilder text, uint length);

        /// <summary>
        /// The library path is passed as Unicode, while export names are looked up as ANSI strings.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryW(string name);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);
    }
}
