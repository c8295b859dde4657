/*
 * Static tables of CPU and GPU models with relative gaming scores, a preferred upgrade target for
 * each CPU socket, and an ordered ladder of GPU tiers. Find turns a detected hardware name into a
 * table entry by whole-word matching. The upgrade page then compares the scores of the matched
 * part and its target to estimate a gain. Entries are not sorted, so callers filter or sort as
 * they need. Step names must equal table names for Find to resolve them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Folga {
    // Quanto cada peca rende em jogos. O numero so serve pra comparar o que da
    // upgrade hoje porque tambem escolhe o passo seguinte. Quando sair geracao
    // nova, da pra anexar uma linha que nada do codigo muda.
    internal static class UpgradeData {
        /// <summary>
        /// One table entry. Socket is the CPU platform and is empty for every GPU. Score only means
        /// something as a ratio against other scores in the same table.
        /// </summary>
        public sealed class Part { public string Name; public string Socket; public int Score; }
        /// <summary>
        /// Shorthand constructor that keeps each table entry to one call.
        /// </summary>
        private static Part P(string name, string socket, int score) {
            return new Part { Name = name, Socket = socket, Score = score };
        }

        // CPU e soquete, com a pontuacao em jogos.
        public static readonly Part[] Cpus = {
            P("Ryzen 5 1600", "AM4", 55), P("Ryzen 5 2600", "AM4", 62), P("Ryzen 5 3600", "AM4", 76),
            P("Ryzen 7 3700X", "AM4", 79), P("Ryzen 5 5500", "AM4", 84),
            P("Ryzen 5 5600G", "AM4", 86),
            P("Ryzen 5 5600", "AM4", 95), P("Ryzen 5 5600X", "AM4", 97), P("Ryzen 7 5700X", "AM4", 100), P("Ryzen 7 5800X", "AM4", 102),
            P("Ryzen 7 5700X3D", "AM4", 116), P("Ryzen 7 5800X3D", "AM4", 120),
            P("Ryzen 5 7600", "AM5", 122), P("Ryzen 5 7600X", "AM5", 124), P("Ryzen 7 7700X", "AM5", 128),
            P("Ryzen 5 9600X", "AM5", 132), P("Ryzen 7 9700X", "AM5", 136), P("Ryzen 7 7800X3D", "AM5", 152), P("Ryzen 7 9800X3D", "AM5", 168),
            P("Ryzen 9 5900X", "AM4", 104), P("Ryzen 9 5950X", "AM4", 105), P("Ryzen 7 7700", "AM5", 126),
            P("Ryzen 5 7600X3D", "AM5", 145), P("Ryzen 9 7900X", "AM5", 132), P("Ryzen 9 7950X", "AM5", 135),
            P("Ryzen 9 7950X3D", "AM5", 155), P("Ryzen 5 9600", "AM5", 130), P("Ryzen 9 9900X", "AM5", 138),
            P("Ryzen 9 9950X", "AM5", 140), P("Ryzen 9 9900X3D", "AM5", 160), P("Ryzen 9 9950X3D", "AM5", 170),
            P("i3-10100", "LGA1200", 70), P("i5-10400", "LGA1200", 78), P("i5-11400", "LGA1200", 88),
            P("i7-10700", "LGA1200", 86), P("i7-11700", "LGA1200", 94),
            P("i3-12100", "LGA1700", 86), P("i5-12400", "LGA1700", 98), P("i5-13400", "LGA1700", 103),
            P("i5-12600K", "LGA1700", 112), P("i5-13600K", "LGA1700", 125), P("i5-14600K", "LGA1700", 128),
            P("i7-13700K", "LGA1700", 133), P("i7-14700K", "LGA1700", 136),
            P("i5-14400", "LGA1700", 105), P("i7-12700K", "LGA1700", 120), P("i9-13900K", "LGA1700", 138), P("i9-14900K", "LGA1700", 140),
            P("Ultra 5 225", "LGA1851", 108), P("Ultra 5 245K", "LGA1851", 124), P("Ultra 7 265K", "LGA1851", 132), P("Ultra 9 285K", "LGA1851", 138),
        };

        // Pontuacao da GPU em jogos 1080p.
        public static readonly Part[] Gpus = {
            P("GTX 1050 Ti", "", 25),
            P("GTX 1650", "", 33), P("RX 570", "", 38), P("RX 580", "", 42), P("GTX 1060", "", 42),
            P("GTX 1660", "", 50), P("GTX 1660 SUPER", "", 55), P("RX 5600 XT", "", 62), P("RTX 2060", "", 62), P("RX 5700 XT", "", 75),
            P("RX 6600", "", 74), P("RTX 3050", "", 52), P("RTX 3060", "", 75), P("RX 6650 XT", "", 85), P("RX 7600", "", 88), P("RTX 4060", "", 88),
            P("RX 7600 XT", "", 92), P("RTX 3060 Ti", "", 90), P("RX 6700 XT", "", 97), P("RTX 4060 Ti", "", 100), P("RTX 3070", "", 100),
            P("RX 6800", "", 115), P("RX 7700 XT", "", 118), P("RTX 4070", "", 128), P("RX 7800 XT", "", 135), P("RTX 4070 SUPER", "", 145),
            P("RX 7900 GRE", "", 145), P("RTX 4070 Ti SUPER", "", 165), P("RX 7900 XT", "", 170), P("RTX 3080", "", 132), P("RTX 4070 Ti", "", 158),
            P("RTX 4080", "", 190), P("RX 7900 XTX", "", 195), P("RTX 4090", "", 240),
            P("RTX 5050", "", 84), P("RTX 5060", "", 102), P("RTX 5060 Ti", "", 112),
            P("RTX 5070", "", 148), P("RTX 5070 Ti", "", 175), P("RTX 5080", "", 195), P("RTX 5090", "", 300),
            P("RX 9060 XT", "", 110), P("RX 9070", "", 168), P("RX 9070 XT", "", 182),
        };

        // Proximo passo por plataforma.
        public static readonly Dictionary<string, string> CpuSteps = new Dictionary<string, string> {
            { "AM4", "Ryzen 7 5700X3D" }, { "AM5", "Ryzen 7 9800X3D" },
            { "LGA1700", "i5-14600K" }, { "LGA1200", "i7-11700" }, { "LGA1851", "Ultra 7 265K" },
        };

        // Degraus da GPU do mais accessivel ao melhor.
        public static readonly string[] GpuSteps = {
            "RX 7600", "RX 9060 XT", "RX 7800 XT", "RTX 5070", "RX 9070 XT", "RTX 5080",
        };

        // A peca detectada pode ter um sufixo que o nome da tabela nao tem.
        // Confere por palavra pra nao misturar 5600 com 5600X nem 5050 com 5050 Ti.
        public static Part Find(Part[] table, string name) {
            // Keeps every entry whose name appears as a whole token in the detected name and
            // returns the longest, so the most specific model wins. For "AMD Ryzen 5 5600X
            // 6-Core", Contains rejects "Ryzen 5 5600" and "Ryzen 5 5600X" is chosen. Returns null
            // when nothing matches, including for an empty name. Because the ordering is stable, a
            // tie in name length goes to the earlier table entry.
            return table
                .Where(p => Contains(name, p.Name))
                .OrderByDescending(p => p.Name.Length).FirstOrDefault();
        }

        private static bool Contains(string hay, string needle) {
            // The search ignores case and tests only the first occurrence of the needle.
            int i = hay.IndexOf(needle, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return false;
            // e is the index just past the match, where a word boundary is required.
            int e = i + needle.Length;
            // For names starting with a lowercase i, one uppercase F right after the match is
            // skipped. So "i5-12400F" still matches "i5-12400", and "i5-12600KF" matches
            // "i5-12600K".
            if (e < hay.Length && hay[e] == 'F' && needle.StartsWith("i")) e++; // i5-12600K(F)
            // The match counts if it ends the string or is followed by a character that is not a
            // letter or digit. So "5600" inside "5600X" fails, while "RTX 4070" inside "RTX 4070
            // Ti" passes and loses to the longer name in Find.
            return e >= hay.Length || !char.IsLetterOrDigit(hay[e]);
        }
    }
}
