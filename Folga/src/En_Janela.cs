/*
 * Adds the English texts for window-level messages: waiting for a running task before an update,
 * starting with Windows, an update check in progress or failed, and the two error notices.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_Janela {
    public static void Add(Dictionary<string,string> d) {
      d["A versão nova entra quando terminar o que está rodando"]="The new version starts when the current task finishes";
      d["Espera terminar o que está rodando"]="Wait for the current task to finish";
      d["Instale o folga pra abrir com o Windows"]="Install folga to open it with Windows";
      d["Abrir com o Windows desligou junto: sem o ícone, o folga ficaria escondido"]="Open with Windows was turned off too: without the icon, folga would stay hidden";
      d["Procurando…"]="Checking…";
      d["Não deu pra procurar agora. Confira a internet."]="Couldn't check right now. Check your internet connection.";
      // The log name erros.log stays untranslated in the English value, so both languages name the
      // same file.
      d["O folga deu um erro e precisou fechar. Nada no seu PC foi mudado por causa disso. O detalhe ficou em erros.log, na pasta de dados."]="folga hit an error and had to close. Nothing on your PC was changed because of it. The details are in erros.log, in the data folder.";
      d["Algo deu errado aqui dentro, mas o folga continua aberto. O detalhe ficou em erros.log, na pasta de dados."]="Something went wrong inside folga, but it's still open. The details are in erros.log, in the data folder.";
    }
  }
}
