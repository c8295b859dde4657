/*
 * Talks to the ranking server and turns its JSON replies into RankReply and RankBoard values.
 * Every public call runs its work through Later on a new background thread and gives the result to
 * the callback there, so callbacks never run on the caller's thread. Post sends a JSON body
 * stamped with the install id and version and returns the HTTP status, or 0 for no answer. Reply
 * and Board then read the body through the tolerant Int, Str, NumOrNull and Obj helpers, which
 * give 0, "" or null for missing or mistyped fields. Setting FOLGA_FAKE_RANKING to 1 swaps every
 * call for canned data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace Folga {
    /// <summary>
    /// The folga ranking: submits the last benchmark, reads our position and the boards, forgets
    /// us. Replies come on a worker thread; null or Status 0 means no answer. The JSON readers
    /// here also serve bench.json.
    /// </summary>
    internal static class RankingApi {
        /// <summary>
        /// The endpoint names submit, me, board and forget are appended to this.
        /// </summary>
        const string Base = "https://ranking.example/api/";

        // Ranking de mentira, sem site nem internet, pra screenshots e testes.
        public static bool Fake { get { return Environment.GetEnvironmentVariable("FOLGA_FAKE_RANKING") == "1"; } }

        // ------------------------------------------------------ JSON

        public static int Int(Dictionary<string, object> d, string k) {
            int? v = IntOrNull(d, k);
            return v ?? 0;
        }

        public static int? IntOrNull(Dictionary<string, object> d, string k) {
            double? v = NumOrNull(d, k);
            // Math.Round uses banker's rounding here: 2.5 becomes 2 and 3.5 becomes 4.
            return v.HasValue ? (int?)(int)Math.Round(v.Value) : null;
        }

        public static double? NumOrNull(Dictionary<string, object> d, string k) {
            object o;
            if (d == null || !d.TryGetValue(k, out o) || o == null) return null;
            // Only boxed numbers count; a number sent as a string, such as "42", yields null.
            if (o is int || o is long || o is decimal || o is double || o is float) return Convert.ToDouble(o);
            return null;
        }

        // Nunca null: "" quando falta.
        public static string Str(Dictionary<string, object> d, string k) {
            object o;
            // Invariant culture keeps a decimal like 1.5 as "1.5" whatever the machine's locale.
            return d != null && d.TryGetValue(k, out o) && o != null ? Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture) : "";
        }

        public static Dictionary<string, object> Obj(Dictionary<string, object> d, string k) {
            object o;
            // Also null when the value is present but is an array, a string or a number.
            return d != null && d.TryGetValue(k, out o) ? o as Dictionary<string, object> : null;
        }

        // ------------------------------------------------------ códigos de amigo

        // Seis letras e números, sem separadores; null se não for um código.
        public static string CleanCode(string s) {
            if (s == null) return null;
            // Whitespace, hyphens, underscores, dots and middle dots are dropped before the check,
            // so "abc-123" becomes "ABC123".
            string c = Regex.Replace(s, @"[\s\-_.·]", "").ToUpperInvariant();
            return Regex.IsMatch(c, "^[A-Z0-9]{6}$") ? c : null;
        }

        // Todos os códigos num texto colado, sem repetir.
        public static List<string> Codes(string text) {
            // The lookarounds stop a match inside a longer run, and codes without a digit are
            // dropped: "abc 123, ABC-123 e XYZ789" gives ABC123 and XYZ789, once each.
            return Regex.Matches((text ?? "").ToUpperInvariant(), @"(?<![A-Z0-9])[A-Z0-9]{3}[\s\-]?[A-Z0-9]{3}(?![A-Z0-9])")
                .Cast<Match>().Select(m => CleanCode(m.Value)).Where(c => c != null && c.Any(char.IsDigit)).Distinct().ToList();
        }

        // ------------------------------------------------------ servidor

        // POST de JSON; devolve o status HTTP (0 sem resposta) e o corpo.
        static int Post(string path, Dictionary<string, object> body, out Dictionary<string, object> reply) {
            reply = null;
            try {
                // The install id is read only after EnsureLoaded, and both fields are written into
                // the caller's own dictionary.
                State.EnsureLoaded();
                body["install"] = State.InstallId;
                body["version"] = Installer.Version;
                using (WebClient c = Updater.Client()) {
                    c.Headers[HttpRequestHeader.ContentType] = "application/json";
                    c.Encoding = Encoding.UTF8;
                    string text = c.UploadString(Base + path, new JavaScriptSerializer().Serialize(body));
                    reply = new JavaScriptSerializer().DeserializeObject(text) as Dictionary<string, object>;
                    // Any completed upload reports 200; reply stays null when the body is not a
                    // JSON object, so callers check both.
                    return 200;
                }
            } catch (WebException ex) {
                var http = ex.Response as HttpWebResponse;
                // An HTTP error keeps its real status code; a network failure without a response,
                // or any other exception such as unparsable JSON, gives 0.
                return http == null ? 0 : (int)http.StatusCode;
            } catch { return 0; }
        }

        static void Later<T>(Func<T> work, Action<T> done) {
            new Thread(() => {
                T r = default(T);
                // An exception in work is swallowed and done still runs with default(T), for
                // example false for Forget.
                try { r = work(); } catch { }
                if (done != null) done(r);
            }) { IsBackground = true }.Start();
        }

        static RankPos Pos(Dictionary<string, object> d) {
            return new RankPos { Pos = Int(d, "pos"), Total = Int(d, "total") };
        }

        static RankReply Reply(int status, Dictionary<string, object> d) {
            var r = new RankReply { Status = status };
            // On failure only Status and Error are filled; Str returns "" when there is no body.
            if (status != 200 || d == null) { r.Error = Str(d, "error"); return r; }
            // ok and pending count only as real JSON booleans; the string "true" reads as false.
            r.Ok = d.ContainsKey("ok") && d["ok"] is bool && (bool)d["ok"];
            r.Error = Str(d, "error");
            r.Best = Int(d, "best");
            r.Pending = d.ContainsKey("pending") && d["pending"] is bool && (bool)d["pending"];
            r.Nick = Str(d, "nick");
            r.Friend = Str(d, "friend");
            var rank = Obj(d, "rank");
            // A missing global, same, cpu or gpu object gives a RankPos of 0 of 0, because Int
            // treats a null dictionary as missing.
            if (rank != null) r.Rank = new RankInfo { Global = Pos(Obj(rank, "global")), Same = Pos(Obj(rank, "same")), Cpu = Pos(Obj(rank, "cpu")), Gpu = Pos(Obj(rank, "gpu")) };
            return r;
        }

        static RankReply Sample() {
            return new RankReply {
                Ok = true, Status = 200, Best = BenchLocal.Sample().Total, Nick = "Capivara Gelada #4821", Friend = "K7M2QX",
                Rank = new RankInfo {
                    Global = new RankPos { Pos = 1240, Total = 18320 }, Same = new RankPos { Pos = 3, Total = 41 },
                    Cpu = new RankPos { Pos = 88, Total = 950 }, Gpu = new RankPos { Pos = 120, Total = 1400 }
                }
            };
        }

        public static void Submit(BenchLocal b, Action<RankReply> done) {
            // The fake reply also goes through Later, so callbacks arrive on a worker thread
            // either way.
            if (Fake) { Later(Sample, done); return; }
            Later(() => {
                Dictionary<string, object> d;
                int status = Post("submit", new Dictionary<string, object> { { "bench", b.Raw } }, out d);
                return Reply(status, d);
            }, done);
        }

        public static void Me(Action<RankReply> done) {
            if (Fake) { Later(Sample, done); return; }
            Later(() => {
                Dictionary<string, object> d;
                int status = Post("me", new Dictionary<string, object>(), out d);
                return Reply(status, d);
            }, done);
        }

        /// <summary>
        /// A board: kind is geral, frio, clock-cpu or clock-gpu; cpu and gpu filter by exact
        /// name; country filters by country; only keeps those friend codes. Null when offline.
        /// </summary>
        public static void Board(string kind, string cpu, string gpu, string country, List<string> only, int limit, Action<RankBoard> done) {
            if (Fake) {
                Later(() => {
                    // The fake board has three entries, with Total 3 when filtered to friend codes
                    // and 41 otherwise.
                    var b = new RankBoard { Name = kind, Total = only != null ? 3 : 41 };
                    BenchLocal sample = BenchLocal.Sample();
                    string[] nicks = { "Tatu Veloz #1007", "Capivara Gelada #4821", "Jaguatirica #3310" };
                    // Scores step down by 900 (14200, 13300, 12400). Value steps 61, 65, 69 for
                    // frio and 4650, 4530, 4410 otherwise.
                    for (int i = 0; i < 3; i++)
                        b.Items.Add(new RankEntry { Pos = i + 1, Score = 14200 - i * 900, Nick = nicks[i], Cpu = sample.Cpu, Gpu = sample.GpuName, Country = "BR", Value = kind == "frio" ? 61 + i * 4 : 4650 - i * 120 });
                    return b;
                }, done);
                return;
            }
            Later(() => {
                var body = new Dictionary<string, object> { { "kind", kind }, { "limit", limit } };
                // Null filters are left out of the body rather than sent as null.
                if (cpu != null) body["cpu"] = cpu;
                if (gpu != null) body["gpu"] = gpu;
                if (country != null) body["country"] = country;
                if (only != null) body["only"] = only;
                Dictionary<string, object> d;
                // Any status but 200, or a body that isn't an object, makes the whole board null.
                if (Post("board", body, out d) != 200 || d == null) return null;
                var board = new RankBoard { Name = Str(d, "name"), Total = Int(d, "total") };
                // The array arrives as object[]; entries that are not objects are skipped by
                // OfType.
                var items = d.ContainsKey("items") ? d["items"] as object[] : null;
                if (items != null)
                    foreach (var e in items.OfType<Dictionary<string, object>>())
                        board.Items.Add(new RankEntry {
                            Pos = Int(e, "pos"), Score = Int(e, "score"), Nick = Str(e, "nick"), Cpu = Str(e, "cpu"), Gpu = Str(e, "gpu"),
                            Country = Str(e, "country"), At = Str(e, "at"), Value = NumOrNull(e, "value") ?? 0
                        });
                return board;
            }, done);
        }

        public static void Forget(Action<bool> done) {
            if (Fake) { Later(() => true, done); return; }
            Later(() => {
                Dictionary<string, object> d;
                // True only for a 200 reply whose ok is the boolean true.
                return Post("forget", new Dictionary<string, object>(), out d) == 200 && d != null && d.ContainsKey("ok") && true.Equals(d["ok"]);
            }, done);
        }
    }
}
