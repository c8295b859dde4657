/*
 * Adds the Spanish strings for measured game sessions to the caller's dictionary, keyed by the
 * Portuguese text. These cover the last-session card, the session list, the before-and-after
 * comparison lines, the metric names, the reading counts and the incomplete-session notes. Several
 * keys are fragments with a leading space or a trailing comma that are meant to sit next to other
 * text. They match only when copied exactly.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Sessoes {
        public static void Add(Dictionary<string, string> d) {
            d["Última sessão"] = "Última sesión";
            d["Ver sessões"] = "Ver sesiones";
            d["Medindo esta sessão"] = "Midiendo esta sesión";
            // The 2-second interval is literal text and appears the same way in the other interval
            // strings below.
            d["{0} · temperatura e consumo a cada 2 s"] = "{0} · temperatura y consumo cada 2 s";
            d["Nenhuma ainda · o folga mede temperatura e consumo enquanto você joga"] = "Ninguna aún · folga mide la temperatura y el consumo mientras juegas";
            d["Ligue a sessão de jogo automática pra medir cada jogo"] = "Activa la sesión de juego automática para medir cada juego";
            d["Suas sessões"] = "Tus sesiones";
            // The possessive moves from the second fragment to the first in Spanish. Together
            // "Lendo as" + "suas sessões…" and "Leyendo tus" + "sesiones…" each read as one
            // phrase.
            d["Lendo as"] = "Leyendo tus";
            d["suas sessões…"] = "sesiones…";
            // The "x" between the last two slots becomes "vs." in Spanish, and all three slots
            // keep their order.
            d["{0} · {1} x {2}"] = "{0} · {1} vs. {2}";
            d["ajuste trocado no meio"] = "ajuste cambiado a mitad";
            d["incompleta"] = "incompleta";
            d["Ajuste aplicado: {0}"] = "Ajuste aplicado: {0}";
            d["Voltou ao padrão de fábrica"] = "Volvió al valor de fábrica";
            d["marco"] = "marca";
            // These two openers end in a comma, and the two below begin with a space. The Spanish
            // values keep that punctuation and spacing.
            d["Com {0},"] = "Con {0},";
            d["No padrão de fábrica,"] = "Con el valor de fábrica,";
            d[" no hotspot."] = " en el hotspot.";
            d[" na GPU."] = " en la GPU.";
            d["mesma temperatura"] = "misma temperatura";
            d["{0} · {1} · {2} contra {3}"] = "{0} · {1} · {2} contra {3}";
            // Singular and plural are separate keys, as are the reading counts further down.
            d["{0} sessão"] = "{0} sesión";
            d["{0} sessões"] = "{0} sesiones";
            d["{0} antes"] = "{0} antes";
            d["Você jogou"] = "Jugaste";
            d[" medidas."] = " medidas.";
            d["Aplique um ajuste e jogue o mesmo jogo de novo pra ver o antes e depois."] = "Aplica un ajuste y vuelve a jugar el mismo juego para ver el antes y el después.";
            d["Nenhuma sessão"] = "Ninguna sesión";
            d["medida ainda."] = "medida aún.";
            d["É só jogar: o folga mede sozinho enquanto o jogo está aberto."] = "Solo juega: folga mide solo mientras el juego está abierto.";
            d["Ligue a sessão de jogo automática na aba Jogos pra começar a medir."] = "Activa la sesión de juego automática en la pestaña Juegos para empezar a medir.";
            d["Mede a cada 2 s com o jogo aberto. Compare o mesmo jogo pra conta ser justa."] = "Mide cada 2 s con el juego abierto. Compara el mismo juego para que la cuenta sea justa.";
            d["sem ajuste"] = "sin ajustes";
            d["{0} °C no hotspot"] = "{0} °C en el hotspot";
            d["{0} °C na GPU"] = "{0} °C en la GPU";
            d["mesmo consumo"] = "mismo consumo";
            // Clock is rendered as "frecuencia" here and in the labels below, while the ranking
            // strings use "reloj".
            d["mesmo clock"] = "misma frecuencia";
            d["{0} MHz de clock"] = "{0} MHz de frecuencia";
            d["{0} RPM na ventoinha"] = "{0} RPM en el ventilador";
            d["Clock"] = "Frecuencia";
            d["Ventoinha"] = "Ventilador";
            d["média {0} · pico {1}"] = "promedio {0} · pico {1}";
            d["Duração"] = "Duración";
            d["Ajuste ativo"] = "Ajuste activo";
            d["trocado no meio"] = "cambiado a mitad";
            d["Temperatura da GPU"] = "Temperatura de la GPU";
            d["Consumo da placa"] = "Consumo de la tarjeta";
            d["Clock da GPU"] = "Frecuencia de la GPU";
            d["Uso da GPU"] = "Uso de la GPU";
            d["Uso da CPU"] = "Uso de la CPU";
            d["RAM em uso"] = "RAM en uso";
            d["{0} leitura, a cada 2 s"] = "{0} lectura, cada 2 s";
            d["{0} leituras, a cada 2 s"] = "{0} lecturas, cada 2 s";
            d["{0}: antes e depois"] = "{0}: antes y después";
            d["Antes · {0}"] = "Antes · {0}";
            d["Depois · {0}"] = "Después · {0}";
            d["Médias de cada lado, ponderadas pelo tempo. Cena, mapa e calor do dia também mexem nos números."] = "Promedios de cada lado, ponderados por el tiempo. La escena, el mapa y el calor del día también cambian los números.";
            d["Incompleta: o folga fechou antes do jogo"] = "Incompleta: folga se cerró antes que el juego";
        }
    }
}
