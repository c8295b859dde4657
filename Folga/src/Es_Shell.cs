/*
 * Adds the Spanish strings for the main window and tray to the caller's dictionary, keyed by the
 * Portuguese text. These cover feedback, what's new and updates, the change history, relative
 * times, disk cards, the tray menu, game-session and low-disk or memory alerts, and removal.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Shell {
        public static void Add(Dictionary<string, string> d) {
            d["Mandar sugestão"] = "Enviar sugerencia";
            d["Ideia, crítica ou algo que deu errado. Vai sem nome."] = "Una idea, una crítica o algo que salió mal. Se envía sin nombre.";
            d["Enviar"] = "Enviar";
            d["Valeu! Sua sugestão chegou."] = "¡Gracias! Tu sugerencia llegó.";
            d["Não deu pra enviar agora. Tenta de novo mais tarde."] = "No se pudo enviar ahora. Inténtalo más tarde.";
            d["Novidades da versão {0}"] = "Novedades de la versión {0}";
            d["O que mudou nesta atualização."] = "Lo que cambió en esta actualización.";
            d["Legal"] = "Genial";
            d["Ver"] = "Ver";
            d["Baixando {0}%"] = "Descargando {0}%";
            d["Não deu pra atualizar · tentar de novo"] = "No se pudo actualizar · intentar de nuevo";
            // The same key is also set in Es_Setup with an identical value, so the order in which
            // the two Add methods run does not matter. The same holds for "Fechar", "Atualizar"
            // and "Abrir o folga".
            d["Tentar de novo"] = "Intentar de nuevo";
            d["Erro"] = "Error";
            d["Versão {0} disponível"] = "Versión {0} disponible";
            d["Atualizar pra {0}"] = "Actualizar a {0}";
            d["Atualizar"] = "Actualizar";
            d["Versão de agora"] = "Versión actual";
            d["Versão nova"] = "Versión nueva";
            d["O folga fecha e abre de novo sozinho."] = "folga se cierra y se vuelve a abrir solo.";
            d["Atualizar o folga?"] = "¿Actualizar folga?";
            d["O folga continua na bandeja"] = "folga sigue en la bandeja";
            d["Pra sessão de jogo e alertas. Clique no ícone pra ver o PC ou sair."] = "Para la sesión de juego y las alertas. Haz clic en el ícono para ver el PC o salir.";
            d["Desfeito: {0}"] = "Deshecho: {0}";
            d["Nada mudou ainda"] = "Todavía no cambió nada";
            d["O que o folga mudou"] = "Lo que folga cambió";
            // The count of 8 is literal wording, not a slot.
            d["As 8 mudanças mais recentes, da mais nova pra mais antiga."] = "Los 8 cambios más recientes, del más nuevo al más antiguo.";
            d["Fechar"] = "Cerrar";
            // The relative-time keys come in separate forms. "ontem" appears alone and with a time
            // slot, hours come in singular and plural, and days have only the plural key.
            d["hoje {0}"] = "hoy {0}";
            d["ontem {0}"] = "ayer {0}";
            d["agora há pouco"] = "hace un momento";
            d["há {0} hora"] = "hace {0} hora";
            d["há {0} horas"] = "hace {0} horas";
            d["ontem"] = "ayer";
            d["há {0} dias"] = "hace {0} días";
            d["Desfazer"] = "Deshacer";
            d["Cancelar"] = "Cancelar";
            d["Abrir"] = "Abrir";
            d["Desmarcar tudo"] = "Desmarcar todo";
            d["Marcar tudo"] = "Marcar todo";
            d["Total "] = "Total ";
            d["Disco {0}"] = "Disco {0}";
            d["{0}% cheio"] = "{0}% lleno";
            d["removível"] = "extraíble";
            d["{0} livres"] = "{0} libres";
            d["Abrir o folga"] = "Abrir folga";
            d["Sessão de jogo automática"] = "Sesión de juego automática";
            d["Sair"] = "Salir";
            d["Jogando {0}"] = "Jugando {0}";
            // The key begins with a period and a space, and the value keeps them.
            d[". Volta tudo quando você fechar o jogo."] = ". Todo vuelve cuando cierres el juego.";
            d["Sessão de jogo terminou"] = "La sesión de juego terminó";
            d["Os apps e o plano de energia voltaram como estavam."] = "Las apps y el plan de energía volvieron a como estaban.";
            d["Disco {0} quase cheio"] = "Disco {0} casi lleno";
            d["{0} livres. O folga pode liberar espaço."] = "{0} libres. folga puede liberar espacio.";
            d["Memória no limite"] = "Memoria al límite";
            d["Em uso: {0} com {1} de RAM."] = "En uso: {0} con {1} de RAM.";
            d["Remover o folga deste PC?"] = "¿Quitar folga de esta PC?";
            d["O folga foi removido."] = "folga se quitó.";
            // The key is lowercase, and so is the value.
            d["o arquivo baixado não bate com a versão publicada"] = "el archivo descargado no coincide con la versión publicada";
        }
    }
}
