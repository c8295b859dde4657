/*
 * Fills a dictionary owned by the caller with Spanish texts for the performance test. Each entry
 * is keyed by the exact Portuguese text it replaces. The single static method keeps no state:
 * every assignment goes through the dictionary indexer, which adds a missing key and overwrites an
 * existing one. So calling it again, or after another table that wrote the same key, leaves this
 * file's value in place. A null dictionary makes the first assignment throw NullReferenceException
 * before any entry is written. Values keep the numbered placeholders of their keys, so arguments
 * prepared for the Portuguese text fit the Spanish one.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Bench {
        public static void Add(Dictionary<string, string> d) {
            d["\u0020(junção {0} °C)"] = "\u0020(unión {0} °C)";
            d["\u0020·\u0020até\u0020{0}"] = "\u0020·\u0020hasta\u0020{0}";
            d["\u0020meu\u0020PC"] = "\u0020mi\u0020PC";
            // Key and value are the same string, so a lookup on this entry gives back exactly the
            // text it was given.
            d["{0}\u0020°C"] = "{0}\u0020°C";
            d["{0}\u0020blocos\u0020de\u0020conta\u0020por\u0020segundo"] = "{0}\u0020bloques\u0020de\u0020cálculo\u0020por\u0020segundo";
            d["{0}\u0020pontos"] = "{0}\u0020puntos";
            // The value keeps all three placeholders in the key's order, so with 5200, X and 300
            // it reads "5200 puntos más que la prueba del X (+300)."
            d["{0}\u0020pontos\u0020a\u0020mais\u0020que\u0020o\u0020teste\u0020de\u0020{1}\u0020(+{2})."] = "{0}\u0020puntos\u0020más\u0020que\u0020la\u0020prueba\u0020del\u0020{1}\u0020(+{2}).";
            // The minus sign inside the parentheses is stored as the same character in key and
            // value. A source text typed with an ASCII hyphen there is a different key and would
            // not match.
            d["{0}\u0020pontos\u0020a\u0020menos\u0020que\u0020o\u0020teste\u0020de\u0020{1}\u0020(−{2})."] = "{0}\u0020puntos\u0020menos\u0020que\u0020la\u0020prueba\u0020del\u0020{1}\u0020(−{2}).";
            // Singular and plural are separate keys, so the number alone never picks the form. The
            // caller has to ask for "{0} tarefa" for one and "{0} tarefas" otherwise, and the same
            // holds for the two "A mesma carga" entries below.
            d["{0}\u0020tarefa"] = "{0}\u0020hilo";
            d["{0}\u0020tarefas"] = "{0}\u0020hilos";
            d["1\u0020núcleo"] = "1\u0020núcleo";
            d["A\u0020memória\u0020devolveu\u0020um\u0020valor\u0020errado\u0020no\u0020teste.\u0020XMP\u0020ou\u0020EXPO\u0020instável\u0020costuma\u0020dar\u0020isso."] = "La\u0020memoria\u0020devolvió\u0020un\u0020valor\u0020erróneo\u0020en\u0020la\u0020prueba.\u0020Un\u0020XMP\u0020o\u0020EXPO\u0020inestable\u0020suele\u0020causar\u0020eso.";
            d["A\u0020mesma\u0020carga\u0020em\u0020{0}\u0020tarefa\u0020ao\u0020mesmo\u0020tempo"] = "La\u0020misma\u0020carga\u0020en\u0020{0}\u0020hilo\u0020a\u0020la\u0020vez";
            d["A\u0020mesma\u0020carga\u0020em\u0020{0}\u0020tarefas\u0020ao\u0020mesmo\u0020tempo"] = "La\u0020misma\u0020carga\u0020en\u0020{0}\u0020hilos\u0020a\u0020la\u0020vez";
            d["A\u0020mesma\u0020nota\u0020do\u0020teste\u0020de\u0020{0}."] = "La\u0020misma\u0020puntuación\u0020que\u0020la\u0020prueba\u0020del\u0020{0}.";
            d["agora"] = "ahora";
            d["até\u0020{0}\u0020MHz"] = "hasta\u0020{0}\u0020MHz";
            d["Contas\u0020de\u0020inteiros,\u0020ponto\u0020flutuante\u0020e\u0020compressão\u0020numa\u0020tarefa\u0020só"] = "Cálculos\u0020con\u0020enteros,\u0020coma\u0020flotante\u0020y\u0020compresión\u0020en\u0020un\u0020solo\u0020hilo";
            // The 256 MB amount is literal text in both strings, not a placeholder, so it does not
            // follow any size passed at run time.
            d["Faltou\u0020memória\u0020livre\u0020pro\u0020teste\u0020(256\u0020MB).\u0020Feche\u0020alguns\u0020programas\u0020e\u0020tente\u0020de\u0020novo."] = "Faltó\u0020memoria\u0020libre\u0020para\u0020la\u0020prueba\u0020(256\u0020MB).\u0020Cierra\u0020algunos\u0020programas\u0020e\u0020inténtalo\u0020de\u0020nuevo.";
            d["Grava\u0020e\u0020lê\u0020um\u0020arquivo\u0020temporário\u0020no\u0020disco\u0020{0}"] = "Escribe\u0020y\u0020lee\u0020un\u0020archivo\u0020temporal\u0020en\u0020el\u0020disco\u0020{0}";
            d["Grava,\u0020lê\u0020e\u0020copia\u0020128\u0020MB\u0020com\u0020todos\u0020os\u0020núcleos"] = "Escribe,\u0020lee\u0020y\u0020copia\u0020128\u0020MB\u0020con\u0020todos\u0020los\u0020núcleos";
            d["Lê\u0020a\u0020{0}\u0020e\u0020grava\u0020a\u0020{1}"] = "Lee\u0020a\u0020{0}\u0020y\u0020escribe\u0020a\u0020{1}";
            d["Lê\u0020a\u0020{0},\u0020grava\u0020a\u0020{1}\u0020e\u0020copia\u0020a\u0020{2}"] = "Lee\u0020a\u0020{0},\u0020escribe\u0020a\u0020{1}\u0020y\u0020copia\u0020a\u0020{2}";
            d["Mexer\u0020no\u0020PC\u0020agora\u0020baixa\u0020a\u0020nota."] = "Usar\u0020el\u0020PC\u0020ahora\u0020baja\u0020la\u0020puntuación.";
            d["Não\u0020deu\u0020pra\u0020testar\u0020o\u0020disco\u0020desta\u0020vez"] = "No\u0020se\u0020pudo\u0020probar\u0020el\u0020disco\u0020esta\u0020vez";
            d["o\u0020disco"] = "el\u0020disco";
            d["O\u0020PC\u0020fica\u0020ocupado\u0020por\u0020quase\u00201\u0020minuto.\u0020Feche\u0020os\u0020jogos\u0020antes."] = "El\u0020PC\u0020queda\u0020ocupado\u0020casi\u00201\u0020minuto.\u0020Cierra\u0020los\u0020juegos\u0020antes.";
            d["O\u0020PC\u0020fica\u0020ocupado\u0020por\u0020uns\u0020{0}\u0020segundos.\u0020Feche\u0020os\u0020jogos\u0020antes."] = "El\u0020PC\u0020queda\u0020ocupado\u0020unos\u0020{0}\u0020segundos.\u0020Cierra\u0020los\u0020juegos\u0020antes.";
            d["O\u0020processador\u0020errou\u0020uma\u0020conta\u0020no\u0020teste.\u0020Overclock\u0020ou\u0020undervolt\u0020instável\u0020costuma\u0020dar\u0020isso."] = "El\u0020procesador\u0020falló\u0020un\u0020cálculo\u0020en\u0020la\u0020prueba.\u0020Un\u0020overclock\u0020o\u0020undervolt\u0020inestable\u0020suele\u0020causar\u0020eso.";
            d["O\u0020teste\u0020parou\u0020no\u0020meio:\u0020{0}"] = "La\u0020prueba\u0020se\u0020detuvo\u0020a\u0020la\u0020mitad:\u0020{0}";
            // The key's own wording orders the placeholders as part number, part count and
            // remaining seconds. With 2, 5 and 40 the value reads "Parte 2 de 5 · faltan unos 40
            // s", with the middle dot kept as the separator.
            d["Parte\u0020{0}\u0020de\u0020{1}\u0020·\u0020faltam\u0020uns\u0020{2}\u0020s"] = "Parte\u0020{0}\u0020de\u0020{1}\u0020·\u0020faltan\u0020unos\u0020{2}\u0020s";
            d["Primeiro\u0020teste\u0020deste\u0020PC.\u0020A\u0020referência\u0020faz\u0020{0}."] = "Primera\u0020prueba\u0020de\u0020este\u0020PC.\u0020La\u0020referencia\u0020hace\u0020{0}.";
            d["Processador,\u00201\u0020núcleo"] = "Procesador,\u00201\u0020núcleo";
            d["Processador,\u0020memória,\u0020disco\u0020e\u0020placa\u0020de\u0020vídeo,\u0020numa\u0020nota\u0020só"] = "Procesador,\u0020memoria,\u0020disco\u0020y\u0020tarjeta\u0020gráfica,\u0020en\u0020una\u0020sola\u0020puntuación";
            d["Processador,\u0020todos\u0020os\u0020núcleos"] = "Procesador,\u0020todos\u0020los\u0020núcleos";
            d["Ranking"] = "Ranking";
            d["Referência:\u0020Ryzen\u00205\u00205500\u0020com\u0020RX\u00207600\u0020=\u0020{0}\u0020pontos."] = "Referencia:\u0020Ryzen\u00205\u00205500\u0020con\u0020RX\u00207600\u0020=\u0020{0}\u0020puntos.";
            d["Sem teste pra esta placa. A nota sai das outras quatro partes."] = "Sin prueba para esta tarjeta. La puntuación sale de las otras cuatro partes.";
            d["Seu\u0020PC\u0020fez"] = "Tu\u0020PC\u0020hizo";
            d["Testando"] = "Probando";
            // The trailing ellipsis is one character in both key and value, so a source text
            // ending in three periods is a different key. This key and "Testando" above also
            // differ in case, and each is its own entry.
            d["testando…"] = "probando…";
            d["Testar\u0020desempenho"] = "Probar\u0020rendimiento";
            d["Teste\u0020de\u0020desempenho"] = "Prueba\u0020de\u0020rendimiento";
            d["Teste\u0020o\u0020seu\u0020PC\u0020e\u0020veja\u0020onde\u0020ele\u0020fica\u0020no\u0020ranking"] = "Prueba\u0020tu\u0020PC\u0020y\u0020mira\u0020dónde\u0020queda\u0020en\u0020el\u0020ranking";
            d["Teste\u0020parado.\u0020A\u0020nota\u0020não\u0020foi\u0020gravada."] = "Prueba\u0020detenida.\u0020La\u0020puntuación\u0020no\u0020se\u0020guardó.";
            // These two keys differ only in the first letter. With the default ordinal comparer
            // both are kept, while a case-insensitive comparer would let the second assignment
            // replace the first.
            d["todos\u0020os\u0020núcleos"] = "todos\u0020los\u0020núcleos";
            d["Todos\u0020os\u0020núcleos"] = "Todos\u0020los\u0020núcleos";
            d["um\u0020núcleo"] = "un\u0020núcleo";
            d["Uma\u0020carga\u0020fixa\u0020na\u0020placa,\u0020com\u0020clock,\u0020temperatura\u0020e\u0020consumo"] = "Una\u0020carga\u0020fija\u0020en\u0020la\u0020tarjeta,\u0020con\u0020reloj,\u0020temperatura\u0020y\u0020consumo";
            d["Ver\u0020no\u0020ranking"] = "Ver\u0020en\u0020el\u0020ranking";
            d["Vídeo"] = "Gráfica";
            // The statement is split over two lines, but it still assigns one string to one key,
            // and the key uses plain spaces like the escaped ones.
            d["A placa de vídeo errou uma conta no teste. Overclock ou undervolt instável costuma dar isso."]
                = "La tarjeta gráfica falló un cálculo en la prueba. Un overclock o undervolt inestable suele causar eso.";
            // The placeholder sits between a colon and the next sentence. The inserted text is
            // followed only by a space before "La puntuación", so any closing punctuation has to
            // come from the argument itself.
            d["Não completou: {0} A nota sai das outras quatro partes."]
                = "No terminó: {0} La puntuación sale de las otras cuatro partes.";
            d["A placa de vídeo não completou o teste: {0}"]
                = "La tarjeta gráfica no terminó la prueba: {0}";
        }
    }
}
