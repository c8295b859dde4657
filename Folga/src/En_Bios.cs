/*
 * Adds to a caller-supplied dictionary the English text for the BIOS guidance screens. These
 * include memory speed and channel findings, Resizable BAR, firmware TPM, virtualization and
 * Secure Boot status, the restart-into-BIOS prompt and the step-by-step instructions. Several
 * entries are short fragments, such as articles, prepositions and words like "ou", that are meant
 * to be joined with other strings. Their leading and trailing spaces are therefore part of both
 * key and value. Every write goes through the indexer, so a key that another Add call already set
 * ends up with whichever value was written last.
 */
namespace Folga {
    internal static class En_Bios {
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            // {0} is the running speed and {1} the rated speed. For example, arguments 2400 and
            // 3200 give "Your memory runs at 2400 MHz, but it can do 3200".
            d["Sua memória roda a {0} MHz, mas aguenta {1}"] = "Your memory runs at {0} MHz, but it can do {1}";
            d["Ligue o XMP/EXPO na BIOS. Jogos que dependem do processador ganham mais"] = "Turn on XMP/EXPO in the BIOS. CPU-heavy games gain the most";
            d["Memória a {0} MHz, o padrão de fábrica"] = "Memory at {0} MHz, the factory default";
            d["Pentes pra jogo costumam aguentar mais com o XMP/EXPO. Confira na BIOS"] = "Gaming memory usually goes faster with XMP/EXPO. Check in the BIOS";
            d["Memória a {0} MHz"] = "Memory at {0} MHz";
            d["A velocidade máxima que os pentes informam"] = "The top speed your memory sticks report";
            // The English adds "All" where the Portuguese has only an article. Only {0}, the stick
            // count, is substituted.
            d["Os {0} pentes estão no mesmo canal"] = "All {0} memory sticks are on the same channel";
            d["Mudar um de slot dobra a banda da memória. Não precisa de BIOS"] = "Moving one to another slot doubles memory bandwidth. No BIOS needed";
            d["Resizable BAR ligado"] = "Resizable BAR is on";
            d["A placa de vídeo enxerga {0} de uma vez"] = "The graphics card sees {0} at once";
            d["Resizable BAR desligado"] = "Resizable BAR is off";
            d["Ligar na BIOS dá até uns 10% em alguns jogos, de graça"] = "Turning it on in the BIOS gives up to about 10% in some games, for free";
            d["Dá até uns 10% em alguns jogos, mas pede o Windows em modo UEFI"] = "Up to about 10% in some games, but it needs Windows in UEFI mode";
            d["O fTPM desta BIOS causa travadinhas"] = "This BIOS's fTPM causes stutters";
            d["Firmware {0}: a AMD corrigiu numa BIOS mais nova"] = "Firmware {0}: AMD fixed it in a newer BIOS";
            d["Como fazer"] = "How to";
            d["Este PC não inicia em UEFI: entre na BIOS pela tecla"] = "This PC doesn't boot in UEFI mode: use the key to enter the BIOS";
            d["Modo de teste: o PC não foi reiniciado"] = "Test mode: the PC was not restarted";
            d["O Windows não deixou reiniciar direto na BIOS. Use a tecla na hora que o PC liga"] = "Windows didn't allow restarting straight into the BIOS. Use the key when the PC starts";
            d["Reiniciar direto na BIOS"] = "Restart into the BIOS";
            d["Reiniciar direto na BIOS?"] = "Restart into the BIOS?";
            d["O PC reinicia agora e já abre a configuração da placa-mãe."] = "The PC restarts now and opens the motherboard settings.";
            d["Salve o que estiver aberto: os programas fecham."] = "Save your work first: open programs will close.";
            d["Reiniciar agora"] = "Restart now";
            d["Lá dentro, procure"] = "Once inside, look for";
            d["Pra salvar e sair"] = "To save and exit";
            d["Pra sair sem mudar nada"] = "To leave without changes";
            // Very short keys like "ou" below are the kind of entry most likely to be defined
            // again by another Add call on the same dictionary. In that case the call that runs
            // last wins.
            d["Esc e Discard Changes"] = "Esc, then Discard Changes";
            d["ou"] = "or";
            d["Perfil 1"] = "Profile 1";
            d["Notebooks e PCs de marca"] = "Laptops and brand-name PCs";
            d["quase nunca têm essa opção"] = "rarely have this option";
            d["aba de Overclocking (ou Advanced > AMD Overclocking)"] = "Overclocking tab (or Advanced > AMD Overclocking)";
            d["às vezes ligam sozinhos numa BIOS nova"] = "sometimes turn it on by themselves with a newer BIOS";
            d["botão no topo"] = "button at the top";
            d["tecla F8 ou botão no topo"] = "F8 key or button at the top";
            d["app de suporte da marca"] = "the brand's support app";
            d["atualização de BIOS"] = "BIOS update";
            d["ferramenta de atualização (Flash)"] = "update tool (Flash)";
            d["Como fazer na BIOS"] = "How to do it in the BIOS";
            // This key and the next split one phrase into two entries. Each half is translated
            // separately, so the English halves only read as one phrase when joined in this order.
            d["Lendo a BIOS"] = "Reading the BIOS";
            d["da placa-mãe…"] = "of the motherboard…";
            // Two different Portuguese fragments, " na sua " and " da sua ", map to the same
            // English " on your ". The table is one-way, so several keys sharing a value causes no
            // conflict.
            d[" na sua "] = " on your ";
            d[" na BIOS"] = " in the BIOS";
            d[" da sua "] = " on your ";
            // This key and the next differ only in the Portuguese article's gender. English has no
            // such article, so both map to the same text.
            d["Como ligar o"] = "How to turn on";
            d["Como ligar a"] = "How to turn on";
            d["Como atualizar"] = "How to update";
            d["a BIOS"] = "the BIOS";
            d["Como deixar a memória"] = "How to run memory";
            d["em canal duplo"] = "in dual channel";
            d["virtualização"] = "virtualization";
            d["O folga mostra o caminho e confere depois."] = "folga shows you the way and checks afterwards.";
            d["Medido agora: rodando a {0} MHz, os pentes informam {1} MHz."] = "Measured now: running at {0} MHz, the sticks report {1} MHz.";
            d["Medido agora: a placa de vídeo enxerga {0} de uma vez. Com ele ligado, seriam os {1}."] = "Measured now: the graphics card sees {0} at once. With it on, it would see all {1}.";
            // {1}{2} sit side by side with no separator. Any space or punctuation between the two
            // values has to be part of the arguments themselves.
            d["Medido agora: fTPM {0}, numa BIOS {1}{2}."] = "Measured now: fTPM {0}, on BIOS {1}{2}.";
            d["Medido agora: {0} pentes, todos no canal {1}."] = "Measured now: {0} sticks, all on channel {1}.";
            d["Medido agora: a virtualização está desligada na BIOS."] = "Measured now: virtualization is off in the BIOS.";
            d["Medido agora: Secure Boot desligado, com o PC já iniciando em UEFI."] = "Measured now: Secure Boot is off, and the PC already boots in UEFI.";
            d["Medido agora: o PC inicia no modo legado, sem Secure Boot."] = "Measured now: the PC boots in legacy mode, without Secure Boot.";
            // {0} is the maker and {1} follows the separator dot. The English keeps the same
            // order, so the arguments need no reordering.
            d["Feita pela {0}: os menus seguem os dela · {1}"] = "Made by {0}: the menus follow theirs · {1}";
            d["Desligue o PC e tire da tomada"] = "Shut down the PC and unplug it";
            d["Toque numa parte de metal do gabinete antes, pra descarregar a estática."] = "Touch a metal part of the case first to discharge static.";
            d["Mude um dos pentes de slot"] = "Move one of the sticks to another slot";
            // The slot labels A2 and B2 are identifiers printed on boards, so they are kept as
            // they are.
            d["Com 4 slots, o certo costuma ser o 2º e o 4º a partir do processador (A2 e B2). Confira no manual da placa."] = "With 4 slots, the right ones are usually the 2nd and 4th from the CPU (A2 and B2). Check the board's manual.";
            d["Coloque cada pente num slot de canal diferente. O manual da placa mostra quais."] = "Put each stick in a slot on a different channel. The board's manual shows which.";
            d["Encaixe até as duas travas fecharem"] = "Press in until both latches close";
            d["Faz um clique. Pente meio encaixado não liga ou some da contagem."] = "It clicks. A half-seated stick won't boot or won't be counted.";
            d["Ligue e abra o folga"] = "Turn it on and open folga";
            d["A linha da memória tem que mostrar canal duplo."] = "The memory line should show dual channel.";
            d["Se o PC não ligar, desligue da tomada e confira o encaixe."] = "If the PC doesn't start, unplug it and check the seating.";
            // {0} is filled with a key name, so the English keeps "the {0} key" around it and the
            // substituted text reads as a key.
            d["Entre na BIOS com a tecla {0}"] = "Enter the BIOS with the {0} key";
            d["Aperte várias vezes assim que a tela apagar. Ou use o botão Reiniciar direto na BIOS, aqui embaixo."] = "Tap it repeatedly as soon as the screen goes dark. Or use the Restart into the BIOS button below.";
            d["Aperte várias vezes assim que a tela apagar, antes do logo do Windows."] = "Tap it repeatedly as soon as the screen goes dark, before the Windows logo.";
            d["Aperte {0} pro modo avançado"] = "Press {0} for advanced mode";
            d["A BIOS abre numa tela simplificada; as opções abaixo ficam no modo avançado."] = "The BIOS opens in a simplified screen; the options below are in advanced mode.";
            d["o modelo da placa"] = "your board's model";
            d["Antes: baixe a BIOS mais nova"] = "First: download the newest BIOS";
            // Two placeholders stay in the same order: first the maker's support page, then the
            // item to look up.
            d["Na página de suporte da {0}, procure {1}. Copie o arquivo pra um pendrive em FAT32."] = "On the {0} support page, look up {1}. Copy the file to a FAT32 USB drive.";
            d["placa"] = "board maker";
            d["Abra {0}"] = "Open {0}";
            d["Fica em {0}."] = "It's under {0}.";
            d["Escolha o arquivo e espere terminar"] = "Pick the file and wait until it's done";
            d["Leva uns minutos. Não desligue nem tire da tomada no meio."] = "It takes a few minutes. Don't turn off or unplug the PC midway.";
            d["Depois, ligue o XMP de novo"] = "Afterwards, turn XMP back on";
            d["Atualizar a BIOS volta as opções ao padrão."] = "Updating the BIOS resets its options to default.";
            // This is a warning, not an instruction, so the English keeps the full cautionary
            // wording rather than a shortened form.
            d["É o passo mais arriscado deste guia: faltar luz no meio pode estragar a placa. Se não quiser arriscar, deixe como está; as travadinhas incomodam, mas não estragam nada."] = "This is the riskiest step in this guide: a power cut midway can brick the board. If you'd rather not risk it, leave it as is; the stutters are annoying, but they don't break anything.";
            d["O seu Windows já inicia em UEFI."] = "Your Windows already boots in UEFI.";
            d["nomes podem variar"] = "names may vary";
            d["Não mexa em {0}"] = "Leave {0} alone";
            // MBR2GPT is a command name and CSM is a firmware setting name, so both stay unchanged
            // in the English.
            d["O seu Windows inicia no modo legado: sem o CSM ele não liga, e com o CSM o Resizable BAR não funciona. Antes, o disco teria que ser convertido pra UEFI (MBR2GPT), um passo à parte."] = "Your Windows boots in legacy mode: without CSM it won't start, and with CSM Resizable BAR doesn't work. The disk would first need converting to UEFI (MBR2GPT), a separate step.";
            // {0} is the setting and {1} its new value, in the same order in both languages.
            d["Mude {0} para {1}."] = "Set {0} to {1}.";
            d["Salve com F10 e confirme"] = "Save with F10 and confirm";
            // This key and the next share a first sentence but are separate entries. Changing the
            // shared sentence means editing both.
            d["O PC reinicia sozinho. Na primeira vez pode demorar mais: ele está testando a memória."] = "The PC restarts by itself. The first time may take longer: it's training the memory.";
            d["O PC reinicia sozinho."] = "The PC restarts by itself.";
            d["Abra o folga de novo"] = "Open folga again";
            d["A linha tem que ficar Ok. No AMD Software ele aparece como Smart Access Memory."] = "The line should show OK. In AMD Software it shows up as Smart Access Memory.";
            d["A linha tem que ficar Ok."] = "The line should show OK.";
            // The English has to keep the two fallback steps in this order: turn the profile off
            // if it freezes, and wait if it won't boot.
            d["Se travar ou der tela azul, volte e desligue o perfil: nem todo processador segura a velocidade toda. Se não ligar, espere: a placa volta sozinha ao padrão depois de algumas tentativas."] = "If it freezes or blue-screens, go back and turn the profile off: not every CPU can hold the full speed. If it won't boot, wait: the board goes back to default by itself after a few tries.";
            d["Ganho de 0 a uns 10%, depende do jogo; em poucos cai um pouco. Se a tela ficar preta, ligue o monitor na placa de vídeo. Em último caso, o Clear CMOS volta tudo ao padrão."] = "Gains of 0 to about 10%, depending on the game; a few lose a little. If the screen goes black, plug the monitor into the graphics card. As a last resort, Clear CMOS resets everything.";
            d["Só faz falta pra WSL2, máquinas virtuais e emuladores de Android. Em jogo não muda nada."] = "Only needed for WSL2, virtual machines and Android emulators. It changes nothing in games.";
            d["Só alguns anti-cheats pedem (Valorant, FACEIT). Em desempenho não muda nada. Se a BIOS reclamar das chaves, use Restore Factory Keys."] = "Only some anti-cheats require it (Valorant, FACEIT). It changes nothing in performance. If the BIOS complains about keys, use Restore Factory Keys.";
            d["Se der errado"] = "If something goes wrong";
            d["Vale a pena?"] = "Is it worth it?";
            d["Leia antes"] = "Read first";
            d["feita pela {0}"] = "made by {0}";
            d["firmware {0}"] = "firmware {0}";
            d["Como ligar"] = "How to turn on";
            d["Como resolver"] = "How to fix";
            // The separator dot and the placeholder after it match the lowercase "desligado · {0}"
            // on the next key. Both are state words followed by a detail.
            d["ligado · {0}"] = "on · {0}";
            d["desligado · {0}"] = "off · {0}";
            d["Virtualização"] = "Virtualization";
            // These are lowercase and use the Portuguese feminine forms. They are distinct keys
            // from the capitalized masculine "Ligado" and "Desligado", which are set elsewhere.
            d["ligada · Hyper-V rodando"] = "on · Hyper-V running";
            d["ligada"] = "on";
            d["desligada"] = "off";
        }
    }
}
