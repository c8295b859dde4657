/*
 * Adds to a caller-supplied dictionary the English text for the graphics test's Portuguese failure
 * messages: missing Direct3D 11 support, a missing shader compiler, driver errors, timeouts and
 * cancellation. None of these strings has a placeholder, and each is written through the indexer,
 * so an existing key is overwritten.
 */
namespace Folga {
    internal static class En_BenchGpu {
        public static void Add(System.Collections.Generic.Dictionary<string, string> d) {
            d["Não deu pra começar o teste da placa de vídeo."] = "Couldn't start the graphics card test.";
            d["Teste cancelado."] = "Test canceled.";
            d["A placa de vídeo demorou demais pra responder."] = "The graphics card took too long to respond.";
            d["O teste da placa de vídeo parou no meio."] = "The graphics card test stopped halfway.";
            d["Esse Windows não tem Direct3D 11."] = "This Windows doesn't have Direct3D 11.";
            // The DLL name is a file name, so it stays the same in both languages.
            d["Falta o compilador de shaders do Windows (d3dcompiler_47.dll)."] = "Windows' shader compiler is missing (d3dcompiler_47.dll).";
            d["Não achei placa de vídeo com Direct3D 11."] = "No graphics card with Direct3D 11 found.";
            d["O driver de vídeo falhou no teste."] = "The graphics driver failed during the test.";
            d["O compilador de shaders do Windows falhou."] = "Windows' shader compiler failed.";
            d["Essa placa de vídeo não roda Direct3D 11."] = "This graphics card doesn't run Direct3D 11.";
            d["O driver de vídeo recusou o teste."] = "The graphics driver refused the test.";
            d["Não deu pra ler o resultado da placa de vídeo."] = "Couldn't read the result back from the graphics card.";
        }
    }
}
