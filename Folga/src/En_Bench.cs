/*
 * Adds to a caller-supplied dictionary the English text for the performance test's Portuguese
 * strings: part names, progress lines, comparisons with earlier scores and failure messages.
 * Entries are set through the indexer, so a key already present is replaced instead of raising an
 * error. Many values are composite format strings whose numbered placeholders must match the key's
 * in count and position.
 */
namespace Folga {
    internal static class En_Bench {
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            d[" (junção {0} °C)"] = " (junction {0} °C)";
            d[" · até {0}"] = " · up to {0}";
            d[" meu PC"] = " my PC";
            d["{0} °C"] = "{0} °C";
            d["{0} blocos de conta por segundo"] = "{0} math blocks per second";
            d["{0} pontos"] = "{0} points";
            // The three placeholders keep their order across both languages. The sign in (−{2}) on
            // the next key is the Unicode minus, not a hyphen, so that key matches only text
            // written with the same character.
            d["{0} pontos a mais que o teste de {1} (+{2})."] = "{0} points more than the test from {1} (+{2}).";
            d["{0} pontos a menos que o teste de {1} (−{2})."] = "{0} points less than the test from {1} (−{2}).";
            // Singular and plural are separate keys built on different Portuguese text. Each form
            // therefore needs its own English value, and adding only one of them leaves the other
            // untranslated.
            d["{0} tarefa"] = "{0} thread";
            d["{0} tarefas"] = "{0} threads";
            d["1 núcleo"] = "1 core";
            d["A memória devolveu um valor errado no teste. XMP ou EXPO instável costuma dar isso."] = "The memory returned a wrong value during the test. An unstable XMP or EXPO profile usually does that.";
            d["A mesma carga em {0} tarefa ao mesmo tempo"] = "The same load on {0} thread at once";
            d["A mesma carga em {0} tarefas ao mesmo tempo"] = "The same load on {0} threads at once";
            d["A mesma nota do teste de {0}."] = "Same score as the test from {0}.";
            d["agora"] = "now";
            d["até {0} MHz"] = "up to {0} MHz";
            d["Contas de inteiros, ponto flutuante e compressão numa tarefa só"] = "Integer math, floating point and compression on a single thread";
            // The 256 MB figure is literal text in both the key and the value. Changing the amount
            // means editing both strings, since the key is the Portuguese sentence itself.
            d["Faltou memória livre pro teste (256 MB). Feche alguns programas e tente de novo."] = "Not enough free memory for the test (256 MB). Close a few programs and try again.";
            d["Grava e lê um arquivo temporário no disco {0}"] = "Writes and reads a temporary file on drive {0}";
            d["Grava, lê e copia 128 MB com todos os núcleos"] = "Writes, reads and copies 128 MB on every core";
            d["Lê a {0} e grava a {1}"] = "Reads at {0} and writes at {1}";
            d["Lê a {0}, grava a {1} e copia a {2}"] = "Reads at {0}, writes at {1} and copies at {2}";
            d["Mexer no PC agora baixa a nota."] = "Using the PC now lowers the score.";
            d["Não deu pra testar o disco desta vez"] = "Couldn't test the drive this time";
            d["o disco"] = "the drive";
            d["O PC fica ocupado por quase 1 minuto. Feche os jogos antes."] = "The PC stays busy for almost 1 minute. Close your games first.";
            d["O PC fica ocupado por uns {0} segundos. Feche os jogos antes."] = "The PC stays busy for about {0} seconds. Close your games first.";
            d["O processador errou uma conta no teste. Overclock ou undervolt instável costuma dar isso."] = "The processor got a calculation wrong during the test. An unstable overclock or undervolt usually does that.";
            d["O teste parou no meio: {0}"] = "The test stopped halfway: {0}";
            // Three placeholders: part number, part count and seconds left. For example, arguments
            // 2, 5 and 40 give "Part 2 of 5 · about 40 s left".
            d["Parte {0} de {1} · faltam uns {2} s"] = "Part {0} of {1} · about {2} s left";
            d["Primeiro teste deste PC. A referência faz {0}."] = "First test on this PC. The reference scores {0}.";
            d["Processador, 1 núcleo"] = "Processor, 1 core";
            d["Processador, memória, disco e placa de vídeo, numa nota só"] = "Processor, memory, drive and graphics card, in a single score";
            d["Processador, todos os núcleos"] = "Processor, all cores";
            d["Ranking"] = "Ranking";
            d["Referência: Ryzen 5 5500 com RX 7600 = {0} pontos."] = "Reference: Ryzen 5 5500 with RX 7600 = {0} points.";
            d["Sem teste pra esta placa. A nota sai das outras quatro partes."] = "No test for this card. The score comes from the other four parts.";
            d["Seu PC fez"] = "Your PC scored";
            d["Testando"] = "Testing";
            // The trailing ellipsis is the single Unicode character, not three dots. The key only
            // matches text that uses the same character.
            d["testando…"] = "testing…";
            d["Testar desempenho"] = "Test performance";
            d["Teste de desempenho"] = "Performance test";
            d["Teste o seu PC e veja onde ele fica no ranking"] = "Test your PC and see where it lands in the ranking";
            d["Teste parado. A nota não foi gravada."] = "Test stopped. The score wasn't saved.";
            // This key and the next differ only by case. Under the default ordinal comparer they
            // are two entries, and each needs its own translation.
            d["todos os núcleos"] = "all cores";
            d["Todos os núcleos"] = "All cores";
            d["um núcleo"] = "one core";
            d["Uma carga fixa na placa, com clock, temperatura e consumo"] = "A fixed load on the card, with clock, temperature and power draw";
            d["Ver no ranking"] = "See in the ranking";
            d["Vídeo"] = "Graphics";
            d["A placa de vídeo errou uma conta no teste. Overclock ou undervolt instável costuma dar isso."] = "The graphics card got a calculation wrong during the test. An unstable overclock or undervolt usually does that.";
            // The placeholder is followed directly by a second sentence with no punctuation
            // between them. The English copies that layout, so any ending punctuation has to come
            // from the substituted text.
            d["Não completou: {0} A nota sai das outras quatro partes."] = "Didn't finish: {0} The score comes from the other four parts.";
            d["A placa de vídeo não completou o teste: {0}"] = "The graphics card didn't finish the test: {0}";
        }
    }
}
