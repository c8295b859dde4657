/*
 * Adds to the caller's dictionary the Spanish texts for the graphics test's start, cancel, timeout
 * and failure messages. Each is keyed by the Portuguese text and overwrites any value already
 * stored under that key.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_BenchGpu {
        public static void Add(Dictionary<string, string> d) {
            d["Não deu pra começar o teste da placa de vídeo."] = "No se pudo iniciar la prueba de la tarjeta gráfica.";
            d["Teste cancelado."] = "Prueba cancelada.";
            d["A placa de vídeo demorou demais pra responder."] = "La tarjeta gráfica tardó demasiado en responder.";
            d["O teste da placa de vídeo parou no meio."] = "La prueba de la tarjeta gráfica se detuvo a la mitad.";
            d["Esse Windows não tem Direct3D 11."] = "Este Windows no tiene Direct3D 11.";
            // The DLL name inside the parentheses is copied unchanged into the value, as is the
            // Direct3D 11 version in the neighbouring entries.
            d["Falta o compilador de shaders do Windows (d3dcompiler_47.dll)."] = "Falta el compilador de shaders de Windows (d3dcompiler_47.dll).";
            d["Não achei placa de vídeo com Direct3D 11."] = "No encontré una tarjeta gráfica con Direct3D 11.";
            d["O driver de vídeo falhou no teste."] = "El driver de video falló en la prueba.";
            d["O compilador de shaders do Windows falhou."] = "El compilador de shaders de Windows falló.";
            d["Essa placa de vídeo não roda Direct3D 11."] = "Esta tarjeta gráfica no corre Direct3D 11.";
            d["O driver de vídeo recusou o teste."] = "El driver de video rechazó la prueba.";
            d["Não deu pra ler o resultado da placa de vídeo."] = "No se pudo leer el resultado de la tarjeta gráfica.";
        }
    }
}
