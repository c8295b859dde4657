/*
 * Fills the caller's dictionary with Spanish texts for the processor power-plan screen. These
 * cover profiles, turbo, minimum and maximum processor state, before-and-after measurements, and
 * the automatic game profile with its keep-or-revert prompt. Entries are written through the
 * indexer, so a key already present is replaced and the last table to write a key decides its
 * value. Several keys are sentence pieces with spaces at one end or halves of one phrase, and each
 * is matched only as the exact string.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_CpuEnergia {
        public static void Add(Dictionary<string, string> d) {
            // The key starts with a space, a middle dot and a space, all part of it. The value
            // reorders the clause so the processor comes first, but it keeps the same leading
            // separator.
            d["\u0020·\u0020quem\u0020escolhe\u0020o\u0020clock\u0020é\u0020o\u0020próprio\u0020processador,\u0020o\u0020Windows\u0020só\u0020passa\u0020os\u0020limites"] = "\u0020·\u0020el\u0020propio\u0020procesador\u0020elige\u0020el\u0020reloj,\u0020Windows\u0020solo\u0020pone\u0020los\u0020límites";
            d["\u0020·\u0020{0}\u0020na\u0020bateria"] = "\u0020·\u0020{0}\u0020con\u0020batería";
            // This differs from the previous key only by the percent sign after the placeholder.
            // Here the sign is text, so the argument is just the number: 40 gives " · 40% con
            // batería".
            d["\u0020·\u0020{0}%\u0020na\u0020bateria"] = "\u0020·\u0020{0}%\u0020con\u0020batería";
            // The scale ends 0 and 100 are literal text, not placeholders, in both key and value.
            d["0\u0020é\u0020desempenho\u0020total,\u0020100\u0020é\u0020economia\u0020total"] = "0\u0020es\u0020rendimiento\u0020total,\u0020100\u0020es\u0020ahorro\u0020total";
            // These three "Agressivo" keys are separate entries, and a lookup never falls back
            // from one to another.
            d["Agressivo\u0020garantido"] = "Agresivo\u0020garantizado";
            d["Agressivo"] = "Agresivo";
            d["Agressivo,\u0020eficiente"] = "Agresivo,\u0020eficiente";
            d["Alto\u0020desempenho"] = "Alto\u0020rendimiento";
            // {0} comes first and {1} is followed by a literal percent sign, so with "3.2 GHz" and
            // 45 it reads "Antes: 3.2 GHz (45%)". The "Depois" entry below uses the same layout.
            d["Antes:\u0020{0}\u0020({1}%)"] = "Antes:\u0020{0}\u0020({1}%)";
            // The two five-second windows are literal text, so they do not follow any duration
            // passed at run time.
            d["Ao\u0020trocar\u0020de\u0020perfil,\u0020o\u0020folga\u0020mede\u00205\u0020s\u0020antes\u0020e\u00205\u0020s\u0020depois\u0020pelos\u0020contadores\u0020do\u0020Windows"] = "Al\u0020cambiar\u0020de\u0020perfil,\u0020folga\u0020mide\u00205\u0020s\u0020antes\u0020y\u00205\u0020s\u0020después\u0020con\u0020los\u0020contadores\u0020de\u0020Windows";
            d["Clock\u0020efetivo"] = "Reloj\u0020efectivo";
            // "nominal" is rendered "base" here and in the "do clock nominal" and "nominal {0}"
            // entries below, so all three name it the same way.
            d["Clock\u0020nominal\u0020de\u0020{0}"] = "Reloj\u0020base\u0020de\u0020{0}";
            d["Controle\u0020do\u0020processador"] = "Control\u0020del\u0020procesador";
            d["Depois:\u0020{0}\u0020({1}%)"] = "Después:\u0020{0}\u0020({1}%)";
            d["Desempenho\u0020máximo\u0020em\u0020jogo"] = "Rendimiento\u0020máximo\u0020en\u0020juegos";
            d["Desempenho"] = "Rendimiento";
            d["Desligado"] = "Desactivado";
            d["Estado\u0020máximo\u0020do\u0020processador"] = "Estado\u0020máximo\u0020del\u0020procesador";
            d["Estado\u0020mínimo\u0020do\u0020processador"] = "Estado\u0020mínimo\u0020del\u0020procesador";
            d["Jogando\u0020{0}\u0020agora\u0020·\u0020volta\u0020sozinho\u0020quando\u0020o\u0020jogo\u0020fechar"] = "Jugando\u0020{0}\u0020ahora\u0020·\u0020vuelve\u0020solo\u0020cuando\u0020el\u0020juego\u0020se\u0020cierre";
            d["Já\u0020está\u0020assim"] = "Ya\u0020está\u0020así";
            d["O\u0020processador\u0020já\u0020está\u0020no\u0020padrão."] = "El\u0020procesador\u0020ya\u0020está\u0020en\u0020el\u0020valor\u0020predeterminado.";
            // This heading is split over two keys, like the "Não deu pra ler" pair below. Each
            // half is looked up alone, and the Spanish halves read as one phrase when placed one
            // after the other.
            d["Lendo\u0020o\u0020plano"] = "Leyendo\u0020el\u0020plan";
            d["de\u0020energia…"] = "de\u0020energía…";
            d["Liga\u0020o\u0020Desempenho\u0020máximo\u0020quando\u0020um\u0020jogo\u0020abre\u0020e\u0020volta\u0020quando\u0020ele\u0020fecha"] = "Activa\u0020el\u0020Rendimiento\u0020máximo\u0020cuando\u0020se\u0020abre\u0020un\u0020juego\u0020y\u0020vuelve\u0020cuando\u0020se\u0020cierra";
            d["Ligado"] = "Activado";
            d["Ligado,\u0020eficiente"] = "Activado,\u0020eficiente";
            d["Ligado.\u0020O\u0020perfil\u0020de\u0020jogo\u0020liga\u0020sozinho\u0020quando\u0020um\u0020jogo\u0020abrir."] = "Activado.\u0020El\u0020perfil\u0020de\u0020juego\u0020se\u0020activa\u0020solo\u0020cuando\u0020se\u0020abra\u0020un\u0020juego.";
            d["Ligado.\u0020Seu\u0020plano\u0020já\u0020está\u0020no\u0020máximo,\u0020então\u0020nos\u0020jogos\u0020nada\u0020muda."] = "Activado.\u0020Tu\u0020plan\u0020ya\u0020está\u0020al\u0020máximo,\u0020así\u0020que\u0020en\u0020los\u0020juegos\u0020nada\u0020cambia.";
            d["Limite\u0020de\u0020desempenho"] = "Límite\u0020de\u0020rendimiento";
            d["Manter\u0020estes\u0020ajustes?"] = "¿Mantener\u0020estos\u0020ajustes?";
            d["Manter"] = "Mantener";
            d["Medido\u0020antes\u0020e\u0020depois"] = "Medido\u0020antes\u0020y\u0020después";
            d["Modo\u0020simulado:\u0020plano\u0020de\u0020exemplo,\u0020pra\u0020teste."] = "Modo\u0020simulado:\u0020plan\u0020de\u0020ejemplo,\u0020para\u0020pruebas.";
            d["Não\u0020deu\u0020pra\u0020ler\u0020o\u0020plano\u0020de\u0020energia\u0020ativo."] = "No\u0020se\u0020pudo\u0020leer\u0020el\u0020plan\u0020de\u0020energía\u0020activo.";
            // The full sentence just above is a separate key. This half and its partner below,
            // which carries the closing period, do not match it.
            d["Não\u0020deu\u0020pra\u0020ler"] = "No\u0020se\u0020pudo\u0020leer";
            d["o\u0020plano\u0020de\u0020energia."] = "el\u0020plan\u0020de\u0020energía.";
            d["O\u0020Windows\u0020não\u0020aceitou\u0020a\u0020mudança.\u0020Voltou\u0020tudo\u0020como\u0020estava."] = "Windows\u0020no\u0020aceptó\u0020el\u0020cambio.\u0020Todo\u0020volvió\u0020a\u0020como\u0020estaba.";
            d["O\u0020Windows\u0020não\u0020deixou\u0020copiar\u0020o\u0020plano\u0020de\u0020energia."] = "Windows\u0020no\u0020permitió\u0020copiar\u0020el\u0020plan\u0020de\u0020energía.";
            d["O\u0020Windows\u0020não\u0020respondeu."] = "Windows\u0020no\u0020respondió.";
            d["O\u0020seu\u0020plano\u0020de\u0020energia,\u0020do\u0020jeito\u0020que\u0020você\u0020deixou."] = "Tu\u0020plan\u0020de\u0020energía,\u0020tal\u0020como\u0020lo\u0020dejaste.";
            d["O\u0020último\u0020ajuste\u0020do\u0020processador\u0020não\u0020foi\u0020confirmado\u0020(o\u0020PC\u0020pode\u0020ter\u0020travado).\u0020Voltei\u0020tudo\u0020ao\u0020padrão."] = "El\u0020último\u0020ajuste\u0020del\u0020procesador\u0020no\u0020se\u0020confirmó\u0020(la\u0020PC\u0020pudo\u0020haberse\u0020colgado).\u0020Volví\u0020todo\u0020a\u0020lo\u0020predeterminado.";
            // The lower-case "padrão" further down is a different key under the default comparer.
            // Each maps to a value with matching case.
            d["Padrão"] = "Predeterminado";
            d["Perfil\u0020de\u0020jogo\u0020automático\u0020desligado"] = "Perfil\u0020de\u0020juego\u0020automático\u0020desactivado";
            d["Perfil\u0020de\u0020jogo\u0020só\u0020enquanto\u0020joga"] = "Perfil\u0020de\u0020juego\u0020solo\u0020mientras\u0020juegas";
            d["Perfis\u0020pra\u0020jogo\u0020e\u0020pra\u0020silêncio,\u0020medidos\u0020antes\u0020e\u0020depois"] = "Perfiles\u0020para\u0020jugar\u0020y\u0020para\u0020silencio,\u0020medidos\u0020antes\u0020y\u0020después";
            d["Plano\u0020ativo"] = "Plan\u0020activo";
            d["Preferência\u0020de\u0020energia\u0020(EPP)"] = "Preferencia\u0020de\u0020energía\u0020(EPP)";
            d["Processador\u0020de\u0020volta\u0020ao\u0020padrão"] = "Procesador\u0020de\u0020vuelta\u0020a\u0020lo\u0020predeterminado";
            d["Processador\u0020de\u0020volta\u0020ao\u0020padrão:\u0020o\u0020ajuste\u0020anterior\u0020não\u0020foi\u0020confirmado"] = "Procesador\u0020de\u0020vuelta\u0020a\u0020lo\u0020predeterminado:\u0020el\u0020ajuste\u0020anterior\u0020no\u0020se\u0020confirmó";
            d["Processador\u0020em\u0020{0}"] = "Procesador\u0020en\u0020{0}";
            d["Processador\u0020voltou\u0020como\u0020estava"] = "El\u0020procesador\u0020volvió\u0020a\u0020como\u0020estaba";
            // The seconds are a placeholder, so 15 gives "Si no confirmas, el procesador vuelve a
            // como estaba en 15 segundos."
            d["Se\u0020você\u0020não\u0020confirmar,\u0020o\u0020processador\u0020volta\u0020como\u0020estava\u0020em\u0020{0}\u0020segundos."] = "Si\u0020no\u0020confirmas,\u0020el\u0020procesador\u0020vuelve\u0020a\u0020como\u0020estaba\u0020en\u0020{0}\u0020segundos.";
            d["O\u0020Windows\u0020não\u0020informa\u0020sem\u0020um\u0020driver\u0020extra."] = "Windows\u0020no\u0020la\u0020informa\u0020sin\u0020un\u0020driver\u0020extra.";
            // This extends the previous key with a placeholder for the tool that shows the value.
            // Both Spanish texts add the pronoun "la" that the Portuguese leaves out.
            d["O\u0020Windows\u0020não\u0020informa\u0020sem\u0020um\u0020driver\u0020extra;\u0020o\u0020{0}\u0020mostra."] = "Windows\u0020no\u0020la\u0020informa\u0020sin\u0020un\u0020driver\u0020extra;\u0020{0}\u0020la\u0020muestra.";
            // Both 100% figures in this group are literal text, not placeholders.
            d["Seu\u0020plano\u0020já\u0020está\u0020no\u0020máximo:\u0020turbo\u0020agressivo\u0020e\u0020clock\u0020mínimo\u0020em\u0020100%.\u0020Não\u0020tem\u0020o\u0020que\u0020ganhar\u0020aqui."] = "Tu\u0020plan\u0020ya\u0020está\u0020al\u0020máximo:\u0020turbo\u0020agresivo\u0020y\u0020reloj\u0020mínimo\u0020al\u0020100%.\u0020No\u0020hay\u0020nada\u0020que\u0020ganar\u0020aquí.";
            d["Silencioso\u0020e\u0020frio"] = "Silencioso\u0020y\u0020fresco";
            d["Temperatura\u0020do\u0020processador"] = "Temperatura\u0020del\u0020procesador";
            d["Testado\u0020e\u0020pronto:\u0020o\u0020perfil\u0020de\u0020jogo\u0020liga\u0020sozinho\u0020quando\u0020um\u0020jogo\u0020abrir."] = "Probado\u0020y\u0020listo:\u0020el\u0020perfil\u0020de\u0020juego\u0020se\u0020activa\u0020solo\u0020cuando\u0020se\u0020abra\u0020un\u0020juego.";
            d["Turbo\u0020(boost)"] = "Turbo\u0020(boost)";
            // One placeholder is inside the turbo sentence. In the next entry two placeholders sit
            // side by side with a comma, both kept in order in the value.
            d["Turbo\u0020agressivo\u0020e\u0020mínimo\u0020em\u0020100%:\u0020passa\u0020de\u0020{0}\u0020quando\u0020o\u0020jogo\u0020pede.\u0020Quase\u0020o\u0020mesmo\u0020FPS\u0020do\u0020Equilibrado."] = "Turbo\u0020agresivo\u0020y\u0020mínimo\u0020al\u0020100%:\u0020supera\u0020{0}\u0020cuando\u0020el\u0020juego\u0020lo\u0020pide.\u0020Casi\u0020los\u0020mismos\u0020FPS\u0020que\u0020Equilibrado.";
            d["Sem\u0020turbo:\u0020o\u0020clock\u0020para\u0020em\u0020{0},\u0020{1}.\u0020Menos\u0020calor\u0020e\u0020ventoinha\u0020baixa,\u0020ótimo\u0020pra\u0020notebook."] = "Sin\u0020turbo:\u0020el\u0020reloj\u0020se\u0020queda\u0020en\u0020{0},\u0020{1}.\u0020Menos\u0020calor\u0020y\u0020ventiladores\u0020bajos,\u0020ideal\u0020para\u0020laptop.";
            // The percent sign follows the placeholder as text, so 12 gives "12% por debajo del
            // pico medido".
            d["{0}%\u0020abaixo\u0020do\u0020pico\u0020medido"] = "{0}%\u0020por\u0020debajo\u0020del\u0020pico\u0020medido";
            d["uns\u002010%\u0020abaixo\u0020do\u0020turbo"] = "unos\u002010%\u0020por\u0020debajo\u0020del\u0020turbo";
            d["Volta\u0020pro\u0020plano\u0020{0}\u0020do\u0020jeito\u0020que\u0020estava."] = "Vuelve\u0020al\u0020plan\u0020{0}\u0020tal\u0020como\u0020estaba.";
            d["Voltar\u0020ao\u0020padrão"] = "Volver\u0020a\u0020lo\u0020predeterminado";
            d["acima\u0020de\u0020100%\u0020é\u0020o\u0020turbo"] = "por\u0020encima\u0020de\u0020100%\u0020es\u0020el\u0020turbo";
            d["atual"] = "actual";
            d["calor\u0020ou\u0020energia\u0020segurando\u0020o\u0020clock"] = "calor\u0020o\u0020energía\u0020frenando\u0020el\u0020reloj";
            d["do\u0020clock\u0020nominal"] = "del\u0020reloj\u0020base";
            // The trailing space is part of this key and the two "no ..." keys below. A lookup
            // without it misses, and the values end with a space too.
            d["já\u0020no\u0020"] = "ya\u0020al\u0020";
            d["medindo\u0020o\u0020depois…"] = "midiendo\u0020el\u0020después…";
            d["máximo\u0020pra\u0020jogos"] = "máximo\u0020para\u0020juegos";
            d["nada\u0020segurando\u0020o\u0020clock"] = "nada\u0020frenando\u0020el\u0020reloj";
            d["no\u0020modo\u0020"] = "en\u0020modo\u0020";
            d["no\u0020plano\u0020"] = "en\u0020el\u0020plan\u0020";
            d["nominal\u0020{0}"] = "base\u0020{0}";
            d["padrão"] = "predeterminado";
            // This is the lower-case counterpart of "Silencioso e frio". It is kept as its own
            // entry, with a lower-case value to match.
            d["silencioso\u0020e\u0020frio"] = "silencioso\u0020y\u0020fresco";
            // The first key names a closed program through {0}, while the second says the same
            // without it. The caller picks the key, and the Spanish keeps that split.
            d["fechei\u0020{0}\u0020e\u0020liguei\u0020o\u0020perfil\u0020de\u0020jogo\u0020do\u0020processador"] = "cerré\u0020{0}\u0020y\u0020activé\u0020el\u0020perfil\u0020de\u0020juego\u0020del\u0020procesador";
            d["liguei\u0020o\u0020perfil\u0020de\u0020jogo\u0020do\u0020processador"] = "activé\u0020el\u0020perfil\u0020de\u0020juego\u0020del\u0020procesador";
        }
    }
}
