/*
 * Records hardware readings while a game runs and keeps a rolling history of finished sessions and
 * profile changes in a JSON store. Begin creates an accumulator and a 2-second timer. Each Sample
 * call reads GPU sensors, CPU load and memory load and adds them to per-metric sums, counts and
 * maxima, and every 30 samples it writes a partial summary to a separate running file. End, or a
 * later Begin, stops the timer, saves the summary and deletes the running file; RecoverPending
 * turns a leftover running file into a partial session at startup. Mark and MarkPart record the
 * active profile, All, Events and CompareFor read the history back, and one static lock guards the
 * accumulator, the cached profile and every read-modify-write of the store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Folga {
    // Os números de uma sessão de jogo: temperatura, potência, clock e o resto,
    // min/méd/máx durante o jogo, com a @foto de aplicação em que aconteceu.
    // Corre de SEGUNDO PLANO (um relógio de 2 s) e grava num diário.
    internal static class SessionLog {
        /// <summary>
        /// Running totals for one session. Only CpuPercent touches LastIdle and LastTotal, and it
        /// runs outside the lock; the busy flag in Sample keeps two samples from running at once.
        /// </summary>
        private sealed class Acc {
            public string Game, Gpu, Profile;
            public DateTime Start;
            public bool Mixed;
            public int Samples;
            public readonly Dictionary<string, double> Sum = new Dictionary<string, double>();
            public readonly Dictionary<string, double> Max = new Dictionary<string, double>();
            public readonly Dictionary<string, int> Count = new Dictionary<string, int>();
            /// <summary>
            /// LastIdle starts at -1, so the first CpuPercent call only records a baseline and
            /// reports no reading.
            /// </summary>
            public long LastIdle = -1, LastTotal;

            /// <summary>
            /// A negative value changes nothing: the sum, count and max all stay as they were. For
            /// example, adding 60 and then 70 gives Sum 130, Count 2 and Max 70, and a later -1
            /// leaves all three unchanged.
            /// </summary>
            public void Add(string key, double v) {
                if (v < 0) return;     // -1 = sem leitura: senão puxaria a média para baixo
                double sum; int count;
                sum = (Sum.TryGetValue(key, out sum) ? sum : 0) + v;
                count = (Count.TryGetValue(key, out count) ? count : 0) + 1;
                double prev;
                if (!Max.TryGetValue(key, out prev) || v > prev) Max[key] = v;
                Sum[key] = sum; Count[key] = count;
            }

            /// <summary>
            /// Seconds is wall-clock time since Start, not samples times the interval. Only metrics
            /// with at least one accepted reading get a stat, so a sensor that never reported is
            /// absent from the summary.
            /// </summary>
            public GameSession Summary(bool partial) {
                var s = new GameSession {
                    Game = Game, Profile = Profile, Start = Start, Mixed = Mixed, Partial = partial,
                    Samples = Samples, Seconds = (int)(DateTime.Now - Start).TotalSeconds,
                };
                foreach (var key in Count.Keys)
                    s.Stats[key] = new SessionStat { Avg = Sum[key] / Count[key], Max = Max[key] };
                return s;
            }
        }

        /// <summary>
        /// In-memory form of the store file. ReadStore builds it and WriteStore rewrites the whole
        /// file from it, so every change is a read-modify-write done under gate.
        /// </summary>
        private sealed class Data {
            public string Profile;
            public Dictionary<string, string> Parts = new Dictionary<string, string>();
            public List<GameSession> Sessions = new List<GameSession>();
            public List<KeyValuePair<DateTime, string>> Events = new List<KeyValuePair<DateTime, string>>();
        }

        // As métricas de cada amostra (gravadas em cada sessão).
        public const string Temp = "temp", Hotspot = "hotspot", Power = "power",
            Clock = "clock", Rpm = "rpm", GpuLoad = "gpuLoad", Cpu = "cpu", Ram = "ram";
        /// <summary>
        /// The order here sets the order in which metrics are written, and it limits the metrics
        /// that Serialize, Parse and Average handle.
        /// </summary>
        private static readonly string[] Keys = { Temp, Hotspot, Power, Clock, Rpm, GpuLoad, Cpu, Ram };
        /// <summary>
        /// WriteStore keeps only the newest 200 sessions and the newest 200 events.
        /// </summary>
        private const int Keep = 200;
        /// <summary>
        /// At 2 s per sample, 30 samples is about one minute; the snapshot check in Sample relies
        /// on this.
        /// </summary>
        private const int IntervalMs = 2000;
        // Sessões de menos de um minuto não contam.
        private const int MinSeconds = 60;

        /// <summary>
        /// Holds the history. Running holds the latest partial snapshot of the session in progress.
        /// </summary>
        private static string Store { get { return Path.Combine(Json.Dir, "sessoes.json"); } }
        private static string Running { get { return Path.Combine(Json.Dir, "sessao-medida.json"); } }
        private static readonly object gate = new object();
        private static Timer timer;
        /// <summary>
        /// 0/1 flag set with Interlocked, so a timer callback that overlaps a slow one is dropped
        /// instead of queued.
        /// </summary>
        private static int busy;
        private static Acc acc;
        private static string profile;
        /// <summary>
        /// The profile is read from the store once, lazily. After that this field is what Mark
        /// compares against.
        /// </summary>
        private static bool profileLoaded;

        /// <summary>
        /// When the variable is exactly "1", the store writes are skipped and All and Events return
        /// built-in examples.
        /// </summary>
        public static bool Fake { get { return Environment.GetEnvironmentVariable("FOLGA_FAKE_SESSIONS") == "1"; } }

        // A @foto em vigor. Cada sessão guarda a sua.
        public static void Mark(string name) {
            if (Fake) return;
            // A null or whitespace name becomes null, meaning no profile.
            name = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
            lock (gate) {
                LoadProfile();
                // Marking the same name again writes no event, so repeated marks do not fill the
                // event list.
                if (profile == name) return;
                profile = name;
                // Acc.Profile is the profile at Begin, so switching away and back still leaves the
                // session Mixed, and CompareFor excludes Mixed sessions.
                if (acc != null && acc.Profile != name) acc.Mixed = true;
                // Store errors are swallowed, and the in-memory profile has already changed even
                // if the write fails.
                try {
                    var data = ReadStore();
                    data.Events.Add(new KeyValuePair<DateTime, string>(DateTime.Now, name));
                    data.Profile = name;
                    WriteStore(data);
                } catch { }
            }
        }

        // Cada @parte (gpu/cpu) marca o seu eixo; o nome combinado das fotos activas é o da sessão.
        public static void MarkPart(string part, string name) {
            if (Fake) return;
            name = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
            string combined;
            lock (gate) {
                Dictionary<string, string> parts;
                // If the store cannot be read, the parts start empty, so the combined name then
                // reflects only this part.
                try { parts = ReadStore().Parts; }
                catch { parts = new Dictionary<string, string>(); }
                if (name == null) parts.Remove(part);
                else parts[part] = name;
                var order = new[] { "gpu", "cpu" };
                var list = order.Where(parts.ContainsKey).Select(k => parts[k])
                    .Concat(parts.Where(kv => !order.Contains(kv.Key)).Select(kv => kv.Value)).ToArray();
                combined = list.Length > 0 ? string.Join(" + ", list) : null;
                try { var data = ReadStore(); data.Parts = parts; WriteStore(data); }
                catch { }
            }
            // Mark is called after the lock is released. It takes the lock itself and writes the
            // event in a second store write.
            Mark(combined);
        }

        public static string Profile {
            get {
                lock (gate) { LoadProfile(); return profile; }
            }
        }

        /// <summary>
        /// The flag is set before the read, so a failing read is not retried and profile stays
        /// null.
        /// </summary>
        private static void LoadProfile() {
            if (profileLoaded) return;
            profileLoaded = true;
            try { profile = ReadStore().Profile; } catch { }
        }

        /// <summary>
        /// Only one session runs at a time: an active one is ended, and saved if long enough,
        /// before the new accumulator takes the current profile. The first sample comes 2 s after
        /// Begin.
        /// </summary>
        public static void Begin(string game) {
            lock (gate) {
                LoadProfile();
                if (acc != null) EndLocked();
                acc = new Acc { Game = game, Profile = profile, Start = DateTime.Now };
                timer = new Timer(_ => Sample(), null, IntervalMs, IntervalMs);
            }
        }

        public static void End() {
            lock (gate) EndLocked();
        }

        /// <summary>
        /// The game of the running session, or null when nothing is being measured.
        /// </summary>
        public static string Measuring {
            get { var a = acc; return a == null ? null : a.Game; }
        }

        // chamada com o lock segurado
        private static void EndLocked() {
            if (timer != null) { timer.Dispose(); timer = null; }
            var a = acc; acc = null;
            if (a == null) return;
            var s = a.Summary(false);
            if (s.Seconds >= MinSeconds && s.Samples > 0) Save(s);
            try { File.Delete(Running); } catch { }
        }

        // Chamado no arranque: o que ficou de uma sessão interrompida (crash, processo terminado)
        // converte-se numa sessão parcial e não se perdem os dados.
        public static void RecoverPending() {
            lock (gate) {
                if (Fake || acc != null || !File.Exists(Running)) return;
                try {
                    var s = Parse(Json.Read(Running) as Dictionary<string, object>);
                    if (s != null && s.Seconds >= MinSeconds) { s.Partial = true; Save(s); }
                } catch { }
                // The file is deleted even when parsing fails, so a broken snapshot is not retried
                // at every start.
                try { File.Delete(Running); } catch { }
            }
        }

        /// <summary>
        /// Hardware is read outside the lock so that slow sensor calls do not block Mark or End,
        /// and the lock is taken again only to apply the readings.
        /// </summary>
        private static void Sample() {
            if (Interlocked.Exchange(ref busy, 1) == 1) return;     // a amostra anterior ainda corria
            try {
                Acc a;
                lock (gate) a = acc;
                if (a == null) return;
                if (a.Gpu == null) {
                    // An empty string stores the fact that there is no GPU, so Hardware.Get is not
                    // called again on every sample.
                    try { a.Gpu = Hardware.Get().Gpu ?? ""; } catch { a.Gpu = ""; }
                }
                var g = a.Gpu.Length > 0 ? GpuSensors.Read(a.Gpu) : new GpuReading();
                var cpu = CpuPercent(a);
                // Length must be set to the struct size before GlobalMemoryStatusEx is called.
                // MemoryLoad is the percentage of physical memory in use, or -1 if the call fails.
                var mem = new MemStatus { Length = (uint)Marshal.SizeOf(typeof(MemStatus)) };
                double ram = GlobalMemoryStatusEx(ref mem) ? mem.MemoryLoad : -1;
                lock (gate) {
                    if (!ReferenceEquals(acc, a)) return;   // a sessão terminou entretanto
                    a.Samples++;
                    a.Add(Temp, g.Temp); a.Add(Hotspot, g.Hotspot); a.Add(Power, g.PowerW);
                    a.Add(Clock, g.CoreMhz); a.Add(Rpm, g.FanRpm); a.Add(GpuLoad, g.Load);
                    a.Add(Cpu, cpu); a.Add(Ram, ram);
                    if (a.Samples % 30 == 0) {          // ~a minuto: o diário em curso, para um fecho forçado
                        // The snapshot is a single session object with no indent, which is the
                        // shape RecoverPending passes to Parse.
                        try { Json.Write(Running, Serialize(a.Summary(true), "")); } catch { }
                    }
                }
            } catch { } finally { Interlocked.Exchange(ref busy, 0); }
        }

        // Carga do CPU entre amostras, pela diferença dos tempos acumulados do sistema.
        private static double CpuPercent(Acc a) {
            long idle, kernel, user;
            if (!GetSystemTimes(out idle, out kernel, out user)) return -1;
            long total = kernel + user;
            double pct = -1;
            if (a.LastIdle >= 0 && total > a.LastTotal)
                pct = Math.Max(0, Math.Min(100, 100.0 * (1 - (double)(idle - a.LastIdle) / (total - a.LastTotal))));
            a.LastIdle = idle; a.LastTotal = total;
            return pct;
        }

        /// <summary>
        /// The fields mirror MEMORYSTATUSEX in order and size, so the native call fills them
        /// directly; they must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MemStatus {
            public uint Length, MemoryLoad;
            public ulong TotalPhys, AvailPhys, TotalPageFile, AvailPageFile, TotalVirtual, AvailVirtual, AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll")]
        private static extern bool GetSystemTimes(out long idle, out long kernel, out long user);
        [DllImport("kernel32.dll")]
        private static extern bool GlobalMemoryStatusEx(ref MemStatus m);

        // ---------- leitura / escrita ----------

        // Mais recente primeiro.
        public static List<GameSession> All() {
            if (Fake) return Example();
            lock (gate) {
                try { return ReadStore().Sessions.OrderByDescending(s => s.Start).ToList(); }
                catch { return new List<GameSession>(); }
            }
        }

        public static List<KeyValuePair<DateTime, string>> Events() {
            if (Fake) return ExampleEvents();
            lock (gate) {
                try { return ReadStore().Events.OrderByDescending(e => e.Key).ToList(); }
                catch { return new List<KeyValuePair<DateTime, string>>(); }
            }
        }

        // Chamado com o lock segurado.
        private static void Save(GameSession s) {
            if (Fake) return;   // o disco nunca recebe um exemplo: metia-se numa sessão real
            try {
                var data = ReadStore();
                data.Sessions.Add(s);
                WriteStore(data);
            } catch { }
        }

        /// <summary>
        /// Reading is lenient. A missing file or a root that is not an object gives an empty Data,
        /// sessions that Parse rejects are dropped, events without a parsable "when" are skipped,
        /// and part values that are not strings are ignored. Exceptions from Json.Read reach the
        /// callers, which catch them.
        /// </summary>
        private static Data ReadStore() {
            var data = new Data();
            if (!File.Exists(Store)) return data;
            var root = Json.Read(Store) as Dictionary<string, object>;
            if (root == null) return data;
            object v;
            if (root.TryGetValue("profile", out v)) data.Profile = v as string;
            if (root.TryGetValue("parts", out v) && v is Dictionary<string, object>)
                foreach (var kv in (Dictionary<string, object>)v)
                    if (kv.Value is string) data.Parts[kv.Key] = (string)kv.Value;
            if (root.TryGetValue("sessions", out v) && v is object[])
                foreach (var o in (object[])v) {
                    var s = Parse(o as Dictionary<string, object>);
                    if (s != null) data.Sessions.Add(s);
                }
            if (root.TryGetValue("events", out v) && v is object[])
                foreach (var o in (object[])v) {
                    var d = o as Dictionary<string, object>; DateTime t; object p;
                    if (d != null && d.TryGetValue("when", out p) && Json.TryDate(p, false, out t))
                        data.Events.Add(new KeyValuePair<DateTime, string>(t,
                            d.TryGetValue("profile", out p) ? p as string : null));
                }
            return data;
        }

        /// <summary>
        /// Both lists are sorted oldest first and cut to the newest Keep entries; for example, 205
        /// sessions lose the 5 oldest. The whole file is rebuilt on every write.
        /// </summary>
        private static void WriteStore(Data data) {
            var sessions = data.Sessions.OrderBy(s => s.Start).ToList();
            if (sessions.Count > Keep) sessions = sessions.Skip(sessions.Count - Keep).ToList();
            var events = data.Events.OrderBy(e => e.Key).ToList();
            if (events.Count > Keep) events = events.Skip(events.Count - Keep).ToList();
            var sb = new StringBuilder("{\n");
            sb.Append("  \"profile\": ").Append(data.Profile == null ? "null" : Json.Q(data.Profile)).Append(",\n");
            sb.Append("  \"parts\": {").Append(string.Join(",", data.Parts.Select(
                kv => " " + Json.Q(kv.Key) + ": " + Json.Q(kv.Value)).ToArray()))
                .Append(data.Parts.Count > 0 ? " },\n" : "},\n");
            sb.Append("  \"events\": [");
            for (int i = 0; i < events.Count; i++) {
                sb.Append(i == 0 ? "\n" : ",\n")
                    .Append("    { \"when\": ").Append(Json.Local(events[i].Key))
                    .Append(", \"profile\": ").Append(events[i].Value == null ? "null" : Json.Q(events[i].Value)).Append(" }");
            }
            sb.Append(events.Count > 0 ? "\n  ],\n" : "],\n");
            sb.Append("  \"sessions\": [");
            for (int i = 0; i < sessions.Count; i++)
                sb.Append(i == 0 ? "\n" : ",\n").Append(Serialize(sessions[i], "    "));
            sb.Append(sessions.Count > 0 ? "\n  ]\n" : "]\n");
            sb.Append("}\n");
            Json.Write(Store, sb.ToString());
        }

        /// <summary>
        /// Invariant culture with at most one decimal place, so the JSON always uses a dot; 61.04
        /// is written as "61" and 2641.0 as "2641".
        /// </summary>
        private static string Num(double v) { return v.ToString("0.#", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Writes one session per line. The mixed and partial flags appear only when true, and a
        /// metric appears only when its stat reports Has; Parse reads the same keys.
        /// </summary>
        private static string Serialize(GameSession s, string pad) {
            var sb = new StringBuilder();
            sb.Append(pad).Append("{ \"game\": ").Append(Json.Q(s.Game))
              .Append(", \"start\": ").Append(Json.Local(s.Start))
              .Append(", \"seconds\": ").Append(s.Seconds)
              .Append(", \"samples\": ").Append(s.Samples)
              .Append(", \"profile\": ").Append(s.Profile == null ? "null" : Json.Q(s.Profile));
            if (s.Mixed) sb.Append(", \"mixed\": true");
            if (s.Partial) sb.Append(", \"partial\": true");
            foreach (var key in Keys) {
                var st = s.Get(key);
                if (st.Has) sb.Append(", \"").Append(key).Append("\": { \"avg\": ").Append(Num(st.Avg))
                    .Append(", \"max\": ").Append(Num(st.Max)).Append(" }");
            }
            return sb.Append(" }").ToString();
        }

        /// <summary>
        /// Null, strings, bools and anything that fails conversion become -1, the same "no reading"
        /// value that Add ignores.
        /// </summary>
        private static double D(object v) {
            if (v == null || v is string || v is bool) return -1;
            try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); } catch { return -1; }
        }

        /// <summary>
        /// Returns null when there is no string game or no parsable start. Seconds and samples are
        /// clamped to at least 0, and a metric is kept only when its stat reports Has.
        /// </summary>
        private static GameSession Parse(Dictionary<string, object> d) {
            if (d == null) return null;
            object v;
            var s = new GameSession();
            if (!d.TryGetValue("game", out v) || !(v is string)) return null;
            s.Game = (string)v;
            DateTime t;
            if (!d.TryGetValue("start", out v) || !Json.TryDate(v, false, out t)) return null;
            s.Start = t;
            if (d.TryGetValue("seconds", out v)) s.Seconds = (int)Math.Max(0, D(v));
            if (d.TryGetValue("samples", out v)) s.Samples = (int)Math.Max(0, D(v));
            if (d.TryGetValue("profile", out v)) s.Profile = v as string;
            // Only an actual JSON true sets a flag; a string or a number leaves it false.
            s.Mixed = d.TryGetValue("mixed", out v) && v is bool && (bool)v;
            s.Partial = d.TryGetValue("partial", out v) && v is bool && (bool)v;
            foreach (var key in Keys) {
                var st = d.TryGetValue(key, out v) ? v as Dictionary<string, object> : null;
                if (st == null) continue;
                object a, m;
                var stat = new SessionStat {
                    Avg = st.TryGetValue("avg", out a) ? D(a) : -1,
                    Max = st.TryGetValue("max", out m) ? D(m) : -1,
                };
                if (stat.Has) s.Stats[key] = stat;
            }
            return s;
        }

        // ---------- comparação com/sem ----------

        public sealed class Compare {
            public string Game;
            public string After, Before;          // a @foto da sessão mais recente e a anterior
            public int AfterCount, BeforeCount;   // quantos jogos há de cada um
            public GameSession AfterAvg, BeforeAvg;

            /// <summary>
            /// Positive means the latest profile reads higher. The result is NaN when either side
            /// lacks the metric.
            /// </summary>
            public double Delta(string key) {
                var a = AfterAvg.Get(key); var b = BeforeAvg.Get(key);
                return a.Has && b.Has ? a.Avg - b.Avg : double.NaN;
            }
        }

        // A comparação do mesmo jogo com a foto da sessão mais recente contra a foto anterior a ela;
        // as sessões mistas ficam de fora. null se ainda não houver jogo suficiente dos dois lados.
        public static Compare CompareFor(string game, List<GameSession> all) {
            var list = all.Where(s => s.Game == game && !s.Mixed).OrderByDescending(s => s.Start).ToList();
            if (list.Count < 2) return null;
            var after = list[0].Profile;
            var other = list.FirstOrDefault(s => s.Profile != after);
            if (other == null) return null;
            var before = other.Profile;
            var a = list.Where(s => s.Profile == after).ToList();
            var b = list.Where(s => s.Profile == before).ToList();
            int needSecs = 3 * 60;                           // 3 min de cada lado, senão é um alt+tab
            if (a.Sum(s => s.Seconds) < needSecs || b.Sum(s => s.Seconds) < needSecs) return null;
            return new Compare {
                Game = game, After = after, Before = before,
                AfterCount = a.Count, BeforeCount = b.Count,
                AfterAvg = Average(a), BeforeAvg = Average(b),
            };
        }

        /// <summary>
        /// The average is weighted by seconds, with at least 1 s per session, and the max is the
        /// largest of the session maxima. For example, 60 s at avg 60 and 120 s at avg 66 give
        /// (3600 + 7920) / 180 = 64. CompareFor never passes an empty list, and Start is left
        /// unset.
        /// </summary>
        private static GameSession Average(List<GameSession> list) {
            var s = new GameSession { Game = list[0].Game, Profile = list[0].Profile,
                Seconds = list.Sum(x => x.Seconds), Samples = list.Sum(x => x.Samples) };
            foreach (var key in Keys) {
                double sum = 0, w = 0, max = -1;
                foreach (var x in list) {
                    var st = x.Get(key);
                    if (!st.Has) continue;
                    var d = Math.Max(1, x.Seconds);             // média das medidas pesada pelo tempo de jogo
                    sum += st.Avg * d; w += d; if (st.Max > max) max = st.Max;
                }
                if (w > 0) s.Stats[key] = new SessionStat { Avg = sum / w, Max = max };
            }
            return s;
        }

        // ---------- exemplo (FOLGA_FAKE_SESSIONS=1): nunca entra no sessoes.json ----------

        private static List<GameSession> Example() {
            var now = DateTime.Now;
            var list = new List<GameSession>();
            Func<string, int, int, string, double, double, double, double, double, double, double, GameSession> add =
                (game, daysAgo, minutes, prof, temp, hot, watts, mhz, rpm, cpu, ram) => {
                    var s = new GameSession { Game = game, Profile = prof, Start = now.Date.AddDays(-daysAgo).AddHours(21).AddMinutes(daysAgo * 7 % 50),
                        Seconds = minutes * 60, Samples = minutes * 30 };
                    s.Stats[Temp] = new SessionStat { Avg = temp, Max = temp + 5 };
                    s.Stats[Hotspot] = new SessionStat { Avg = hot, Max = hot + 9 };
                    s.Stats[Power] = new SessionStat { Avg = watts, Max = watts + 18 };
                    s.Stats[Clock] = new SessionStat { Avg = mhz, Max = 2865 };
                    s.Stats[Rpm] = new SessionStat { Avg = rpm, Max = rpm + 350 };
                    s.Stats[GpuLoad] = new SessionStat { Avg = 93, Max = 100 };
                    s.Stats[Cpu] = new SessionStat { Avg = cpu, Max = cpu + 24 };
                    s.Stats[Ram] = new SessionStat { Avg = ram, Max = ram + 6 };
                    return s;
                };
            const string UV = "gpu:undervolt";
            list.Add(add("Counter-Strike 2", 0, 72, UV, 61, 78, 106, 2641, 1580, 46, 63));
            list.Add(add("Counter-Strike 2", 1, 95, UV, 62, 79, 107, 2636, 1610, 44, 62));
            list.Add(add("Cyberpunk 2077", 2, 128, UV, 64, 81, 112, 2588, 1700, 58, 71));
            list.Add(add("Counter-Strike 2", 3, 54, UV, 61, 77, 105, 2644, 1560, 45, 61));
            list.Add(add("Counter-Strike 2", 5, 81, null, 68, 86, 128, 2652, 1930, 46, 62));
            list.Add(add("Cyberpunk 2077", 6, 110, null, 71, 90, 133, 2601, 2050, 57, 70));
            list.Add(add("Counter-Strike 2", 8, 66, null, 69, 87, 129, 2648, 1950, 47, 63));
            list.Add(add("ELDEN RING", 9, 143, null, 66, 83, 118, 2570, 1800, 39, 66));
            list.Add(add("Counter-Strike 2", 11, 47, null, 68, 85, 127, 2655, 1910, 45, 61));
            return list;
        }

        /// <summary>
        /// A single event four days ago, which falls between the newer example sessions with that
        /// profile and the older ones without any profile.
        /// </summary>
        private static List<KeyValuePair<DateTime, string>> ExampleEvents() {
            return new List<KeyValuePair<DateTime, string>> {
                new KeyValuePair<DateTime, string>(DateTime.Now.Date.AddDays(-4).AddHours(19).AddMinutes(32), "gpu:undervolt"),
            };
        }
    }
}
