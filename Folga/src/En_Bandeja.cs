/*
 * Fills a caller-supplied dictionary with English text for Portuguese interface strings about the
 * system tray, cleanup and hardware upgrade suggestions. The key is the exact Portuguese source
 * text and the value is its English replacement. Every entry is set through the indexer, which
 * adds a missing key and silently overwrites an existing one. Because of that, running this method
 * twice, or after another method that set the same key, leaves the value written last.
 */
namespace Folga {
    internal static class En_Bandeja {
        /// <summary>
        /// The dictionary must not be null, because the first indexer write would throw. Under the
        /// default string comparer a key that differs only in an accent, a space or a letter's case
        /// is a separate entry.
        /// </summary>
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            d["livres"] = "free";
            d["Limpar o PC"] = "Clean up the PC";
            d["Sessão de jogo esperando um jogo"] = "Game session waiting for a game";
            d["Sessão de jogo desligada"] = "Game session off";
            // The {0} placeholder has to survive in the English value. If this pair is formatted
            // with one argument, a value without {0} drops the number, and a value with {1} makes
            // String.Format throw a FormatException.
            d["{0}% em uso"] = "{0}% in use";
            d["Enviar diagnóstico anônimo"] = "Send anonymous diagnostics";
            d["Erros, travadas, telas abertas e o modelo do PC, pra corrigir o que dá problema"] = "Errors, freezes, screens opened and the PC model, to fix what breaks";
            d["a memória em canal único"] = "single-channel memory";
            d["Segundo pente de {0}"] = "Second {0} memory stick";
            d["igual ao de hoje"] = "same as the current one";
            // Fragments like this one start with a space and a middle dot so they can be joined
            // onto text before them. The English keeps both, or the joined words would run
            // together.
            d[" · liga o canal duplo"] = " · turns on dual channel";
            d["Com um pente só, a memória trabalha com metade da velocidade."] = "With a single stick, memory runs at half its speed.";
            d[" O vídeo integrado usa essa memória, então o ganho em jogo é grande."] = " The integrated graphics use this memory, so the gain in games is big.";
            d[" · confira se a memória do seu modelo não é soldada"] = " · check that your model's memory isn't soldered";
            d["o HD mecânico"] = "the hard drive";
            d["SSD no lugar do HD"] = "SSD instead of the hard drive";
            d["SSD pro Windows"] = "SSD for Windows";
            // The \" is the C# escape for a literal inch mark. The key has to keep the same
            // escape, or it no longer equals the Portuguese text it translates.
            d["SATA de 2,5\" ou NVMe, se o notebook tiver slot M.2 · 500 GB ou mais"] = "2.5\" SATA or NVMe, if the laptop has an M.2 slot · 500 GB or more";
            d["NVMe de 1 TB · o HD fica pra arquivos"] = "1 TB NVMe · keep the hard drive for files";
            d["O Windows no HD demora pra ligar, abrir programas e carregar jogos. Com SSD tudo fica várias vezes mais rápido."] = "Windows on a hard drive is slow to boot, open programs and load games. With an SSD everything gets several times faster.";
            d["a bateria"] = "the battery";
            d["Bateria nova"] = "New battery";
            d[" · procure pelo modelo do notebook"] = " · search by your laptop model";
            d["A bateria segura {0}% do que segurava nova, então dura bem menos longe da tomada."] = "The battery holds {0}% of what it held when new, so it lasts much less unplugged.";
            d["a refrigeração"] = "the cooling";
            d["Limpeza interna e pasta térmica nova"] = "Internal cleaning and new thermal paste";
            d["ventoinhas sem poeira e pasta trocada · vale a cada 1 ou 2 anos"] = "dust-free fans and fresh paste · worth it every 1 or 2 years";
            d["Notebook quente baixa o clock sozinho pra não esquentar mais. Com a refrigeração limpa, ele segura o desempenho por mais tempo."] = "A hot laptop lowers its own clock to keep from heating up more. With clean cooling, it holds its performance longer.";
            d["Processador e placa de vídeo"] = "Processor and graphics card";
            d["No notebook eles vêm soldados na placa. O que dá pra trocar é memória, SSD e bateria."] = "On a laptop they're soldered to the board. What you can swap is memory, SSD and battery.";
            d["Não trocam"] = "Not swappable";
            d["Antes de comprar, confira no manual do seu modelo quantos slots de memória e M.2 ele tem."] = "Before buying, check your model's manual for how many memory and M.2 slots it has.";
            // The trailing space belongs to the key and the value alike, so that whatever follows
            // does not touch the last word.
            d["seu notebook é "] = "your laptop is ";
            d["Com um pente só, a memória roda na metade da velocidade, e o vídeo integrado depende dela."] = "With a single stick, memory runs at half speed, and the integrated graphics depend on it.";
        }
    }
}
