/*
 * Adds the Spanish strings for the About page and its settings row to the caller's dictionary,
 * keyed by the Portuguese text. The only slot is {0} in the last entry, which takes the version
 * number.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Sobre {
        public static void Add(Dictionary<string, string> d) {
            d["Sobre"] = "Acerca de";
            d["Este é o"] = "Este es";
            d["Feito no Brasil."] = "Hecho en Brasil.";
            d["O que mudou em cada versão"] = "Lo que cambió en cada versión";
            d["Mandar ideia ou problema"] = "Enviar una idea o un problema";
            d["Vai direto pra quem faz o folga"] = "Llega directo a quienes hacen folga";
            d["Privacidade"] = "Privacidad";
            d["O que o folga envia e o que nunca sai do PC"] = "Lo que folga envía y lo que nunca sale de tu PC";
            d["Aponte a câmera do celular"] = "Apunta la cámara del celular";
            d["Sobre o folga"] = "Acerca de folga";
            d["Versão {0}, site, quem faz e privacidade"] = "Versión {0}, sitio, quién lo hace y privacidad";
        }
    }
}
