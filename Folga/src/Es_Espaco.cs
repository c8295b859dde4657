/*
 * Adds Spanish text for the disk speed test screens and the disk-type labels to the caller's
 * dictionary. Each key is written through the indexer, so an existing entry is replaced rather
 * than rejected. Every value keeps the key's numbered placeholders, up to three of them.
 */
using System.Collections.Generic;

namespace Folga
{
	internal static class Es_Espaco
	{
		/// <summary>
		/// d must be non-null. Writes happen in source order, and nothing is read back from the
		/// dictionary.
		/// </summary>
		public static void Add(Dictionary<string, string> d)
		{
			// ---------------- Disk speed test ----------------
			d["Testar velocidade do disco {0}"] = "Probar la velocidad del disco {0}";
			d["O disco {0} foi desconectado"]   = "El disco {0} se desconectó";
			d["Vai rodar"]                      = "Se ejecutará";
			d["Vai rodar, sem admin"]           = "Se ejecutará, sin admin";
			d["Velocidade do disco"]            = "Velocidad del disco";
			// This fragment opens with "¿" and has no closing mark of its own.
			d["Quão rápido é o"]                = "¿Qué tan rápido es el";
			d["{0} · o normal é ler uns {1}"]   = "{0} · lo normal es leer unos {1}";
			d["Leitura e gravação"]             = "Lectura y escritura";
			d["ainda não medidas"]              = "aún sin medir";
			d["Grava e lê {0} num arquivo temporário, que é apagado no fim."] = "Escribe y lee {0} en un archivo temporal, que se borra al final.";
			d["Precisa de {0} livres no disco pra testar."] = "Necesita {0} libres en el disco para la prueba.";
			d["Testar"]             = "Probar";
			d["Testar de novo"]     = "Probar de nuevo";
			// This sentence is split in two; the second key begins with a space, and its value
			// keeps it.
			d["Seu {0} lê a"]       = "Tu {0} lee a";
			d[" e grava a {0}"]     = " y escribe a {0}";
			d["Acima do normal pra um {0}, que costuma ler uns {1}."] = "Por encima de lo normal para un {0}, que suele leer unos {1}.";
			d["Normal pra um {0}, que costuma ler uns {1}."] = "Normal para un {0}, que suele leer unos {1}.";
			// Both placeholders stay in order inside the longer Spanish sentence.
			d["Abaixo do normal pra um {0} (uns {1}). Disco quase cheio, cabo ou porta lenta pesam."] = "Por debajo de lo normal para un {0} (unos {1}). Un disco casi lleno, el cable o un puerto lento influyen.";
			d["Último teste: {0}"]  = "Última prueba: {0}";
			d["Leitura"]            = "Lectura";
			d["Gravação"]           = "Escritura";
			// "de {0}" gains the article and becomes "del {0}".
			d["Teste de {0}"]       = "Prueba del {0}";
			d["lê {0} · grava {1}"] = "lee {0} · escribe {1}";
			d["Tem um jogo em tela cheia aberto. Feche ele antes de testar."] = "Hay un juego en pantalla completa abierto. Ciérralo antes de probar.";
			d["Tamanho do teste"]   = "Tamaño de la prueba";
			d["Leva uns"]           = "Tarda unos";
			d["O arquivo"]          = "El archivo";
			d["é apagado no fim"]   = "se borra al final";
			d["Testar o disco {0}?"] = "¿Probar el disco {0}?";
			d["Grava e lê {0} num arquivo temporário."] = "Escribe y lee {0} en un archivo temporal.";
			d["Testando o"]                = "Probando el";
			d["Evite copiar arquivos enquanto isso, pra medida sair certa."] = "Evita copiar archivos mientras tanto, para que la medición sea correcta.";
			d["Gravando…"]                 = "Escribiendo…";
			d["Gravando · {0}"]            = "Escribiendo · {0}";
			d["Lendo · {0}"]               = "Leyendo · {0}";
			d["Dá pra parar quando quiser. O arquivo some do mesmo jeito."] = "Puedes detenerla cuando quieras. El archivo se borra igual.";
			d["Parar"]                     = "Detener";
			d["Teste parado. O arquivo temporário já foi apagado."] = "Prueba detenida. El archivo temporal ya se borró.";
			d["Não deu pra testar o disco {0}: {1}"] = "No se pudo probar el disco {0}: {1}";
			// The three placeholders keep their order: the disk, then the read rate, then the
			// write rate, as the sentence itself reads.
			d["Velocidade do disco {0}: lê a {1} e grava a {2}"] = "Velocidad del disco {0}: lee a {1} y escribe a {2}";

			// Tipos de disco
			d["SSD NVMe"]   = "SSD NVMe";
			// These are disk-type labels. "HD" becomes the longer "disco duro", and the other
			// labels keep their wording.
			d["SSD SATA"]   = "SSD SATA";
			d["HD"]         = "disco duro";
			d["disco USB"]  = "disco USB";
			// "disco" with no trailing space is a different key from "disco " in Es_Disk.Add.
			d["disco"]      = "disco";
		}
	}
}
