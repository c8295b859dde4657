/*
 * Adds the Spanish text for the theme and language settings to the caller's dictionary,
 * overwriting any entries already there.
 */
using System.Collections.Generic;

namespace Folga
{
	internal static class Es_Extra
	{
		public static void Add(Dictionary<string, string> d)
		{
			// Idioma
			d["Tema e idioma"] = "Tema e idioma";
			d["Automático"] = "Automático";
			d["O idioma muda quando o folga reiniciar"] = "El idioma cambia cuando folga se reinicie";
			d["Reiniciar"] = "Reiniciar";
		}
	}
}
