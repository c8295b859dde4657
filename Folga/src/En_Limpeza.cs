/*
 * Adds the English texts for cleanup: update leftovers, the nothing-removed case and its advice, a
 * disconnected drive, and the weekly automatic cleanup with its schedule, install prompt and
 * result notice.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_Limpeza {
    public static void Add(Dictionary<string,string> d) {
      d["Sobras de atualizações antigas"]="Old Windows update leftovers"; d["Nada saiu agora"]="Nothing came off this time";
      d["O que sobrou estava em uso por programas abertos. Feche-os e procure de novo."]="What was left is being used by open programs. Close them and check again.";
      // "Limpeza automática: toda semana" exists both with the " · a última foi {0}" tail and, on
      // the next line, without it. The status that names the last run and the plain one therefore
      // each have an English entry.
      d["O disco {0} foi desconectado"]="Drive {0} was disconnected"; d["Limpeza automática: toda semana · a última foi {0}"]="Automatic cleanup: every week · last one {0}";
      d["Limpeza automática: toda semana"]="Automatic cleanup: every week"; d["Limpeza automática liberou {0}"]="Automatic cleanup freed {0}";
      d["Limpeza automática toda semana"]="Automatic cleanup every week"; d["No domingo, com o PC parado e na tomada: só temporários e caches velhos"]="On Sundays, while the PC is idle and plugged in: only old temporary files and caches";
      d["Instale o folga pra ligar a limpeza automática"]="Install folga to turn on automatic cleanup"; d["Não deu pra mudar a limpeza automática agora"]="Couldn't change automatic cleanup right now";
      d["Limpeza automática semanal do folga: só temporários e caches parados há mais de 7 dias."]="folga's weekly automatic cleanup: only temporary files and caches untouched for more than 7 days.";
    }
  }
}
