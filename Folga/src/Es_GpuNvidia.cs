/*
 * Adds Spanish renderings of Portuguese messages about tuning a graphics card through its driver:
 * power limit, fan and clock controls, driver refusal reasons, and notices about a fixed fan speed
 * returning to automatic. Entries go in through the indexer, so keys shared with the other
 * graphics-card table are rewritten with the same Spanish text they already had. Short unit and
 * time templates such as "{0} h {1} min" are included as identity mappings, with placeholders
 * unchanged.
 */
namespace Folga {
    static class Es_GpuNvidia {
        public static void Add(System.Collections.Generic.Dictionary<string,string> d) {
            d["Ajustar"] = "Ajustar";
            d["placa de vídeo"] = "tarjeta gráfica";
            d["Limite de energia"] = "Límite de energía";
            d["Velocidade da ventoinha"] = "Velocidad del ventilador";
            d["Clock do processador gráfico"] = "Reloj del procesador gráfico";
            d["Aplicar"] = "Aplicar";
            d["Voltar ao padrão de fábrica"] = "Volver a los valores de fábrica";
            d["Ventoinha"] = "Ventilador";
            d["Indisponível"] = "No disponible";
            d["Manter estes ajustes?"] = "¿Mantener estos ajustes?";
            d["Manter"] = "Mantener";
            d["Placa de vídeo de volta ao padrão de fábrica"] = "Tarjeta gráfica de vuelta a los valores de fábrica";
            d["Precisa abrir o folga como administrador"] = "Hay que abrir folga como administrador";
            // Becomes masculine "automático" because the Spanish noun "ventilador" is masculine,
            // unlike the Portuguese "ventoinha"; "Automática" and "Fixa" further down follow the
            // same rule.
            d["automática"] = "automático";
            // The percent sign after the placeholder is plain text in a composite format string:
            // with 60 the result is "fijo en 60%".
            d["fixa em {0}%"] = "fijo en {0}%";
            // The file name nvml.dll is kept verbatim in the value because it names a file on disk
            // that the user might look for.
            d["Driver da NVIDIA não encontrado (sem nvml.dll)."] = "No se encontró el driver de NVIDIA (falta nvml.dll).";
            d["O driver da NVIDIA não respondeu."] = "El driver de NVIDIA no respondió.";
            d["Esta placa não deixa mudar o limite de energia pelo driver"] = "Esta tarjeta no deja cambiar el límite de energía por el driver";
            d["O driver não deixa controlar a ventoinha desta placa"] = "El driver no deja controlar el ventilador de esta tarjeta";
            d["O driver não deixa mudar o clock desta placa"] = "El driver no deja cambiar el reloj de esta tarjeta";
            d["o Windows pediu administrador"] = "Windows pidió administrador";
            d["o driver não aceita esse ajuste nesta placa"] = "el driver no acepta ese ajuste en esta tarjeta";
            d["o driver recusou o valor"] = "el driver rechazó el valor";
            d["a placa parou de responder"] = "la tarjeta dejó de responder";
            // Wraps a driver error code: with 3 the Spanish reads "error 3 del driver".
            d["erro {0} do driver"] = "error {0} del driver";
            d["Limite de energia: {0}"] = "Límite de energía: {0}";
            d["Ventoinha: {0}"] = "Ventilador: {0}";
            d["Clock: {0}"] = "Reloj: {0}";
            d["A ventoinha não confirmou a volta pro automático. Reinicie o PC pra garantir."] = "El ventilador no confirmó la vuelta a automático. Reinicia el PC para asegurarte.";
            d["A placa chegou a {0} °C: a ventoinha voltou pro automático."] = "La tarjeta llegó a {0} °C: el ventilador volvió a automático.";
            d["Ajustes próprios da placa"] = "Ajustes propios de la tarjeta";
            d["A ventoinha da placa de vídeo voltou pro automático: fixa, ela só fica com o folga aberto."] = "El ventilador de la tarjeta gráfica volvió a automático: la velocidad fija solo se mantiene con folga abierto.";
            d["O folga ajusta placas AMD Radeon e NVIDIA GeForce."] = "folga ajusta tarjetas AMD Radeon y NVIDIA GeForce.";
            d["Um ajuste da placa de vídeo ficou pela metade e não voltou ao padrão. Reinicie o PC ou use o reset de fábrica do driver."] = "Un ajuste de la tarjeta gráfica quedó a medias y no volvió al valor de fábrica. Reinicia el PC o usa el restablecimiento de fábrica del driver.";
            d["Esta placa é antiga demais pro ajuste pelo driver"] = "Esta tarjeta es demasiado antigua para ajustarla con el driver";
            // The driver numbers in these two messages are copied unchanged into the values, so
            // the Spanish names the same requirement as the Portuguese.
            d["Precisa do driver 520 ou mais novo"] = "Necesita el driver 520 o más reciente";
            d["Precisa do driver 555 ou mais novo"] = "Necesita el driver 555 o más reciente";
            d["Automática"] = "Automático";
            d["Fixa"] = "Fijo";
            d["Clock do processador gráfico (só dá pra baixar)"] = "Reloj del procesador gráfico (solo se puede bajar)";
            d["Vale até reiniciar o PC."] = "Dura hasta reiniciar el PC.";
            d["Placa de exemplo, pra teste."] = "Tarjeta de ejemplo, para pruebas.";
            // Identity mapping; the multiplication sign and the middle dot are copied as they are,
            // so the three arguments fill the same slots.
            d["{0}×{1} · {2}"] = "{0}×{1} · {2}";
            d["{0} s"] = "{0} s";
            d["{0} W"] = "{0} W";
            d["{0} h"] = "{0} h";
            // Together with "{0} h" and "{0} min", this covers durations: with 1 and 30 it gives
            // "1 h 30 min"; every value equals its key.
            d["{0} h {1} min"] = "{0} h {1} min";
            d["{0} min"] = "{0} min";
            d["GPU"] = "GPU";
            d["Hotspot"] = "Hotspot";
            d["Não deu pra ler o arquivo de controle da placa."] = "No se pudo leer el archivo de control de la tarjeta.";
            d["A temperatura da placa parou de responder: a ventoinha voltou pro automático."] = "La temperatura de la tarjeta dejó de responder: el ventilador volvió a automático.";
            d["A ventoinha fixa não voltou pro automático. Reinicie o PC pra devolver ao driver."] = "El ventilador fijo no volvió a automático. Reinicia el PC para devolverlo al driver.";
        }
    }
}
