/*
 * Registers the Spanish texts for the game screens in the caller's dictionary. Each key is the
 * Portuguese source string and each value is its Spanish wording.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Jogos {
        /// <summary>
        /// Each entry is assigned through the indexer, so a key that is already present is
        /// overwritten instead of throwing. The {0} and {1} slots appear in each value in the same
        /// order as in its key.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["Num notebook, o Equilibrado já é o ideal"] = "En una laptop, Equilibrado ya es lo ideal";
            d["Sessão de jogo anterior desfeita: apps e plano de energia de volta"] = "Sesión de juego anterior deshecha: apps y plan de energía restaurados";
            d["Monitor em {0} Hz, mas aguenta {1} Hz"] = "Monitor a {0} Hz, pero soporta {1} Hz";
            d["Imagem mais fluida nos jogos · dá pra voltar se falhar"] = "Imagen más fluida en los juegos · se puede revertir si falla";
            d["{0} · imagem mais fluida, dá pra voltar se falhar"] = "{0} · imagen más fluida, se puede revertir si falla";
            d["Ajustar"] = "Ajustar";
            d["O Windows não aceitou {0} Hz nessa tela"] = "Windows no aceptó {0} Hz en esta pantalla";
            d["A imagem está ok?"] = "¿La imagen se ve bien?";
            // The 15 seconds are literal text in both languages; only the refresh rate goes
            // through {0}.
            d["Se você não confirmar, a tela volta pra {0} Hz em 15 segundos."] = "Si no confirmas, la pantalla vuelve a {0} Hz en 15 segundos.";
            d["Manter {0} Hz"] = "Mantener {0} Hz";
            d["Monitor voltou pra {0} Hz"] = "El monitor volvió a {0} Hz";
            d["Monitor ajustado de {0} pra {1} Hz"] = "Monitor ajustado de {0} a {1} Hz";
            d["Modos das telas"] = "Modos de las pantallas";
            d["Resolução e taxa de cada tela agora."] = "Resolución y frecuencia de cada pantalla ahora.";
            d["{0} Hz agora · {1}"] = "{0} Hz ahora · {1}";
        }
    }
}
