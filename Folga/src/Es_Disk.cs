/*
 * Fills a caller-supplied dictionary with Spanish text for the Portuguese strings of the disk
 * cleanup, space breakdown and startup-program screens. Each entry goes through the indexer
 * setter, so a key that is already present is overwritten rather than raising an error. A key
 * repeated across Add methods ends up with whichever value was written last. Keys are the
 * Portuguese strings verbatim, keeping their case, leading or trailing spaces and numbered
 * placeholders, and each value carries the same placeholders. Add keeps no state of its own:
 * everything it produces lives in the dictionary passed in.
 */
using System.Collections.Generic;

namespace Folga
{
	/// <summary>
	/// There are no fields or caches here, so calling Add twice on the same dictionary just
	/// rewrites the same entries with the same values.
	/// </summary>
	internal static class Es_Disk
	{
		/// <summary>
		/// d has to be non-null, because the first indexer write on a null reference throws
		/// NullReferenceException before anything is added. Keys already in d that aren't named
		/// below are left untouched.
		/// </summary>
		public static void Add(Dictionary<string, string> d)
		{
			// ---------------- Disk cleaning ----------------
			d["Limpeza"] = "Limpieza";
			// The capitalized and lowercase forms are separate keys, both keeping the trailing
			// space, and each maps to the matching case in Spanish.
			d["Disco "]  = "Disco ";
			d["disco "]  = "disco ";
			// This sentence is split into two keys, and the Spanish halves are split at the same
			// place. The second half supplies the article "el" that Portuguese folds into "no".
			d["Procurando o que dá pra"] = "Buscando qué se puede";
			d["apagar no "]              = "borrar en el ";
			d["Em uso"]                  = "En uso";
			d["Sai"]                     = "Se va";
			d["Livre"]                   = "Libre";
			d["Leva alguns segundos."]   = "Tarda unos segundos.";
			// There are three placeholders, kept in the same order. For example, {0}=3 and {1}=9
			// give "Revisando 3 de 9: " followed by whatever fills {2}.
			d["Olhando {0} de {1}: {2}"] = "Revisando {0} de {1}: {2}";
			// Singular and plural are separate keys with separate translations; nothing in this
			// method picks between them.
			d["{0} tipo de lixo"]        = "{0} tipo de basura";
			d["{0} tipos de lixo"]       = "{0} tipos de basura";
			d["Escolha o que apagar no "] = "Elige qué borrar en el ";
			d["nada marcado"]             = "nada marcado";
			d["Liberar "]                 = "Liberar ";
			// Leading and trailing spaces are part of this key, so it is distinct from the "no "
			// entry further down, which has no leading space.
			d[" no "]                     = " en el ";
			d["apagando "]                = "borrando ";
			// The placeholder sits mid-sentence in both languages, and the value keeps exactly one
			// {0}.
			d["Inclui {0} da Lixeira. Confira se não tem nada que você queira de volta."] = "Incluye {0} de la Papelera. Revisa que no haya nada que quieras recuperar.";
			d["Só temporários e caches."] = "Solo temporales y cachés.";
			d["Clique no sublinhado pra escolher"] = "Haz clic en lo subrayado para elegir";
			d["Nada marcado ainda"]                = "Todavía no hay nada marcado";
			d["Depois da limpeza: {0} livres"]     = "Después de la limpieza: {0} libres";
			d["Última limpeza {0} · {1} liberados no total"] = "Última limpieza {0} · {1} liberados en total";
			d["Liberar"]      = "Liberar";
			d["Tudo limpo"]   = "Todo limpio";
			d["no "]          = "en el ";
			// Spanish reorders the sentence, moving {0} into "Al disco {0}", but still uses it
			// exactly once.
			d["O disco {0} já está sem temporários nem caches sobrando."] = "Al disco {0} ya no le quedan temporales ni cachés.";
			d["Dá pra rodar de novo quando quiser."] = "Puedes repetirlo cuando quieras.";
			// Es_Games.Add also sets this key with the same value, so if both run on one
			// dictionary the result doesn't depend on which runs last.
			d["Procurar de novo"] = "Buscar de nuevo";
			d["A Lixeira ({0}) vai ser esvaziada de vez."] = "La Papelera ({0}) se vaciará para siempre.";
			// Spanish adds the opening "¿", and the placeholder stays between the two question
			// marks.
			d["Apagar {0}?"]                              = "¿Borrar {0}?";
			d["Somem de vez, sem passar pela Lixeira."]   = "Se borran para siempre, sin pasar por la Papelera.";
			d["Apagar"]  = "Borrar";
			d["Apagando: {0}"]      = "Borrando: {0}";
			d["Limpeza liberou {0}"] = "La limpieza liberó {0}";
			d["Liberando "]                 = "Liberando ";
			d["no disco "]                  = "en el disco ";
			d["Arquivos que estão abertos agora são pulados, sem problema."] = "Los archivos que están abiertos ahora se saltan, sin problema.";
			d["Saindo"]                     = "Se van";
			d["Pode deixar rodando."]       = "Puedes dejarlo trabajando.";
			d["Pronto."]                    = "Listo.";
			d["Você ganhou "]                                  = "Recuperaste ";
			// In this singular/plural pair the verbs change along with the noun
			// ("estaba"/"estaban", "quedó"/"quedaron").
			d["{0} arquivo estava em uso e ficou pra próxima."]  = "{0} archivo estaba en uso y quedó para la próxima.";
			d["{0} arquivos estavam em uso e ficaram pra próxima."] = "{0} archivos estaban en uso y quedaron para la próxima.";
			d["Tudo apagado, nada ficou pra trás."] = "Todo borrado, no quedó nada atrás.";
			d["Agora: {0} livres"] = "Ahora: {0} libres";
			d["Liberado agora"]    = "Liberado ahora";
			d["Liberado agora · {0}"] = "Liberado ahora · {0}";
			// The lowercase program name is kept as written, and the Portuguese article before it
			// is dropped in Spanish.
			d["No total, o folga já liberou {0}."] = "En total, folga ya liberó {0}.";
			d["Gostou? Conta pra um amigo sobre o folga."] = "¿Te gustó? Cuéntale a un amigo sobre folga.";
			d["Copiar link"] = "Copiar enlace";
			d["Link copiado: folga.dev"] = "Enlace copiado: cleaner.example";

			// Categorias
			d["menos de 1 MB"]                                  = "menos de 1 MB";
			// These are category labels and their short descriptions. The Lixeira description
			// exists as two keys, with and without "neste disco", and each has its own value.
			d["Arquivos temporários"]                           = "Archivos temporales";
			d["Sobras de instaladores e programas"]             = "Restos de instaladores y programas";
			d["Lixeira"]                                        = "Papelera";
			d["O que você já tinha apagado"]                    = "Lo que ya habías borrado";
			d["O que você já tinha apagado neste disco"]        = "Lo que ya habías borrado en este disco";
			d["Atualizações do Windows baixadas"]               = "Actualizaciones de Windows descargadas";
			d["Já instaladas, não fazem falta"]                 = "Ya instaladas, no hacen falta";
			d["Cache dos navegadores"]                          = "Caché de los navegadores";
			// "1ª" becomes the Spanish ordinal form "1.ª".
			d["Sites abrem um pouco mais devagar na 1ª vez"]    = "Los sitios abren un poco más lento la 1.ª vez";
			d["Cache de apps"]                                  = "Caché de apps";
			// Proper names and the middle dot stay as in the key; only the surrounding words
			// change.
			d["Discord, Spotify, Steam e outros · abrem mais devagar na 1ª vez"] = "Discord, Spotify, Steam y otros · abren más lento la 1.ª vez";
			d["Cache de programação"]                           = "Caché de programación";
			d["npm, pip e yarn baixam de novo se precisar"]     = "npm, pip y yarn descargan de nuevo si hace falta";
			d["Relatórios de erro"]                             = "Informes de errores";
			d["Registros de travamentos antigos"]               = "Registros de bloqueos antiguos";
			d["Cache de shaders dos jogos"]                     = "Caché de shaders de los juegos";
			d["Jogos podem engasgar um pouco na 1ª vez"]        = "Los juegos pueden trabarse un poco la 1.ª vez";
			d["Sobras do Steam"]                                = "Restos de Steam";
			d["Downloads que não terminaram e arquivos temporários"] = "Descargas que no terminaron y archivos temporales";
			d["Cache de shaders do Steam"]                      = "Caché de shaders de Steam";

			// ---------------- Espaço ----------------
			d["Espaço"]         = "Espacio";
			// These are tab and sort labels. "A–Z" keeps its en dash and maps to itself.
			d["Tudo"]           = "Todo";
			d["Apps"]           = "Apps";
			d["Pastas"]         = "Carpetas";
			d["Maior primeiro"] = "Más grande primero";
			d["A–Z"]            = "A–Z";
			// This is another two-key sentence. "ocupa o " ends in a space, and its value "ocupa
			// el " ends in one too.
			d["Medindo o que"]  = "Midiendo lo que";
			d["ocupa o "]       = "ocupa el ";
			d["Leva de alguns segundos a um minuto, depende do disco."] = "Tarda de unos segundos a un minuto, según el disco.";
			d["Medindo…"]       = "Midiendo…";
			// {0} stays before the middle dot in Spanish as well.
			d["Mostrando só {0} · clique de novo pra ver tudo"] = "Mostrando solo {0} · haz clic de nuevo para ver todo";
			d["Clique numa parte pra filtrar"] = "Haz clic en una parte para filtrar";
			d["{0} arquivos medidos"] = "{0} archivos medidos";
			// These fragments start with a space. " do " becomes " del ", keeping the spaces on
			// both sides.
			d[" ocupam"]        = " ocupan";
			d[" do "]           = " del ";
			d["Nenhum app grande aqui."]    = "No hay apps grandes aquí.";
			d["Nenhuma pasta grande aqui."] = "No hay carpetas grandes aquí.";
			d["Nada grande nessa parte."]   = "Nada grande en esta parte.";
			d["Pastas abrem no Explorer. Desinstalar abre o desinstalador do próprio app."] = "Las carpetas se abren en el Explorador. Desinstalar abre el desinstalador de la propia app.";
			d["Medir de novo"]  = "Medir de nuevo";
			// "app" is feminine in these values, so "instalado" becomes "instalada".
			d["app instalado"]  = "app instalada";
			d["Desinstalar"]    = "Desinstalar";
			d["Abrir"]          = "Abrir";
			d["Abrir pasta"]    = "Abrir carpeta";
			d["Tamanho"]        = "Tamaño";
			d["Pasta"]          = "Carpeta";
			d["Desinstalar {0}?"] = "¿Desinstalar {0}?";
			d["Abre o desinstalador do próprio app. Siga os passos nele."] = "Abre el desinstalador de la propia app. Sigue sus pasos.";
			// "do {0}" loses its article in Spanish ("de {0}"), and the next two entries do the
			// same.
			d["O desinstalador do {0} não existe mais no disco"] = "El desinstalador de {0} ya no está en el disco";
			d["Desinstalador do {0} aberto"]              = "Desinstalador de {0} abierto";
			d["Não deu pra abrir o desinstalador do {0}"] = "No se pudo abrir el desinstalador de {0}";
			d["Jogos"]             = "Juegos";
			d["Programas"]         = "Programas";
			d["Dados de apps"]     = "Datos de apps";
			d["Downloads"]         = "Descargas";
			d["Seus arquivos"]     = "Tus archivos";
			d["Windows e sistema"] = "Windows y sistema";
			d["Outros"]            = "Otros";
			d["Vídeos"]            = "Videos";
			d["Imagens"]           = "Imágenes";
			d["Documentos"]        = "Documentos";
			d["Área de Trabalho"]  = "Escritorio";
			d["Workshop do Steam ({0})"] = "Workshop de Steam ({0})";

			// ---------------- Inicialização ----------------
			d["Inicialização"] = "Inicio";
			d["Desligar aqui só impede de abrir sozinho."] = "Desactivarlo aquí solo evita que se abra solo.";
			d["Vendo o que abre"]      = "Viendo qué se abre";
			d["junto com o Windows…"]  = "junto con Windows…";
			d["{0} volta a abrir com o Windows"] = "{0} vuelve a abrirse con Windows";
			d["{0} não abre mais com o Windows"] = "{0} ya no se abre con Windows";
			// This singular/plural pair differs only in "programa"/"programas", both sitting
			// inside the parentheses with the count.
			d["Inicialização voltou como estava ({0} programa)"]  = "El inicio volvió a como estaba ({0} programa)";
			d["Inicialização voltou como estava ({0} programas)"] = "El inicio volvió a como estaba ({0} programas)";
			d["Nada abre sozinho"]     = "Nada se abre solo";
			d["junto com o Windows."]  = "junto con Windows.";
			d["O Windows abre com"]    = "Windows se abre con";
			d["{0} de {1}"]            = "{0} de {1}";
			// Both keys start with a space, and the values keep it.
			d[" programa"]             = " programa";
			d[" programas"]            = " programas";
			// "PC" takes the feminine article "la" in this value, as it does in Es_Games.Add.
			d["Vale a partir da próxima vez que ligar o PC."] = "Aplica a partir de la próxima vez que enciendas la PC.";
			d["Clique num programa pra ligar ou desligar."]   = "Haz clic en un programa para activarlo o desactivarlo.";
			d["Desfazer"]              = "Deshacer";
			d[" · todos os usuários"]  = " · todos los usuarios";
		}
	}
}
