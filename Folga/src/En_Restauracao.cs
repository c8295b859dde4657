/*
 * Adds English text for the restore point flow to a dictionary the caller passes in, with one
 * indexer assignment per Portuguese key. An existing entry with the same key is overwritten, and
 * no entry is ever removed.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>Inglês do ponto de restauração.</summary>
    internal static class En_Restauracao {
        /// <summary>
        /// d must be non-null. Every key here is distinct, so the order of the assignments does not
        /// change the result.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["Ponto de restauração antes de otimizar"] = "Restore point before optimizing";
            // The colon after {0} is literal text in both key and value, so the placeholder stays
            // directly before it.
            d["A Proteção do Sistema está desligada no {0}:, então o Windows não cria pontos"] = "System Protection is off on {0}:, so Windows can't create restore points";
            d["Antes do Otimizar tudo dos Jogos · não deu pra ver se a proteção está ligada"] = "Before Optimize all in Games · couldn't check whether protection is on";
            d["Antes do Otimizar tudo dos Jogos · o Windows cria no máximo um por dia"] = "Before Optimize all in Games · Windows makes at most one a day";
            d["Ligue a Proteção do Sistema no {0}: pra usar pontos de restauração"] = "Turn on System Protection for {0}: to use restore points";
            d["Voltar o PC a um ponto anterior"] = "Roll the PC back to an earlier point";
            d["Abre a Restauração do Sistema do Windows, que mostra os pontos e desfaz tudo depois deles"] = "Opens Windows System Restore, which lists the points and undoes everything after them";
            d["Não deu pra abrir a Restauração do Sistema"] = "Couldn't open System Restore";
            d["Antes, o folga cria um ponto de restauração do Windows. Cada uma dá pra desfazer aqui depois."] = "First, folga creates a Windows restore point. You can undo each one here later.";
            d["Criando um ponto de restauração antes… pode levar um minuto."] = "Creating a restore point first… this can take a minute.";
            d["Otimizar tudo (Jogos)"] = "Optimize all (Games)";
            d["Ponto de restauração criado antes das mudanças"] = "Restore point created before the changes";
            d["Ponto de restauração simulado (modo de teste, nada foi criado)"] = "Restore point simulated (test mode, nothing was created)";
            d["Sem ponto de restauração: a Proteção do Sistema está desligada no {0}:"] = "No restore point: System Protection is off on {0}:";
            d["Sem ponto novo: o Windows cria um por dia e já tem um de {0}"] = "No new restore point: Windows makes one a day and there's already one from {0}";
            // The error number fills {0}. With 5 the value reads Windows didn't create the restore
            // point (error 5).
            d["O Windows não criou o ponto de restauração (erro {0})"] = "Windows didn't create the restore point (error {0})";
            d["O Windows aceitou o pedido mas não criou o ponto de restauração"] = "Windows accepted the request but didn't create the restore point";
            d["Não deu pra criar o ponto de restauração"] = "Couldn't create the restore point";
            d["O ponto de restauração não ficou pronto a tempo"] = "The restore point wasn't ready in time";
            // The closing sentence of the next value repeats the undo note from the entry about
            // creating a point first. If one is reworded, reword the other to match.
            d["O ponto de restauração não ficou pronto. Otimizar mesmo assim?"] = "The restore point isn't ready. Optimize anyway?";
            d["Se o Windows terminar o ponto depois, ele já vai ter as mudanças e não serve pra desfazer. Cada uma dá pra desfazer aqui."] = "If Windows finishes the point later, it will already include the changes and won't undo them. You can undo each one here.";
            // This entry and the next three are two pairs of wordings, each pair giving the same
            // outcome. One leads with the cause and the other with the result, and each wording
            // needs its own key.
            d["O ponto de restauração não ficou pronto: otimizei sem ele"] = "The restore point wasn't ready: optimized without it";
            d["Otimizado sem ponto de restauração: ele não ficou pronto a tempo"] = "Optimized without a restore point: it wasn't ready in time";
            d["O ponto de restauração não ficou pronto: nada foi mudado"] = "The restore point wasn't ready: nothing was changed";
            d["Nada foi mudado: o ponto de restauração não ficou pronto"] = "Nothing was changed: the restore point wasn't ready";
            // The time of day fills {0}, so with 14:30 the value reads today at 14:30. These keys
            // differ from the shorter today and yesterday forms in the shell table, so both sets
            // exist.
            d["hoje às {0}"] = "today at {0}";
            d["ontem às {0}"] = "yesterday at {0}";
        }
    }
}
