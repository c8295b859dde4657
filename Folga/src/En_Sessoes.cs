/*
 * Adds English text for the game session screens to a dictionary supplied by the caller. Each line
 * writes one entry through the indexer, so a key already in the dictionary ends up with the value
 * set here.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>
    /// Inglês das sessões de jogo. A chave é o texto visível em pt-BR e o valor é a tradução.
    /// Usado como strings de formato ({0} no lugar do valor).
    /// </summary>
    internal static class En_Sessoes {
        /// <summary>
        /// Requires a non-null d. The method only adds or replaces entries and leaves every other
        /// key in d unchanged.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["Última sessão"] = "Last session";
            d["Ver sessões"] = "See sessions";
            d["Medindo esta sessão"] = "Measuring this session";
            d["{0} · temperatura e consumo a cada 2 s"] = "{0} · temperature and power every 2 s";
            d["Nenhuma ainda · o folga mede temperatura e consumo enquanto você joga"] = "None yet · folga measures temperature and power while you play";
            d["Ligue a sessão de jogo automática pra medir cada jogo"] = "Turn on the automatic game session to measure each game";
            d["Suas sessões"] = "Your sessions";
            // These two keys are halves of one phrase, and each half is translated on its own. The
            // English split puts your in the first half, so the pair reads Reading your sessions….
            d["Lendo as"] = "Reading your";
            d["suas sessões…"] = "sessions…";
            // There are three placeholders, and the Portuguese x between {1} and {2} becomes vs.
            // With A, B and C the value reads A · B vs C.
            d["{0} · {1} x {2}"] = "{0} · {1} vs {2}";
            d["ajuste trocado no meio"] = "tweak changed midway";
            d["incompleta"] = "incomplete";
            d["Ajuste aplicado: {0}"] = "Tweak applied: {0}";
            d["Voltou ao padrão de fábrica"] = "Back to factory default";
            d["marco"] = "marker";
            d["Com {0},"] = "With {0},";
            d["No padrão de fábrica,"] = "At factory default,";
            // The leading space and trailing period are part of the fragment, as in the key, so it
            // reads correctly after the text that comes before it.
            d[" no hotspot."] = " on the hotspot.";
            d[" na GPU."] = " on the GPU.";
            d["mesma temperatura"] = "same temperature";
            d["{0} · {1} · {2} contra {3}"] = "{0} · {1} · {2} vs {3}";
            // Singular and plural counts are separate keys. With 1 the first gives 1 session, and
            // with 3 the second gives 3 sessions.
            d["{0} sessão"] = "{0} session";
            d["{0} sessões"] = "{0} sessions";
            d["{0} antes"] = "{0} before";
            d["Você jogou"] = "You played";
            // This fragment starts with a space because it follows other text, so the value must
            // keep that space.
            d[" medidas."] = " measured.";
            d["Aplique um ajuste e jogue o mesmo jogo de novo pra ver o antes e depois."] = "Apply a tweak and play the same game again to see the before and after.";
            d["Nenhuma sessão"] = "No sessions";
            d["medida ainda."] = "measured yet.";
            d["É só jogar: o folga mede sozinho enquanto o jogo está aberto."] = "Just play: folga measures on its own while the game is open.";
            d["Ligue a sessão de jogo automática na aba Jogos pra começar a medir."] = "Turn on the automatic game session in the Games tab to start measuring.";
            d["Mede a cada 2 s com o jogo aberto. Compare o mesmo jogo pra conta ser justa."] = "Measures every 2 s while the game is open. Compare the same game for a fair count.";
            d["sem ajuste"] = "no tweaks";
            d["{0} °C no hotspot"] = "{0} °C on the hotspot";
            d["{0} °C na GPU"] = "{0} °C on the GPU";
            d["mesmo consumo"] = "same power";
            d["mesmo clock"] = "same clock";
            d["{0} MHz de clock"] = "{0} MHz of clock";
            d["{0} RPM na ventoinha"] = "{0} RPM on the fan";
            d["Ventoinha"] = "Fan";
            // Average comes first and peak second. With 60 and 72 the value reads average 60 ·
            // peak 72.
            d["média {0} · pico {1}"] = "average {0} · peak {1}";
            d["Duração"] = "Length";
            d["Ajuste ativo"] = "Active tweak";
            d["trocado no meio"] = "changed midway";
            d["Temperatura da GPU"] = "GPU temperature";
            d["Consumo da placa"] = "Board power";
            d["Clock da GPU"] = "GPU clock";
            d["Uso da GPU"] = "GPU usage";
            d["Uso da CPU"] = "CPU usage";
            d["RAM em uso"] = "RAM in use";
            // Reading counts also come as singular and plural keys, and both keep the every 2 s
            // wording used elsewhere in this table.
            d["{0} leitura, a cada 2 s"] = "{0} reading, every 2 s";
            d["{0} leituras, a cada 2 s"] = "{0} readings, every 2 s";
            d["{0}: antes e depois"] = "{0}: before and after";
            d["Antes · {0}"] = "Before · {0}";
            d["Depois · {0}"] = "After · {0}";
            d["Médias de cada lado, ponderadas pelo tempo. Cena, mapa e calor do dia também mexem nos números."] = "Averages for each side, weighted by time. Scene, map and the day's heat also move the numbers.";
            d["Incompleta: o folga fechou antes do jogo"] = "Incomplete: folga closed before the game did";
        }
    }
}
