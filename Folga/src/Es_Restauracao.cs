/*
 * Adds the Spanish strings for restore points to the caller's dictionary, keyed by the Portuguese
 * text. These cover the settings row, the checks on System Protection, the progress line before
 * "Optimize all", each way creation can fail or be skipped, and the choice to go on without a
 * point.
 */
using System.Collections.Generic;

namespace Folga {
    internal static class Es_Restauracao {
        public static void Add(Dictionary<string, string> d) {
            d["Ponto de restauração antes de otimizar"] = "Punto de restauración antes de optimizar";
            // The colon after {0} is part of both the key and the value, so the caller fills in
            // only what comes before it.
            d["A Proteção do Sistema está desligada no {0}:, então o Windows não cria pontos"] = "La Protección del sistema está desactivada en {0}:, así que Windows no crea puntos";
            d["Antes do Otimizar tudo dos Jogos · não deu pra ver se a proteção está ligada"] = "Antes de Optimizar todo en Juegos · no se pudo ver si la protección está activa";
            d["Antes do Otimizar tudo dos Jogos · o Windows cria no máximo um por dia"] = "Antes de Optimizar todo en Juegos · Windows crea como máximo uno por día";
            d["Ligue a Proteção do Sistema no {0}: pra usar pontos de restauração"] = "Activa la Protección del sistema en {0}: para usar puntos de restauración";
            d["Voltar o PC a um ponto anterior"] = "Volver la PC a un punto anterior";
            d["Abre a Restauração do Sistema do Windows, que mostra os pontos e desfaz tudo depois deles"] = "Abre Restaurar sistema de Windows, que muestra los puntos y deshace todo lo posterior a ellos";
            d["Não deu pra abrir a Restauração do Sistema"] = "No se pudo abrir Restaurar sistema";
            d["Antes, o folga cria um ponto de restauração do Windows. Cada uma dá pra desfazer aqui depois."] = "Antes, folga crea un punto de restauración de Windows. Cada cambio se puede deshacer aquí después.";
            d["Criando um ponto de restauração antes… pode levar um minuto."] = "Creando un punto de restauración antes… puede tardar un minuto.";
            d["Otimizar tudo (Jogos)"] = "Optimizar todo (Juegos)";
            d["Ponto de restauração criado antes das mudanças"] = "Punto de restauración creado antes de los cambios";
            d["Ponto de restauração simulado (modo de teste, nada foi criado)"] = "Punto de restauración simulado (modo de prueba, no se creó nada)";
            d["Sem ponto de restauração: a Proteção do Sistema está desligada no {0}:"] = "Sin punto de restauración: la Protección del sistema está desactivada en {0}:";
            // The {0} is a time phrase. The "today" and "yesterday" forms below are separate keys,
            // each with one slot after "às" / "a las".
            d["Sem ponto novo: o Windows cria um por dia e já tem um de {0}"] = "Sin punto nuevo: Windows crea uno por día y ya hay uno de {0}";
            // {0} stays next to "erro", so the number shows in parentheses in both languages.
            d["O Windows não criou o ponto de restauração (erro {0})"] = "Windows no creó el punto de restauración (error {0})";
            d["O Windows aceitou o pedido mas não criou o ponto de restauração"] = "Windows aceptó la solicitud pero no creó el punto de restauración";
            d["Não deu pra criar o ponto de restauração"] = "No se pudo crear el punto de restauración";
            d["hoje às {0}"] = "hoy a las {0}";
            d["ontem às {0}"] = "ayer a las {0}";
            // The next few entries are near-identical wordings, but each is its own key. Editing
            // one leaves the others unchanged.
            d["Nada foi mudado: o ponto de restauração não ficou pronto"] = "No se cambió nada: el punto de restauración no estuvo listo";
            d["O ponto de restauração não ficou pronto. Otimizar mesmo assim?"] = "El punto de restauración no está listo. ¿Optimizar de todos modos?";
            d["O ponto de restauração não ficou pronto: nada foi mudado"] = "El punto de restauración no estuvo listo: no se cambió nada";
            d["O ponto de restauração não ficou pronto: otimizei sem ele"] = "El punto de restauración no estuvo listo: optimicé sin él";
            d["Otimizado sem ponto de restauração: ele não ficou pronto a tempo"] = "Optimizado sin punto de restauración: no estuvo listo a tiempo";
            d["Se o Windows terminar o ponto depois, ele já vai ter as mudanças e não serve pra desfazer. Cada uma dá pra desfazer aqui."] = "Si Windows termina el punto después, ya tendrá los cambios y no servirá para deshacer. Cada uno se puede deshacer aquí.";
            // Lookup depends only on the key, so this removal prompt resolves no matter which Add
            // method registers it.
            d["O folga aberto ainda está terminando uma atualização ou limpeza. Interromper e remover mesmo assim?"] = "El folga abierto todavía está terminando una actualización o limpieza. ¿Interrumpir y quitar de todos modos?";
            d["O ponto de restauração não ficou pronto a tempo"] = "El punto de restauración no estuvo listo a tiempo";
        }
    }
}
