/*
 * Adds to a caller-supplied dictionary the English text for the processor and power-plan screens.
 * These cover plan settings such as the minimum and maximum processor state, energy preference and
 * boost mode, the game-time profile, before-and-after measurements and the confirm-or-revert
 * prompt. Several keys are fragments that carry leading or trailing spaces so they can be joined
 * with other text, and some phrases are split across two keys. The English split does not always
 * follow the Portuguese word boundary. Every write uses the indexer, so the latest value for a key
 * wins.
 */
namespace Folga {
    internal static class En_CpuEnergia {
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            d[" · quem escolhe o clock é o próprio processador, o Windows só passa os limites"] = " · the processor picks its own clock, Windows only sets the limits";
            // This key and the next differ only by the percent sign after {0}. They are separate
            // entries, so a value with a unit and a bare percentage each have their own
            // translation.
            d[" · {0} na bateria"] = " · {0} on battery";
            d[" · {0}% na bateria"] = " · {0}% on battery";
            // The numbers 0 and 100 are the two ends of the scale described in the text, and they
            // appear literally in both languages.
            d["0 é desempenho total, 100 é economia total"] = "0 is full performance, 100 is full power saving";
            d["Agressivo garantido"] = "Aggressive at guaranteed";
            d["Agressivo"] = "Aggressive";
            d["Agressivo, eficiente"] = "Efficient aggressive";
            d["Alto desempenho"] = "High performance";
            // {0} is a name and {1} a percentage. For example, arguments "Balanced" and 45 give
            // "Before: Balanced (45%)".
            d["Antes: {0} ({1}%)"] = "Before: {0} ({1}%)";
            // The 5-second window appears literally in both key and value. Changing it means
            // editing both strings.
            d["Ao trocar de perfil, o folga mede 5 s antes e 5 s depois pelos contadores do Windows"] = "When you switch profiles, folga measures 5 s before and 5 s after with Windows counters";
            d["Clock efetivo"] = "Effective clock";
            d["Clock nominal de {0}"] = "Base clock of {0}";
            d["Controle do processador"] = "Processor control";
            d["Depois: {0} ({1}%)"] = "After: {0} ({1}%)";
            d["Desempenho máximo em jogo"] = "Maximum gaming performance";
            d["Desempenho"] = "Performance";
            d["Desligado"] = "Off";
            d["Estado máximo do processador"] = "Maximum processor state";
            d["Estado mínimo do processador"] = "Minimum processor state";
            d["Jogando {0} agora · volta sozinho quando o jogo fechar"] = "Playing {0} now · goes back on its own when the game closes";
            d["Já está assim"] = "Already set";
            d["O processador já está no padrão."] = "The processor is already at default.";
            // This key and the next split one phrase. The English moves "power plan" entirely into
            // the second half, so the two halves read as one phrase only when joined in this
            // order.
            d["Lendo o plano"] = "Reading the";
            d["de energia…"] = "power plan…";
            d["Liga o Desempenho máximo quando um jogo abre e volta quando ele fecha"] = "Turns on Maximum performance when a game opens and goes back when it closes";
            d["Ligado"] = "On";
            d["Ligado, eficiente"] = "Efficient";
            d["Ligado. O perfil de jogo liga sozinho quando um jogo abrir."] = "On. The gaming profile turns on by itself when a game opens.";
            d["Ligado. Seu plano já está no máximo, então nos jogos nada muda."] = "On. Your plan is already at maximum, so nothing changes in games.";
            d["Limite de desempenho"] = "Performance limit";
            d["Manter estes ajustes?"] = "Keep these settings?";
            d["Manter"] = "Keep";
            d["Medido antes e depois"] = "Measured before and after";
            d["Modo simulado: plano de exemplo, pra teste."] = "Simulated mode: sample plan, for testing.";
            d["Não deu pra ler o plano de energia ativo."] = "Couldn't read the active power plan.";
            // Another split phrase with the next key. Each half has to be translated so that the
            // two joined halves still form one sentence.
            d["Não deu pra ler"] = "Couldn't read";
            d["o plano de energia."] = "the power plan.";
            d["O Windows não aceitou a mudança. Voltou tudo como estava."] = "Windows didn't accept the change. Everything is back as it was.";
            d["O Windows não deixou copiar o plano de energia."] = "Windows didn't allow copying the power plan.";
            d["O Windows não respondeu."] = "Windows didn't respond.";
            d["O seu plano de energia, do jeito que você deixou."] = "Your power plan, the way you left it.";
            d["O último ajuste do processador não foi confirmado (o PC pode ter travado). Voltei tudo ao padrão."] = "The last processor change wasn't confirmed (the PC may have frozen). Everything is back to default.";
            d["Padrão"] = "Default";
            d["Perfil de jogo automático desligado"] = "Automatic gaming profile turned off";
            d["Perfil de jogo só enquanto joga"] = "Gaming profile only while you play";
            d["Perfis pra jogo e pra silêncio, medidos antes e depois"] = "Profiles for gaming and for quiet, measured before and after";
            d["Plano ativo"] = "Active plan";
            d["Preferência de energia (EPP)"] = "Energy preference (EPP)";
            d["Processador de volta ao padrão"] = "Processor back to default";
            d["Processador de volta ao padrão: o ajuste anterior não foi confirmado"] = "Processor back to default: the previous change wasn't confirmed";
            d["Processador em {0}"] = "Processor on {0}";
            d["Processador voltou como estava"] = "Processor is back as it was";
            // {0} is a number of seconds, so the sentence reads correctly for any count above one.
            d["Se você não confirmar, o processador volta como estava em {0} segundos."] = "If you don't confirm, the processor goes back to how it was in {0} seconds.";
            d["O Windows não informa sem um driver extra."] = "Windows doesn't report it without an extra driver.";
            d["O Windows não informa sem um driver extra; o {0} mostra."] = "Windows doesn't report it without an extra driver; {0} shows it.";
            d["Seu plano já está no máximo: turbo agressivo e clock mínimo em 100%. Não tem o que ganhar aqui."] = "Your plan is already at maximum: aggressive boost and minimum clock at 100%. Nothing to gain here.";
            d["Silencioso e frio"] = "Quiet and cool";
            d["Temperatura do processador"] = "Processor temperature";
            d["Testado e pronto: o perfil de jogo liga sozinho quando um jogo abrir."] = "Tested and ready: the gaming profile turns on by itself when a game opens.";
            d["Turbo (boost)"] = "Boost";
            // {0} is the base clock. The text describes boost as able to go past that value.
            d["Turbo agressivo e mínimo em 100%: passa de {0} quando o jogo pede. Quase o mesmo FPS do Equilibrado."] = "Aggressive boost and 100% minimum: goes past {0} when the game asks. Almost the same FPS as Balanced.";
            // {0} is the clock value and {1} a phrase such as the "{0}% abaixo do pico medido"
            // entry, so the second placeholder takes a whole phrase rather than a number.
            d["Sem turbo: o clock para em {0}, {1}. Menos calor e ventoinha baixa, ótimo pra notebook."] = "No boost: the clock stops at {0}, {1}. Less heat and quieter fans, great for laptops.";
            d["{0}% abaixo do pico medido"] = "{0}% below the measured peak";
            d["uns 10% abaixo do turbo"] = "about 10% below boost";
            d["Volta pro plano {0} do jeito que estava."] = "Back to the {0} plan as it was.";
            d["Voltar ao padrão"] = "Back to default";
            d["acima de 100% é o turbo"] = "above 100% is the boost";
            d["atual"] = "current";
            d["calor ou energia segurando o clock"] = "heat or power holding the clock back";
            d["do clock nominal"] = "of the base clock";
            // The trailing spaces on this key and the "no modo " and "no plano " keys below are
            // part of both key and value, so the text that follows is not joined to the last word.
            d["já no "] = "already at ";
            d["medindo o depois…"] = "measuring the after…";
            d["máximo pra jogos"] = "maximum for gaming";
            d["nada segurando o clock"] = "nothing holding the clock back";
            // "no modo " maps to just "in ". The word "mode" is carried instead by the "silencioso
            // e frio" value, "quiet and cool mode".
            d["no modo "] = "in ";
            d["no plano "] = "on the plan ";
            d["nominal {0}"] = "base {0}";
            d["padrão"] = "default";
            d["silencioso e frio"] = "quiet and cool mode";
            // These are first-person past-tense reports. {0} is the name of what was closed before
            // the gaming profile was turned on.
            d["fechei {0} e liguei o perfil de jogo do processador"] = "closed {0} and turned on the processor gaming profile";
            d["liguei o perfil de jogo do processador"] = "turned on the processor gaming profile";
        }
    }
}
