/*
 * Registers the English text of the drive speed test, mapping each Portuguese string used as a key
 * to its English value in the dictionary passed to Add. It covers the prompts shown before a test,
 * progress text while writing and reading, result verdicts and stop or error messages. It ends
 * with short drive-type names whose English forms fit into sentences such as "Your {0} reads at".
 */
using System.Collections.Generic;

namespace Folga
{
    /// <summary>
    /// Strings do teste de velocidade do disco em ingl&#234;s.
    /// </summary>
    internal static class En_Espaco
    {
        /// <summary>
        /// Adds or replaces each key in d and returns nothing. Keys it does not set are left as
        /// they were.
        /// </summary>
        public static void Add(Dictionary<string, string> d)
        {
            // SpeedPage
            d["Testar velocidade do disco {0}"] = "Test drive {0} speed";
            d["O disco {0} foi desconectado"] = "Drive {0} was disconnected";
            d["Vai rodar"] = "Will run";
            d["Vai rodar, sem admin"] = "Will run, without admin";
            d["Velocidade do disco"] = "Drive speed";
            d["Quão rápido é o"] = "How fast is";
            d["{0} · o normal é ler uns {1}"] = "{0} · usually reads around {1}";
            d["Leitura e gravação"] = "Read and write";
            d["ainda não medidas"] = "not measured yet";
            d["Grava e lê {0} num arquivo temporário, que é apagado no fim."] = "Writes and reads {0} in a temporary file that is deleted at the end.";
            d["Precisa de {0} livres no disco pra testar."] = "Needs {0} free on the drive to run the test.";
            d["Testar"] = "Test";
            d["Testar de novo"] = "Test again";
            // This key and " and writes at {0}" each number their placeholder from {0}, so they
            // are formatted separately, each with its own argument, and then shown one after the
            // other.
            d["Seu {0} lê a"] = "Your {0} reads at";
            d[" e grava a {0}"] = " and writes at {0}";
            // If {0} gets the English type name from the keys at the end, e.g. "NVMe SSD", this
            // reads "Above average for this kind of drive (NVMe SSD, usually around {1})." The
            // Normal and Below keys that follow use the same shape.
            d["Acima do normal pra um {0}, que costuma ler uns {1}."] = "Above average for this kind of drive ({0}, usually around {1}).";
            d["Normal pra um {0}, que costuma ler uns {1}."] = "Normal for this kind of drive ({0}, usually around {1}).";
            d["Abaixo do normal pra um {0} (uns {1}). Disco quase cheio, cabo ou porta lenta pesam."] = "Below average for this kind of drive ({0}, usually around {1}). A nearly full drive, a cable or a slow port can hold it back.";
            d["Último teste: {0}"] = "Last test: {0}";
            d["Leitura"] = "Read";
            d["Gravação"] = "Write";
            d["Teste de {0}"] = "Test from {0}";
            d["lê {0} · grava {1}"] = "reads {0} · writes {1}";
            d["Tem um jogo em tela cheia aberto. Feche ele antes de testar."] = "A fullscreen game is open. Close it before testing.";
            d["Tamanho do teste"] = "Test size";
            d["Leva uns"] = "Takes about";
            d["O arquivo"] = "The file";
            d["é apagado no fim"] = "is deleted at the end";
            d["Testar o disco {0}?"] = "Test drive {0}?";
            d["Grava e lê {0} num arquivo temporário."] = "Writes and reads {0} in a temporary file.";
            d["Testando o"] = "Testing";
            d["Evite copiar arquivos enquanto isso, pra medida sair certa."] = "Avoid copying files meanwhile so the result is accurate.";
            d["Gravando…"] = "Writing…";
            d["Gravando · {0}"] = "Writing · {0}";
            d["Lendo · {0}"] = "Reading · {0}";
            d["Dá pra parar quando quiser. O arquivo some do mesmo jeito."] = "You can stop anytime. The file goes away either way.";
            d["Parar"] = "Stop";
            d["Teste parado. O arquivo temporário já foi apagado."] = "Test stopped. The temporary file is already gone.";
            d["Não deu pra testar o disco {0}: {1}"] = "Couldn't test drive {0}: {1}";
            d["Velocidade do disco {0}: lê a {1} e grava a {2}"] = "Drive {0} speed: reads at {1}, writes at {2}";
            // Drive-type names. "HD" becomes the lower-case phrase "hard drive", so "Your {0}
            // reads at" reads "Your hard drive reads at". "disco" has no trailing space, which
            // makes it a different key from "disco " in the cleanup table.
            d["SSD NVMe"] = "NVMe SSD";
            d["SSD SATA"] = "SATA SSD";
            d["HD"] = "hard drive";
            d["disco USB"] = "USB drive";
            d["disco"] = "drive";
        }
    }
}
