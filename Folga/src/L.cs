using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Folga {
    // Idioma da interface. O texto de origem é o próprio português: T("texto") devolve o mesmo
    // "texto" quando o idioma é português ou a string ainda não foi traduzida, então não existe
    // chave para dessincronizar e nada muda onde a tradução está ausente.
    internal static class L {
        public static readonly string[] Codes = new[] { "pt", "en", "es" };
        private static string code = "pt";
        public static string Code { get { return code; } }
        public static bool En { get { return code == "en"; } }
        public static bool Es { get { return code == "es"; } }
        private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        private static CultureInfo culture = new CultureInfo("pt-BR");
        public static CultureInfo Culture { get { return culture; } }

        // Um modo fora da lista (como "auto") segue o idioma do Windows.
        public static void Init(string mode) {
            // FromSystem maps any Windows language other than pt or es to en.
            code = Array.IndexOf(Codes, mode) >= 0 ? mode : FromSystem();
            culture = CultureFor(code);
            // Portuguese loads nothing. Spanish also loads English as a fallback.
            if (code == "pt") return;
            Load("En_");
            if (code == "es") Load("Es_");
        }

        private static string FromSystem() {
            string two = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return two == "pt" || two == "es" ? two : "en";
        }

        // Espanhol segue o país do Windows quando ele já é de língua espanhola; senão tenta
        // variantes genéricas e, por último, cai na cultura invariante.
        private static CultureInfo CultureFor(string c) {
            if (c == "en") return new CultureInfo("en-US");
            if (c == "pt") return new CultureInfo("pt-BR");
            var sys = CultureInfo.CurrentCulture;
            // A specific Spanish culture from Windows is kept as is, e.g. es-AR.
            if (sys.TwoLetterISOLanguageName == "es" && !sys.IsNeutralCulture) return new CultureInfo(sys.Name);
            foreach (string name in new[] { "es-419", "es-MX", "es" }) {
                try { return new CultureInfo(name); } catch (CultureNotFoundException) { }
            }
            return CultureInfo.InvariantCulture;
        }

        // Junta as tabelas dos tipos cujo nome começa com o prefixo: cada um tem um método
        // estático Add que preenche o dicionário.
        private static void Load(string prefix) {
            // Each table is built once and registered before it is filled.
            if (tables.ContainsKey(prefix)) return;
            var t = new Dictionary<string, string>(StringComparer.Ordinal);
            tables[prefix] = t;
            // Every type whose name has the prefix contributes, so one language can be split
            // across several types.
            foreach (var m in typeof(L).Assembly.GetTypes().Where(x => x.Name.StartsWith(prefix, StringComparison.Ordinal))) {
                var build = m.GetMethod("Add", BindingFlags.Public | BindingFlags.Static);
                if (build != null) build.Invoke(null, new object[] { t });
            }
        }

        private static bool Find(string prefix, string pt, out string s) {
            s = null;
            Dictionary<string, string> t;
            return tables.TryGetValue(prefix, out t) && t.TryGetValue(pt, out s);
        }

        public static string T(string pt) {
            if (code == "pt" || pt == null) return pt;
            string s;
            // Spanish falls back to English, then to the Portuguese source.
            if (code == "es" && Find("Es_", pt, out s)) return s;
            return Find("En_", pt, out s) ? s : pt;
        }

        public static string F(string ptFormat, params object[] args) {
            // Numbers and dates in args follow the UI culture.
            return string.Format(culture, T(ptFormat), args);
        }

        // Singular ou plural conforme n.
        public static string P(long n, string one, string many) { return F(n == 1 ? one : many, n); }
    }
}
