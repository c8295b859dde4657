/*
 * Spanish entries for window-level messages about pending updates, starting with Windows, update
 * checks and error notices, written into the passed dictionary like the other tables.
 */
namespace Folga {
    static class Es_Janela {
        public static void Add(System.Collections.Generic.Dictionary<string,string> d) {
            d["A versão nova entra quando terminar o que está rodando"] = "La nueva versión entra cuando termine lo que está en curso";
            d["Espera terminar o que está rodando"] = "Espera a que termine lo que está en curso";
            d["Instale o folga pra abrir com o Windows"] = "Instala folga para que abra con Windows";
            d["Abrir com o Windows desligou junto: sem o ícone, o folga ficaria escondido"] = "Abrir con Windows también se desactivó: sin el ícono, folga quedaría oculto";
            d["Procurando…"] = "Buscando…";
            d["Não deu pra procurar agora. Confira a internet."] = "No se pudo buscar ahora. Revisa tu internet.";
            // "erros.log" stays untranslated in both error messages because it is the name of the
            // file the user is sent to find.
            d["O folga deu um erro e precisou fechar. Nada no seu PC foi mudado por causa disso. O detalhe ficou em erros.log, na pasta de dados."] = "folga tuvo un error y tuvo que cerrarse. No se cambió nada en tu PC por eso. El detalle quedó en erros.log, en la carpeta de datos.";
            d["Algo deu errado aqui dentro, mas o folga continua aberto. O detalhe ficou em erros.log, na pasta de dados."] = "Algo salió mal por dentro, pero folga sigue abierto. El detalle quedó en erros.log, en la carpeta de datos.";
        }
    }
}
