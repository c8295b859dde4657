/*
 * Adds English text for the installer to a dictionary the caller provides. Each Portuguese key is
 * written through the indexer, so an existing value is replaced.
 */
using System.Collections.Generic;

namespace Folga {

    /// <summary>Tradução do instalador em inglês.</summary>
    internal static class En_Setup {
        public static void Add(Dictionary<string, string> d) {
            d["Instalar"] = "Install";
            // Several keys here, such as Fechar, Tentar de novo, Atualizar and Abrir o folga, also
            // appear in the shell table with the same English. If both tables fill one dictionary,
            // the later Add wins, so keep the two values equal.
            d["Fechar"] = "Close";
            d["Instalar o folga"] = "Install folga";
            // The Update and Install fragments end in a space in both key and value, so the text
            // that follows stays a separate word.
            d["Atualizar o "] = "Update ";
            d["Instalar o "] = "Install ";
            d["neste PC"] = "on this PC";
            d["Já tem um folga aqui. Ele vai ser trocado pela versão {0}."] = "folga is already here. It will be replaced with version {0}.";
            d["Vai pra Arquivos de Programas, com atalho no Menu Iniciar e na Área de Trabalho."] = "Goes to Program Files, with shortcuts in the Start menu and on the desktop.";
            d["Pra remover depois: Configurações → Apps → folga."] = "To remove it later: Settings → Apps → folga.";
            d["Atualizar"] = "Update";
            d["Instalando…"] = "Installing…";
            d["Não deu pra instalar: {0}"] = "Couldn't install: {0}";
            d["Tentar de novo"] = "Try again";
            d["Pronto."] = "Done.";
            d["O folga está instalado."] = "folga is installed.";
            d["Ele está no Menu Iniciar e na Área de Trabalho."] = "It's in the Start menu and on the desktop.";
            d["Abrir o folga"] = "Open folga";
            d["folga · instalador"] = "folga · installer";
            d["Limpa, otimiza e mostra o hardware do PC"] = "Cleans, tunes and shows your PC's hardware";
        }
    }
}
