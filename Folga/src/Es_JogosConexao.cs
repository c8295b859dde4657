/*
 * Adds the Spanish strings for the connection test to the caller's dictionary, keyed by the
 * Portuguese text. These cover the button and progress lines, three verdicts on how good the link
 * is for gaming, the loss and variation formats, the hints that point at the Wi-Fi, the router or
 * the provider, and the labels for router and link type.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_JogosConexao {
        public static void Add(Dictionary<string, string> d) {
            d["Testar conexão"] = "Probar conexión";
            d["Ping, variação e perda de pacotes"] = "Ping, variación y pérdida de paquetes";
            d["Testando a conexão…"] = "Probando la conexión…";
            // {0} opens the sentence in both languages, so the ping count lands in the same place
            // in either text.
            d["{0} pings pro roteador e pra internet · uns 5 segundos"] = "{0} pings al router y a internet · unos 5 segundos";
            d["Não deu pra testar a conexão agora"] = "No se pudo probar la conexión ahora";
            d["Conexão boa pra jogar"] = "Conexión buena para jugar";
            d["Dá pra jogar, mas a conexão oscila"] = "Se puede jugar, pero la conexión es inestable";
            d["Conexão ruim pra jogar"] = "Conexión mala para jugar";
            d["A internet não respondeu"] = "Internet no respondió";
            d["Não respondeu"] = "Sin respuesta";
            // "sem perda" and "{0}% de perda" are separate keys. The second keeps the percent sign
            // right after the slot, so a value of 3 reads "3% de pérdida".
            d["sem perda"] = "sin pérdida";
            d["{0}% de perda"] = "{0}% de pérdida";
            // The three slots keep their order, so whatever fills the key's {1} also sits between
            // the two millisecond figures in Spanish.
            d["{0} ms, {1} · variação {2} ms"] = "{0} ms, {1} · variación {2} ms";
            d["o Wi-Fi está oscilando, um cabo resolve"] = "el Wi-Fi es inestable, un cable lo soluciona";
            d["o problema está no roteador ou no cabo até ele"] = "el problema está en el router o en el cable hasta él";
            d["o roteador responde, mas a internet não chega"] = "el router responde, pero internet no llega";
            d["o problema vem da internet, não do seu PC"] = "el problema viene de internet, no de tu PC";
            d["Nenhuma rede com internet encontrada"] = "No se encontró ninguna red con internet";
            d["Nem o roteador respondeu · confira o cabo ou o Wi-Fi"] = "Ni el router respondió · revisa el cable o el Wi-Fi";
            d["No Wi-Fi o sinal varia com paredes e outros aparelhos. Com cabo, o jogo fica mais estável."] = "Por Wi-Fi la señal varía con paredes y otros aparatos. Con cable, el juego va más estable.";
            d["Tente reiniciar o roteador e conferir o cabo de rede."] = "Prueba reiniciar el router y revisar el cable de red.";
            d["Se continuar assim, vale falar com o provedor de internet."] = "Si sigue así, conviene hablar con tu proveedor de internet.";
            d["Tudo certo. O folga só mediu, sem mexer na rede."] = "Todo bien. folga solo midió, sin tocar la red.";
            d["Roteador"] = "Router";
            d["Wi-Fi"] = "Wi-Fi";
            d["Cabo"] = "Cable";
            d["Conectado por"] = "Conectado por";
            d["Não responde a ping (comum, não é problema)"] = "No responde a ping (es común, no es un problema)";
        }
    }
}
