/*
 * Writes Spanish text into the caller's dictionary, each value under the exact Portuguese wording,
 * mostly for the hardware upgrade suggestions. Assignments overwrite existing keys without error,
 * and nothing is removed.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>
    /// Espanhol da bandeja, avisos, Segurança e do painel Hardware.
    /// A chave é o mesmo português que está literal no .cs, valor é a tradução.
    /// </summary>
    internal static class Es_Bandeja {
        /// <summary>
        /// d must not be null. Keys missing from this list keep whatever value they already had.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["livres"] = "libres";
            d["Limpar o PC"] = "Limpiar el PC";
            d["Sessão de jogo esperando um jogo"] = "Sesión de juego esperando un juego";
            d["Sessão de jogo desligada"] = "Sesión de juego desactivada";
            // {0} is a percentage. With 70 the value reads 70% en uso.
            d["{0}% em uso"] = "{0}% en uso";
            d["Enviar diagnóstico anônimo"] = "Enviar diagnóstico anónimo";
            d["Erros, travadas, telas abertas e o modelo do PC, pra corrigir o que dá problema"] = "Errores, bloqueos, pantallas abiertas y el modelo del PC, para corregir lo que falla";
            // Short lowercase names for each upgrade area, such as this one and the mechanical
            // drive, battery and cooling ones below, keep their article and lowercase so they fit
            // inside another sentence.
            d["a memória em canal único"] = "la memoria en canal único";
            d["Segundo pente de {0}"] = "Segundo módulo de {0}";
            d["igual ao de hoje"] = "igual al actual";
            // The leading space and middle dot are part of the value. These tails continue a
            // preceding label, so dropping the space would glue the words together.
            d[" · liga o canal duplo"] = " · activa el doble canal";
            d["Com um pente só, a memória trabalha com metade da velocidade."] = "Con un solo módulo, la memoria trabaja a la mitad de velocidad.";
            // This sentence begins with a space because it follows another sentence, and the value
            // keeps that space.
            d[" O vídeo integrado usa essa memória, então o ganho em jogo é grande."] = " El video integrado usa esa memoria, así que la mejora en juegos es grande.";
            d[" · confira se a memória do seu modelo não é soldada"] = " · revisa que la memoria de tu modelo no esté soldada";
            d["o HD mecânico"] = "el disco duro";
            d["SSD no lugar do HD"] = "SSD en lugar del disco duro";
            d["SSD pro Windows"] = "SSD para Windows";
            // The escaped quote belongs to the 2,5 size and appears in both key and value. The
            // decimal comma also stays as in the Portuguese.
            d["SATA de 2,5\" ou NVMe, se o notebook tiver slot M.2 · 500 GB ou mais"] = "SATA de 2,5\" o NVMe, si la laptop tiene ranura M.2 · 500 GB o más";
            d["NVMe de 1 TB · o HD fica pra arquivos"] = "NVMe de 1 TB · el disco duro queda para archivos";
            d["O Windows no HD demora pra ligar, abrir programas e carregar jogos. Com SSD tudo fica várias vezes mais rápido."] = "Windows en un disco duro tarda en encender, abrir programas y cargar juegos. Con un SSD todo es varias veces más rápido.";
            d["a bateria"] = "la batería";
            d["Bateria nova"] = "Batería nueva";
            d[" · procure pelo modelo do notebook"] = " · búscala por el modelo de tu laptop";
            // {0} is the share of the original capacity. With 80 the value reads La batería guarda
            // el 80% de lo que guardaba nueva.
            d["A bateria segura {0}% do que segurava nova, então dura bem menos longe da tomada."] = "La batería guarda el {0}% de lo que guardaba nueva, así que dura mucho menos lejos del enchufe.";
            d["a refrigeração"] = "la refrigeración";
            d["Limpeza interna e pasta térmica nova"] = "Limpieza interna y pasta térmica nueva";
            d["ventoinhas sem poeira e pasta trocada · vale a cada 1 ou 2 anos"] = "ventiladores sin polvo y pasta nueva · conviene cada 1 o 2 años";
            d["Notebook quente baixa o clock sozinho pra não esquentar mais. Com a refrigeração limpa, ele segura o desempenho por mais tempo."] = "Una laptop caliente baja el reloj sola para no calentarse más. Con la refrigeración limpia, mantiene el rendimiento por más tiempo.";
            d["Processador e placa de vídeo"] = "Procesador y tarjeta gráfica";
            d["No notebook eles vêm soldados na placa. O que dá pra trocar é memória, SSD e bateria."] = "En una laptop vienen soldados a la placa. Lo que se puede cambiar es memoria, SSD y batería.";
            d["Não trocam"] = "No se cambian";
            d["Antes de comprar, confira no manual do seu modelo quantos slots de memória e M.2 ele tem."] = "Antes de comprar, revisa en el manual de tu modelo cuántas ranuras de memoria y M.2 tiene.";
            // This key is lowercase with a trailing space so the text that follows reads as a new
            // word.
            d["seu notebook é "] = "tu laptop es ";
            d["Com um pente só, a memória roda na metade da velocidade, e o vídeo integrado depende dela."] = "Con un solo módulo, la memoria va a la mitad de velocidad, y el video integrado depende de ella.";
        }
    }
}
