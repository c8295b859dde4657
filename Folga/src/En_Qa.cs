/*
 * Adds the two English texts for the notice shown when automatic cleanup finishes.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_Qa {
    public static void Add(Dictionary<string,string> d) {
      d["Limpeza automática terminou"]="Automatic cleanup finished"; d["Liberou {0} em temporários e caches parados."]="Freed {0} from old temp files and caches.";
    }
  }
}
