/*
 * Puts English text under Portuguese keys in the dictionary the caller passes. Every write uses
 * the indexer, so a key also set by another table, such as the installer's, ends with whichever
 * value was written last.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>Inglês da casca: janela, sugestões, ícone na bandeja, desfazer, desinstalar.</summary>
    internal static class En_Shell {
        /// <summary>
        /// d must not be null. Entries not named here are left as they are.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["Mandar sugestão"] = "Send a suggestion";
            d["Ideia, crítica ou algo que deu errado. Vai sem nome."] = "An idea, a complaint or something that went wrong. Sent anonymously.";
            d["Enviar"] = "Send";
            d["Valeu! Sua sugestão chegou."] = "Thanks! Your suggestion arrived.";
            d["Não deu pra enviar agora. Tenta de novo mais tarde."] = "Couldn't send it right now. Try again later.";
            d["Novidades da versão {0}"] = "What's new in {0}";
            d["O que mudou nesta atualização."] = "What changed in this update.";
            d["Legal"] = "Nice";
            d["Ver"] = "View";
            // The progress value fills {0}, and the percent sign is literal. With 42 the value
            // reads Downloading 42%.
            d["Baixando {0}%"] = "Downloading {0}%";
            d["Não deu pra atualizar · tentar de novo"] = "Update failed · try again";
            d["Tentar de novo"] = "Try again";
            d["Erro"] = "Error";
            d["Versão {0} disponível"] = "Version {0} available";
            d["Atualizar pra {0}"] = "Update to {0}";
            d["Atualizar"] = "Update";
            d["Versão de agora"] = "Current version";
            d["Versão nova"] = "New version";
            d["O folga fecha e abre de novo sozinho."] = "folga closes and reopens on its own.";
            d["Atualizar o folga?"] = "Update folga?";
            d["O folga continua na bandeja"] = "folga is still in the tray";
            d["Pra sessão de jogo e alertas. Clique no ícone pra ver o PC ou sair."] = "For game sessions and alerts. Click the icon to check your PC or quit.";
            d["Desfeito: {0}"] = "Undone: {0}";
            d["Nada mudou ainda"] = "Nothing changed yet";
            d["O que o folga mudou"] = "What folga changed";
            // The 8 is literal text, not a placeholder. Changing how many changes are listed means
            // editing both the key and the value.
            d["As 8 mudanças mais recentes, da mais nova pra mais antiga."] = "The 8 latest changes, newest first.";
            d["Fechar"] = "Close";
            // These are short relative-time keys where today and yesterday take a time in {0}.
            // They differ from the today at forms in the restore point table.
            d["hoje {0}"] = "today {0}";
            d["ontem {0}"] = "yesterday {0}";
            d["agora há pouco"] = "just now";
            // Hour counts have singular and plural keys: with 1 the value reads 1 hour ago, and
            // with 5 it reads 5 hours ago. Days only have the plural key, plus a bare yesterday.
            d["há {0} hora"] = "{0} hour ago";
            d["há {0} horas"] = "{0} hours ago";
            d["ontem"] = "yesterday";
            d["há {0} dias"] = "{0} days ago";
            d["Desfazer"] = "Undo";
            d["Cancelar"] = "Cancel";
            d["Abrir"] = "Open";
            d["Desmarcar tudo"] = "Unselect all";
            d["Marcar tudo"] = "Select all";
            d["Total "] = "Total ";
            d["Disco {0}"] = "Drive {0}";
            d["{0}% cheio"] = "{0}% full";
            d["removível"] = "removable";
            d["{0} livres"] = "{0} free";
            d["Abrir o folga"] = "Open folga";
            d["Sessão de jogo automática"] = "Automatic game session";
            d["Sair"] = "Quit";
            d["Jogando {0}"] = "Playing {0}";
            // The text starts with a period and a space, so it continues a preceding sentence.
            // Keep that leading punctuation in the value.
            d[". Volta tudo quando você fechar o jogo."] = ". Everything comes back when you close the game.";
            d["Sessão de jogo terminou"] = "Game session ended";
            d["Os apps e o plano de energia voltaram como estavam."] = "Apps and the power plan are back to how they were.";
            d["Disco {0} quase cheio"] = "Drive {0} almost full";
            d["{0} livres. O folga pode liberar espaço."] = "{0} free. folga can free up space.";
            d["Memória no limite"] = "Memory at its limit";
            // The two amounts come in order, in use first and then the total. With 14 GB and 16 GB
            // the value reads In use: 14 GB with 16 GB of RAM.
            d["Em uso: {0} com {1} de RAM."] = "In use: {0} with {1} of RAM.";
            d["Remover o folga deste PC?"] = "Remove folga from this PC?";
            d["O folga aberto ainda está terminando uma atualização ou limpeza. Interromper e remover mesmo assim?"] = "The open folga is still finishing an update or cleanup. Stop it and remove anyway?";
            d["O folga foi removido."] = "folga was removed.";
            d["o arquivo baixado não bate com a versão publicada"] = "the downloaded file doesn't match the published version";
        }
    }
}
