/*
 * Supplies the Spanish texts for the installer. L.Init has L.Load pick up this class by its Es_
 * prefix only when the language is es, after the English table. L.T then checks this table first,
 * falls back to English, and finally shows the Portuguese key.
 */
using System.Collections.Generic;

namespace Folga
{
    internal static class Es_Setup
    {
        public static void Add(Dictionary<string, string> d)
        {
            d["Instalar"] = "Instalar";
            d["Fechar"] = "Cerrar";
            d["Instalar o folga"] = "Instalar folga";
            // The trailing space is part of the key, so dropping it on the left side breaks the
            // match, and dropping it on the right loses the spacing in the output.
            d["Atualizar o "] = "Actualizar ";
            d["Instalar o "] = "Instalar ";
            d["neste PC"] = "en esta PC";
            d["Já tem um folga aqui. Ele vai ser trocado pela versão {0}."] =
                "Ya hay un folga aquí. Se reemplazará por la versión {0}.";
            d["Vai pra Arquivos de Programas, com atalho no Menu Iniciar e na Área de Trabalho."] =
                "Va a Archivos de programa, con acceso directo en el menú Inicio y en el Escritorio.";
            d["Pra remover depois: Configurações → Apps → folga."] = "Para quitarlo después: Configuración → Aplicaciones → folga.";
            d["Atualizar"] = "Actualizar";
            d["Instalando…"] = "Instalando…";
            // The {0} must survive in the translation, since L.F hands this text to string.Format
            // with the caller's arguments.
            d["Não deu pra instalar: {0}"] = "No se pudo instalar: {0}";
            d["Tentar de novo"] = "Intentar de nuevo";
            d["Pronto."] = "Listo.";
            d["O folga está instalado."] = "folga está instalado.";
            d["Ele está no Menu Iniciar e na Área de Trabalho."] = "Está en el menú Inicio y en el Escritorio.";
            d["Abrir o folga"] = "Abrir folga";
            d["folga · instalador"] = "folga · instalador";
            d["Limpa, otimiza e mostra o hardware do PC"] = "Limpia, optimiza y muestra el hardware de tu PC";
        }
    }
}
