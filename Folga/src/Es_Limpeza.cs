/*
 * Adds the Spanish strings for disk cleanup and the weekly automatic cleanup to the caller's
 * dictionary, keyed by the Portuguese text. These cover the nothing-removed notice, a disconnected
 * disk, the schedule lines and the errors for turning the feature on.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Limpeza {
        public static void Add(Dictionary<string, string> d) {
            d["Sobras de atualizações antigas"] = "Restos de actualizaciones antiguas";
            d["Nada saiu agora"] = "Esta vez no se borró nada";
            d["O que sobrou estava em uso por programas abertos. Feche-os e procure de novo."] = "Lo que quedó lo están usando programas abiertos. Ciérralos y busca de nuevo.";
            d["O disco {0} foi desconectado"] = "El disco {0} se desconectó";
            // This entry and the next differ only in the trailing "last one was {0}" part. One
            // carries the date slot and the other has no slot at all.
            d["Limpeza automática: toda semana · a última foi {0}"] = "Limpieza automática: cada semana · la última fue {0}";
            d["Limpeza automática: toda semana"] = "Limpieza automática: cada semana";
            d["Limpeza automática liberou {0}"] = "La limpieza automática liberó {0}";
            d["Limpeza automática toda semana"] = "Limpieza automática cada semana";
            d["No domingo, com o PC parado e na tomada: só temporários e caches velhos"] = "Los domingos, con la PC inactiva y enchufada: solo temporales y cachés viejos";
            d["Instale o folga pra ligar a limpeza automática"] = "Instala folga para activar la limpieza automática";
            d["Não deu pra mudar a limpeza automática agora"] = "No se pudo cambiar la limpieza automática ahora";
            // The 7 days are literal wording with no slot, so changing the period means editing
            // both texts.
            d["Limpeza automática semanal do folga: só temporários e caches parados há mais de 7 dias."] = "Limpieza automática semanal de folga: solo temporales y cachés sin usar desde hace más de 7 días.";
        }
    }
}
