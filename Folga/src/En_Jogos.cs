/*
 * Adds the English texts for the game screen: the laptop power plan note, undoing a game session,
 * the refresh-rate change with its confirmation and fallback messages, and the screen mode list.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_Jogos {
    public static void Add(Dictionary<string,string> d) {
      d["Num notebook, o Equilibrado já é o ideal"]="On a laptop, Balanced is already the best choice"; d["Sessão de jogo anterior desfeita: apps e plano de energia de volta"]="Previous game session undone: apps and power plan restored";
      d["Monitor em {0} Hz, mas aguenta {1} Hz"]="Monitor at {0} Hz, but it can do {1} Hz"; d["Imagem mais fluida nos jogos · dá pra voltar se falhar"]="Smoother motion in games · easy to undo if it glitches";
      d["{0} · imagem mais fluida, dá pra voltar se falhar"]="{0} · smoother motion, easy to undo if it glitches"; d["Ajustar"]="Adjust"; d["O Windows não aceitou {0} Hz nessa tela"]="Windows didn't accept {0} Hz on this screen";
      // The 15 seconds is literal text in the key and must match the text being looked up. {0}
      // holds the rate the screen returns to, so 60 gives "goes back to 60 Hz in 15 seconds".
      d["A imagem está ok?"]="Does the picture look right?"; d["Se você não confirmar, a tela volta pra {0} Hz em 15 segundos."]="If you don't confirm, the screen goes back to {0} Hz in 15 seconds.";
      d["Manter {0} Hz"]="Keep {0} Hz"; d["Monitor voltou pra {0} Hz"]="Monitor back to {0} Hz"; d["Monitor ajustado de {0} pra {1} Hz"]="Monitor changed from {0} to {1} Hz";
      d["Modos das telas"]="Screen modes"; d["Resolução e taxa de cada tela agora."]="Each display's resolution and refresh rate right now."; d["{0} Hz agora · {1}"]="{0} Hz now · {1}";
    }
  }
}
