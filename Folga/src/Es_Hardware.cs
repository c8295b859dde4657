/*
 * Supplies Spanish text for the hardware overview and for settings, notices, feedback and
 * upgrade-advice messages, by writing Portuguese-to-Spanish pairs into the dictionary passed in.
 * Many keys are fragments that start or end with spaces or " · " separators and are meant to be
 * concatenated with other strings; the values keep those same edges so the joined Spanish text is
 * spaced the same way. Singular and plural forms are separate keys, so whichever form is chosen by
 * count finds its own entry. The indexer overwrites any earlier entry with the same key.
 */
namespace Folga {
    static class Es_Hardware {
        public static void Add(System.Collections.Generic.Dictionary<string,string> d) {
            // The leading space lets the fragment follow a display description directly: with 144
            // it gives " a 144 Hz".
            d[" a {0} Hz"] = " a {0} Hz";
            d[" agora"] = " ahora";
            d[" com"] = " con";
            d[" de VRAM"] = " de VRAM";
            d[" de {0}"] = " de {0}";
            d[" e "] = " y ";
            // Follows a day count: "{0} dias" with 2, then this fragment with 5, yields "2 días y
            // 5 h".
            d[" e {0} h"] = " y {0} h";
            d[" no soquete {0}"] = " en el socket {0}";
            d[" · a sua"] = " · la tuya";
            d[" · confira a fonte"] = " · revisa la fuente de poder";
            d[" · de {0}"] = " · de {0}";
            // The Spanish side treats "PC" as feminine throughout this table ("encendida", "la
            // PC", "bien equilibrada"), so new entries need to agree with that.
            d[" · ligado há {0}"] = " · encendida desde hace {0}";
            d[" · soquete {0}"] = " · socket {0}";
            d[" · sua placa é PCIe 3.0"] = " · tu placa es PCIe 3.0";
            d[" · subsistema {0}:{1}"] = " · subsistema {0}:{1}";
            d[" · {0} MHz ou mais"] = " · {0} MHz o más";
            // With 2 and 4 this gives " · 2 de 4 ranuras ocupadas"; the feminine ending follows
            // the Spanish noun "ranuras".
            d[" · {0} de {1} slots ocupados"] = " · {0} de {1} ranuras ocupadas";
            d[" · {0}% de desgaste"] = " · {0}% de desgaste";
            d[", Secure Boot {0}"] = ", Secure Boot {0}";
            d[", mas o processador segura parte disso"] = ", pero el procesador frena parte de eso";
            d[", sem TPM"] = ", sin TPM";
            // The two placeholders keep their order across both sentences, so the first argument
            // stays the subject of the first sentence and the second the subject of the second.
            d["A {0} é o limite em jogos pesados no gráfico. A {1} roda os mesmos jogos com bem mais FPS."] = "La {0} es el límite en juegos con gráficos pesados. La {1} corre los mismos juegos con muchos más FPS.";
            d["AMD Software"] = "AMD Software";
            d["Abrir"] = "Abrir";
            d["Abrir com o Windows"] = "Abrir con Windows";
            d["Abrir {0}"] = "Abrir {0}";
            d["Ainda sem novidades por aqui"] = "Todavía no hay novedades por aquí";
            d["Ajude a decidir"] = "Ayuda a decidir";
            d["Ajustes"] = "Ajustes";
            d["Ajustes, histórico e estatísticas ficam aqui"] = "Los ajustes, el historial y las estadísticas están aquí";
            d["Alertas de disco e memória"] = "Alertas de disco y memoria";
            d["Animações"] = "Animaciones";
            d["Arquitetura"] = "Arquitectura";
            d["Atualizar"] = "Actualizar";
            d["Atualizações não estão configuradas nesta versão"] = "Las actualizaciones no están configuradas en esta versión";
            d["Confere de tempos em tempos e avisa quando sai versão nova"] = "Revisa cada tanto y avisa cuando sale una versión nueva";
            // The Spanish wording puts the placeholder at the end, and only its index matters, so
            // formatting with "2.1" still gives "Salió folga 2.1".
            d["Versão {0} do folga"] = "Salió folga {0}";
            d["Clique pra ver o que mudou e atualizar."] = "Haz clic para ver qué cambió y actualizar.";
            d["Avisa pela bandeja quando o disco ou a RAM chegam no limite"] = "Avisa desde la bandeja cuando el disco o la RAM llegan al límite";
            d["Avisos"] = "Avisos";
            d["Avisos e novidades"] = "Avisos y novedades";
            d["BIOS da placa"] = "BIOS de la tarjeta";
            d["BIOS legado"] = "BIOS heredado";
            d["Barramento"] = "Bus";
            d["Barramento da placa de vídeo"] = "Bus de la tarjeta gráfica";
            d["Bateria"] = "Batería";
            d["Boot em {0}"] = "Arranque en {0}";
            d["Cache e instruções"] = "Caché e instrucciones";
            d["Canais"] = "Canales";
            d["Claro"] = "Claro";
            d["Clock agora"] = "Frecuencia ahora";
            d["Clock base"] = "Frecuencia base";
            d["Clock da memória"] = "Frecuencia de la memoria";
            d["Clock do chip"] = "Frecuencia del chip";
            // Full sentences like this one are keys as a whole; changing a single character of the
            // Portuguese breaks the match and the lookup no longer finds this entry.
            d["Com o disco quase cheio, o Windows fica sem espaço pra memória virtual e atualizações."] = "Con el disco casi lleno, Windows se queda sin espacio para la memoria virtual y las actualizaciones.";
            d["Compatível com o Windows 11 (UEFI e TPM 2.0). O Secure Boot está desligado na BIOS."] = "Compatible con Windows 11 (UEFI y TPM 2.0). El Secure Boot está desactivado en la BIOS.";
            d["Consumo"] = "Consumo";
            d["Converse com quem usa e com quem faz"] = "Habla con quienes lo usan y con quienes lo hacen";
            d["Copiado. É só colar onde quiser."] = "Copiado. Solo pégalo donde quieras.";
            d["Copiar specs"] = "Copiar specs";
            d["Detalhes"] = "Detalles";
            d["Disco"] = "Disco";
            d["Discord do folga"] = "Discord de folga";
            d["Elas chegam junto com os avisos do folga.dev."] = "Llegan junto con los avisos de folga.dev.";
            d["Entrar"] = "Entrar";
            d["Enviar respostas anônimas"] = "Enviar respuestas anónimas";
            d["Escolha uma opção"] = "Elige una opción";
            d["Escolher"] = "Elegir";
            d["Escrever"] = "Escribir";
            d["Escuro"] = "Oscuro";
            d["Esta placa não informa sensores pelo driver."] = "Esta tarjeta no informa sensores a través del driver.";
            d["Estimativas aproximadas em 1080p. O ganho real muda de jogo pra jogo."] = "Estimaciones aproximadas en 1080p. La mejora real cambia de un juego a otro.";
            d["Fabricante da placa"] = "Fabricante de la tarjeta";
            d["Fabricante não informado"] = "Fabricante no informado";
            d["Fabricante {0}"] = "Fabricante {0}";
            d["Fechar a janela deixa o folga rodando, pra sessão de jogo e alertas"] = "Cerrar la ventana deja folga funcionando, para la sesión de juego y las alertas";
            d["Ganho alto"] = "Mejora alta";
            d["Ganho baixo"] = "Mejora baja";
            d["Ganho médio"] = "Mejora media";
            d["Hardware"] = "Hardware";
            d["Histórico de mudanças"] = "Historial de cambios";
            // With "6 GB" and "8 GB" the Spanish opens "Hoy usas 6 GB de 8 GB."
            d["Hoje você usa {0} de {1}. Mais memória dá folga pra jogo e navegador juntos."] = "Hoy usas {0} de {1}. Más memoria deja espacio para el juego y el navegador juntos.";
            d["Ideia, crítica ou algo que deu errado"] = "Una idea, una crítica o algo que salió mal";
            d["Ideias"] = "Ideas";
            d["Identificação"] = "Identificación";
            d["Instruções"] = "Instrucciones";
            d["Já na bandeja, sem pedir permissão a cada vez que liga o PC"] = "Directo a la bandeja, sin pedir permiso cada vez que enciendes la PC";
            // "Lendo o hardware" is the first half of a split phrase; joined with the later "do
            // seu PC…" it reads "Leyendo el hardware de tu PC…".
            d["Lendo o hardware"] = "Leyendo el hardware";
            // Pairs with "de cada peça…" further down to give "Leyendo los detalles de cada
            // pieza…".
            d["Lendo os detalhes"] = "Leyendo los detalles";
            d["Lendo os sensores do driver…"] = "Leyendo los sensores del driver…";
            d["Mandar sugestão"] = "Enviar sugerencia";
            d["Memória"] = "Memoria";
            d["Memória de vídeo"] = "Memoria de video";
            d["Memória rodando na velocidade certa e em dual channel."] = "Memoria funcionando a la velocidad correcta y en dual channel.";
            d["Memória rodando na velocidade certa."] = "Memoria funcionando a la velocidad correcta.";
            d["Memória {0}"] = "Memoria {0}";
            d["Memória: {0} GB"] = "Memoria: {0} GB";
            d["Microcódigo"] = "Microcódigo";
            d["Modo de boot"] = "Modo de arranque";
            d["Nenhum aviso por enquanto"] = "Ningún aviso por ahora";
            d["Nome"] = "Nombre";
            d["Novidades"] = "Novedades";
            d["Novo"] = "Nuevo";
            d["Não achei nenhuma troca que valha muito a pena agora."] = "No encontré ningún cambio que valga mucho la pena ahora.";
            d["Não deu pra enviar agora, mas ficou anotado."] = "No se pudo enviar ahora, pero quedó guardado.";
            d["Não deu pra mudar a inicialização agora"] = "No se pudo cambiar el inicio ahora";
            d["Núcleos e threads"] = "Núcleos e hilos";
            // With "C:" and 92 the Spanish reads "El disco C: está 92% lleno · los juegos nuevos
            // piden 100 GB o más".
            d["O disco {0} está {1}% cheio · jogos novos pedem 100 GB ou mais"] = "El disco {0} está {1}% lleno · los juegos nuevos piden 100 GB o más";
            d["O folga fecha e abre de novo sozinho."] = "folga se cierra y se vuelve a abrir solo.";
            d["O que mais limita"] = "Lo que más limita";
            d["O que mudou em cada versão do folga."] = "Lo que cambió en cada versión de folga.";
            d["O {0} segura o FPS em jogos competitivos e de mundo aberto. O {1} encaixa na mesma placa-mãe."] = "El {0} frena los FPS en juegos competitivos y de mundo abierto. El {1} entra en la misma placa base.";
            // Placeholders {0} and {1} each appear twice and every occurrence takes the same
            // argument: with "3.0", 16 and "4.0" it reads "PCIe 3.0 x16 · la tarjeta admite 4.0
            // x16, la plataforma la limita a 3.0".
            d["PCIe {0} x{1} · a placa aceita {2} x{1}, a plataforma limita a {0}"] = "PCIe {0} x{1} · la tarjeta admite {2} x{1}, la plataforma la limita a {0}";
            d["Pasta de dados"] = "Carpeta de datos";
            d["Pente {0}"] = "Módulo {0}";
            // Differs from "Pente {0}" only by the trailing colon and space, so it needs its own
            // entry.
            d["Pente {0}: "] = "Módulo {0}: ";
            d["Placa de vídeo"] = "Tarjeta gráfica";
            d["Placa-mãe"] = "Placa base";
            d["Processador"] = "Procesador";
            d["Procurar"] = "Buscar";
            d["Procurar atualização agora"] = "Buscar actualización ahora";
            d["Procurar atualizações"] = "Buscar actualizaciones";
            d["Quando tiver novidade, o sino ganha um ponto verde."] = "Cuando haya novedades, la campana muestra un punto verde.";
            d["Quero"] = "Lo quiero";
            d["Recados do folga e o que mudou em cada versão"] = "Mensajes de folga y lo que cambió en cada versión";
            d["Recados do folga: novidades, manutenção e dicas."] = "Mensajes de folga: novedades, mantenimiento y consejos.";
            d["Respostas anônimas estão desligadas nos Ajustes."] = "Las respuestas anónimas están desactivadas en Ajustes.";
            d["SSD NVMe de {0} TB"] = "SSD NVMe de {0} TB";
            // With 85, 42 and 50 it reads "Salud 85% · aguanta 42 de 50 Wh".
            d["Saúde {0}% · segura {1} de {2} Wh"] = "Salud {0}% · aguanta {1} de {2} Wh";
            d["Seguir o Windows"] = "Seguir a Windows";
            d["Sensores ao vivo pelo driver da AMD, atualizando a cada segundo."] = "Sensores en vivo del driver de AMD, actualizados cada segundo.";
            d["Sensores ao vivo pelo driver da NVIDIA, atualizando a cada segundo."] = "Sensores en vivo del driver de NVIDIA, actualizados cada segundo.";
            // First half of a split sentence; followed by "bem equilibrado." it reads "Tu PC está
            // bien equilibrada.", with the adjective feminine to match "PC".
            d["Seu PC está"] = "Tu PC está";
            d["Seu voto vai sem nome. Dá pra desligar isso nos Ajustes."] = "Tu voto se envía sin nombre. Puedes desactivarlo en Ajustes.";
            d["Site do folga"] = "Sitio de folga";
            d["Soquete"] = "Socket";
            d["Specs do PC (folga {0})"] = "Specs de la PC (folga {0})";
            // With 2133 and 3200 the Spanish reads "Tu RAM funciona a 2133 de 3200 MHz. …".
            d["Sua RAM roda a {0} de {1} MHz. Ligue o XMP/EXPO na BIOS pra usar tudo."] = "Tu RAM funciona a {0} de {1} MHz. Activa XMP/EXPO en la BIOS para usarla completa.";
            d["Tela"] = "Pantalla";
            d["Tela principal"] = "Pantalla principal";
            d["Tema"] = "Tema";
            d["Temperatura"] = "Temperatura";
            d["Temperatura da memória"] = "Temperatura de la memoria";
            d["Tensão"] = "Voltaje";
            d["Transições, barras deslizando e números contando"] = "Transiciones, barras que se deslizan y números que cuentan";
            d["Tudo o que o folga já alterou no PC"] = "Todo lo que folga ya cambió en la PC";
            d["UEFI, Secure Boot ligado e TPM 2.0: pronta pro Windows 11."] = "UEFI, Secure Boot activado y TPM 2.0: lista para Windows 11.";
            // The longer dual-channel sentence in the follow-up table is a different key, so both
            // entries exist side by side.
            d["Um segundo pente igual liga o dual channel e dobra a velocidade da memória."] = "Un segundo módulo igual activa el dual channel y duplica el ancho de banda de la memoria.";
            d["Upgrade"] = "Mejoras";
            d["Uso"] = "Uso";
            d["Uso de cada thread"] = "Uso de cada hilo";
            d["Valeu! Resposta enviada."] = "¡Gracias! Respuesta enviada.";
            // Joined with "limita o seu PC…" below it reads "Viendo qué es lo que más limita a tu
            // PC…"; the Spanish splits the phrase at the same point as the Portuguese.
            d["Vendo o que mais"] = "Viendo qué es lo que más";
            d["Ver"] = "Ver";
            d["Versão"] = "Versión";
            d["Versão {0}"] = "Versión {0}";
            d["Versão {0} disponível"] = "Versión {0} disponible";
            d["Você está na versão {0}"] = "Estás en la versión {0}";
            d["Você já está na versão mais nova"] = "Ya estás en la versión más nueva";
            d["Você usa até {0} com {1} de RAM. O que sobra vai pro disco e trava tudo."] = "Usas hasta {0} con {1} de RAM. Lo que sobra va al disco y todo se traba.";
            d["Voltar"] = "Volver";
            d["Votado"] = "Votado";
            d["Votos e respostas vão sem nome, só com um código aleatório deste PC"] = "Los votos y respuestas se envían sin nombre, solo con un código aleatorio de esta PC";
            // One-word fragments such as "a ", "com " and "em " keep their trailing space so that
            // the word glued on next stays separated.
            d["a "] = "a ";
            d["a memória"] = "la memoria";
            d["a placa de vídeo"] = "la tarjeta gráfica";
            // With 2 and "8 GB" the Spanish reads "agregar 2 × 8 GB iguales a los de ahora".
            d["adicionar {0} × {1} iguais aos de hoje"] = "agregar {0} × {1} iguales a los de ahora";
            d["app da NVIDIA"] = "app de NVIDIA";
            d["bem equilibrado."] = "bien equilibrada.";
            d["com "] = "con ";
            d["da versão "] = "de la versión ";
            d["de cada peça…"] = "de cada pieza…";
            d["desligado"] = "desactivado";
            d["do folga "] = "de folga ";
            // Completes "Lendo o hardware"; the pieces only read correctly in that order.
            d["do seu PC…"] = "de tu PC…";
            d["driver {0}"] = "driver {0}";
            d["em "] = "en ";
            d["fabricante não informado"] = "fabricante no informado";
            d["fan a {0}%"] = "ventilador al {0}%";
            d["fan parada"] = "ventilador detenido";
            d["ligado"] = "activado";
            d["limita o seu PC…"] = "limita a tu PC…";
            d["nada novo por aqui"] = "nada nuevo por aquí";
            d["não disponível"] = "no disponible";
            d["não encontrado"] = "no encontrado";
            d["não informado"] = "no informado";
            d["o espaço em disco"] = "el espacio en disco";
            d["o processador"] = "el procesador";
            d["o que vem a seguir"] = "lo que viene después";
            d["parada (modo silencioso)"] = "detenido (modo silencioso)";
            // An English key still gets a Spanish value here, while keys such as "Hardware" and
            // "GPU" map to themselves.
            d["Fan"] = "Ventilador";
            d["saúde boa"] = "buena salud";
            d["saúde com aviso"] = "salud con aviso";
            d["saúde ruim"] = "mala salud";
            d["seu PC é "] = "a tu PC es ";
            d["um canal só"] = "un solo canal";
            d["versão {0} · "] = "versión {0} · ";
            d["virtualização desligada na BIOS"] = "virtualización desactivada en la BIOS";
            d["virtualização ligada"] = "virtualización activada";
            d["{0} de VRAM"] = "{0} de VRAM";
            d["{0} de VRAM · "] = "{0} de VRAM · ";
            d["{0} de {1} MHz"] = "{0} de {1} MHz";
            d["{0} de {1} de VRAM"] = "{0} de {1} de VRAM";
            d["{0} de {1} em uso"] = "{0} de {1} en uso";
            d["{0} de {1} ocupados"] = "{0} de {1} ocupados";
            // Singular and plural keys are kept apart; with 1 the singular entry gives "1 día",
            // and with 3 the plural one gives "3 días".
            d["{0} dia"] = "{0} día";
            d["{0} dias"] = "{0} días";
            d["{0} novo"] = "{0} nuevo";
            d["{0} novos"] = "{0} nuevos";
            d["{0} núcleo"] = "{0} núcleo";
            d["{0} núcleos"] = "{0} núcleos";
            // With 8 and 16 it gives "8 núcleos y 16 hilos"; the next entry adds a third slot for
            // the base clock, such as "3.6 GHz de base".
            d["{0} núcleos e {1} threads"] = "{0} núcleos y {1} hilos";
            d["{0} núcleos, {1} threads · {2} de base"] = "{0} núcleos, {1} hilos · {2} de base";
            d["{0} pente"] = "{0} módulo";
            d["{0} pentes"] = "{0} módulos";
            d["Ícone na bandeja"] = "Ícono en la bandeja";
            // With 15 it gives "≈ +15% de FPS"; the approximation sign and plus sign are literal
            // text.
            d["≈ +{0}% de FPS"] = "≈ +{0}% de FPS";
            // {0} is a percentage and {1} a socket name, in the same order as in the Portuguese,
            // so the arguments need no reordering.
            d["≈ +{0}% de FPS em jogos que pesam no processador · mesmo soquete {1}, atualize a BIOS antes"] = "≈ +{0}% de FPS en juegos que exigen al procesador · mismo socket {1}, actualiza la BIOS antes";
        }
    }
}
