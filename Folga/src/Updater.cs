using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace Folga {
    /// <summary>
    /// Updates from the update host: the signed feed, the signed description of the newest
    /// release, and the exe it names. Every web call of the program goes through Client().
    /// </summary>
    internal static class Updater {
        const string Base = "https://updates.example";
        // Chave pública do canal de atualizações: só quem tem a privada assina o feed e as versões.
        const string PublicKey = "<RSAKeyValue><Modulus>uaLos4xAiGnq1ajjSZsSbH6KuHz0iLTyq+la3Z0LizsiiFpB54+37duCp74j/Z8WaA3zuNaG7Og2aKElmG2hbiivsmuHmLhnYcwxHZldttiCKgso4KIanypbK2Kdb82zxDldVVsLqfQj8qm3rKxff7cK+qq21cDUZl9Nr39PT9JbNWzupHFoDdCYYVKWwxfT6Iui9NK31YVkgV837aWZMtjFmXXtlQqMKkTGec/CDOAAhJIuVnkeqOV6Roc4xQNOPQtIHjPlgfmc0l3tQX8orrKvWOztHCOJwzUsIbcQ8dgIK4htgMAaPnalCIeOgsTXnUi5gOn/lz4Jxp0zmAT8Yw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        internal sealed class Release {
            public string Version = "", Url = "", Notes = "", Sha256 = "";
            public long Size;
        }

        // Este build tem canal de atualização: endereço e chave.
        public static bool Updates { get { return Base.Length > 0 && PublicKey.Length > 0; } }
        public static bool Enabled { get { return Updates; } }

        /// <summary>
        /// A web client with timeouts. FOLGA_SERVER (a base address on this machine) sends the
        /// requests for the product's hosts there: https://host/path goes to FOLGA_SERVER/host/path.
        /// </summary>
        sealed class Web : WebClient {
            protected override WebRequest GetWebRequest(Uri address) {
                string server = Environment.GetEnvironmentVariable("FOLGA_SERVER");
                if (!string.IsNullOrEmpty(server) && address.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                    address = new Uri(server.TrimEnd('/') + "/" + address.Host + address.PathAndQuery);
                WebRequest r = base.GetWebRequest(address);
                r.Timeout = 20000;
                var http = r as HttpWebRequest;
                if (http != null) { http.ReadWriteTimeout = 30000; http.UserAgent = "folga/" + Installer.Version; }
                return r;
            }
        }

        public static WebClient Client() {
            try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; } catch { }
            return new Web();
        }

        // Bytes de um arquivo do servidor de atualizações; lança se não deu.
        public static byte[] Fetch(string name) {
            using (WebClient c = Client()) return c.DownloadData(Base + "/" + name);
        }

        /// <summary>
        /// RSA-SHA256 of the exact bytes against the public key above; sig is base64. False on any
        /// error.
        /// </summary>
        public static bool Verify(byte[] data, string sig) {
            try {
                using (var rsa = new RSACryptoServiceProvider()) {
                    rsa.FromXmlString(PublicKey);
                    return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(sig.Trim()));
                }
            } catch { return false; }
        }

        static string Str(Dictionary<string, object> d, string k) { object o; return d.TryGetValue(k, out o) && o != null ? o.ToString() : ""; }

        /// <summary>
        /// The newest signed release newer than this one, or null with the reason. A network
        /// failure, a bad signature and a replayed older description all set refused.
        /// </summary>
        public static Release Check(out bool refused, out string why) {
            refused = true;
            Dictionary<string, object> d;
            try {
                byte[] bytes = Fetch("latest.json");
                string sig = Encoding.UTF8.GetString(Fetch("latest.json.sig")).Trim().TrimStart('\uFEFF');
                if (!Verify(bytes, sig)) { why = "assinatura da versão não bate"; return null; }
                d = new JavaScriptSerializer().DeserializeObject(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')) as Dictionary<string, object>;
                if (d == null) { why = "descrição da versão ilegível"; return null; }
            } catch (Exception ex) {
                why = ex.Message;
                return null;
            }
            // Uma descrição assinada mais antiga que a última vista não volta a valer.
            DateTime issued;
            State.EnsureLoaded();
            if (Json.TryDate(Str(d, "issuedAt"), true, out issued)) {
                if (State.LatestIssued.HasValue && issued < State.LatestIssued.Value) { why = "descrição de versão mais antiga que a última vista"; return null; }
                if (!State.LatestIssued.HasValue || issued > State.LatestIssued.Value) { State.LatestIssued = issued; State.Save(); }
            }
            refused = false;
            var r = new Release { Version = Str(d, "version"), Url = Str(d, "url"), Sha256 = Str(d, "sha256").ToLowerInvariant() };
            long.TryParse(Str(d, "size"), out r.Size);
            string local = Str(d, "notes_" + L.Code);
            r.Notes = local.Length > 0 ? local : Str(d, "notes");
            if (Drivers.Compare(r.Version, Installer.Version) <= 0) {
                why = "a " + Installer.Version + " é a mais nova";
                return null;
            }
            why = "";
            return r;
        }

        public static Release Check(out bool failed) {
            bool refused;
            string why;
            Release r = Check(out refused, out why);
            failed = r == null && refused;
            return r;
        }

        static string Exe { get { return Path.GetFullPath(Installer.Exe); } }

        /// <summary>
        /// Downloads the release next to the installed exe, checks its size and hash, and swaps
        /// it in (the running exe can be renamed, not overwritten). Null on success, else the
        /// reason. From the command line (fromWindow false) an open window is asked to close first.
        /// </summary>
        public static string Apply(Release r, Action<int> percent, bool fromWindow) {
            if (!string.Equals(Path.GetFullPath(Application.ExecutablePath), Exe, StringComparison.OrdinalIgnoreCase))
                return L.T("esta cópia não é a instalada; baixe a versão nova pelo instalador em folga.dev");
            string fresh = Exe + ".new", old = Exe + ".old";
            byte[] data;
            try {
                using (WebClient c = Client())
                using (Stream s = c.OpenRead(r.Url))
                using (var m = new MemoryStream()) {
                    var buf = new byte[81920];
                    int n, last = -1;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0) {
                        m.Write(buf, 0, n);
                        int p = r.Size > 0 ? (int)Math.Min(100, m.Length * 100 / r.Size) : 0;
                        if (p != last && percent != null) { last = p; percent(p); }
                    }
                    data = m.ToArray();
                }
            } catch (WebException ex) {
                return ex.Status == WebExceptionStatus.Timeout
                    ? L.T("o download parou de andar; confira a internet e tente de novo") : L.T("o download não terminou");
            } catch { return L.T("o download não terminou"); }
            if (r.Size > 0 && data.Length != r.Size) return L.T("o download não terminou");
            using (var sha = SHA256.Create())
                if (BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant() != r.Sha256)
                    return L.T("o arquivo baixado não bate com a versão publicada");
            try { File.WriteAllBytes(fresh, data); } catch { return L.T("não deu pra gravar a versão nova"); }
            if (!fromWindow) Installer.AskToExit(10000);
            try {
                if (File.Exists(old)) File.Delete(old);
                File.Move(Exe, old);
                try { File.Move(fresh, Exe); } catch { File.Move(old, Exe); throw; }
            } catch {
                try { File.Delete(fresh); } catch { }
                return L.T("não deu pra trocar o exe");
            }
            return null;
        }

        // O que uma troca anterior deixou: o exe antigo e um download pela metade.
        public static void CleanupOld() {
            foreach (string dir in new[] { Exe, Path.GetFullPath(Application.ExecutablePath) }.Distinct())
                foreach (string f in new[] { dir + ".old", dir + ".new" })
                    try { if (File.Exists(f)) File.Delete(f); } catch { }
        }
    }
}
