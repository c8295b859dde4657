/*
 * Adds further Spanish entries about parts missing from the comparison data and about driver age,
 * writing into the passed dictionary through the indexer. None of its keys repeats a key of the
 * hardware table, so it adds entries instead of replacing them, whatever order the two Add calls
 * run in.
 */
namespace Folga {
    static class Es_HardwareFix {
        public static void Add(System.Collections.Generic.Dictionary<string,string> d) {
            d[" · versão {0}"] = " · versión {0}";
            // The Portuguese picks "a" or "o" by the gender of the part, and the Spanish keeps a
            // matching "la" or "el", so each form stays its own key.
            d["Ainda não conheço a {0}"] = "Todavía no conozco la {0}";
            d["Ainda não conheço o {0}"] = "Todavía no conozco el {0}";
            d["Ainda não tenho dados dessa peça, então ela fica fora da comparação."] = "Todavía no tengo datos de esta pieza, así que queda fuera de la comparación.";
            d["Driver antigo"] = "Driver antiguo";
            d["Tem driver mais novo"] = "Hay un driver más nuevo";
            d["No que eu conheço, não achei nenhuma troca que valha muito a pena agora."] = "De lo que conozco, no encontré ningún cambio que valga mucho la pena ahora.";
            d["Não deu pra"] = "No se pudo";
            d["Seu driver de vídeo tem mais de 6 meses. Em notebook, confira primeiro no site do fabricante do notebook."] = "Tu driver de video tiene más de 6 meses. En una laptop, revisa primero el sitio del fabricante de la laptop.";
            d["Seu driver de vídeo tem mais de 6 meses. Vale conferir no site oficial."] = "Tu driver de video tiene más de 6 meses. Vale la pena revisar el sitio oficial.";
            d["Site oficial"] = "Sitio oficial";
            d["Tem driver de vídeo mais novo. Em notebook, confira primeiro no site do fabricante do notebook."] = "Hay un driver de video más nuevo. En una laptop, revisa primero el sitio del fabricante de la laptop.";
            // {0} is the newer driver version and {1} the installed one, in that order in both
            // languages.
            d["Tem driver de vídeo mais novo: {0} (o seu é {1})."] = "Hay un driver de video más nuevo: {0} (el tuyo es {1}).";
            d["Um segundo pente igual liga o dual channel, que dá mais banda pra memória e costuma render FPS em jogos que pesam no processador."] = "Un segundo módulo igual activa el dual channel, que da más ancho de banda a la memoria y suele sumar FPS en juegos que exigen al procesador.";
            d["comparar tudo."] = "comparar todo.";
        }
    }
}
