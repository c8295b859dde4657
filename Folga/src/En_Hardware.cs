/*
 * Adds the English texts for the hardware, notices, settings and upgrade screens to a
 * caller-supplied dictionary keyed by the Portuguese text. The keys range from whole sentences to
 * short fragments with leading or trailing spaces and separators such as " · ". Those spaces and
 * separators are carried over into the values, so pieces still line up when placed side by side.
 * Writing through the indexer means a repeated key overwrites the earlier value instead of
 * throwing, so the order in which Add methods run decides any key shared with another one.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_Hardware {
    public static void Add(Dictionary<string,string> d) {
      // Fragments starting with a space, such as " a {0} Hz" and " agora", keep that space in
      // English as well. Dropping it from a value would run the words together, and a key without
      // the space would not match text that has one.
      d[" a {0} Hz"]=" at {0} Hz"; d[" agora"]=" right now"; d[" com"]=" with";
      d[" de VRAM"]=" of VRAM"; d[" de {0}"]=" from {0}"; d[" e "]=" and ";
      d[" e {0} h"]=" and {0} h"; d[" no soquete {0}"]=" on socket {0}";
      // " · a sua" becomes " · yours". The English wording drops the article but keeps the leading
      // separator, so both sides still begin with the spaced middle dot.
      d[" · a sua"]=" · yours"; d[" · confira a fonte"]=" · check your power supply";
      d[" · de {0}"]=" · from {0}"; d[" · ligado há {0}"]=" · up for {0}";
      d[" · soquete {0}"]=" · socket {0}"; d[" · sua placa é PCIe 3.0"]=" · your board is PCIe 3.0";
      d[" · subsistema {0}:{1}"]=" · subsystem {0}:{1}"; d[" · {0} MHz ou mais"]=" · {0} MHz or faster";
      d[" · {0} de {1} slots ocupados"]=" · {0} of {1} slots used"; d[" · {0}% de desgaste"]=" · {0}% wear";
      // Comma-led fragments such as ", sem TPM" keep their comma and space in both languages,
      // which suits following another phrase directly.
      d[", Secure Boot {0}"]=", Secure Boot {0}"; d[", mas o processador segura parte disso"]=", but the processor holds part of it back"; d[", sem TPM"]=", no TPM";
      // Sentences with two placeholders keep {0} and {1} in the same order in English. {0} still
      // names the part that is the limit, and {1} names the one that runs the same games faster.
      d["A {0} é o limite em jogos pesados no gráfico. A {1} roda os mesmos jogos com bem mais FPS."]="The {0} is the limit in graphics-heavy games. The {1} runs the same games at much higher FPS.";
      d["AMD Software"]="AMD Software"; d["Abrir"]="Open"; d["Abrir com o Windows"]="Start with Windows";
      d["Abrir {0}"]="Open {0}"; d["Ainda sem novidades por aqui"]="No news here yet"; d["Ajude a decidir"]="Help decide";
      d["Ajustes"]="Settings"; d["Ajustes, histórico e estatísticas ficam aqui"]="Settings, history and stats live here";
      d["Alertas de disco e memória"]="Disk and memory alerts"; d["Animações"]="Animations";
      d["Arquitetura"]="Architecture"; d["Atualizar"]="Update"; d["Atualizações não estão configuradas nesta versão"]="Updates aren't set up in this version";
      d["Confere de tempos em tempos e avisa quando sai versão nova"]="Checks every so often and lets you know when a new version is out"; d["Versão {0} do folga"]="folga {0} is out"; d["Clique pra ver o que mudou e atualizar."]="Click to see what changed and update.";
      d["Avisa pela bandeja quando o disco ou a RAM chegam no limite"]="Alerts from the tray when the disk or RAM hit their limit";
      d["Avisos"]="Notices"; d["Avisos e novidades"]="Notices and what's new"; d["BIOS da placa"]="Card BIOS"; d["BIOS legado"]="Legacy BIOS"; d["Barramento"]="Bus";
      d["Barramento da placa de vídeo"]="Graphics card bus"; d["Bateria"]="Battery"; d["Boot em {0}"]="Boots in {0}"; d["Cache e instruções"]="Cache and instructions"; d["Canais"]="Channels"; d["Claro"]="Light"; d["Clock agora"]="Clock now";
      // This key is also written by En_GpuNvidia with the same value, so whichever Add runs last,
      // the result is "Memory clock".
      d["Clock base"]="Base clock"; d["Clock da memória"]="Memory clock"; d["Clock do chip"]="Core clock";
      d["Com o disco quase cheio, o Windows fica sem espaço pra memória virtual e atualizações."]="With the disk almost full, Windows runs out of room for virtual memory and updates.";
      d["Compatível com o Windows 11 (UEFI e TPM 2.0). O Secure Boot está desligado na BIOS."]="Windows 11 ready (UEFI and TPM 2.0). Secure Boot is off in the BIOS.";
      d["Consumo"]="Power draw"; d["Converse com quem usa e com quem faz"]="Chat with the people who use it and make it";
      d["Copiado. É só colar onde quiser."]="Copied. Paste it anywhere."; d["Copiar specs"]="Copy specs"; d["Detalhes"]="Details";
      d["Disco"]="Disk"; d["Discord do folga"]="folga's Discord"; d["Elas chegam junto com os avisos do folga.dev."]="They arrive with the notices from folga.example."; d["Entrar"]="Join";
      d["Enviar respostas anônimas"]="Send anonymous answers"; d["Escolha uma opção"]="Pick one"; d["Escolher"]="Choose"; d["Escrever"]="Write";
      d["Escuro"]="Dark"; d["Esta placa não informa sensores pelo driver."]="This card doesn't report sensors through its driver.";
      d["Estimativas aproximadas em 1080p. O ganho real muda de jogo pra jogo."]="Rough estimates at 1080p. The real gain varies from game to game.";
      d["Fabricante da placa"]="Card maker"; d["Fabricante não informado"]="Maker not reported"; d["Fabricante {0}"]="Maker {0}";
      d["Fechar a janela deixa o folga rodando, pra sessão de jogo e alertas"]="Closing the window keeps folga running, for game sessions and alerts";
      d["Ganho alto"]="Big gain"; d["Ganho baixo"]="Small gain"; d["Ganho médio"]="Medium gain"; d["Hardware"]="Hardware";
      d["Histórico de mudanças"]="Change history"; d["Hoje você usa {0} de {1}. Mais memória dá folga pra jogo e navegador juntos."]="Right now you use {0} of {1}. More memory leaves room for a game and a browser at once.";
      d["Ideia, crítica ou algo que deu errado"]="An idea, a complaint or something that went wrong"; d["Ideias"]="Ideas"; d["Identificação"]="ID"; d["Instruções"]="Instructions";
      // "Lendo o hardware" with "do seu PC…", and "Lendo os detalhes" with "de cada peça…", are
      // halves that read as one sentence in order. Each half is translated so the English halves
      // also read in order, e.g. "Reading the hardware" then "of your PC…".
      d["Já na bandeja, sem pedir permissão a cada vez que liga o PC"]="Straight to the tray, without asking for permission every boot"; d["Lendo o hardware"]="Reading the hardware";
      d["Lendo os detalhes"]="Reading the details"; d["Lendo os sensores do driver…"]="Reading the driver's sensors…"; d["Mandar sugestão"]="Send a suggestion"; d["Memória"]="Memory"; d["Memória de vídeo"]="Video memory";
      d["Memória rodando na velocidade certa e em dual channel."]="Memory running at the right speed, in dual channel."; d["Memória rodando na velocidade certa."]="Memory running at the right speed.";
      d["Memória {0}"]="Memory {0}"; d["Memória: {0} GB"]="Memory: {0} GB"; d["Microcódigo"]="Microcode"; d["Modo de boot"]="Boot mode";
      d["Nenhum aviso por enquanto"]="No notices yet"; d["Nome"]="Name"; d["Novidades"]="What's new"; d["Novo"]="New";
      d["Não achei nenhuma troca que valha muito a pena agora."]="No upgrade looks worth it right now.";
      d["Não deu pra enviar agora, mas ficou anotado."]="Couldn't send it now, but it's saved.";
      d["Não deu pra mudar a inicialização agora"]="Couldn't change startup right now";
      d["Núcleos e threads"]="Cores and threads"; d["O disco {0} está {1}% cheio · jogos novos pedem 100 GB ou mais"]="Drive {0} is {1}% full · new games ask for 100 GB or more";
      d["O folga fecha e abre de novo sozinho."]="folga closes and reopens on its own.";
      // "O que mais limita" gives the whole phrase "What holds back". The split pair "Vendo o que
      // mais" and "limita o seu PC…" instead becomes "Checking what holds" then "your PC back…",
      // because English puts "back" after the object.
      d["O que mais limita"]="What holds back";
      d["O que mudou em cada versão do folga."]="What changed in each version of folga.";
      d["O {0} segura o FPS em jogos competitivos e de mundo aberto. O {1} encaixa na mesma placa-mãe."]="The {0} caps FPS in competitive and open-world games. The {1} fits the same motherboard.";
      // Both sides use {1} twice, once for each lane width, and keep {0} and {2} for the platform
      // and card versions. With 3.0, 16 and 4.0 it reads "PCIe 3.0 x16 · the card supports 4.0
      // x16, the platform limits it to 3.0".
      d["PCIe {0} x{1} · a placa aceita {2} x{1}, a plataforma limita a {0}"]="PCIe {0} x{1} · the card supports {2} x{1}, the platform limits it to {0}";
      d["Pasta de dados"]="Data folder"; d["Pente {0}"]="Stick {0}";
      d["Pente {0}: "]="Stick {0}: "; d["Placa de vídeo"]="Graphics card"; d["Placa-mãe"]="Motherboard";
      d["Processador"]="Processor"; d["Procurar"]="Check"; d["Procurar atualização agora"]="Check for updates now";
      d["Procurar atualizações"]="Check for updates"; d["Quando tiver novidade, o sino ganha um ponto verde."]="When there's news, the bell gets a green dot.";
      d["Quero"]="Want it"; d["Recados do folga e o que mudou em cada versão"]="Notes from folga and what changed in each version";
      d["Recados do folga: novidades, manutenção e dicas."]="Notes from folga: news, maintenance and tips.";
      d["Respostas anônimas estão desligadas nos Ajustes."]="Anonymous answers are turned off in Settings.";
      // The placeholder moves from the middle to the front. Numbered placeholders are filled by
      // index, not by position, so a size of 2 still gives "2 TB NVMe SSD".
      d["SSD NVMe de {0} TB"]="{0} TB NVMe SSD";
      // The three placeholders stay in order: for 87, 45 and 52 the English reads "Health 87% ·
      // holds 45 of 52 Wh".
      d["Saúde {0}% · segura {1} de {2} Wh"]="Health {0}% · holds {1} of {2} Wh";
      d["Seguir o Windows"]="Follow Windows"; d["Sensores ao vivo pelo driver da AMD, atualizando a cada segundo."]="Live sensors from the AMD driver, updating every second.";
      d["Sensores ao vivo pelo driver da NVIDIA, atualizando a cada segundo."]="Live sensors from the NVIDIA driver, updating every second.";
      d["Seu PC está"]="Your PC is"; d["Seu voto vai sem nome. Dá pra desligar isso nos Ajustes."]="Your vote goes without a name. You can turn this off in Settings.";
      d["Site do folga"]="folga's website"; d["Soquete"]="Socket"; d["Specs do PC (folga {0})"]="PC specs (folga {0})";
      d["Sua RAM roda a {0} de {1} MHz. Ligue o XMP/EXPO na BIOS pra usar tudo."]="Your RAM runs at {0} of {1} MHz. Turn on XMP/EXPO in the BIOS to use all of it.";
      d["Tela"]="Display"; d["Tela principal"]="Main display"; d["Tema"]="Theme"; d["Temperatura"]="Temperature";
      d["Temperatura da memória"]="Memory temperature"; d["Tensão"]="Voltage";
      d["Transições, barras deslizando e números contando"]="Transitions, sliding bars and counting numbers";
      d["Tudo o que o folga já alterou no PC"]="Everything folga has changed on this PC";
      d["UEFI, Secure Boot ligado e TPM 2.0: pronta pro Windows 11."]="UEFI, Secure Boot on and TPM 2.0: ready for Windows 11.";
      d["Um segundo pente igual liga o dual channel e dobra a velocidade da memória."]="A second matching stick enables dual channel and doubles memory bandwidth.";
      d["Upgrade"]="Upgrade"; d["Uso"]="Load"; d["Uso de cada thread"]="Load per thread";
      d["Valeu! Resposta enviada."]="Thanks! Answer sent."; d["Vendo o que mais"]="Checking what holds"; d["Ver"]="View";
      d["Versão"]="Version"; d["Versão {0}"]="Version {0}"; d["Versão {0} disponível"]="Version {0} available";
      d["Você está na versão {0}"]="You're on version {0}"; d["Você já está na versão mais nova"]="You're already on the latest version";
      d["Você usa até {0} com {1} de RAM. O que sobra vai pro disco e trava tudo."]="You use up to {0} with {1} of RAM. The rest spills onto the disk and everything stutters.";
      d["Voltar"]="Back"; d["Votado"]="Voted"; d["Votos e respostas vão sem nome, só com um código aleatório deste PC"]="Votes and answers go without a name, just a random code for this PC";
      // The lowercase pieces from here on are fragment forms. "a " maps to "at " while "a memória"
      // on the same line maps to "memory", because each key is matched as a whole string, not word
      // by word.
      d["a "]="at "; d["a memória"]="memory"; d["a placa de vídeo"]="the graphics card"; d["adicionar {0} × {1} iguais aos de hoje"]="add {0} × {1} matching the ones you have";
      d["app da NVIDIA"]="NVIDIA app"; d["bem equilibrado."]="well balanced."; d["com "]="with ";
      d["da versão "]="in version "; d["de cada peça…"]="of each part…"; d["desligado"]="off";
      d["do folga "]="for folga "; d["do seu PC…"]="of your PC…"; d["driver {0}"]="driver {0}"; d["em "]="in ";
      d["fabricante não informado"]="maker not reported"; d["fan a {0}%"]="fan at {0}%"; d["fan parada"]="fan stopped"; d["ligado"]="on";
      d["limita o seu PC…"]="your PC back…"; d["nada novo por aqui"]="nothing new here";
      d["não disponível"]="not available"; d["não encontrado"]="not found"; d["não informado"]="not reported"; d["o espaço em disco"]="disk space";
      // "Fan" maps to itself, which gives the word an entry although its text does not change.
      d["o processador"]="the processor"; d["o que vem a seguir"]="what comes next"; d["parada (modo silencioso)"]="stopped (silent mode)"; d["Fan"]="Fan";
      d["saúde boa"]="healthy"; d["saúde com aviso"]="health warning"; d["saúde ruim"]="bad health"; d["seu PC é "]="your PC is ";
      d["um canal só"]="single channel"; d["versão {0} · "]="version {0} · "; d["virtualização desligada na BIOS"]="virtualization off in BIOS"; d["virtualização ligada"]="virtualization on";
      d["{0} de VRAM"]="{0} of VRAM"; d["{0} de VRAM · "]="{0} of VRAM · "; d["{0} de {1} MHz"]="{0} of {1} MHz"; d["{0} de {1} de VRAM"]="{0} of {1} VRAM"; d["{0} de {1} em uso"]="{0} of {1} in use";
      // Singular and plural Portuguese keys are separate entries. "{0} novo" and "{0} novos" both
      // give "{0} new" because English does not inflect the adjective, while "{0} dia" and "{0}
      // dias" keep "day" and "days".
      d["{0} de {1} ocupados"]="{0} of {1} used"; d["{0} dia"]="{0} day"; d["{0} dias"]="{0} days"; d["{0} novo"]="{0} new"; d["{0} novos"]="{0} new";
      d["{0} núcleo"]="{0} core"; d["{0} núcleos"]="{0} cores"; d["{0} núcleos e {1} threads"]="{0} cores and {1} threads";
      d["{0} núcleos, {1} threads · {2} de base"]="{0} cores, {1} threads · {2} base"; d["{0} pente"]="{0} stick"; d["{0} pentes"]="{0} sticks";
      d["Ícone na bandeja"]="Tray icon"; d["≈ +{0}% de FPS"]="≈ +{0}% FPS";
      // The two placeholders keep their order, {0} for the percentage and {1} for the socket. The
      // value starts the same way as the shorter key on the line above.
      d["≈ +{0}% de FPS em jogos que pesam no processador · mesmo soquete {1}, atualize a BIOS antes"]="≈ +{0}% FPS in CPU-heavy games · same socket {1}, update the BIOS first";
    }
  }
}
