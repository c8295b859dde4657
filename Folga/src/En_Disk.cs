/*
 * Registers English text for the drive cleanup screen, the space map and the startup list. Add
 * maps each Portuguese UI string, used as the key, to its English value in the dictionary it is
 * given. Each key is stored exactly as written, including trailing or leading spaces, accents,
 * case and the "…" character, so a lookup needs the identical Portuguese text. Some keys are only
 * pieces of a sentence, and their English values are worded to read in the same order. Singular
 * and plural forms are separate keys, and every value keeps the {0}, {1} and {2} indices of its
 * key.
 */
using System.Collections.Generic;

namespace Folga
{
    /// <summary>
    /// Strings de Disco, Espaco e Extra em ingl&#234;s. S&#227;o o mesmo conte&#250;do
    /// das tradu&#231;&#245;es da <see cref="Lang"/>.
    /// </summary>
    internal static class En_Disk
    {
        /// <summary>
        /// Writes each entry into d through the indexer, which adds a missing key and replaces an
        /// existing one, so when several tables fill the same dictionary the last write of a shared
        /// key wins. "Procurar de novo" and "Apps" are also set by En_Games with the same English
        /// text, so the order of the two calls does not change their result. Nothing is returned,
        /// and a null d throws on the first assignment.
        /// </summary>
        public static void Add(Dictionary<string, string> d)
        {
            // DiskMap
            d["Limpeza"] = "Cleanup"; d["Disco "] = "Drive "; d["disco "] = "drive ";
            // The first two keys are halves of one sentence. The English halves split it
            // differently ("Looking for what" + "can go on "), so showing them one after the other
            // still reads as one phrase.
            d["Procurando o que dá pra"] = "Looking for what"; d["apagar no "] = "can go on "; d["Em uso"] = "In use";
            d["Sai"] = "Goes"; d["Livre"] = "Free"; d["Leva alguns segundos."] = "Takes a few seconds.";
            // Placeholder order is kept, so formatting "Olhando {0} de {1}: {2}" with 3, 12 and a
            // name gives "Checking 3 of 12: name".
            d["Olhando {0} de {1}: {2}"] = "Checking {0} of {1}: {2}"; d["{0} tipo de lixo"] = "{0} kind of junk";
            // With the singular key just above, this makes one key per grammatical number. The two
            // English values differ only in "kind" and "kinds", and the choice between the keys is
            // made by whoever looks them up.
            d["{0} tipos de lixo"] = "{0} kinds of junk"; d["Escolha o que apagar no "] = "Choose what to delete on ";
            // "Liberar " with a trailing space and "Liberar" further down are two different keys,
            // one a prefix meant to be followed by more text and one a standalone label. " no ",
            // "no " and "no disco " are also separate keys.
            d["nada marcado"] = "nothing selected"; d["Liberar "] = "Free up "; d[" no "] = " on ";
            d["apagando "] = "by deleting "; d["Inclui {0} da Lixeira. Confira se não tem nada que você queira de volta."] = "Includes {0} from the Recycle Bin. Make sure there is nothing you want back.";
            d["Só temporários e caches."] = "Only temp files and caches."; d["Clique no sublinhado pra escolher"] = "Click the underlined part to choose";
            d["Nada marcado ainda"] = "Nothing selected yet"; d["Depois da limpeza: {0} livres"] = "After cleanup: {0} free";
            // Two slots: {0} goes into "Last cleanup {0}" and {1} into "{1} freed in total", in
            // the same order as the Portuguese.
            d["Última limpeza {0} · {1} liberados no total"] = "Last cleanup {0} · {1} freed in total"; d["Liberar"] = "Free up";
            d["Tudo limpo"] = "All clean"; d["no "] = "on "; d["O disco {0} já está sem temporários nem caches sobrando."] = "Drive {0} has no leftover temporary files or caches.";
            d["Dá pra rodar de novo quando quiser."] = "You can run it again whenever you want."; d["Procurar de novo"] = "Check again";
            d["A Lixeira ({0}) vai ser esvaziada de vez."] = "The Recycle Bin ({0}) will be emptied for good."; d["Apagar {0}?"] = "Delete {0}?";
            d["Somem de vez, sem passar pela Lixeira."] = "Gone for good, without going to the Recycle Bin."; d["Apagar"] = "Delete";
            d["Apagando: {0}"] = "Deleting: {0}"; d["Limpeza liberou {0}"] = "Cleanup freed {0}";
            d["Liberando "] = "Freeing up "; d["no disco "] = "on drive "; d["Arquivos que estão abertos agora são pulados, sem problema."] = "Files that are open right now are skipped, no problem.";
            d["Saindo"] = "Going"; d["Pode deixar rodando."] = "You can leave it running."; d["Pronto."] = "Done.";
            // Singular and plural forms of the in-use message. With {0} = 1 the singular reads "1
            // file was in use and was left for next time."
            d["Você ganhou "] = "You got back "; d["{0} arquivo estava em uso e ficou pra próxima."] = "{0} file was in use and was left for next time.";
            d["{0} arquivos estavam em uso e ficaram pra próxima."] = "{0} files were in use and were left for next time."; d["Tudo apagado, nada ficou pra trás."] = "Everything deleted, nothing left behind.";
            d["Agora: {0} livres"] = "Now: {0} free"; d["Liberado agora"] = "Freed now"; d["Liberado agora · {0}"] = "Freed now · {0}";
            d["No total, o folga já liberou {0}."] = "In total, folga has freed {0}."; d["Gostou? Conta pra um amigo sobre o folga."] = "Liked it? Tell a friend about folga.";
            d["Copiar link"] = "Copy link"; d["Link copiado: folga.dev"] = "Link copied: tidyup.example"; d["menos de 1 MB"] = "less than 1 MB";
            // From here to the end of the DiskMap group, entries come mostly in pairs: a category
            // title and then its one-line description, such as "Lixeira" followed by "O que você
            // já tinha apagado". The Recycle Bin has two descriptions, and the second adds "on
            // this drive".
            d["Arquivos temporários"] = "Temporary files"; d["Sobras de instaladores e programas"] = "Leftovers from installers and programs";
            d["Lixeira"] = "Recycle Bin"; d["O que você já tinha apagado"] = "What you had already deleted";
            d["O que você já tinha apagado neste disco"] = "What you had already deleted on this drive"; d["Atualizações do Windows baixadas"] = "Downloaded Windows updates";
            d["Já instaladas, não fazem falta"] = "Already installed, not needed"; d["Cache dos navegadores"] = "Browser cache";
            d["Sites abrem um pouco mais devagar na 1ª vez"] = "Sites open a bit slower the first time"; d["Cache de apps"] = "App cache";
            d["Discord, Spotify, Steam e outros · abrem mais devagar na 1ª vez"] = "Discord, Spotify, Steam and others · open slower the first time";
            d["Cache de programação"] = "Developer cache"; d["npm, pip e yarn baixam de novo se precisar"] = "npm, pip and yarn download again if needed";
            d["Relatórios de erro"] = "Error reports"; d["Registros de travamentos antigos"] = "Old crash records"; d["Cache de shaders dos jogos"] = "Game shader cache";
            d["Jogos podem engasgar um pouco na 1ª vez"] = "Games may stutter a bit the first time"; d["Sobras do Steam"] = "Steam leftovers";
            d["Downloads que não terminaram e arquivos temporários"] = "Unfinished downloads and temporary files"; d["Cache de shaders do Steam"] = "Steam shader cache";

            // MapForm
            d["Espaço"] = "Space"; d["Tudo"] = "All"; d["Apps"] = "Apps"; d["Pastas"] = "Folders"; d["Maior primeiro"] = "Largest first"; d["A–Z"] = "A–Z";
            // Another split sentence, "Measuring what" + "takes up ", with the trailing space kept
            // so that whatever comes next is separated.
            d["Medindo o que"] = "Measuring what"; d["ocupa o "] = "takes up ";
            d["Leva de alguns segundos a um minuto, depende do disco."] = "Takes from a few seconds to a minute, depending on the drive."; d["Medindo…"] = "Measuring…";
            d["Mostrando só {0} · clique de novo pra ver tudo"] = "Showing only {0} · click again to see everything"; d["Clique numa parte pra filtrar"] = "Click a part to filter";
            // " ocupam" and " do " start with a space, so they are meant to be appended after
            // other text without adding a separator.
            d["{0} arquivos medidos"] = "{0} files measured"; d[" ocupam"] = " take up"; d[" do "] = " of ";
            d["Nenhum app grande aqui."] = "No large apps here."; d["Nenhuma pasta grande aqui."] = "No large folders here."; d["Nada grande nessa parte."] = "Nothing large in this part.";
            d["Pastas abrem no Explorer. Desinstalar abre o desinstalador do próprio app."] = "Folders open in Explorer. Uninstall opens the app's own uninstaller.";
            d["Medir de novo"] = "Measure again"; d["app instalado"] = "installed app"; d["Desinstalar"] = "Uninstall"; d["Abrir"] = "Open"; d["Abrir pasta"] = "Open folder";
            d["Tamanho"] = "Size"; d["Pasta"] = "Folder"; d["Desinstalar {0}?"] = "Uninstall {0}?"; d["Abre o desinstalador do próprio app. Siga os passos nele."] = "Opens the app's own uninstaller. Follow its steps.";
            // Only the placeholder index has to match, not its place in the sentence.
            // "Desinstalador do {0} aberto" puts the app name first in English: "{0} uninstaller
            // opened".
            d["O desinstalador do {0} não existe mais no disco"] = "The uninstaller for {0} is no longer on the drive"; d["Desinstalador do {0} aberto"] = "{0} uninstaller opened";
            d["Não deu pra abrir o desinstalador do {0}"] = "Couldn't open the uninstaller for {0}"; d["Jogos"] = "Games"; d["Programas"] = "Programs";
            d["Dados de apps"] = "App data"; d["Downloads"] = "Downloads"; d["Seus arquivos"] = "Your files"; d["Windows e sistema"] = "Windows and system";
            d["Outros"] = "Other"; d["Vídeos"] = "Videos"; d["Imagens"] = "Pictures"; d["Documentos"] = "Documents"; d["Área de Trabalho"] = "Desktop";
            d["Workshop do Steam ({0})"] = "Steam Workshop ({0})";

            // StartupForm
            d["Inicialização"] = "Startup"; d["Desligar aqui só impede de abrir sozinho."] = "Turning one off here only stops it from opening on its own.";
            // "Vendo o que abre" and "junto com o Windows…" are two halves, rendered as "Checking
            // what opens" + "with Windows…".
            d["Vendo o que abre"] = "Checking what opens"; d["junto com o Windows…"] = "with Windows…"; d["{0} volta a abrir com o Windows"] = "{0} opens with Windows again";
            // The restore message has separate singular and plural keys, one here and one on the
            // next line. With {0} = 2 the plural reads "Startup restored (2 programs)".
            d["{0} não abre mais com o Windows"] = "{0} no longer opens with Windows"; d["Inicialização voltou como estava ({0} programa)"] = "Startup restored ({0} program)";
            d["Inicialização voltou como estava ({0} programas)"] = "Startup restored ({0} programs)"; d["Nada abre sozinho"] = "Nothing opens on its own";
            d["junto com o Windows."] = "with Windows."; d["O Windows abre com"] = "Windows starts with"; d["{0} de {1}"] = "{0} of {1}";
            // " programa" and " programas" are count suffixes with a leading space. Appended after
            // a number, they give "3 programs".
            d[" programa"] = " program"; d[" programas"] = " programs"; d["Vale a partir da próxima vez que ligar o PC."] = "Takes effect the next time you turn on the PC.";
            d["Clique num programa pra ligar ou desligar."] = "Click a program to turn it on or off.";
            // A suffix that starts with its own " · " separator, so appending it to a name gives
            // "name · all users".
            d["Desfazer"] = "Undo"; d[" · todos os usuários"] = " · all users";
        }
    }
}
