/*
 * Fills a caller-supplied dictionary, keyed by Portuguese text, with the English texts for
 * graphics card tuning. It covers labels for power limit, fan and clocks, status words, and the
 * messages shown when the driver is missing, refuses a value or leaves a change unfinished. Each
 * entry is written through the indexer, so a key that is already present is overwritten rather
 * than rejected, and the last Add call to write a key decides its English text. A null dictionary
 * throws on the first assignment.
 */
using System.Collections.Generic;
namespace Folga {
  internal static class En_GpuNvidia {
    public static void Add(Dictionary<string,string> d) {
      d["placa de vídeo"]="graphics card"; d["Limite de energia"]="Power limit";
      d["Velocidade da ventoinha"]="Fan speed"; d["Clock do processador gráfico"]="Graphics clock";
      // "Clock da memória" is also written by En_Hardware with the same English value, so calling
      // the two Add methods in either order leaves the same result.
      d["Clock da memória"]="Memory clock"; d["Aplicar"]="Apply"; d["Ventoinha"]="Fan";
      d["Indisponível"]="Unavailable"; d["automática"]="automatic";
      // Placeholders such as {0} are copied unchanged into the English value, so the same argument
      // lands in the same slot: formatted with 60, the English reads "fixed at 60%".
      d["fixa em {0}%"]="fixed at {0}%";
      d["Manter estes ajustes?"]="Keep these settings?"; d["Manter"]="Keep";
      d["Driver da NVIDIA não encontrado (sem nvml.dll)."]="NVIDIA driver not found (no nvml.dll)."; d["O driver da NVIDIA não respondeu."]="The NVIDIA driver didn't respond.";
      d["Precisa abrir o folga como administrador"]="Needs folga running as administrator"; d["Esta placa não deixa mudar o limite de energia pelo driver"]="This card doesn't allow changing the power limit through the driver";
      d["O driver não deixa controlar a ventoinha desta placa"]="The driver doesn't allow fan control on this card"; d["O driver não deixa mudar o clock desta placa"]="The driver doesn't allow clock changes on this card"; d["o Windows pediu administrador"]="Windows asked for administrator";
      d["o driver não aceita esse ajuste nesta placa"]="the driver doesn't accept this setting on this card"; d["o driver recusou o valor"]="the driver refused the value";
      d["a placa parou de responder"]="the card stopped responding"; d["erro {0} do driver"]="driver error {0}";
      d["Limite de energia: {0}"]="Power limit: {0}"; d["Ventoinha: {0}"]="Fan: {0}"; d["Clock: {0}"]="Clock: {0}";
      d["A ventoinha não confirmou a volta pro automático. Reinicie o PC pra garantir."]="The fan didn't confirm it's back to automatic. Restart the PC to be sure."; d["A placa chegou a {0} °C: a ventoinha voltou pro automático."]="The card reached {0} °C: the fan went back to automatic.";
      d["Ajustes próprios da placa"]="Custom card settings";
      d["A ventoinha da placa de vídeo voltou pro automático: fixa, ela só fica com o folga aberto."]="The graphics card fan is back on automatic: a fixed speed only holds while folga is open.";
      d["O folga ajusta placas AMD Radeon e NVIDIA GeForce."]="folga tunes AMD Radeon and NVIDIA GeForce cards.";
      d["Um ajuste da placa de vídeo ficou pela metade e não voltou ao padrão. Reinicie o PC ou use o reset de fábrica do driver."]="A graphics card change was left halfway and didn't go back to default. Restart the PC or use the driver's factory reset.";
      // The driver version numbers are part of these keys and are repeated in the values. A key
      // only matches text spelled exactly the same, digits included.
      d["Esta placa é antiga demais pro ajuste pelo driver"]="This card is too old to tune through the driver"; d["Precisa do driver 520 ou mais novo"]="Needs driver 520 or newer"; d["Precisa do driver 555 ou mais novo"]="Needs driver 555 or newer";
      d["Automática"]="Automatic"; d["Fixa"]="Fixed"; d["Clock do processador gráfico (só dá pra baixar)"]="Graphics clock (can only go down)";
      // Some entries map to themselves, such as the unit strings and "{0}×{1} · {2}". They still
      // get an entry, and their placeholders stay in the same order.
      d["Vale até reiniciar o PC."]="Lasts until the PC restarts."; d["Placa de exemplo, pra teste."]="Sample card, for testing."; d["{0}×{1} · {2}"]="{0}×{1} · {2}"; d["{0} s"]="{0} s"; d["{0} W"]="{0} W"; d["{0} h"]="{0} h"; d["{0} h {1} min"]="{0} h {1} min"; d["{0} min"]="{0} min";
      d["GPU"]="GPU"; d["Hotspot"]="Hotspot"; d["Clock"]="Clock";
      d["Não deu pra ler o arquivo de controle da placa."]="Couldn't read the card's control file."; d["A temperatura da placa parou de responder: a ventoinha voltou pro automático."]="The card's temperature stopped responding: the fan went back to automatic.";
      d["A ventoinha fixa não voltou pro automático. Reinicie o PC pra devolver ao driver."]="The fixed fan didn't go back to automatic. Restart the PC to hand it back to the driver.";
    }
  }
}
