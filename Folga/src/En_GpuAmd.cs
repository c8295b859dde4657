/*
 * Registers English text for the graphics card page, mapping each Portuguese string used as a key
 * to its English value in the dictionary passed to Add. It covers tuning labels, driver and ADLX
 * error messages, the keep-or-revert prompt, and short lower-case words and phrases meant to sit
 * inside longer sentences. Entries are mostly sorted by key, with capitalised keys before
 * lower-case ones. Several texts appear twice, once capitalised as a label and once in lower case,
 * such as "Mais fria" and "mais fria".
 */
using System.Collections.Generic;

namespace Folga
{
    /// <summary>
    /// Strings da aba Placa de v&#237;deo em ingl&#234;s. S&#227;o o mesmo conte&#250;do das
    /// tradu&#231;&#245;es em <see cref="Lang"/>.
    /// </summary>
    internal static class En_GpuAmd
    {
        /// <summary>
        /// Adds or replaces each entry in d and returns nothing. Like the other tables, it can be
        /// called after them on the same dictionary.
        /// </summary>
        public static void Add(Dictionary<string, string> d)
        {
            d["(beta)"] = "(beta)";
            // A suffix that starts with a space, meant to be appended to a label. 250 gives "
            // (about 250 W)".
            d[" (cerca de {0} W)"] = " (about {0} W)";
            d["A placa acessa toda a VRAM de uma vez. Ajuda em vários jogos."] = "The CPU can reach all of the VRAM at once. Helps in many games.";
            d["A placa já está assim"] = "The card is already set like that";
            d["A placa voltou como estava."] = "The card is back to how it was.";
            d["Agora: "] = "Now: ";
            d["Aplicar"] = "Apply";
            d["Avançado"] = "Advanced";
            d["Clock máximo"] = "Max clock";
            d["Clock máximo (só dá pra baixar)"] = "Max clock (can only go down)";
            d["Com a placa fria"] = "When the card is cool";
            d["De fábrica"] = "Factory";
            d["Desligado"] = "Off";
            d["Do jeito que a placa veio."] = "The way the card shipped.";
            d["Essa placa de vídeo"] = "This graphics card";
            d["Essa placa não deixa ajustar por aqui."] = "This card can't be tuned from here.";
            d["Essa placa não informa sensores pelo driver."] = "This card doesn't report sensors through its driver.";
            d["Essa placa não tem ajustes pelo driver."] = "This card has no tuning through its driver.";
            // Two wattages in order: 180 and 220 give "About 180 W at most instead of 220 W:
            // cooler and calmer, with a little less FPS."
            d["Uns {0} W no máximo em vez de {1} W: mais fria e calma, com um pouco menos de FPS."] = "About {0} W at most instead of {1} W: cooler and calmer, with a little less FPS.";
            // The 15 seconds are literal text in both the key and the value, not a placeholder, so
            // a different duration means editing both strings.
            d["Jogue um pouco pra testar. Se você não confirmar, a placa volta como estava em 15 segundos."] = "Play a bit to test it. If you don't confirm, the card goes back to how it was in 15 seconds.";
            d["Liga na BIOS: Above 4G Decoding e Re-Size BAR (precisa de boot UEFI, com o CSM desligado)."] = "Turn it on in the BIOS: Above 4G Decoding and Re-Size BAR (needs UEFI boot with CSM off).";
            d["Ligado"] = "On";
            d["Limite de energia"] = "Power limit";
            d["Limite de energia em {0}: mais fria e calma, com um pouco menos de FPS."] = "Power limit at {0}: cooler and calmer, with a little less FPS.";
            // "Lendo a placa" + "de vídeo…" become "Reading the" + "graphics card…", so the card
            // name moves entirely into the second half.
            d["Lendo a placa"] = "Reading the";
            d["de vídeo…"] = "graphics card…";
            d["Lendo os sensores…"] = "Reading the sensors…";
            d["Mais fria"] = "Cooler";
            d["Mais silenciosa"] = "Quieter";
            d["Mais silenciosa e fria"] = "Quieter and cooler";
            d["Manter"] = "Keep";
            d["Manter estes ajustes?"] = "Keep these settings?";
            d["Modo simulado"] = "Simulated mode";
            d["Não deu pra voltar a placa: {0}"] = "Couldn't put the card back: {0}";
            d["O ADLX do driver não respondeu."] = "The driver's ADLX didn't respond.";
            // These error keys end with ": " and a space. They are prefixes to be followed by a
            // detail text, and their English values keep the same ending.
            d["O ADLX não iniciou: "] = "ADLX didn't start: ";
            d["O driver da AMD não tem o ADLX (atualize o AMD Software)."] = "The AMD driver doesn't include ADLX (update AMD Software).";
            d["O driver não aceitou: "] = "The driver didn't accept it: ";
            d["O driver não deixa ajustar essa placa."] = "The driver doesn't allow tuning this card.";
            d["O driver não listou a placa."] = "The driver didn't list the card.";
            d["O driver não respondeu: "] = "The driver didn't respond: ";
            // The refusal messages keep {0} in the same position, in parentheses here and before
            // the full stop in the next key.
            d["O driver recusou o reset de fábrica ({0})."] = "The driver refused the factory reset ({0}).";
            d["O driver recusou: {0}."] = "The driver refused: {0}.";
            d["Padrão de fábrica"] = "Factory default";
            d["Para no frio"] = "Stops when cool";
            d["Parar a ventoinha no frio"] = "Stop the fan when cool";
            d["Perfis"] = "Profiles";
            d["Placa de vídeo de volta ao padrão de fábrica"] = "Graphics card back to factory default";
            d["Placa de vídeo voltou como estava"] = "Graphics card is back to how it was";
            d["Placa de vídeo: {0}"] = "Graphics card: {0}";
            d["Pode ser que precise de administrador: abra o folga instalado, que já roda como administrador."] = "It may need administrator rights: open the installed folga, which already runs as administrator.";
            d["Sempre girando"] = "Always spinning";
            // Prefix with a trailing ": " for text shown while in simulated mode.
            d["Simulado: "] = "Simulated: ";
            d["Sua {0}"] = "Your {0}";
            d["Clock e timing de agora."] = "Current clock and timing.";
            d["Tensão máxima"] = "Max voltage";
            d["Tensão máxima (undervolt)"] = "Max voltage (undervolt)";
            // Two voltages in order: {0} is the current maximum and {1} the new one, giving "Max
            // voltage from {0} to {1} at the same clock…".
            d["Tensão máxima de {0} pra {1} no mesmo clock: menos calor e consumo, mesmo desempenho."] = "Max voltage from {0} to {1} at the same clock: less heat and power, same performance.";
            d["Um ajuste da placa de vídeo não foi confirmado (o PC travou ou reiniciou). A placa voltou ao padrão de fábrica."] = "A graphics card change wasn't confirmed (the PC froze or restarted). The card is back to factory default.";
            d["Undervolt leve"] = "Light undervolt";
            d["Ventoinha"] = "Fan";
            d["Voltar ao padrão de fábrica"] = "Back to factory default";
            d["ajustes do avançado"] = "advanced settings";
            d["ajustes próprios"] = "custom settings";
            d["clock e tensão"] = "clock and voltage";
            d["clock máximo"] = "max clock";
            d["com undervolt leve"] = "lightly undervolted";
            // {0} is the point number inside the fan curve message.
            d["curva da ventoinha inválida no ponto {0}"] = "invalid fan curve at point {0}";
            d["de fábrica"] = "factory";
            // "está " and "está com " are lead-ins followed by a state phrase. For example, "está
            // " followed by "com undervolt leve" gives "is lightly undervolted".
            d["está "] = "is ";
            d["está com "] = "has ";
            d["está recebendo o ajuste…"] = "is getting the change…";
            d["hotspot {0} °C"] = "hotspot {0} °C";
            d["limite de energia"] = "power limit";
            d["mais fria"] = "cooler";
            d["mais silenciosa"] = "quieter";
            d["no modo silencioso"] = "in quiet mode";
            d["no padrão de fábrica"] = "at factory default";
            // "não" and "sim" further down map to the lower-case words "no" and "yes".
            d["não"] = "no";
            d["não deixa ajustar por aqui"] = "can't be tuned from here";
            d["padrão {0}"] = "default {0}";
            d["parada da ventoinha"] = "fan stop";
            d["placa de vídeo"] = "graphics card";
            d["sim"] = "yes";
            d["tensão"] = "voltage";
            d["timing padrão"] = "default timing";
            d["timing rápido"] = "fast timing";
            d["ventoinha"] = "fan";
            d["ventoinha (número de pontos)"] = "fan (number of points)";
            d["ventoinha a {0} RPM"] = "fan at {0} RPM";
            d["ventoinha parada"] = "fan stopped";
            // A name and a wattage joined by " · ". For example, "Quieter" and 200 give "Quieter ·
            // about 200 W".
            d["{0} · cerca de {1} W"] = "{0} · about {1} W";
        }
    }
}
