using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Folga
{
    /// <summary>
    /// Translations are keyed by the exact Portuguese text.
    /// </summary>
    internal static class L
    {
        // mesmas tabelas da casca: cada DLL tem so as traducoes da propria tela,
        // e qualquer texto que nao estiver na tabela sai na lingua original
        public static readonly string[] Codes = new string[] { "pt", "en", "es" };
        private static string code = "pt";
        private static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
        private static CultureInfo culture = new CultureInfo("pt-BR");

        public static string Code { get { return code; } }
        public static bool En { get { return code == "en"; } }
        public static bool Es { get { return code == "es"; } }
        public static CultureInfo Culture { get { return culture; } }

        // "pt"/"en"/"es" ou "auto" (let a cultura do sistema)
        public static void Init(string mode)
        {
            // Any mode not in Codes, such as "auto" or null, falls back to the system language.
            code = Array.IndexOf(Codes, mode) >= 0 ? mode : FromSystem();
            culture = CultureFor(code);
            if (code == "pt") return;   // tabela vai tudo em portugues
            Load("En_");
            // Spanish also loads English, so T can fall back to it.
            if (code == "es") Load("Es_");   // espanhol cai em ingles antes do ptBR
        }

        private static string FromSystem()
        {
            string c = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Any system language other than pt or es gets English.
            return c == "pt" || c == "es" ? c : "en";
        }

        // dado de tela que nao vem do texto (datas, R$, %, horas) segue a escolha do folga
        private static CultureInfo CultureFor(string c)
        {
            if (c == "en") return new CultureInfo("en-US");
            if (c == "pt") return new CultureInfo("pt-BR");
            CultureInfo sys = CultureInfo.CurrentCulture;
            if (sys.TwoLetterISOLanguageName == "es" && !sys.IsNeutralCulture)
                return new CultureInfo(sys.Name);   // o pais do sistema: es-ES, es-AR...
            // Takes the first culture the OS knows. One it doesn't know throws
            // CultureNotFoundException and the loop moves on.
            foreach (string name in new string[] { "es-419", "es-MX", "es" })
            {
                try { return new CultureInfo(name); }
                catch (CultureNotFoundException) { }
            }
            return CultureInfo.InvariantCulture;
        }

        private static void Load(string prefix)
        {
            // Calling Init again does not reload a table.
            if (tables.ContainsKey(prefix)) return;
            Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.Ordinal);
            tables[prefix] = d;
            foreach (Type t in typeof(L).Assembly.GetTypes())
            {
                // Every type named with the prefix that has a public static Add gets to fill the
                // table. Duplicate keys keep the last value written.
                if (!t.Name.StartsWith(prefix, StringComparison.Ordinal)) continue;
                MethodInfo m = t.GetMethod("Add", BindingFlags.Public | BindingFlags.Static);
                if (m != null) m.Invoke(null, new object[] { d });
            }
        }

        private static bool Find(string prefix, string pt, out string s)
        {
            s = null;
            Dictionary<string, string> d;
            return tables.TryGetValue(prefix, out d) && d.TryGetValue(pt, out s);
        }

        public static string T(string pt)
        {
            if (code == "pt" || pt == null) return pt;
            string s;
            if (code == "es" && Find("Es_", pt, out s)) return s;   // tradução própria do espanhol
            // A missing key returns the Portuguese text unchanged.
            if (!Find("En_", pt, out s)) return pt;
            return s;
        }

        // formata com a cultura certa (1.234,56 / 1,234.56) e usa o texto da lingua
        public static string F(string ptFormat, params object[] args)
        {
            // The same format "{0:N2}" with 1234.56 gives "1.234,56" under pt-BR and "1,234.56"
            // under en-US.
            return string.Format(culture, T(ptFormat), args);
        }

        // "{0} item" / "{0} itens" e suas traducoes
        public static string P(long n, string one, string many)
        {
            // Only n == 1 is singular, so 0 uses the plural: "0 itens".
            return F(n == 1 ? one : many, n);
        }
    }
}
