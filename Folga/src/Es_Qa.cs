/*
 * Adds the two Spanish strings for the notice that reports an automatic cleanup has finished.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Qa {
        public static void Add(Dictionary<string, string> d) {
            d["Limpeza automática terminou"] = "La limpieza automática terminó";
            d["Liberou {0} em temporários e caches parados."] = "Liberó {0} en temporales y cachés sin uso.";
        }
    }
}
