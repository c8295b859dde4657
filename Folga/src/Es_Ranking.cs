/*
 * Adds the Spanish strings for the ranking screens to the caller's dictionary, keyed by the
 * Portuguese text. These cover the filters, friend codes, placement lines, score review, the join
 * and delete prompts and the settings rows. Many keys are sentence fragments that begin or end
 * with a space, begin in lowercase or end in a period. Each key must be matched character for
 * character, including those spaces and periods.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Ranking {
        public static void Add(Dictionary<string, string> d) {
            d["Ranking"] = "Ranking";
            d["Geral"] = "General";
            d["Iguais ao seu"] = "Iguales al tuyo";
            d["Mais frio"] = "Más frío";
            d["Todos"] = "Todos";
            d["Só amigos"] = "Solo amigos";
            // The fragment ends in a period and starts in lowercase, and both must stay for the
            // key to match.
            d["fora do ranking por agora."] = "fuera del ranking por ahora.";
            d["Fazer o teste"] = "Hacer la prueba";
            d["Entrar no ranking"] = "Entrar al ranking";
            d["Adicionar amigo"] = "Agregar amigo";
            d["Seu código de amigo: {0}"] = "Tu código de amigo: {0}";
            d["Faça o teste"] = "Haz la prueba";
            d["pra entrar no ranking."] = "para entrar al ranking.";
            d["O teste dá uma nota pro processador, a memória, o disco e a placa de vídeo."] = "La prueba le da una puntuación al procesador, la memoria, el disco y la tarjeta gráfica.";
            d["o ranking agora."] = "el ranking ahora.";
            d["Confira a internet e tente de novo."] = "Revisa internet e intenta de nuevo.";
            // The trailing space belongs to the key. A lookup with trimmed text would not find
            // this entry, and the Spanish value keeps its own trailing space.
            d["Seu PC está no "] = "Tu PC está en el ";
            d["top {0}%"] = "top {0}%";
            d["entre "] = "entre ";
            // Singular and plural are separate keys here, and again in the PC pair below.
            d["{0} igual"] = "{0} igual";
            d["{0} iguais"] = "{0} iguales";
            d["{0} PC"] = "{0} PC";
            // Spanish uses the same word for one and many, so both the singular and plural keys
            // map to "{0} PC".
            d["{0} PCs"] = "{0} PC";
            d["Nota "] = "Puntuación ";
            d["fora do ranking."] = "fuera del ranking.";
            d["Entre no ranking pra ver sua posição contra PCs iguais ao seu."] = "Entra al ranking para ver tu posición contra PC iguales al tuyo.";
            d["lendo sua posição…"] = "leyendo tu posición…";
            d["Nota {0}"] = "Puntuación {0}";
            // The ordinal sign follows {0} in both texts, so the values 3 and 120 read "3º de 120
            // en general".
            d["{0}º de {1} no geral"] = "{0}º de {1} en general";
            d["Nenhum amigo ainda"] = "Ningún amigo todavía";
            d["Mande seu código {0} e adicione o de quem também usa o folga"] = "Manda tu código {0} y agrega el de quien también usa folga";
            d["Adicione o código de quem também usa o folga"] = "Agrega el código de quien también usa folga";
            d["Carregando…"] = "Cargando…";
            d["Ninguém nesta lista ainda"] = "Nadie en esta lista todavía";
            // The leading space and middle dot are part of the key, and the value becomes " · tú".
            d[" · você"] = " · tú";
            d["Nota"] = "Puntuación";
            d["Temperatura no teste"] = "Temperatura en la prueba";
            d["Clock da GPU no teste"] = "Reloj de la GPU en la prueba";
            d["Clock da CPU no teste"] = "Reloj de la CPU en la prueba";
            d["País"] = "País";
            d["Teste"] = "Prueba";
            d["Melhor nota {0}"] = "Mejor puntuación {0}";
            d["em análise."] = "en revisión.";
            // This entry and the next are separate texts for the same under-review state. The
            // first speaks of a new score and the second of the score that still counts.
            d["Bem acima do comum pra essas peças. Entra no ranking depois de conferida."] = "Muy por encima de lo normal para estas piezas. Entra al ranking cuando se revise.";
            d["Esta nota ficou em análise. No ranking vale a anterior."] = "Esta puntuación quedó en revisión. En el ranking vale la anterior.";
            d["Seu PC é o "] = "Tu PC es el ";
            d["{0}º de {1}"] = "{0}º de {1}";
            d["entre PCs iguais."] = "entre PC iguales.";
            d["no geral."] = "en general.";
            d["{0}º lugar"] = "{0}º lugar";
            d["Muitos envios agora. Tenta de novo daqui a pouco."] = "Demasiados envíos ahora. Intenta de nuevo en un rato.";
            d["O ranking não aceitou este resultado. Rode o teste de novo."] = "El ranking no aceptó este resultado. Haz la prueba de nuevo.";
            // The key speaks of letters and numbers, while the Spanish says "caracteres". Both
            // keep the length at 6 as literal text.
            d["Cole o código de 6 letras e números que aparece no ranking do seu amigo. Um código da lista, escrito de novo, sai dela."] = "Pega el código de 6 caracteres que aparece en el ranking de tu amigo. Un código de la lista, escrito de nuevo, sale de ella.";
            d["Pronto"] = "Listo";
            d["Entrar no ranking?"] = "¿Entrar al ranking?";
            d["Seu PC aparece como {0}."] = "Tu PC aparece como {0}.";
            d["Seu PC aparece com um apelido sorteado, tipo {0}."] = "Tu PC aparece con un apodo al azar, tipo {0}.";
            // Here "chave" means a switch, so it becomes "interruptor", as it also does in the
            // delete prompt below.
            d["A chave fica nos Ajustes."] = "El interruptor está en Ajustes.";
            d["Participar"] = "Participar";
            d["Peças"] = "Piezas";
            d["Temperaturas"] = "Temperaturas";
            d["CPU {0} °C"] = "CPU {0} °C";
            d["GPU {0} °C"] = "GPU {0} °C";
            d["CPU {0} MHz"] = "CPU {0} MHz";
            d["GPU {0} MHz"] = "GPU {0} MHz";
            d["do teste de desempenho"] = "de la prueba de rendimiento";
            d["processador, placa de vídeo e RAM"] = "procesador, tarjeta gráfica y RAM";
            d["Temperaturas e clock"] = "Temperaturas y reloj";
            d["os do teste"] = "los de la prueba";
            d["a sigla, pela conexão"] = "la sigla, por la conexión";
            d["Apagar do ranking?"] = "¿Borrar del ranking?";
            // The value lists the same three things as the key: score, nickname and friend code.
            d["Some a sua nota, o apelido e o código de amigo. A chave do ranking desliga junto."] = "Se van tu puntuación, el apodo y el código de amigo. El interruptor del ranking se apaga también.";
            d["Não deu pra apagar agora. Confira a internet e tente de novo."] = "No se pudo borrar ahora. Revisa internet e intenta de nuevo.";
            d["Seus resultados saíram do ranking"] = "Tus resultados salieron del ranking";
            d["Participar do ranking"] = "Participar en el ranking";
            d["Nota, peças, temperaturas e clock do teste, com um apelido e o país"] = "Puntuación, piezas, temperaturas y reloj de la prueba, con un apodo y el país";
            d["Apagar meus resultados do ranking"] = "Borrar mis resultados del ranking";
            d["Tira a nota, o apelido e o código de amigo do folga.dev"] = "Quita la puntuación, el apodo y el código de amigo de folga.dev";
            d["Ranking do folga"] = "Ranking de folga";
            d["Nota {0} · sua posição entre PCs iguais ao seu"] = "Puntuación {0} · tu posición entre PC iguales al tuyo";
            d["Sua nota contra PCs iguais ao seu, depois do teste de desempenho"] = "Tu puntuación contra PC iguales al tuyo, después de la prueba de rendimiento";
        }
    }
}
