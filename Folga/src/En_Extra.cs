/*
 * Registers the four English strings of the theme and language settings, adding or replacing them
 * in the dictionary passed to Add.
 */
using System.Collections.Generic;

namespace Folga
{
    /// <summary>
    /// Strings de tema e idioma em ingl&#234;s.
    /// </summary>
    internal static class En_Extra
    {
        public static void Add(Dictionary<string, string> d)
        {
            d["Tema e idioma"] = "Theme and language";
            d["Automático"] = "Automatic";
            d["O idioma muda quando o folga reiniciar"] = "The language changes when folga restarts";
            d["Reiniciar"] = "Restart";
        }
    }
}
