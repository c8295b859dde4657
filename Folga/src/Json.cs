/*
 * Small helpers for hand-built JSON text and file storage. Q quotes and escapes a string, Local
 * and Utc turn timestamps into quoted strings, and TryDate parses them back. Read parses a file
 * with JavaScriptSerializer, and Write replaces a file through a temporary copy inside the
 * per-user Dir folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Folga {
    // JSON mínimo. Só para falar com o servidor e guardar arquivos no cache.
    internal static class Json {
        public static string Dir {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "folga"); }
        }

        public static string Q(string s) {
            var b = new StringBuilder("\"");
            string src = s ?? "";
            for (int i = 0; i < src.Length; i++) {
                char c = src[i];
                if (c == '"') b.Append("\\\"");
                else if (c == '\\') b.Append("\\\\");
                else if (c == '\n') b.Append("\\n");
                else if (c == '\r') b.Append("\\r");
                else if (c == '\t') b.Append("\\t");
                else if (c < 0x20) b.Append("\\u").Append(((int)c).ToString("x4"));
                else b.Append(c);
            }
            return b.Append('"').ToString();
        }

        // Momento local e em UTC, em texto invariante.
        public static string Local(DateTime t) { return Q(t.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)); }
        /// <summary>
        /// The time is converted to UTC first and a literal Z is appended to mark it as UTC.
        /// </summary>
        public static string Utc(DateTime t) { return Q(t.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss'Z'", CultureInfo.InvariantCulture)); }
        /// <summary>
        /// Input that is not a string returns false. When utc is true, a string without a zone is
        /// taken as UTC and the result has Kind Utc; otherwise the string is assumed to be local
        /// time.
        /// </summary>
        public static bool TryDate(object v, bool utc, out DateTime d) {
            d = default(DateTime);
            string s = v as string;
            if (s == null) return false;
            DateTimeStyles style = utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.AssumeLocal;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, style, out d);
        }

        /// <summary>
        /// Returns the serializer's generic object graph; read or parse errors propagate to the
        /// caller.
        /// </summary>
        public static object Read(string path) {
            return new System.Web.Script.Serialization.JavaScriptSerializer()
                .DeserializeObject(File.ReadAllText(path));
        }

        public static void Write(string path, string json) {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + ".tmp";
            // The content is written to path.tmp first, as UTF-8 without a BOM, so the target is
            // swapped in whole rather than written in place.
            File.WriteAllText(tmp, json, new UTF8Encoding(false));
            if (!File.Exists(path)) File.Move(tmp, path);
            else {
                // The last argument makes Replace ignore metadata-merge errors. If Replace still
                // throws, the code deletes the target and moves the temp file into its place.
                try { File.Replace(tmp, path, null, true); }
                catch (Exception) { File.Delete(path); File.Move(tmp, path); }
            }
        }
    }
}
