/*
 * Fills the caller's dictionary with Spanish text for the update screens, keyed by the Portuguese
 * source text. Writes go through the indexer, so this table replaces any earlier value under the
 * same key, and a later table can replace these.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>
    /// Espanhol do Atualizações, da busca de atualização e da atualização do folga em si.
    /// A chave é o mesmo português que está literal no fonte; só o valor é traduzido.
    /// </summary>
    internal static class Es_Atualizacoes {
        /// <summary>
        /// d must be non-null. Only the keys listed here change.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            // These two keys are one message split into halves. Each half is translated on its
            // own, and the halves still read correctly in order.
            d["Sem resposta"] = "Sin respuesta";
            d["do winget agora"] = "de winget por ahora";
            d["Não deu pra falar com o winget agora. Confira a internet e tente de novo."] = "No se pudo conectar con winget ahora. Revisa tu internet e inténtalo de nuevo.";
            d["Procurar de novo"] = "Buscar de nuevo";
            d["Tentar de novo"] = "Intentar de nuevo";
            // This clause has no capital letter or final period because it is written to follow
            // other text, so the value keeps the same lowercase form.
            d["o winget cortou o nome, atualize pelo próprio app"] = "winget cortó el nombre, actualízalo desde la propia app";
            d["O app parece estar aberto. Feche ele e tente de novo."] = "La app parece estar abierta. Ciérrala e inténtalo de nuevo.";
            d["Outra instalação está rodando. Espere ela terminar e tente de novo."] = "Hay otra instalación en curso. Espera a que termine e inténtalo de nuevo.";
            d["Não deu pra baixar. Confira a internet e tente de novo."] = "No se pudo descargar. Revisa tu internet e inténtalo de nuevo.";
            d["Falta espaço no disco pra instalar."] = "No hay espacio suficiente en el disco para instalar.";
            d["Reinicie o PC e tente de novo."] = "Reinicia la PC e inténtalo de nuevo.";
            d["A instalação foi cancelada."] = "Se canceló la instalación.";
            d["Uma política do Windows bloqueou a instalação."] = "Una política de Windows bloqueó la instalación.";
            d["O arquivo baixado não bateu com o esperado. Tente mais tarde."] = "El archivo descargado no coincide con lo esperado. Inténtalo más tarde.";
            d["Esse app não atualiza pelo winget. Use o atualizador dele."] = "Esta app no se actualiza con winget. Usa su propio actualizador.";
            d["Demorou demais ou o winget não abriu. Tente de novo."] = "Tardó demasiado o winget no abrió. Inténtalo de nuevo.";
            // The exit code fills {0}. With 1 the value reads winget devolvió el código 1.
            d["O winget devolveu o código {0}."] = "winget devolvió el código {0}.";
            // This key starts in lowercase and has no final period, unlike the capitalized
            // sentence a few entries below with the same meaning. Each form is its own key.
            d["esta cópia não é a instalada; baixe a versão nova pelo instalador em folga.dev"] = "esta copia no es la instalada; descarga la versión nueva con el instalador en pcapp.example";
            d["não deu pra gravar a versão nova"] = "no se pudo guardar la versión nueva";
            d["não deu pra trocar o exe"] = "no se pudo reemplazar el exe";
            d["o download parou de andar; confira a internet e tente de novo"] = "la descarga se detuvo; revisa tu internet e inténtalo de nuevo";
            d["o download não terminou"] = "la descarga no terminó";
            d["Não deu pra procurar agora. Confira a internet e tente de novo."] = "No se pudo buscar ahora. Revisa tu internet e inténtalo de nuevo.";
            d["Esta cópia não é a instalada. Baixe a versão nova em folga.dev."] = "Esta copia no es la instalada. Descarga la versión nueva en pcapp.example.";
            // {0} sits after the colon, so whatever text fills it comes right after No se pudo
            // actualizar:.
            d["Não deu pra atualizar: {0}"] = "No se pudo actualizar: {0}";
        }
    }
}
