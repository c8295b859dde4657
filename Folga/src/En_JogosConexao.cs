/*
 * Adds the English texts for the connection test. These are its button and progress lines, the
 * good, unstable and bad verdicts, per-target results with ping, loss and jitter, the guesses at
 * where a problem lies, and the advice and connection-type labels.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_JogosConexao {
    public static void Add(Dictionary<string,string> d) {
      d["Testar conexão"]="Test connection"; d["Ping, variação e perda de pacotes"]="Ping, jitter and packet loss";
      // {0} is the count written before "pings", so with 10 the English reads "10 pings to the
      // router and the internet · about 5 seconds".
      d["Testando a conexão…"]="Testing the connection…"; d["{0} pings pro roteador e pra internet · uns 5 segundos"]="{0} pings to the router and the internet · about 5 seconds";
      d["Não deu pra testar a conexão agora"]="Couldn't test the connection right now"; d["Conexão boa pra jogar"]="Connection is good for gaming";
      d["Dá pra jogar, mas a conexão oscila"]="Playable, but the connection is unstable"; d["Conexão ruim pra jogar"]="Connection is bad for gaming";
      d["A internet não respondeu"]="The internet didn't respond"; d["Não respondeu"]="No response";
      // "sem perda" and "{0}% de perda" fit the {1} slot of the result line after them. With 24,
      // "no loss" and 3, that line reads "24 ms, no loss · jitter 3 ms".
      d["sem perda"]="no loss"; d["{0}% de perda"]="{0}% loss"; d["{0} ms, {1} · variação {2} ms"]="{0} ms, {1} · jitter {2} ms";
      d["o Wi-Fi está oscilando, um cabo resolve"]="Wi-Fi is unstable, a cable fixes it"; d["o problema está no roteador ou no cabo até ele"]="the problem is the router or the cable to it";
      d["o roteador responde, mas a internet não chega"]="the router responds, but the internet isn't getting through"; d["o problema vem da internet, não do seu PC"]="the problem comes from the internet, not your PC";
      d["Nenhuma rede com internet encontrada"]="No network with internet access found"; d["Nem o roteador respondeu · confira o cabo ou o Wi-Fi"]="Not even the router responded · check the cable or Wi-Fi";
      d["No Wi-Fi o sinal varia com paredes e outros aparelhos. Com cabo, o jogo fica mais estável."]="On Wi-Fi the signal varies with walls and other devices. With a cable, your connection is steadier for games.";
      d["Tente reiniciar o roteador e conferir o cabo de rede."]="Try restarting the router and checking the network cable.";
      d["Se continuar assim, vale falar com o provedor de internet."]="If it stays like this, it's worth contacting your internet provider.";
      d["Tudo certo. O folga só mediu, sem mexer na rede."]="All good. folga only measured, without touching your network.";
      d["Roteador"]="Router"; d["Wi-Fi"]="Wi-Fi"; d["Cabo"]="Cable"; d["Conectado por"]="Connected via";
      d["Não responde a ping (comum, não é problema)"]="Doesn't answer pings (common, not a problem)";
    }
  }
}
