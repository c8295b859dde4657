/*
 * Fills a dictionary the caller passes in with English text for the ranking screens, keyed by the
 * exact Portuguese string shown in the interface. Add only writes entries through the indexer.
 * Calling it again, or after another table that uses one of the same keys, replaces the earlier
 * value instead of throwing.
 */
using System.Collections.Generic;

namespace Folga {
    /// <summary>Inglês do ranking.</summary>
    internal static class En_Ranking {
        /// <summary>
        /// d must not be null, since every statement indexes into it. Nothing is read or removed,
        /// so entries already in d under other keys are left as they are.
        /// </summary>
        public static void Add(Dictionary<string, string> d) {
            d["Ranking"] = "Ranking";
            d["Geral"] = "Overall";
            d["Iguais ao seu"] = "Same as yours";
            d["Mais frio"] = "Coolest";
            d["Todos"] = "Everyone";
            d["Só amigos"] = "Friends only";
            d["fora do ranking por agora."] = "out of the ranking for now.";
            d["Fazer o teste"] = "Run the test";
            d["Entrar no ranking"] = "Join the ranking";
            d["Adicionar amigo"] = "Add friend";
            d["Seu código de amigo: {0}"] = "Your friend code: {0}";
            // This key and the earlier Fazer o teste are two different Portuguese forms with the
            // same English value. Each needs its own entry because the lookup goes by key.
            d["Faça o teste"] = "Run the test";
            d["pra entrar no ranking."] = "to join the ranking.";
            d["O teste dá uma nota pro processador, a memória, o disco e a placa de vídeo."] = "The test scores the processor, memory, disk and graphics card.";
            d["o ranking agora."] = "the ranking right now.";
            d["Confira a internet e tente de novo."] = "Check your internet and try again.";
            // From here to the plural counts, the entries are pieces of one sentence. The trailing
            // spaces in keys and values are part of the text and keep the joined pieces apart as
            // separate words.
            d["Seu PC está no "] = "Your PC is in the ";
            // With 5 as the argument the value reads top 5%. The percent sign is literal and sits
            // outside the placeholder.
            d["top {0}%"] = "top {0}%";
            d["entre "] = "among ";
            // Singular and plural are separate keys, so both forms need an entry. With 1 the
            // singular gives 1 identical PC, and with 40 the plural gives 40 identical PCs.
            d["{0} igual"] = "{0} identical PC";
            d["{0} iguais"] = "{0} identical PCs";
            d["{0} PC"] = "{0} PC";
            d["{0} PCs"] = "{0} PCs";
            d["Nota "] = "Score ";
            d["fora do ranking."] = "outside the ranking.";
            d["Entre no ranking pra ver sua posição contra PCs iguais ao seu."] = "Join the ranking to see where you stand against PCs like yours.";
            d["lendo sua posição…"] = "reading your position…";
            d["Nota {0}"] = "Score {0}";
            // The Portuguese ordinal mark after {0} becomes a leading # in English. With 3 and 120
            // the value reads #3 of 120 overall, and both placeholders keep their order.
            d["{0}º de {1} no geral"] = "#{0} of {1} overall";
            d["Nenhum amigo ainda"] = "No friends yet";
            // The {0} placeholder stays in mid-sentence, so the code lands at the same spot the
            // key puts it.
            d["Mande seu código {0} e adicione o de quem também usa o folga"] = "Send your code {0} and add the code of anyone else using folga";
            d["Adicione o código de quem também usa o folga"] = "Add the code of anyone else using folga";
            d["Carregando…"] = "Loading…";
            d["Ninguém nesta lista ainda"] = "Nobody on this list yet";
            // The leading space and the dot belong to the text, as in the key, so it reads
            // correctly after whatever comes before it.
            d[" · você"] = " · you";
            d["Nota"] = "Score";
            d["Temperatura no teste"] = "Temperature in the test";
            d["Clock da GPU no teste"] = "GPU clock in the test";
            d["Clock da CPU no teste"] = "CPU clock in the test";
            d["País"] = "Country";
            d["Teste"] = "Test";
            d["Melhor nota {0}"] = "Best score {0}";
            d["em análise."] = "under review.";
            d["Bem acima do comum pra essas peças. Entra no ranking depois de conferida."] = "Well above the usual for these parts. It joins the ranking once it's checked.";
            d["Esta nota ficou em análise. No ranking vale a anterior."] = "This score is under review. The ranking keeps your previous one.";
            d["Seu PC é o "] = "Your PC is ";
            d["{0}º de {1}"] = "#{0} of {1}";
            d["entre PCs iguais."] = "among identical PCs.";
            d["no geral."] = "overall.";
            d["{0}º lugar"] = "#{0}";
            d["Muitos envios agora. Tenta de novo daqui a pouco."] = "Too many submissions right now. Try again in a bit.";
            d["O ranking não aceitou este resultado. Rode o teste de novo."] = "The ranking didn't accept this result. Run the test again.";
            // The 6 in the value matches the count in the key. Both sentences must keep describing
            // the same rule.
            d["Cole o código de 6 letras e números que aparece no ranking do seu amigo. Um código da lista, escrito de novo, sai dela."] = "Paste the 6-character code shown in your friend's ranking. Typing a code already on the list removes it.";
            d["Pronto"] = "Done";
            d["Entrar no ranking?"] = "Join the ranking?";
            d["Seu PC aparece como {0}."] = "Your PC shows up as {0}.";
            d["Seu PC aparece com um apelido sorteado, tipo {0}."] = "Your PC shows up with a random nickname, like {0}.";
            d["A chave fica nos Ajustes."] = "The switch is in Settings.";
            d["Participar"] = "Join";
            d["Peças"] = "Parts";
            d["Temperaturas"] = "Temperatures";
            d["CPU {0} °C"] = "CPU {0} °C";
            d["GPU {0} °C"] = "GPU {0} °C";
            d["CPU {0} MHz"] = "CPU {0} MHz";
            d["GPU {0} MHz"] = "GPU {0} MHz";
            d["do teste de desempenho"] = "from the performance test";
            d["processador, placa de vídeo e RAM"] = "processor, graphics card and RAM";
            d["Temperaturas e clock"] = "Temperatures and clock";
            d["os do teste"] = "the ones from the test";
            d["a sigla, pela conexão"] = "the code, from your connection";
            d["Apagar do ranking?"] = "Remove from the ranking?";
            d["Some a sua nota, o apelido e o código de amigo. A chave do ranking desliga junto."] = "Your score, nickname and friend code go away. The ranking switch turns off too.";
            d["Não deu pra apagar agora. Confira a internet e tente de novo."] = "Couldn't remove it right now. Check your internet and try again.";
            d["Seus resultados saíram do ranking"] = "Your results left the ranking";
            d["Participar do ranking"] = "Join the ranking";
            d["Nota, peças, temperaturas e clock do teste, com um apelido e o país"] = "Score, parts, temperatures and clock from the test, with a nickname and the country";
            d["Apagar meus resultados do ranking"] = "Remove my results from the ranking";
            d["Tira a nota, o apelido e o código de amigo do folga.dev"] = "Takes the score, nickname and friend code off pcapp.example";
            d["Ranking do folga"] = "folga ranking";
            // The score placeholder stays at the start, so the score leads the line as it does in
            // the key.
            d["Nota {0} · sua posição entre PCs iguais ao seu"] = "Score {0} · your position among PCs like yours";
            d["Sua nota contra PCs iguais ao seu, depois do teste de desempenho"] = "Your score against PCs like yours, after the performance test";
        }
    }
}
