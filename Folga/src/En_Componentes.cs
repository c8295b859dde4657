/*
 * Adds to a caller-supplied dictionary the English text for shared interface controls: window
 * buttons, notices, settings and generic action verbs. The capitalization of "Ok" changes to "OK",
 * and each key is written through the indexer, so a later write to the same key replaces it.
 */
namespace Folga {
    internal static class En_Componentes {
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            d["Ok"] = "OK";
            d["e mais {0}"] = "and {0} more";
            d["Fechar"] = "Close";
            d["Maximizar"] = "Maximize";
            d["Restaurar"] = "Restore";
            d["Minimizar"] = "Minimize";
            d["Avisos"] = "Notices";
            d["Avisos (tem novidade)"] = "Notices (something new)";
            d["Ajustes"] = "Settings";
            d["Apertar"] = "Press";
            d["Abrir"] = "Open";
            d["Ligar"] = "Turn on";
            d["Desligar"] = "Turn off";
            // The Shift+Enter key combination stays the same in English. Only {0}, the action it
            // triggers, is substituted.
            d["Shift+Enter: {0}"] = "Shift+Enter: {0}";
        }
    }
}
