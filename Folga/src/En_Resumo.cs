/*
 * Adds English text for the summary suggestions to the caller's dictionary, keyed by the exact
 * Portuguese wording. Each assignment overwrites any earlier value under the same key.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>Inglês das sugestões do Resumo.</summary>
    internal static class En_Resumo {
        public static void Add(Dictionary<string, string> d) {
            d["Temporários e caches"] = "Temp files and caches";
            d["Temporários e caches · mais {0} na Lixeira"] = "Temp files and caches · plus {0} in the Recycle Bin";
            d["Use Reiniciar, não Desligar: o Desligar do Windows não zera isso"] = "Use Restart, not Shut down: Windows' Shut down doesn't reset this";
            // The two placeholders keep their order: with 2400 and 3200 the value reads RAM at
            // 2400 of 3200 MHz.
            d["RAM a {0} de {1} MHz"] = "RAM at {0} of {1} MHz";
            d["Ligue o XMP/EXPO na BIOS pra usar a velocidade toda"] = "Turn on XMP/EXPO in the BIOS to get the full speed";
            d["Driver de vídeo de {0}"] = "Graphics driver from {0}";
            d["Driver de vídeo"] = "Graphics driver";
            d["Memória em canal único"] = "Memory in single channel";
            d["Com um pente só, a memória usa metade da banda. Um segundo igual dobra isso"] = "With one stick, memory gets half the bandwidth. A matching second one doubles it";
            // {0} is the seconds count. With 4 the value reads After your changes: 4 s faster.
            d["Depois das mudanças: {0} s mais rápido"] = "After your changes: {0} s faster";
            // This entry uses both placeholders. The shorter key below covers the case with only
            // one value and needs its own entry.
            d["Último boot completo: {0} s (média dos 5 anteriores: {1} s)"] = "Last full boot: {0} s (average of the 5 before: {1} s)";
            d["Último boot completo: {0} s"] = "Last full boot: {0} s";
            d["Vale no próximo boot. O tempo conta só quando o PC reinicia de verdade."] = "Takes effect on the next boot. The time only counts on a real restart.";
            d["O tempo de boot conta só quando o PC reinicia de verdade."] = "Boot time only counts when the PC fully restarts.";
        }
    }
}
