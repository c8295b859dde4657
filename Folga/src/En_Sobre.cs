/*
 * Adds English text for the About screen to a dictionary supplied by the caller, with one
 * overwriting indexer write per Portuguese key.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>Inglês do Sobre.</summary>
    internal static class En_Sobre {
        public static void Add(Dictionary<string, string> d) {
            d["Sobre"] = "About";
            // This is the start of a sentence, but unlike other fragments in these tables it has
            // no trailing space in either key or value.
            d["Este é o"] = "This is";
            d["Feito no Brasil."] = "Made in Brazil.";
            d["O que mudou em cada versão"] = "What changed in each version";
            d["Mandar ideia ou problema"] = "Send an idea or a problem";
            d["Vai direto pra quem faz o folga"] = "Goes straight to the people who make folga";
            d["Privacidade"] = "Privacy";
            d["O que o folga envia e o que nunca sai do PC"] = "What folga sends and what never leaves your PC";
            d["Aponte a câmera do celular"] = "Point your phone camera here";
            d["Sobre o folga"] = "About folga";
            // {0} is the version placeholder, and it stays at the front of the value.
            d["Versão {0}, site, quem faz e privacidade"] = "Version {0}, website, who makes it and privacy";
        }
    }
}
