/*
 * Adds English texts to the same kind of Portuguese-keyed dictionary, covering unknown parts, old
 * or newer graphics drivers and the dual-channel tip. Writes go through the indexer, so a key also
 * set elsewhere keeps whichever value is written last.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_HardwareFix {
    public static void Add(Dictionary<string,string> d) {
      d[" · versão {0}"]=" · version {0}"; d["Ainda não conheço a {0}"]="I don't know the {0} yet";
      // There are keys for both "a {0}" and "o {0}" because the Portuguese article follows the
      // part's gender. English has one form, so both give the same value.
      d["Ainda não conheço o {0}"]="I don't know the {0} yet"; d["Ainda não tenho dados dessa peça, então ela fica fora da comparação."]="I don't have data on this part yet, so it's left out of the comparison.";
      d["Driver antigo"]="Old driver"; d["Tem driver mais novo"]="Newer driver available"; d["No que eu conheço, não achei nenhuma troca que valha muito a pena agora."]="Among the parts I know, nothing is really worth swapping right now.";
      d["Não deu pra"]="I couldn't"; d["Seu driver de vídeo tem mais de 6 meses. Em notebook, confira primeiro no site do fabricante do notebook."]="Your graphics driver is over 6 months old. On a laptop, check your laptop maker's site first.";
      d["Seu driver de vídeo tem mais de 6 meses. Vale conferir no site oficial."]="Your graphics driver is over 6 months old. Worth checking the official site.";
      d["Site oficial"]="Official site"; d["Tem driver de vídeo mais novo. Em notebook, confira primeiro no site do fabricante do notebook."]="There's a newer graphics driver. On a laptop, check your laptop maker's site first.";
      d["Tem driver de vídeo mais novo: {0} (o seu é {1})."]="There's a newer graphics driver: {0} (yours is {1}).";
      d["Um segundo pente igual liga o dual channel, que dá mais banda pra memória e costuma render FPS em jogos que pesam no processador."]="A second matching stick turns on dual channel, which gives memory more bandwidth and usually adds FPS in CPU-heavy games.";
      d["comparar tudo."]="compare everything.";
    }
  }
}
