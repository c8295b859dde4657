/*
 * Fills the dictionary it is given with pairs that map Portuguese graphics-card tuning text to
 * Spanish. Each pair is written through the indexer, so a key that is already present is
 * overwritten by the last write. Keys this table shares with the other graphics-card table, such
 * as "Aplicar", "Manter" and "placa de vídeo", carry identical Spanish values there, so the order
 * of the two Add calls does not change the result. Keys are exact text, including edge spaces and
 * composite-format placeholders like {0}, and every value keeps its key's placeholders. A null
 * dictionary makes the first assignment throw.
 */
namespace Folga {
    static class Es_GpuAmd {
        public static void Add(System.Collections.Generic.Dictionary<string,string> d) {
            d["(beta)"] = "(beta)";
            // The leading space belongs to both key and value, so the Spanish still joins the
            // preceding words with one space: formatted with 180, " (cerca de {0} W)" becomes "
            // (unos 180 W)".
            d[" (cerca de {0} W)"] = " (unos {0} W)";
            d["A placa acessa toda a VRAM de uma vez. Ajuda em vários jogos."] = "El procesador accede a toda la VRAM de una vez. Ayuda en varios juegos.";
            d["A placa já está assim"] = "La tarjeta ya está así";
            d["A placa voltou como estava."] = "La tarjeta volvió a como estaba.";
            d["Agora: "] = "Ahora: ";
            d["Aplicar"] = "Aplicar";
            d["Avançado"] = "Avanzado";
            // "Clock máximo" and "clock máximo" below are separate keys only while the dictionary
            // compares keys case-sensitively; under a case-insensitive comparer the lowercase
            // entry, written later, would replace this one.
            d["Clock máximo"] = "Reloj máximo";
            d["Clock máximo (só dá pra baixar)"] = "Reloj máximo (solo se puede bajar)";
            d["Com a placa fria"] = "Con la tarjeta fría";
            // "De fábrica" and "Padrão de fábrica" further down are different keys that end up
            // with the same Spanish text "De fábrica".
            d["De fábrica"] = "De fábrica";
            d["Do jeito que a placa veio."] = "Como vino la tarjeta.";
            d["Essa placa de vídeo"] = "Esta tarjeta gráfica";
            d["Essa placa não deixa ajustar por aqui."] = "Esta tarjeta no se puede ajustar desde aquí.";
            d["Essa placa não informa sensores pelo driver."] = "Esta tarjeta no informa sensores por el driver.";
            d["Essa placa não tem ajustes pelo driver."] = "Esta tarjeta no tiene ajustes por el driver.";
            // Both placeholders stay in the same order, so with 150 and 200 the Spanish reads
            // "Unos 150 W como máximo en vez de 200 W: …".
            d["Uns {0} W no máximo em vez de {1} W: mais fria e calma, com um pouco menos de FPS."] = "Unos {0} W como máximo en vez de {1} W: más fría y silenciosa, con un poco menos de FPS.";
            d["Jogue um pouco pra testar. Se você não confirmar, a placa volta como estava em 15 segundos."] = "Juega un poco para probar. Si no confirmas, la tarjeta vuelve a como estaba en 15 segundos.";
            d["Liga na BIOS: Above 4G Decoding e Re-Size BAR (precisa de boot UEFI, com o CSM desligado)."] = "Se activa en la BIOS: Above 4G Decoding y Re-Size BAR (necesita arranque UEFI, con el CSM apagado).";
            d["Limite de energia"] = "Límite de energía";
            d["Limite de energia em {0}: mais fria e calma, com um pouco menos de FPS."] = "Límite de energía en {0}: más fría y silenciosa, con un poco menos de FPS.";
            // "Lendo a placa" and "de vídeo…" are two pieces of one phrase, looked up separately;
            // side by side they give "Leyendo la tarjeta gráfica…", so each Spanish piece reads
            // right only next to its partner.
            d["Lendo a placa"] = "Leyendo la tarjeta";
            d["de vídeo…"] = "gráfica…";
            d["Lendo os sensores…"] = "Leyendo los sensores…";
            d["Mais fria"] = "Más fría";
            d["Mais silenciosa"] = "Más silenciosa";
            d["Mais silenciosa e fria"] = "Más silenciosa y fría";
            d["Manter"] = "Mantener";
            d["Manter estes ajustes?"] = "¿Mantener estos ajustes?";
            d["Modo simulado"] = "Modo simulado";
            d["Não deu pra voltar a placa: {0}"] = "No se pudo devolver la tarjeta: {0}";
            d["O ADLX do driver não respondeu."] = "El ADLX del driver no respondió.";
            d["O ADLX não iniciou: "] = "ADLX no se inició: ";
            d["O driver da AMD não tem o ADLX (atualize o AMD Software)."] = "El driver de AMD no trae ADLX (actualiza AMD Software).";
            d["O driver não aceitou: "] = "El driver no lo aceptó: ";
            d["O driver não deixa ajustar essa placa."] = "El driver no deja ajustar esta tarjeta.";
            d["O driver não listou a placa."] = "El driver no listó la tarjeta.";
            d["O driver não respondeu: "] = "El driver no respondió: ";
            d["O driver recusou o reset de fábrica ({0})."] = "El driver rechazó el reinicio de fábrica ({0}).";
            d["O driver recusou: {0}."] = "El driver rechazó: {0}.";
            // Lands on the same Spanish text as "De fábrica" above, so either key produces
            // identical output.
            d["Padrão de fábrica"] = "De fábrica";
            d["Para no frio"] = "Se detiene en frío";
            d["Parar a ventoinha no frio"] = "Detener el ventilador en frío";
            d["Perfis"] = "Perfiles";
            d["Placa de vídeo de volta ao padrão de fábrica"] = "Tarjeta gráfica de vuelta a los valores de fábrica";
            d["Placa de vídeo voltou como estava"] = "La tarjeta gráfica volvió a como estaba";
            d["Placa de vídeo: {0}"] = "Tarjeta gráfica: {0}";
            d["Pode ser que precise de administrador: abra o folga instalado, que já roda como administrador."] = "Puede que necesite administrador: abre el folga instalado, que ya corre como administrador.";
            d["Sempre girando"] = "Siempre girando";
            d["Simulado: "] = "Simulado: ";
            d["Sua {0}"] = "Tu {0}";
            d["Clock e timing de agora."] = "Reloj y timing actuales.";
            d["Tensão máxima"] = "Voltaje máximo";
            d["Tensão máxima (undervolt)"] = "Voltaje máximo (undervolt)";
            // Two placeholders, first the old value and then the new one: with "1100 mV" and "1050
            // mV" it reads "Voltaje máximo de 1100 mV a 1050 mV con el mismo reloj: …".
            d["Tensão máxima de {0} pra {1} no mesmo clock: menos calor e consumo, mesmo desempenho."] = "Voltaje máximo de {0} a {1} con el mismo reloj: menos calor y consumo, mismo rendimiento.";
            d["Um ajuste da placa de vídeo não foi confirmado (o PC travou ou reiniciou). A placa voltou ao padrão de fábrica."] = "Un ajuste de la tarjeta gráfica no se confirmó (el PC se colgó o reinició). La tarjeta volvió a los valores de fábrica.";
            d["Undervolt leve"] = "Undervolt suave";
            // This capitalised key and the lowercase "ventoinha" near the end map to "Ventilador"
            // and "ventilador"; they stay distinct only under case-sensitive key comparison.
            d["Ventoinha"] = "Ventilador";
            d["Voltar ao padrão de fábrica"] = "Volver a los valores de fábrica";
            d["ajustes do avançado"] = "ajustes avanzados";
            d["ajustes próprios"] = "ajustes propios";
            d["clock e tensão"] = "reloj y voltaje";
            d["clock máximo"] = "reloj máximo";
            d["com undervolt leve"] = "con undervolt suave";
            d["curva da ventoinha inválida no ponto {0}"] = "curva del ventilador inválida en el punto {0}";
            d["de fábrica"] = "de fábrica";
            // Trailing spaces are kept so that appended text follows with one space; "está com "
            // becomes "tiene " rather than a word-for-word rendering, so the two fragments are not
            // interchangeable.
            d["está "] = "está ";
            d["está com "] = "tiene ";
            d["está recebendo o ajuste…"] = "está recibiendo el ajuste…";
            d["hotspot {0} °C"] = "hotspot {0} °C";
            d["limite de energia"] = "límite de energía";
            d["mais fria"] = "más fría";
            d["mais silenciosa"] = "más silenciosa";
            d["no modo silencioso"] = "en modo silencioso";
            d["no padrão de fábrica"] = "en valores de fábrica";
            d["não"] = "no";
            d["não deixa ajustar por aqui"] = "no se puede ajustar desde aquí";
            // The word order of the fragment changes, but the placeholder index stays {0}, so the
            // same argument still fills it.
            d["padrão {0}"] = "fábrica {0}";
            d["parada da ventoinha"] = "parada del ventilador";
            d["placa de vídeo"] = "tarjeta gráfica";
            d["sim"] = "sí";
            d["tensão"] = "voltaje";
            d["timing padrão"] = "timing normal";
            d["timing rápido"] = "timing rápido";
            d["ventoinha"] = "ventilador";
            d["ventoinha (número de pontos)"] = "ventilador (número de puntos)";
            d["ventoinha a {0} RPM"] = "ventilador a {0} RPM";
            d["ventoinha parada"] = "ventilador detenido";
            // Joins a label and a wattage: with "Undervolt suave" and 180 it yields "Undervolt
            // suave · unos 180 W".
            d["{0} · cerca de {1} W"] = "{0} · unos {1} W";
        }
    }
}
