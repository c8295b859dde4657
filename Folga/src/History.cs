using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;

namespace Folga
{
    /// <summary>
    /// Everything folga changed on the PC, newest first, in historico.json under Json.Dir. The
    /// window, its timers and the separate --auto-clean process all add to it, so each change
    /// re-reads the file under a named mutex.
    /// </summary>
    internal static class History
    {
        const int Keep = 200;
        static readonly object gate = new object();

        static string Store { get { return Path.Combine(Json.Dir, "historico.json"); } }

        static List<KeyValuePair<DateTime, string>> Read()
        {
            var list = new List<KeyValuePair<DateTime, string>>();
            try
            {
                if (!File.Exists(Store)) return list;
                var items = Json.Read(Store) as object[];
                if (items == null) return list;
                foreach (var o in items.OfType<Dictionary<string, object>>())
                {
                    DateTime at;
                    object text;
                    if (o.TryGetValue("text", out text) && o.ContainsKey("at") && Json.TryDate(o["at"], false, out at))
                        list.Add(new KeyValuePair<DateTime, string>(at, Convert.ToString(text)));
                }
            }
            catch { }
            return list.OrderByDescending(e => e.Key).ToList();
        }

        /// <summary>
        /// The text is already translated. Errors are swallowed: a change never fails because its
        /// history line couldn't be written.
        /// </summary>
        public static void Add(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            lock (gate)
            {
                Mutex m = null;
                bool owned = false;
                try
                {
                    m = new Mutex(false, "folga-historico");
                    try { owned = m.WaitOne(3000); } catch (AbandonedMutexException) { owned = true; }
                    // Segundos inteiros: o Resumo compara com DateTime.Now truncado.
                    DateTime now = DateTime.Now;
                    now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
                    var list = Read();
                    list.Insert(0, new KeyValuePair<DateTime, string>(now, text));
                    var rows = list.Take(Keep).Select(e => new Dictionary<string, object> {
                        { "at", e.Key.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) }, { "text", e.Value } });
                    Json.Write(Store, new JavaScriptSerializer().Serialize(rows));
                }
                catch { }
                finally
                {
                    if (m != null) { if (owned) try { m.ReleaseMutex(); } catch { } m.Dispose(); }
                }
            }
        }

        /// <summary>
        /// The n newest changes, newest first; 0 gives them all.
        /// </summary>
        public static List<KeyValuePair<DateTime, string>> Recent(int n)
        {
            lock (gate)
            {
                var list = Read();
                return n > 0 ? list.Take(n).ToList() : list;
            }
        }
    }
}
