/*
 * Adds Spanish text to the caller's dictionary for the automatic game session, the games tuning
 * tab, the app updates tab that works through winget, and the PC check-up summary. Every key goes
 * through the indexer, so a key already present is replaced. "Apps" and "Procurar de novo" are
 * also set in Es_Disk.Add with identical values, which keeps the result the same whichever Add
 * runs last. Keys keep the Portuguese text verbatim, and each value has the same numbered
 * placeholders, sometimes moved within the sentence. Both "app" and "PC" are treated as feminine
 * in the Spanish values.
 */
using System.Collections.Generic;

namespace Folga
{
	/// <summary>
	/// Like the other Es_ classes, this one holds nothing between calls; Add only writes into the
	/// dictionary it is given.
	/// </summary>
	internal static class Es_Games
	{
		/// <summary>
		/// d must be non-null, or the first write throws.
		/// </summary>
		public static void Add(Dictionary<string, string> d)
		{
			// ---------------- Sesión de juego ----------------
			d["Cada ajuste dá pra desfazer aqui mesmo, é só clicar de novo."] = "Cada ajuste se puede deshacer aquí mismo, solo haz clic de nuevo.";
			// This sentence is split in two. The second value drops the preposition, so it reads
			// as the object of "frena" in the first value.
			d["Vendo o que pesa"] = "Viendo qué frena";
			d["nos seus jogos…"] = "tus juegos…";
			d["Agora: {0} · melhor ligado"] = "Ahora: {0} · mejor activado";
			d["desconhecido"] = "desconocido";
			// "Pesando" becomes the phrase "Te frena" rather than a literal participle.
			d["Pesando"] = "Te frena";
			d["Sessão de jogo automática"] = "Sesión de juego automática";
			d["Jogando {0} agora · o resto volta quando o jogo fechar"] = "Jugando {0} ahora · lo demás vuelve cuando se cierre el juego";
			// "Alto desempenho" is rendered "Alto rendimiento", matching the power plan label
			// further down, and proper names stay unchanged.
			d["Fecha Medal e Wallpaper Engine e liga o Alto desempenho enquanto você joga"] = "Cierra Medal y Wallpaper Engine y activa Alto rendimiento mientras juegas";
			d["Sessão de jogo ligada. Funciona com o folga aberto ou na bandeja."] = "Sesión de juego activada. Funciona con folga abierto o en la bandeja.";
			d["Sessão de jogo desligada"] = "Sesión de juego desactivada";

			// ---------------- Pestaña de juegos ----------------
			d["Tudo pronto"] = "Todo listo";
			d["pra jogar."] = "para jugar.";
			// This fragment is followed by a singular/plural pair, where the Spanish verb also
			// agrees ("frena"/"frenan").
			d["Seus jogos estão com"] = "Tus juegos tienen";
			d["{0} coisa pesando"] = "{0} cosa que los frena";
			d["{0} coisas pesando"] = "{0} cosas que los frenan";
			d["O agendamento de GPU vale depois de reiniciar o PC."] = "La programación de GPU aplica después de reiniciar la PC.";
			d["Os ajustes valem pra todos os jogos."] = "Los ajustes aplican a todos los juegos.";
			d["Otimizar tudo"] = "Optimizar todo";
			// These are status lines with the name in {0}. "ligado"/"desligado" become
			// "activado"/"desactivado".
			d["{0} desligado"] = "{0} desactivado";
			d["{0} ligado"] = "{0} activado";
			d["{0} fechado"] = "{0} cerrado";
			d["Ligar"] = "Activar";
			d["Desligar"] = "Desactivar";
			d["Fechar"] = "Cerrar";
			// In this singular/plural pair of questions, each value gains the opening "¿".
			d["Otimizar {0} coisa?"] = "¿Optimizar {0} cosa?";
			d["Otimizar {0} coisas?"] = "¿Optimizar {0} cosas?";
			d["Cada uma dá pra desfazer aqui depois."] = "Cada una se puede deshacer aquí después.";
			d["Otimizar"] = "Optimizar";
			d["{0} ajuste aplicado nos jogos"] = "{0} ajuste aplicado a los juegos";
			d["{0} ajustes aplicados nos jogos"] = "{0} ajustes aplicados a los juegos";

			// Ajustes y apps que interfieren
			d["Gravação do Xbox Game Bar"] = "Grabación de Xbox Game Bar";
			d["Grava em segundo plano e pesa em tela cheia · melhor desligada"] = "Graba en segundo plano y frena en pantalla completa · mejor desactivada";
			d["Modo de Jogo do Windows"] = "Modo de juego de Windows";
			d["Dá prioridade pro jogo que está aberto · melhor ligado"] = "Le da prioridad al juego abierto · mejor activado";
			d["Agendamento de GPU por hardware"] = "Programación de GPU acelerada por hardware";
			d["Menos atraso entre jogo e tela · vale depois de reiniciar"] = "Menos retraso entre el juego y la pantalla · aplica después de reiniciar";
			d["Plano de energia Alto desempenho"] = "Plan de energía Alto rendimiento";
			d["Aceleração do mouse"] = "Aceleración del mouse";
			// The typographic quotation marks around the setting's name are kept.
			d["“Aumentar precisão do ponteiro” · melhor desligada pra mirar"] = "“Mejorar precisión del puntero” · mejor desactivada para apuntar";
			d["Medal está aberto"] = "Medal está abierto";
			d["Grava clipes em segundo plano enquanto você joga"] = "Graba clips en segundo plano mientras juegas";
			d["Wallpaper Engine está aberto"] = "Wallpaper Engine está abierto";
			d["Usa a placa de vídeo pra animar o fundo"] = "Usa la tarjeta gráfica para animar el fondo";
			d["Instant Replay da AMD"] = "Instant Replay de AMD";
			// The key combination and the arrow are copied unchanged.
			d["Se estiver ligado, desligue em Alt+R → Gravar"] = "Si está activado, desactívalo en Alt+R → Grabar";
			d["Abrir AMD"] = "Abrir AMD";
			d["Instant Replay da NVIDIA"] = "Instant Replay de NVIDIA";
			d["Se estiver ligado, desligue em Alt+Z → Gravar"] = "Si está activado, desactívalo en Alt+Z → Grabar";
			d["Abrir NVIDIA"] = "Abrir NVIDIA";
			d["app da NVIDIA"] = "app de NVIDIA";
			// This joiner has a space on each side, and the value keeps both.
			d[" e "] = " y ";
			// These lines are in the first-person past tense. This key combines the two that
			// follow, with {0} in the same spot.
			d["fechei {0} e liguei o Alto desempenho"] = "cerré {0} y activé Alto rendimiento";
			d["fechei {0}"] = "cerré {0}";
			d["liguei o Alto desempenho"] = "activé Alto rendimiento";
			// "nada pesando" becomes "nada pesado", an adjective instead of a participle.
			d["nada pesando em segundo plano"] = "nada pesado en segundo plano";
			d["Sessão de jogo: {0} · {1}"] = "Sesión de juego: {0} · {1}";
			d["Sessão de jogo terminou: {0} · tudo de volta"] = "La sesión de juego terminó: {0} · todo restaurado";

			// ---------------- Pestaña Apps ----------------
			d["Apps"] = "Apps";
			d["Procurando versões"] = "Buscando versiones";
			d["novas dos seus apps…"] = "nuevas de tus apps…";
			d["Pelo winget, o instalador oficial de apps da Microsoft. Leva alguns segundos."] = "Con winget, el instalador oficial de apps de Microsoft. Tarda unos segundos.";
			// The article is dropped: "Falta o " becomes "Falta ", and the trailing space is kept.
			d["Falta o "] = "Falta ";
			d["neste PC"] = "en esta PC";
			d["É o instalador de apps da Microsoft. Vem no Windows 11 e dá pra instalar no 10 pela Store."] = "Es el instalador de apps de Microsoft. Viene en Windows 11 y en Windows 10 se puede instalar desde la Store.";
			d["Depois de instalar, volte aqui e clique em Procurar de novo."] = "Después de instalarlo, vuelve aquí y haz clic en Buscar de nuevo.";
			d["Abrir na Microsoft Store"] = "Abrir en Microsoft Store";
			// Es_Disk.Add also sets this key, with the same value.
			d["Procurar de novo"] = "Buscar de nuevo";
			d["Tudo atualizado."] = "Todo actualizado.";
			d["Nenhum app com versão nova."] = "Ninguna app tiene versión nueva.";
			// In this singular/plural pair the verb agrees ("tiene"/"tienen").
			d["{0} app tem"] = "{0} app tiene";
			d["{0} apps têm"] = "{0} apps tienen";
			d["versão nova"] = "versión nueva";
			d["Atualizando um de cada vez. Alguns apps fecham sozinhos durante a atualização."] = "Actualizando una a la vez. Algunas apps se cierran solas durante la actualización.";
			d["Atualizações instaladas pelo winget, sem abrir nenhum instalador."] = "Actualizaciones instaladas con winget, sin abrir ningún instalador.";
			d["Atualizar"] = "Actualizar";
			// In these status labels, "Atualizado" takes the feminine form "Actualizada" to agree
			// with "app".
			d["Atualizado"] = "Actualizada";
			d["Não deu"] = "Falló";
			d["Na fila"] = "En cola";
			d["Atualizando…"] = "Actualizando…";
			d["Pode continuar usando o PC enquanto atualiza."] = "Puedes seguir usando la PC mientras se actualiza.";
			d["Os apps vêm da mesma fonte que o próprio winget usa."] = "Las apps vienen de la misma fuente que usa winget.";
			d["Atualizar tudo"] = "Actualizar todo";
			// The word order changes: {0} moves before "más", so {0}=4 gives "y 4 más".
			d["e mais {0}"] = "y {0} más";
			d["Atualizar {0} app?"] = "¿Actualizar {0} app?";
			d["Atualizar {0} apps?"] = "¿Actualizar {0} apps?";
			d["Um de cada vez, em segundo plano."] = "Una a la vez, en segundo plano.";
			d["Apps abertos podem fechar durante a atualização."] = "Las apps abiertas pueden cerrarse durante la actualización.";
			d["{0} atualizado pra {1}"] = "{0} se actualizó a {1}";
			d["App atualizado"] = "App actualizada";
			d["{0} apps atualizados"] = "{0} apps actualizadas";
			// {0} and {1} stay in order, so 3 and 5 give "3 de 5 actualizadas.".
			d["{0} de {1} atualizados. Os outros dá pra tentar de novo."] = "{0} de {1} actualizadas. Las demás se pueden intentar de nuevo.";
			d["Resumo"] = "Resumen";
			d["Responda com um clique. Vai sem nome."] = "Responde con un clic. Se envía sin nombre.";
			d["Responder"] = "Responder";
			d["Ver"] = "Ver";

			// ---------------- Revisión del PC ----------------
			d["Olhando o seu PC"] = "Revisando tu PC";
			d["de cima a baixo…"] = "de arriba abajo…";
			d["Disco, inicialização, jogos e memória. Leva alguns segundos."] = "Disco, inicio, juegos y memoria. Tarda unos segundos.";
			// "{1}%" keeps the percent sign right after the placeholder, so {1}=92 gives "92%
			// lleno".
			d["Disco {0} {1}% cheio"] = "Disco {0} {1}% lleno";
			d["{0} livres de {1}"] = "{0} libres de {1}";
			d["Ver o que ocupa"] = "Ver qué ocupa";
			d["{0} de lixo pra apagar"] = "{0} de basura para borrar";
			d["Quase nada de lixo"] = "Casi nada de basura";
			d["Limpar"] = "Limpiar";
			// In this singular/plural pair the verb agrees ("se abre"/"se abren").
			d["{0} programa abre com o Windows"] = "{0} programa se abre con Windows";
			d["{0} programas abrem com o Windows"] = "{0} programas se abren con Windows";
			d["Cada um deixa o PC mais lento pra ligar"] = "Cada uno hace que la PC tarde más en encender";
			d["Número tranquilo"] = "Es un número tranquilo";
			d["Revisar"] = "Revisar";
			d["Jogos sem nada pesando"] = "Nada frena tus juegos";
			d["{0} coisa pesando nos jogos"] = "{0} cosa frena tus juegos";
			d["{0} coisas pesando nos jogos"] = "{0} cosas frenan tus juegos";
			d["Gravadores, plano de energia e ajustes do Windows"] = "Grabadores, plan de energía y ajustes de Windows";
			d["A memória está no limite"] = "La memoria está al límite";
			d["Memória com folga"] = "Memoria con espacio de sobra";
			d["Você usa até {0} com {1} de RAM"] = "Usas hasta {0} con {1} de RAM";
			d["Ver upgrade"] = "Ver mejora";
			d["Discos saudáveis"] = "Discos sanos";
			d["{0} precisa de atenção"] = "{0} necesita atención";
			d["{0} disco sem aviso de saúde ou calor"] = "{0} disco sin avisos de salud ni temperatura";
			d["{0} discos sem aviso de saúde ou calor"] = "{0} discos sin avisos de salud ni temperatura";
			// "Ligado" becomes the feminine "Encendida" to agree with "la PC".
			d["Ligado há {0} dias"] = "Encendida desde hace {0} días";
			d["Reiniciar de vez em quando aplica atualizações e libera memória"] = "Reiniciar de vez en cuando aplica actualizaciones y libera memoria";
			d["Tudo certo"] = "Todo bien";
			d["com o seu PC."] = "con tu PC.";
			d["Seu PC está com"] = "Tu PC tiene";
			d["{0} coisa pra resolver"] = "{0} cosa por resolver";
			d["{0} coisas pra resolver"] = "{0} cosas por resolver";
			d["Nada pedindo atenção agora."] = "Nada necesita atención ahora.";
			d["Cada linha leva pra aba que resolve."] = "Cada fila te lleva a la pestaña que lo resuelve.";
			d["Dica"] = "Consejo";
			// "Ok" becomes the uppercase "OK".
			d["Ok"] = "OK";
			d["Procurando lixo pra apagar…"] = "Buscando basura para borrar…";
			d["Ainda olhando o lixo. O resto já está aqui."] = "Todavía revisando la basura. Lo demás ya está aquí.";
			d["Ver o histórico de mudanças"] = "Ver el historial de cambios";
			// The value is "Revisar de nuevo", which differs from "Buscar de nuevo", the value
			// used for "Procurar de novo".
			d["Verificar de novo"] = "Revisar de nuevo";
		}
	}
}
