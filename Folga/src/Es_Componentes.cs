/*
 * Adds Spanish texts for common window controls and buttons to the caller's dictionary, replacing
 * any value already stored under the same key.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Componentes {
        public static void Add(Dictionary<string, string> d) {
            d["Ok"] = "OK";
            // The placeholder moves: the Portuguese puts {0} last and the Spanish puts it before
            // "más", so 3 gives "y 3 más".
            d["e\u0020mais\u0020{0}"] = "y\u0020{0}\u0020más";
            d["Fechar"] = "Cerrar";
            d["Maximizar"] = "Maximizar";
            d["Restaurar"] = "Restaurar";
            d["Minimizar"] = "Minimizar";
            d["Avisos"] = "Avisos";
            d["Avisos\u0020(tem\u0020novidade)"] = "Avisos\u0020(hay\u0020novedades)";
            d["Ajustes"] = "Ajustes";
            d["Apertar"] = "Presionar";
            d["Abrir"] = "Abrir";
            d["Ligar"] = "Activar";
            d["Desligar"] = "Desactivar";
            d["Shift+Enter:\u0020{0}"] = "Shift+Enter:\u0020{0}";
        }
    }
}
