/*
 * Adds the Spanish strings for the summary cards to the caller's dictionary, keyed by the
 * Portuguese text. These cover temporary files and the Recycle Bin, memory speed and single
 * channel, the video driver date, and boot-time results.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Resumo {
        public static void Add(Dictionary<string, string> d) {
            d["Temporários e caches"] = "Temporales y cachés";
            // The Recycle Bin size goes into {0}, after the fixed "Temporales y cachés" prefix.
            d["Temporários e caches · mais {0} na Lixeira"] = "Temporales y cachés · y {0} en la Papelera";
            d["Use Reiniciar, não Desligar: o Desligar do Windows não zera isso"] = "Usa Reiniciar, no Apagar: el Apagar de Windows no reinicia esto";
            // Two slots in the same order, current speed then rated speed: 2400 and 3200 give "RAM
            // a 2400 de 3200 MHz".
            d["RAM a {0} de {1} MHz"] = "RAM a {0} de {1} MHz";
            d["Ligue o XMP/EXPO na BIOS pra usar a velocidade toda"] = "Activa XMP/EXPO en la BIOS para usar toda la velocidad";
            d["Driver de vídeo de {0}"] = "Driver de video de {0}";
            d["Driver de vídeo"] = "Driver de video";
            d["Memória em canal único"] = "Memoria en un solo canal";
            d["Com um pente só, a memória usa metade da banda. Um segundo igual dobra isso"] = "Con un solo módulo, la memoria usa la mitad del ancho de banda. Un segundo igual lo duplica";
            d["Depois das mudanças: {0} s mais rápido"] = "Después de los cambios: {0} s más rápido";
            // The 5 earlier boots are literal text, and only the two second values fill {0} and
            // {1}.
            d["Último boot completo: {0} s (média dos 5 anteriores: {1} s)"] = "Último arranque completo: {0} s (promedio de los 5 anteriores: {1} s)";
            d["Último boot completo: {0} s"] = "Último arranque completo: {0} s";
            d["Vale no próximo boot. O tempo conta só quando o PC reinicia de verdade."] = "Aplica en el próximo arranque. El tiempo solo cuenta cuando la PC se reinicia de verdad.";
            d["O tempo de boot conta só quando o PC reinicia de verdade."] = "El tiempo de arranque solo cuenta cuando el PC se reinicia de verdad.";
        }
    }
}
