/*
 * Collects diagnostic events in a shared in-memory queue and posts them in batches as JSON with
 * device details. Start queues a start event, arms a timer that first flushes after 20 s and then
 * every 60 s, and launches a background thread that records UI freezes. Exit and fatal errors
 * flush and wait briefly for the upload. Every entry point checks Enabled first, so both the shot
 * flag and Config.Diagnostics stop recording and sending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // Diagnóstico, não analytics. Cada evento fica numa fila, que sai a cada 60s, no
    // Sair e no crash. Config.Diagnostics desliga tudo.
    static class Telemetry {
        /// <summary>
        /// T is seconds since the class started, N the event name and D its data.
        /// </summary>
        sealed class Ev { public int T; public string N, D; }
        static readonly List<Ev> queue = new List<Ev>();
        /// <summary>
        /// Reference tick used for event times, session length and nothing else.
        /// </summary>
        static readonly int started = Environment.TickCount;
        static System.Threading.Timer timer;
        static bool off;
        /// <summary>
        /// 1 while an upload is running; changed only through Interlocked so that two flushes never
        /// upload at once.
        /// </summary>
        static int sending;
        static MainForm form;

        /// <summary>
        /// Config.Diagnostics is read on every call, so turning it off stops later tracking and
        /// sending without a restart.
        /// </summary>
        static bool Enabled { get { return !off && Config.Diagnostics; } }

        public static void Start(MainForm f, bool shot) {
            form = f;
            // Once set, off is never cleared, so a shot run records and sends nothing at all.
            if (shot) off = true;                   // shot desliga a telemetria
            if (off) return;
            Track("start", (f.StartHidden ? "bandeja" : "janela") + (Installer.Installed ? "" : " · sem instalar"));
            timer = new System.Threading.Timer(delegate(object o) { Flush(false); }, null, 20000, 60000);
            StartFreezeWatch();
        }

        public static void Track(string name, string data) {
            if (!Enabled) return;
            lock (queue) {
                if (queue.Count >= 300) queue.RemoveAt(0);      // limite de 300 eventos
                // Name and data are cut to 40 and 1800 characters; null data becomes empty.
                queue.Add(new Ev { T = (Environment.TickCount - started) / 1000, N = Cut(name, 40), D = Cut(data ?? "", 1800) });
            }
        }
        public static void Page(string page) { Track("page", page); }

        // Erros entram na fila com o nome da página atual.
        public static void Error(Exception ex, bool fatal) {
            if (!Enabled) return;
            string where = form != null && form.Current != null ? form.Current.GetType().Name : "";
            Track(fatal ? "crash" : "error",
                (where.Length > 0 ? "[" + where + "] " : "") + (ex != null ? ex.ToString() : "?"));
            // Fatal errors flush in waiting mode, so the upload gets up to 4 s before the process
            // goes on.
            if (fatal) Flush(true);                             // ninguém volta pra mandar depois
        }

        // Só no Sair de verdade: registra o tempo de sessão e manda a fila.
        public static void Exit() {
            if (!Enabled) return;
            // Session length in whole minutes, by integer division: 125000 ms is reported as 2
            // min.
            Track("exit", ((Environment.TickCount - started) / 60000) + " min");
            if (timer != null) timer.Dispose();
            Flush(true);
        }

        // A UI trava quando algo no main thread não volta. Este vigia, fora dele,
        // cronometra quanto a janela demora a responder e registra as travadas.
        static void StartFreezeWatch() {
            new Thread(delegate() {
                while (true) {
                    Thread.Sleep(2000);
                    // Skips rounds while the form has no live window handle.
                    if (form == null || form.IsDisposed || !form.IsHandleCreated) continue;
                    System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
                    int t0 = Environment.TickCount;
                    // Posts a no-op to the UI thread; if posting throws, the watch loop ends for
                    // good.
                    try { form.BeginInvoke((Action)delegate(){ done.Set(); }); }
                    catch { break; }
                    // Resposta em até 2s não conta como travada.
                    if (done.WaitOne(2000)) continue;
                    // Waits up to 60 s more so that one stall produces one event; the time logged
                    // is the whole wait, at most about 62 s.
                    done.WaitOne(60000);            // um disparo por travada: espera a volta
                    int ms = Environment.TickCount - t0;
                    string where = form.Current != null ? form.Current.GetType().Name : "";
                    Track("freeze", where + " · " + ms + " ms");
                }
            }) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
        }

        static void Flush(bool wait) {
            if (!Enabled) return;
            List<Ev> batch;
            lock (queue) {
                // An empty queue sends nothing.
                if (queue.Count == 0) return;
                batch = new List<Ev>(queue); queue.Clear();
            }
            // If an upload is already running, the batch goes back to the front of the queue for
            // the next flush.
            if (Interlocked.CompareExchange(ref sending, 1, 0) != 0) { Requeue(batch); return; }
            Thread t = new Thread(delegate() {
                bool ok = false;
                try {
                    using (WebClient w = Updater.Client()) {
                        w.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                        w.Encoding = Encoding.UTF8;
                        // Success means the response contains "ok":true; any other reply or an
                        // exception counts as failure.
                        ok = w.UploadString("https://stats.example/api/telemetry", Body(batch)).Contains("\"ok\":true");
                    }
                } catch { }
                // Failed batches are requeued only for timer flushes; in waiting mode the process
                // is exiting and the batch is dropped.
                if (!ok && !wait) Requeue(batch);
                Interlocked.Exchange(ref sending, 0);
            }) { IsBackground = true };
            t.Start();
            // Waits at most 4 s; the upload thread keeps going in the background after that.
            if (wait) t.Join(4000);
        }

        static void Requeue(List<Ev> batch) {
            // Requeued events go ahead of newer ones, and the oldest beyond 300 are dropped.
            // Example: 250 returned plus 80 new gives 330, so the first 30 are removed.
            lock (queue) { queue.InsertRange(0, batch); if (queue.Count > 300) queue.RemoveRange(0, queue.Count - 300); }
        }

        // JSON montado à mão: dados do aparelho e a lista de eventos.
        static string Body(List<Ev> batch) {
            // h can be null, and each field then falls back to the Environment value or an empty
            // string.
            HwInfo h = Hardware.Cached;            // cache: não abre outro WMI aqui
            Screen s = Screen.PrimaryScreen;
            Dictionary<string, string> dev = new Dictionary<string, string> {
                { "os", h != null ? h.Os : Environment.OSVersion.VersionString },
                { "build", Environment.OSVersion.Version.ToString() },
                { "laptop", h != null && h.Laptop ? "true" : "false" },
                { "cpu", h != null ? h.Cpu : "" },
                { "gpu", h != null ? h.Gpu : "" },
                { "ramGb", h != null && h.RamTotal > 0 ? Math.Round(h.RamTotal / 1073741824.0).ToString() : "" },
                { "screen", s != null ? s.Bounds.Width + "x" + s.Bounds.Height : "" },
                { "scale", Theme.Scale.ToString("0.##", CultureInfo.InvariantCulture) },
                { "lang", L.Culture.Name },
                { "theme", Theme.Dark ? "dark" : "light" },
                { "channel", Installer.Installed ? "setup" : "portable" }
            };
            StringBuilder b = new StringBuilder();
            // The install id is sent only while Config.Anonymous is set; otherwise the field is an
            // empty string.
            b.Append("{\"install\":").Append(Json.Q(Config.Anonymous ? State.InstallId : ""));
            b.Append(",\"version\":").Append(Json.Q("1.1.4"));
            b.Append(",\"device\":{");
            // Values that are exactly "true" or "false" are written as JSON booleans; all others
            // are quoted.
            b.Append(string.Join(",", System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<KeyValuePair<string,string>, string>(dev, delegate(KeyValuePair<string,string> kv) { return Json.Q(kv.Key) + ":" + (kv.Value == "true" || kv.Value == "false" ? kv.Value : Json.Q(kv.Value)); }))));
            b.Append("},\"events\":[");
            b.Append(string.Join(",", System.Linq.Enumerable.ToArray<string>(System.Linq.Enumerable.Select<Ev, string>(batch, delegate(Ev e) { return "{\"t\":" + e.T + ",\"n\":" + Json.Q(e.N) + ",\"d\":" + Json.Q(e.D) + "}"; }))));
            b.Append("]}");
            return b.ToString();
        }

        static string Cut(string s, int max) { return s.Length <= max ? s : s.Substring(0, max); }
    }
}
