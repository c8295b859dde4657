using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;

namespace Folga {
  // The server's feed.json: banner, question (a poll), the announcements list, the changelog,
  // the ideas and the driver versions. Announcements expire on their own through from/until.
  static class Feed {

    public static FeedData Current = new FeedData();
    public static event Action Changed;

    static string Cache  { get { return Path.Combine(Json.Dir, "feed-cache.json"); } }
    static string CacheSig {get { return Path.Combine(Json.Dir, "feed-cache.sig"); } }

    public static void LoadCached() {
      try {
        if (!File.Exists(Cache) || !File.Exists(CacheSig)) return;
        // The cached feed still has to pass the signature check.
        byte[] bytes = File.ReadAllBytes(Cache);
        // A cached feed is only re-verified, not checked against FeedSeq; if verification fails,
        // Current stays as it was.
        if (Updater.Verify(bytes, File.ReadAllText(CacheSig).Trim())) Current = Parse(bytes);
      } catch { }
    }

    // Background poll. Changed fires when a feed was accepted.
    public static void Refresh() {
      if (!Updater.Enabled) return;
      new Thread(delegate() {
        try { string why; if (Download(out why) && Changed != null) Changed(); } catch { }
      }) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
    }

    // Synchronous refresh for manual update checks. True when a feed was accepted.
    public static bool RefreshNow() {
      // With updates off nothing is fetched and the manual check still reports success.
      if (!Updater.Enabled) return true;
      try {
        State.EnsureLoaded();
        long before = State.FeedSeq; string why;
        bool ok = Download(out why);
        // Changed fires only when seq went up, or when no seq had been accepted yet. A re-download
        // of the same seq returns true without firing.
        if (ok && (State.FeedSeq > before || before == 0) && Changed != null) Changed();
        return ok;
      } catch { return false; }
    }

    // Pull the signed feed. Only a signature that checks out gets cached and parsed, and only a
    // feed at least as new as the last one accepted.
    public static bool Download(out string why) {
      byte[] bytes = Updater.Fetch("feed.json");
      // Trimming whitespace and a leading BOM lets a signature file saved with a trailing newline
      // or a BOM still verify.
      string sig = Encoding.UTF8.GetString(Updater.Fetch("feed.json.sig")).Trim().TrimStart('\uFEFF');
      if (!Updater.Verify(bytes, sig)) { why = "assinatura do feed não bate"; return false; }
      long seq = Seq(bytes);
      State.EnsureLoaded();
      // An equal seq is accepted and re-cached. A lower one is refused, so an older but validly
      // signed feed cannot replace a newer one.
      if (seq < State.FeedSeq) { why = "feed mais antigo (seq " + seq + ") que o último aceito (" + State.FeedSeq + ")"; return false; }
      Directory.CreateDirectory(Json.Dir);
      // The cache is written only after both the signature and seq checks pass.
      File.WriteAllBytes(Cache, bytes);
      File.WriteAllText(CacheSig, sig);
      Current = Parse(bytes);
      // FeedSeq only ever rises, so an equal seq skips the save.
      if (seq > State.FeedSeq) { State.FeedSeq = seq; State.Save(); }
      why = "ok (seq " + seq + ")";
      return true;
    }

    // The seq field tells whether a feed is new. Feeds without one read as 0.
    static long Seq(byte[] bytes) {
      try {
        var rootObj = new JavaScriptSerializer().DeserializeObject(
          Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')) as Dictionary<string, object>;
        object v;
        // Only int or long count. A fractional or quoted seq reads as 0, which is refused once any
        // positive seq has been accepted.
        if (rootObj != null && rootObj.TryGetValue("seq", out v) && (v is int || v is long))
          return Convert.ToInt64(v);
      } catch { }
      return 0;
    }

    // Announcements currently on: inside their window and this program version. An announcement
    // aimed only at newer builds (minVersion beyond this one) does not even count as unseen,
    // it simply does not apply here yet.
    public static List<Notice> Notices() {
      DateTime now = DateTime.Now;
      // Kept in step with the version sent in Api.Post.
      Version me = new Version("1.1.4");
      return Current.Notices.Where(delegate(Notice n) {
        if (n.From.HasValue && n.From.Value > now) return false;
        if (n.Until.HasValue && n.Until.Value < now) return false;
        // An unparseable minVersion becomes 0.0 and never hides the notice.
        if (n.MinVersion != null && Ver(n.MinVersion) > me) return false;
        // An unparseable maxVersion becomes 0.0 and always hides it. maxVersion "1.1" also hides
        // it, because a missing build part compares below 1.1.4.
        if (n.MaxVersion != null && Ver(n.MaxVersion) < me) return false;
        return true;
      }).ToList();
    }

    // Number of current announcements not yet seen.
    public static int Unseen() {
      return Notices().Count(delegate(Notice n) { return State.Seen.Contains(n.Id) == false; });
    }

    static Version Ver(string v) {
      Version r;
      return Version.TryParse(v, out r) ? r : new Version(0, 0);
    }

    static FeedData Parse(byte[] bytes) {
      var root = new JavaScriptSerializer().DeserializeObject(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')) as Dictionary<string, object>;
      var d = new FeedData();
      if (root == null) return d;
      // The discord link is kept only when it is https.
      d.Discord = Https(Str(root, "discord"));

      var b = Obj(root, "banner");
      if (b != null) d.Banner = new Banner { Id = Str(b, "id"), Title = Str(b, "title"), Text = Str(b, "text"),
                                             Action = Str(b, "action"), Url = Str(b, "url") };

      var q = Obj(root, "question");
      if (q != null) {
        d.Question = new Question { Id = Str(q, "id"), Text = Str(q, "text"),
          Options = Arr(q, "options").Select(delegate(object o) { return o as string; })
                                     .Where(delegate(string o) { return String.IsNullOrEmpty(o) == false; }).ToList() };
        // Labels defaults to the same list as Options, so the two stay index-aligned.
        d.Question.Labels = d.Question.Options;
        // A translated question carries its own labels (options_en, options_es), used only
        // when their count matches the options.
        foreach (string suffix in Suffixes()) {
          var labels = Arr(q, "options" + suffix).OfType<string>().ToList();
          // With 3 options and 2 "_es" labels, "_es" is skipped and "_en" is tried, then the plain
          // options. The first suffix whose count matches wins.
          if (labels.Count == d.Question.Options.Count) { d.Question.Labels = labels; break; }
        }
      }

      foreach (var o in Arr(root, "notices").OfType<Dictionary<string, object>>()) {
        var n = new Notice { Id = Str(o, "id"), Title = Str(o, "title"), Text = Str(o, "text"),
          Url = Str(o, "url"), Action = Str(o, "action"), Level = Str(o, "level") ?? "info",
          MinVersion = Str(o, "minVersion"), MaxVersion = Str(o, "maxVersion") };
        DateTime t;
        if (Json.TryDate(Str(o, "from"), false, out t)) n.From = t;
        if (Json.TryDate(Str(o, "until"), false, out t)) n.Until = t;
        // Seen and Unseen work by id, so a notice without one is dropped.
        if (String.IsNullOrEmpty(n.Id) == false) d.Notices.Add(n);
      }

      foreach (var c in Arr(root, "changelog").OfType<Dictionary<string, object>>())
        d.Changelog.Add(new Change { Version = Str(c, "version") ?? "", Date = Str(c, "date") ?? "",
                                     Items = Arr(c, Items(c)).OfType<string>().ToList() });

      // Planned features.
      foreach (var i in Arr(root, "ideas").OfType<Dictionary<string, object>>())
        d.Ideas.Add(new Idea { Id = Str(i, "id") ?? "", Title = Str(i, "title") ?? "", Text = Str(i, "text") ?? "" });

      var dr = Obj(root, "drivers");
      if (dr != null)
        foreach (string vendor in new[] { "nvidia", "amd", "intel" }) {
          var g = Obj(dr, vendor); if (g == null) continue;
          var df = new DriverFeed { Version = Str(g, "version"), Recommended = Str(g, "recommended"),
                                    Date = Str(g, "date"), Url = Official(Str(g, "url"), vendor) };
          // A vendor is listed when it has either version field. Url may still be null after
          // Official.
          if (String.IsNullOrEmpty(df.Version) == false || String.IsNullOrEmpty(df.Recommended) == false) d.Drivers[vendor] = df;
        }
      return d;
    }

    // The feed must not turn into a phishing channel: the download link is kept only when it
    // is on the vendor's own site (nvidia.com, amd.com, intel.com and their subdomains, https).
    static string Official(string url, string vendor) {
      Uri u;
      if (url == null || Uri.TryCreate(url, UriKind.Absolute, out u) == false || u.Scheme != "https") return null;
      string h = u.Host.ToLowerInvariant(), dom = vendor + ".com";
      return (h == dom || h.EndsWith("." + dom)) ? url : null;
    }

    // Try the localized field (title_es, title_en) first, fall back to the bare one.
    static string[] Suffixes() { return L.Es ? new[] { "_es", "_en" } : (L.En ? new[] { "_en" } : new string[0]); }

    static string Str(Dictionary<string, object> d, string k) {
      object v;
      // A localized key whose value is not a string falls through to the next suffix.
      foreach (string s in Suffixes()) if (d.TryGetValue(k + s, out v) && v is string) return (string)v;
      return d.TryGetValue(k, out v) ? v as string : null;
    }
    static string Items(Dictionary<string, object> c) {
      foreach (string s in Suffixes()) if (Arr(c, "items" + s).Length > 0) return "items" + s;
      return "items";
    }
    static Dictionary<string, object> Obj(Dictionary<string, object> d, string k) {
      object v; return d.TryGetValue(k, out v) ? v as Dictionary<string, object> : null;
    }
    static object[] Arr(Dictionary<string, object> d, string k) {
      // A missing or non-array value yields an empty array, so callers can enumerate it without
      // null checks.
      object v; return (d.TryGetValue(k, out v) && v is object[]) ? (object[])v : new object[0];
    }
    // A link is either https or dropped: it cannot then point at javascript:, a local path
    // or another scheme.
    static string Https(string url) { return (url != null && url.StartsWith("https://")) ? url : null; }
  }

  static class State {
    public static string InstallId = "";
    public static readonly HashSet<string> Seen = new HashSet<string>();
    public static readonly HashSet<string> Dismissed = new HashSet<string>();
    public static readonly HashSet<string> Answered = new HashSet<string>();
    public static readonly HashSet<string> Voted = new HashSet<string>();
    public static string LastSeenVersion = "";
    public static DateTime? QuestionShownAt;
    // Whether the rating ask has been shown.
    public static bool AskedRating;
    // The newest issuedAt accepted.
    public static DateTime? LatestIssued;
    // Highest feed seq accepted.
    public static long FeedSeq;

    static bool loaded;
    static readonly object gate = new object();
    static string Store { get { return Path.Combine(Json.Dir, "state.json"); } }

    // Loads once, under the gate.
    public static void EnsureLoaded() { lock (gate) { if (!loaded) Load(); } }

    // Public entry takes the lock; LoadLocked is the body.
    public static void Load() {
      lock (gate) { LoadLocked(); }
    }
    static void LoadLocked() {
      // Set before reading, so a failed or unreadable file is not retried by EnsureLoaded.
      loaded = true;
      try {
        if (File.Exists(Store)) {
          var d = Json.Read(Store) as Dictionary<string, object>;
          if (d != null) {
            object v;
            if (d.TryGetValue("installId", out v)) InstallId = v as string ?? "";
            if (d.TryGetValue("lastSeenVersion", out v)) LastSeenVersion = v as string ?? "";
            if (d.TryGetValue("askedRating", out v) && v is bool) AskedRating = (bool)v;
            DateTime t;
            if (d.TryGetValue("questionShownAt", out v) && Json.TryDate(v, false, out t)) QuestionShownAt = t;
            // The two reads pass different flags to TryDate, matching the Json.Local and Json.Utc
            // writers in Save. Change them together.
            if (d.TryGetValue("latestIssued", out v) && Json.TryDate(v, true, out t)) LatestIssued = t;
            if (d.TryGetValue("feedSeq", out v) && (v is int || v is long)) FeedSeq = Convert.ToInt64(v);
            // Entries are added into the live sets without clearing them, so a second Load merges
            // rather than replaces.
            Fill(d, "seen", Seen); Fill(d, "dismissed", Dismissed); Fill(d, "answered", Answered); Fill(d, "voted", Voted);
          }
        }
      } catch { }
      // Save takes the same gate from inside Load's lock. Monitor locks are re-entrant on one
      // thread, so this does not deadlock. The id is the first 16 hex digits of a GUID.
      if (InstallId.Length == 0) { InstallId = Guid.NewGuid().ToString("N").Substring(0, 16); Save(); }
    }

    static void Fill(Dictionary<string, object> d, string key, HashSet<string> set) {
      object v;
      if (d.TryGetValue(key, out v) && v is object[])
        foreach (string s in ((object[])v).OfType<string>()) set.Add(s);
    }

    static string List(HashSet<string> set) { return "[" + String.Join(", ", set.Select(Json.Q).ToArray()) + "]"; }

    // Writes the live sets inside the lock.
    public static void Save() {
      lock (gate) {
        try {
          Json.Write(Store, "{\n  \"installId\": " + Json.Q(InstallId)
            + ",\n  \"lastSeenVersion\": " + Json.Q(LastSeenVersion) + ",\n  \"askedRating\": " + (AskedRating ? "true" : "false")
            + ",\n  \"questionShownAt\": " + (QuestionShownAt.HasValue ? Json.Local(QuestionShownAt.Value) : "null")
            + ",\n  \"latestIssued\": " + (LatestIssued.HasValue ? Json.Utc(LatestIssued.Value) : "null") + ",\n  \"feedSeq\": " + FeedSeq
            + ",\n  \"seen\": " + List(Seen) + ",\n  \"dismissed\": " + List(Dismissed)
            + ",\n  \"answered\": " + List(Answered) + ",\n  \"voted\": " + List(Voted) + "\n}\n");
        } catch { }
      }
    }
  }

  // Fire-and-forget report to the server's api. Returns the server's yes or no on a thread,
  // never blocks.
  static class Api {

    public static void Post(string path, Dictionary<string, string> fields, Action<bool> done) {
      new Thread(delegate() {
        bool ok = false;
        try {
          // A copy keeps the caller's dictionary untouched. The install and version keys override
          // any caller entries with those names.
          var all = new Dictionary<string, string>(fields);
          all["install"] = Config.Anonymous ? State.InstallId : "";
          all["version"] = "1.1.4";

          string json = "{" + String.Join(",", all.Select(delegate(KeyValuePair<string, string> kv) {
            // Only the exact strings "true" and "false" go out as JSON booleans. "True" is sent as
            // the string "True".
            return Json.Q(kv.Key) + ":" + ((kv.Value == "true" || kv.Value == "false") ? kv.Value : Json.Q(kv.Value)); }).ToArray()) + "}";
          using (var wc = Updater.Client()) {
            wc.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
            wc.Encoding = Encoding.UTF8;
            // Success needs the literal "ok":true with no space, so a reply of "ok": true reads as
            // false.
            ok = wc.UploadString("https://app.example/api/" + path, json).Contains("\"ok\":true");
          }
        } catch { }
        // Runs on the worker thread, with false after any exception. Windows Forms callers must
        // marshal back to the UI thread.
        if (done != null) done(ok);
      }) { IsBackground = true }.Start();
    }
  }
}
