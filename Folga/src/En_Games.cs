/*
 * Registers English text for the game tweaks screen, the automatic game session, the app updater
 * and the PC summary. Each Portuguese string is the key and its English value goes into the
 * dictionary passed to Add. As in the other tables, some keys are halves of a sentence whose
 * English halves are split again so they still read in the same order, and counts have separate
 * singular and plural keys. "Apps" and "Procurar de novo" are also set by En_Disk with identical
 * English text.
 */
using System;
using System.Collections.Generic;

namespace Folga
{
    /// <summary>
    /// Strings de Jogos, Apps e Resumo em ingl&#234;s. S&#227;o o mesmo conte&#250;do das
    /// tradu&#231;&#245;es da <see cref="Lang"/>.
    /// </summary>
    internal static class En_Games
    {
        /// <summary>
        /// Adds or replaces every entry in d through the indexer and returns nothing. A key already
        /// present from another table takes the value written here.
        /// </summary>
        public static void Add(Dictionary<string, string> d)
        {
            // GamesForm
            d["Cada ajuste dá pra desfazer aqui mesmo, é só clicar de novo."] = "Every tweak can be undone right here, just click it again.";
            // "Vendo o que pesa" + "nos seus jogos…" become "Checking what slows" + "your games
            // down…". The English verb is split around its object so the two pieces still join up.
            d["Vendo o que pesa"] = "Checking what slows"; d["nos seus jogos…"] = "your games down…"; d["Agora: {0} · melhor ligado"] = "Now: {0} · best on";
            d["desconhecido"] = "unknown"; d["Pesando"] = "Slowing you down"; d["Sessão de jogo automática"] = "Automatic game session";
            d["Jogando {0} agora · o resto volta quando o jogo fechar"] = "Playing {0} now · everything comes back when the game closes";
            d["Fecha Medal e Wallpaper Engine e liga o Alto desempenho enquanto você joga"] = "Closes Medal and Wallpaper Engine and turns on High performance while you play";
            d["Sessão de jogo ligada. Funciona com o folga aberto ou na bandeja."] = "Game session on. It works with folga open or in the tray.";
            d["Sessão de jogo desligada"] = "Game session off"; d["Tudo pronto"] = "All set"; d["pra jogar."] = "to play."; d["Seus jogos estão com"] = "Your games have";
            // Singular and plural keys for the count of things slowing the games. With {0} = 1
            // this reads "1 thing slowing them down".
            d["{0} coisa pesando"] = "{0} thing slowing them down"; d["{0} coisas pesando"] = "{0} things slowing them down";
            d["O agendamento de GPU vale depois de reiniciar o PC."] = "GPU scheduling takes effect after you restart the PC.";
            d["Os ajustes valem pra todos os jogos."] = "These tweaks apply to every game.";
            // Status messages with a single {0} slot. For example "{0} fechado" with "Medal" gives
            // "Medal closed".
            d["Otimizar tudo"] = "Optimize all"; d["{0} desligado"] = "{0} turned off"; d["{0} ligado"] = "{0} turned on"; d["{0} fechado"] = "{0} closed";
            // The confirm question again has one key per number, "Otimizar {0} coisa?" and
            // "Otimizar {0} coisas?", giving "Optimize 1 thing?" and "Optimize 4 things?".
            d["Ligar"] = "Turn on"; d["Desligar"] = "Turn off"; d["Fechar"] = "Close"; d["Otimizar {0} coisa?"] = "Optimize {0} thing?"; d["Otimizar {0} coisas?"] = "Optimize {0} things?";
            d["Cada uma dá pra desfazer aqui depois."] = "You can undo each one here later."; d["Otimizar"] = "Optimize"; d["{0} ajuste aplicado nos jogos"] = "{0} gaming tweak applied"; d["{0} ajustes aplicados nos jogos"] = "{0} gaming tweaks applied";
            // From here on, each tweak has a title followed by its description. Several
            // descriptions end with " · " and a short verdict such as "best off" or "best on".
            d["Gravação do Xbox Game Bar"] = "Xbox Game Bar recording";
            d["Grava em segundo plano e pesa em tela cheia · melhor desligada"] = "Records in the background and slows down fullscreen games · best off";
            d["Modo de Jogo do Windows"] = "Windows Game Mode"; d["Dá prioridade pro jogo que está aberto · melhor ligado"] = "Gives priority to the game you're playing · best on";
            d["Agendamento de GPU por hardware"] = "Hardware-accelerated GPU scheduling";
            d["Menos atraso entre jogo e tela · vale depois de reiniciar"] = "Less lag between game and screen · takes effect after a restart";
            d["Plano de energia Alto desempenho"] = "High performance power plan"; d["Aceleração do mouse"] = "Mouse acceleration";
            d["“Aumentar precisão do ponteiro” · melhor desligada pra mirar"] = "“Enhance pointer precision” · best off for aiming";
            d["Medal está aberto"] = "Medal is running"; d["Grava clipes em segundo plano enquanto você joga"] = "Records clips in the background while you play";
            d["Wallpaper Engine está aberto"] = "Wallpaper Engine is running"; d["Usa a placa de vídeo pra animar o fundo"] = "Uses your graphics card to animate the desktop";
            d["Instant Replay da AMD"] = "AMD Instant Replay"; d["Se estiver ligado, desligue em Alt+R → Gravar"] = "If it's on, turn it off in Alt+R → Record"; d["Abrir AMD"] = "Open AMD";
            d["Instant Replay da NVIDIA"] = "NVIDIA Instant Replay"; d["Se estiver ligado, desligue em Alt+Z → Gravar"] = "If it's on, turn it off in Alt+Z → Record";
            // " e " keeps its surrounding spaces, so placing it between two names, as in "A" + " e
            // " + "B", gives "A and B".
            d["Abrir NVIDIA"] = "Open NVIDIA"; d["app da NVIDIA"] = "NVIDIA app"; d[" e "] = " and ";
            // Resumo
            d["fechei {0} e liguei o Alto desempenho"] = "closed {0} and turned on High performance"; d["fechei {0}"] = "closed {0}"; d["liguei o Alto desempenho"] = "turned on High performance"; d["nada pesando em segundo plano"] = "nothing heavy in the background";
            d["Sessão de jogo: {0} · {1}"] = "Game session: {0} · {1}"; d["Sessão de jogo terminou: {0} · tudo de volta"] = "Game session ended: {0} · everything restored";
            // The split loading text moves a word between halves: "Procurando versões" + "novas
            // dos seus apps…" becomes "Looking for new" + "versions of your apps…".
            d["Apps"] = "Apps"; d["Procurando versões"] = "Looking for new"; d["novas dos seus apps…"] = "versions of your apps…"; d["Pelo winget, o instalador oficial de apps da Microsoft. Leva alguns segundos."] = "Using winget, Microsoft's official app installer. Takes a few seconds.";
            // "Falta o " and "neste PC" are the start and end of a sentence built around other
            // text. The English keeps the trailing space of "Missing ".
            d["Falta o "] = "Missing "; d["neste PC"] = "on this PC"; d["É o instalador de apps da Microsoft. Vem no Windows 11 e dá pra instalar no 10 pela Store."] = "It's Microsoft's app installer. It comes with Windows 11 and you can get it for Windows 10 from the Store.";
            d["Depois de instalar, volte aqui e clique em Procurar de novo."] = "After installing it, come back and click Check again."; d["Abrir na Microsoft Store"] = "Open in Microsoft Store"; d["Procurar de novo"] = "Check again"; d["Tudo atualizado."] = "All up to date."; d["Nenhum app com versão nova."] = "No app has a new version.";
            // The count fragments "{0} app tem" and "{0} apps têm" are followed by "versão nova".
            // The English fragment carries the article, so 1 gives "1 app has a new version".
            d["{0} app tem"] = "{0} app has"; d["{0} apps têm"] = "{0} apps have"; d["versão nova"] = "a new version"; d["Atualizando um de cada vez. Alguns apps fecham sozinhos durante a atualização."] = "Updating one at a time. Some apps close on their own while updating.";
            // "Atualizado", "Não deu", "Na fila" and "Atualizando…" (next line) are per-app state
            // labels: "Updated", "Failed", "Queued" and "Updating…".
            d["Atualizações instaladas pelo winget, sem abrir nenhum instalador."] = "Updates installed by winget, without opening any installer."; d["Atualizar"] = "Update"; d["Atualizado"] = "Updated"; d["Não deu"] = "Failed";
            d["Na fila"] = "Queued"; d["Atualizando…"] = "Updating…"; d["Pode continuar usando o PC enquanto atualiza."] = "You can keep using your PC while it updates.";
            d["Os apps vêm da mesma fonte que o próprio winget usa."] = "Apps come from the same source winget itself uses."; d["Atualizar tudo"] = "Update all"; d["e mais {0}"] = "and {0} more";
            d["Atualizar {0} app?"] = "Update {0} app?"; d["Atualizar {0} apps?"] = "Update {0} apps?"; d["Um de cada vez, em segundo plano."] = "One at a time, in the background."; d["Apps abertos podem fechar durante a atualização."] = "Open apps may close during the update.";
            // Partial result with two slots. 2 and 5 give "2 of 5 updated. You can retry the
            // others."
            d["{0} atualizado pra {1}"] = "{0} updated to {1}"; d["App atualizado"] = "App updated"; d["{0} apps atualizados"] = "{0} apps updated"; d["{0} de {1} atualizados. Os outros dá pra tentar de novo."] = "{0} of {1} updated. You can retry the others.";
            d["Resumo"] = "Overview"; d["Responda com um clique. Vai sem nome."] = "Answer with one click. It's anonymous."; d["Responder"] = "Answer"; d["Ver"] = "View"; d["Olhando o seu PC"] = "Checking your PC";
            // Two slots: for example, "C" and 87 give "Drive C 87% full". The "%" is literal text
            // right after {1}.
            d["de cima a baixo…"] = "from top to bottom…"; d["Disco, inicialização, jogos e memória. Leva alguns segundos."] = "Disk, startup, games and memory. Takes a few seconds."; d["Disco {0} {1}% cheio"] = "Drive {0} {1}% full";
            d["{0} livres de {1}"] = "{0} free of {1}"; d["Ver o que ocupa"] = "See what's using it"; d["{0} de lixo pra apagar"] = "{0} of junk to delete"; d["Quase nada de lixo"] = "Hardly any junk"; d["Limpar"] = "Clean";
            // Singular and plural startup counts. 1 gives "1 program opens with Windows" and 6
            // gives "6 programs open with Windows".
            d["{0} programa abre com o Windows"] = "{0} program opens with Windows"; d["{0} programas abrem com o Windows"] = "{0} programs open with Windows";
            d["Cada um deixa o PC mais lento pra ligar"] = "Each one makes your PC slower to start"; d["Número tranquilo"] = "That's a fine number"; d["Revisar"] = "Review";
            d["Jogos sem nada pesando"] = "Nothing slowing your games down";
            d["{0} coisa pesando nos jogos"] = "{0} thing slowing your games down"; d["{0} coisas pesando nos jogos"] = "{0} things slowing your games down";
            d["Gravadores, plano de energia e ajustes do Windows"] = "Recorders, power plan and Windows settings"; d["A memória está no limite"] = "Memory is maxed out";
            // {0} is the amount used and {1} the installed amount, in the same order in both
            // languages: "You use up to {0} with {1} of RAM".
            d["Memória com folga"] = "Memory has room to spare"; d["Você usa até {0} com {1} de RAM"] = "You use up to {0} with {1} of RAM"; d["Ver upgrade"] = "See upgrade";
            d["Discos saudáveis"] = "Drives are healthy"; d["{0} precisa de atenção"] = "{0} needs attention";
            // One key per number for the healthy-drive count. 2 gives "2 drives with no health or
            // heat warning".
            d["{0} disco sem aviso de saúde ou calor"] = "{0} drive with no health or heat warning"; d["{0} discos sem aviso de saúde ou calor"] = "{0} drives with no health or heat warning";
            d["Ligado há {0} dias"] = "On for {0} days"; d["Reiniciar de vez em quando aplica atualizações e libera memória"] = "Restarting now and then applies updates and frees memory";
            d["Tudo certo"] = "All good"; d["com o seu PC."] = "with your PC."; d["Seu PC está com"] = "Your PC has";
            // Singular and plural keys for the count of things to fix. 3 gives "3 things to fix".
            d["{0} coisa pra resolver"] = "{0} thing to fix"; d["{0} coisas pra resolver"] = "{0} things to fix"; d["Nada pedindo atenção agora."] = "Nothing needs attention right now.";
            // "Ok" maps to "OK", so the key keeps its Portuguese casing and only the value
            // changes.
            d["Cada linha leva pra aba que resolve."] = "Each row takes you to the tab that fixes it."; d["Dica"] = "Tip"; d["Ok"] = "OK"; d["Procurando lixo pra apagar…"] = "Looking for junk to delete…";
            d["Ainda olhando o lixo. O resto já está aqui."] = "Still checking for junk. Everything else is here.";
            d["Ver o histórico de mudanças"] = "See change history"; d["Verificar de novo"] = "Check again";
        }
    }
}
