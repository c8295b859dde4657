/*
 * Shows where this machine's benchmark result stands in an online ranking, and lets the user join,
 * retry, add friends or leave. Open picks the local result, resets the list, may schedule the
 * consent prompt, and calls SubmitAndLoad. SubmitAndLoad either sends the result or asks for the
 * current position, hands the reply to Took, and then calls LoadBoard, which fetches the chosen
 * board; every step ends in Render, which rebuilds buttons, headline, lead and rows from the
 * shared fields bench, me, shown, problem and loading. Async replies come back through Ui and are
 * dropped when the gen or boardGen counter has moved since the request, so Close or a newer
 * request silences older callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Folga
{
    // O ranking por hardware: a participação, as listas e os amigos.
    internal sealed class RankingPage : Page
    {
        // "" no normal; no play, uma das Variants, para as telas aparecerem
        // preenchidas sem depender de site nem de internet.
        public string Variant;
        public override string Tab { get { return L.T("Ranking"); } }
        public override bool InTabs { get { return false; } }

        /// <summary>
        /// Index order matters: LoadBoard and Rows treat 0 as general, 1 as same hardware, 2 as
        /// coldest and 3 as clock.
        /// </summary>
        private readonly Segments boards = new Segments(new[] { L.T("Geral"), L.T("Iguais ao seu"),
            L.T("Mais frio"), L.T("Clock") });
        /// <summary>
        /// Index 1 means friends only; LoadBoard, Rows, PrimaryText and Primary all test Selected
        /// == 1.
        /// </summary>
        private readonly Segments scope = new Segments(new[] { L.T("Todos"), L.T("Só amigos") });
        private readonly RowList list = new RowList();

        /// <summary>
        /// The setter turns null back into HardwarePage, so Back always has a page to show.
        /// </summary>
        private Type back = typeof(HardwarePage);
        // De onde se chega (a aba que abrir o ranking), para o Voltar cair lá.
        public Type BackTo { get { return back; } set { back = value ?? typeof(HardwarePage); } }

        /// <summary>
        /// True while the host has a screenshot path; Persist then skips saving, and Open only
        /// prompts for consent in the share variant.
        /// </summary>
        private bool Shot { get { return Host.ShotPath != null; } }

        private BenchLocal bench;
        /// <summary>
        /// Last successful reply from the ranking; null until one arrives, and cleared on Open
        /// whenever sharing is not on.
        /// </summary>
        private RankReply me;
        private RankBoard shown;
        /// <summary>
        /// Null means no problem; Render and PrimaryText read these three values.
        /// </summary>
        private string problem; // offline|refused|limit
        private bool loading;
        /// <summary>
        /// gen guards submit and position replies, boardGen guards board replies; each callback
        /// captures the value it started with and ignores its result once the counter has changed.
        /// </summary>
        private int gen, boardGen;

        public RankingPage(MainForm host) : base(host)
        {
            Controls.Add(boards);
            Controls.Add(scope);
            Controls.Add(list);
            // The handler stores the new index itself before reloading. A scope change also
            // redraws the buttons, because the primary label depends on the scope.
            boards.Changed += delegate(int i) { boards.Selected = i; LoadBoard(); };
            scope.Changed += delegate(int i) { scope.Selected = i; Buttons(PrimaryText(), L.T("Voltar")); LoadBoard(); };
            secondary.Click += delegate { Back(); };
            primary.Click += delegate { Primary(); };
        }

        public override bool Back()
        {
            // Returns true after navigating, reporting the back action as handled.
            Host.Show(back);
            return true;
        }

        protected override void LayoutBody()
        {
            // Both segment groups share one row: boards aligned left, scope aligned right against
            // the content width, and the list placed below. Lift moves everything up by the same
            // amount.
            int y = Theme.S(214) - Lift;
            boards.Bounds = new Rectangle(Left0, y, boards.NaturalWidth, boards.Height);
            scope.Bounds = new Rectangle(Left0 + ContentWidth - scope.NaturalWidth, y,
                scope.NaturalWidth, scope.Height);
            list.Bounds = ListArea(Theme.S(268) - Lift, false);
        }

        public override void Open()
        {
            // Bumping gen here makes any reply still in flight from an earlier visit fall through
            // its my != gen check.
            gen++;
            problem = null;
            // Each variant only presets selections; the remaining controls keep whatever index
            // they last had.
            if (Variant == "friends") scope.Selected = 1;
            if (Variant == "clock") boards.Selected = 3;
            if (Variant == "frio") boards.Selected = 2;
            // "empty" forces no result. In Fake mode the sample is used. Otherwise the saved
            // result is loaded, and the sample is used only when nothing was loaded and
            // FOLGA_FAKE_BENCH equals "1".
            bench = Variant == "empty" ? null
                : (RankingApi.Fake ? BenchLocal.Sample()
                   : (BenchLocal.Load() ?? (Environment.GetEnvironmentVariable("FOLGA_FAKE_BENCH") == "1"
                        ? BenchLocal.Sample() : null)));
            // No ranking de mentira a conta já vem participando e com amigos — é
            // o que dá pra mostrar de verdade, sem depender de site. O caminho
            // até participar fica acessível pelas telas de teste isoladas.
            if (RankingApi.Fake && Variant != "share")
            {
                Config.RankingNick = "Capivara Gelada #4821";
                Config.RankingCode = "K7M2QX";
                if (Config.RankingFriends.Count == 0) Config.RankingFriends.AddRange(new[] { "P4HT9W", "ZQ83NA" });
            }
            // Only the share variant leaves consent undecided (null), so the prompt below still
            // fires; every other Fake run counts as already sharing.
            if (RankingApi.Fake) Config.RankingShare = Variant == "share" ? (bool?)null : true;
            // Without consent, an earlier reply must not keep a position on screen.
            if (!Config.RankingShare.GetValueOrDefault()) me = null;

            // The board and scope pickers are pointless without a result, so they are hidden.
            boards.Visible = scope.Visible = bench != null;
            list.SetRows(new List<Row>()); // a lista é do resultado — de outro, não aparece

            // With no result there is nothing to send or rank, so Render shows the invitation to
            // run the test and the method stops here.
            if (bench == null)
            {
                Render();
                Cascade(list);
                return;
            }

            Render();
            Cascade(boards, list);

            // Only a null choice prompts; an explicit false from a decline never asks again. The
            // delay lets the page appear first, and the Current check skips the prompt if the user
            // has already left.
            if (Config.RankingShare == null && (!Shot || Variant == "share"))
                Host.Later(Shot ? 300 : 500, delegate
                {
                    if (Host.Current == this) AskShare(Host, bench, delegate(bool ok) { if (ok) Join(); });
                });

            // This runs even without consent; SubmitAndLoad then only loads the board.
            SubmitAndLoad();
        }

        public override void Close()
        {
            // Leaving the page invalidates both kinds of pending reply.
            gen++;
            boardGen++;
        }

        // Envia o resultado (uma vez por teste) e lê a posição junto da resposta;
        // sem envio, só pede a posição. O nick/código espelham o que o aparelho
        // usa para se reconhecer nas listas.
        private void SubmitAndLoad()
        {
            // Captured so the callback can tell whether Open, Join or a retry started a newer
            // round.
            int my = gen;
            loading = true;
            if (Config.RankingShare.GetValueOrDefault())
            {
                // Sends only when the stamp saved after the last send differs from this result's
                // At, so one test is sent once. Example: RankingSent equal to bench.At leads to
                // RankingApi.Me instead of Submit.
                bool send = Config.RankingSent != bench.At || RankingApi.Fake;
                // Declared first and assigned after, so the delegate can pass itself to Submit
                // when it has to resend.
                Action<RankReply> got = null;
                got = delegate(RankReply r)
                {
                    Ui(delegate
                    {
                        if (my != gen) return;
                        // Sem envio, um 404 diz que o site não tem a nota
                        // deste teste: reenvia na hora.
                        if (!send && r != null && r.Status == 404)
                        {
                            send = true;
                            RankingApi.Submit(bench, got);
                            return;
                        }
                        // The board is read after Took has stored me, so Rows can add the user's
                        // own line.
                        Took(r, send);
                        LoadBoard();
                    });
                };
                if (send) RankingApi.Submit(bench, got); else RankingApi.Me(got);
            }
            else
                LoadBoard();
        }

        /// <summary>
        /// Sorts a reply into state: null or status 0 means offline; Ok stores the reply and
        /// identity; 404 clears the sent stamp; 429 and 400 set limit or refused; anything else
        /// counts as offline.
        /// </summary>
        private void Took(RankReply r, bool sent)
        {
            if (r == null || r.Status == 0) { problem = "offline"; return; }
            if (r.Ok)
            {
                me = r;
                // Empty fields from the server never overwrite a nick or code already saved.
                if (r.Nick.Length > 0) Config.RankingNick = r.Nick;
                if (r.Friend.Length > 0) Config.RankingCode = r.Friend;
                // Only an actual send stamps the result; a Me reply leaves the stamp alone.
                if (sent) Config.RankingSent = bench.At;
                Persist();
                // Nota suspeita não entra em ranking nenhum até conferida, e a
                // página continua mostrando a posição da melhor aceita até
                // então. Um envio pendente é deste teste, carimba como enviado
                // para não repetir, e avisa que o que entra é o resultado
                // anterior — não o que acabou de fazer, que fica em análise.
                if (sent && r.Pending && r.Best > 0)
                    Host.Say(L.T("Esta nota ficou em análise. No ranking vale a anterior."));
                return;
            }
            if (r.Status == 404)
            {
                // A conta do código salvo não existe mais no site (o banco
                // foi renovado, por exemplo): sai de novo no próximo toque.
                Config.RankingSent = "";
                Persist();
                return;
            }
            // Besides the message, problem feeds the refused/limit branch of Render.
            if (r.Status == 429) { problem = "limit"; Host.Say(L.T("Muitos envios agora. Tenta de novo daqui a pouco.")); return; }
            if (r.Status == 400) { problem = "refused"; Host.Say(L.T("O ranking não aceitou este resultado. Rode o teste de novo.")); return; }
            // Any other status counts as offline, which turns the primary button into a retry.
            problem = "offline";
        }

        private void Persist()
        {
            // Screenshot and Fake runs change Config only in memory and never save it.
            if (!Shot && !RankingApi.Fake) Config.Save();
        }

        // O quadro conforme o tema, o recorte e os amigos.
        private void LoadBoard()
        {
            if (bench == null) return;
            // Pre-incremented so this request's number is the newest; any earlier board reply is
            // then stale.
            int my = ++boardGen;
            loading = true;
            // shown is not cleared, so a board already shown stays on screen while the new one
            // loads; the loading row appears only when there is no board yet.
            Render();
            bool friends = scope.Selected == 1;
            // With no friends there is nothing to ask for: shown becomes null and loading becomes
            // false, so Rows shows the no-friends hint instead of the loading row.
            if (friends && Config.RankingFriends.Count == 0)
            {
                loading = false;
                shown = null;
                Render();
                return;
            }
            // Indices 0 and 1 both read "geral"; index 1 differs only by the hardware filters
            // below.
            string kind = boards.Selected == 2 ? "frio" : boards.Selected == 3 ? ClockBoard : "geral";
            bool same = boards.Selected == 1;
            // Example: on "Iguais ao seu" both the CPU and GPU names are sent; on "frio" only the
            // GPU; on clock, whichever part the ClockBoard kind names.
            string cpu = same || kind == "clock-cpu" ? bench.Cpu : null;
            string gpu = same || kind == "frio" || kind == "clock-gpu" ? bench.GpuName : null;
            List<string> only = null;
            // Entre os amigos entra também o próprio código.
            if (friends)
            {
                // Copied so adding the user's own code never changes the saved friends list.
                only = new List<string>(Config.RankingFriends);
                if (Config.RankingCode.Length > 0) only.Add(Config.RankingCode);
            }
            RankingApi.Board(kind, cpu, gpu, null, only, 50, delegate(RankBoard b)
            {
                Ui(delegate
                {
                    // A newer LoadBoard or a Close makes this reply stale.
                    if (my != boardGen) return;
                    loading = false;
                    shown = b;
                    // A missing board sets offline only when no other problem is recorded; a board
                    // that arrives clears offline but keeps refused or limit.
                    if (b == null && problem == null) problem = "offline";
                    else if (b != null && problem == "offline") problem = null;
                    Render();
                });
            });
        }

        private string ClockBoard
        {
            // Sem placa de vídeo o clock da GPU não se aplica: cai para o da
            // CPU, o único dos dois que o resultado traz.
            get { return bench == null || bench.GpuMaxMhz == null ? "clock-cpu" : "clock-gpu"; }
        }

        /// <summary>
        /// Called after consent. Bumping gen drops replies begun while sharing was off, and
        /// SubmitAndLoad then takes the sharing path.
        /// </summary>
        private void Join()
        {
            Config.RankingShare = true;
            Persist();
            gen++;
            SubmitAndLoad();
        }

        /// <summary>
        /// Checked in the same order as Primary so the label always matches the action. Null when
        /// sharing is on, nothing failed and the scope is all.
        /// </summary>
        private string PrimaryText()
        {
            if (bench == null) return L.T("Fazer o teste");
            if (problem == "offline") return L.T("Tentar de novo");
            if (!Config.RankingShare.GetValueOrDefault()) return L.T("Entrar no ranking");
            return scope.Selected == 1 ? L.T("Adicionar amigo") : null;
        }
        private void Primary()
        {
            if (bench == null)
            {
                // Records this page as the origin before opening the test page.
                BenchPage.From = typeof(RankingPage);
                Host.Show(typeof(BenchPage));
                return;
            }
            if (problem == "offline")
            {
                // Retry: drop older replies and the offline mark, then repeat the whole
                // send-and-load round.
                gen++;
                problem = null;
                SubmitAndLoad();
                return;
            }
            if (!Config.RankingShare.GetValueOrDefault())
            {
                AskShare(Host, bench, delegate(bool ok) { if (ok) Join(); });
                return;
            }
            if (scope.Selected == 1) AskFriend();
        }

        /// <summary>
        /// The headline follows a fixed priority: no result, offline with no board, first score
        /// under review, position among same hardware (at least 2 there), global position, refused
        /// or limit, not sharing, and finally waiting.
        /// </summary>
        private void Render()
        {
            Buttons(PrimaryText(), L.T("Voltar"));
            footer.Set(bench != null && Config.RankingCode.Length > 0
                ? L.F("Seu código de amigo: {0}", Config.RankingCode) : "",
                Theme.Tertiary, 15);
            if (bench == null)
            {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Faça o teste")) },
                    new[] { Run.Black(L.T("pra entrar no ranking.")) } });
                lead.Set(L.T("O teste dá uma nota pro processador, a memória, o disco e a placa de vídeo."),
                    Theme.Secondary, 15);
                list.SetRows(new List<Row>());
                return;
            }

            // Positions are used only while InRanking holds, so a score under review never shows a
            // rank.
            RankPos sp = InRanking ? me.Rank.Same : null;
            RankPos gp = InRanking ? me.Rank.Global : null;
            // If a board was read earlier the offline case is skipped, and the last known position
            // stays.
            if (problem == "offline" && shown == null)
            {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Não deu pra ler")) },
                    new[] { Run.Black(L.T("o ranking agora.")) } });
                lead.Set(L.T("Confira a internet e tente de novo."), Theme.Secondary, 15);
            }
            else if (me != null && me.Pending && me.Best <= 0)
            {
                // Primeira nota vinda nesse formato suspeito: o aparelho
                // declara e aguarda antes de expor. A conversa não muda — é
                // intervalo de uma conferência, não acusação.
                sentence.Set(new[] { new[] { Run.Gray(L.T("Nota ")),
                        Run.Black(bench.Total.ToString("N0", L.Culture)) },
                    new[] { Run.Gray(L.T("em análise.")) } });
                lead.Set(L.T("Bem acima do comum pra essas peças. Entra no ranking depois de conferida."),
                    Theme.Secondary, 15);
            }
            else if (sp != null && sp.Has && sp.Total >= 2)
            {
                // At most 50 shows a percentage, otherwise an ordinal. Example: Top 12 of 340
                // reads "top 12%" among 340 equals; Top 70 reads "Nº de 340".
                if (sp.Top <= 50)
                    sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC está no ")), Run.Black(L.F("top {0}%", sp.Top)) },
                        new[] { Run.Gray(L.T("entre ")), Run.Black(L.F(sp.Total == 1 ? "{0} igual" : "{0} iguais",
                            sp.Total.ToString("N0", L.Culture))), Run.Gray(".") } });
                else
                    sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC é o ")),
                        Run.Black(L.F("{0}º de {1}", sp.Pos.ToString("N0", L.Culture), sp.Total.ToString("N0", L.Culture))) },
                    new[] { Run.Gray(L.T("entre PCs iguais.")) } });
                lead.Set(Lead(), Theme.Secondary, 15);
            }
            else if (gp != null && gp.Has)
            {
                // A lone machine (Total 1) also gets the percentage form, not "1º de 1".
                if (gp.Top <= 50 || gp.Total < 2)
                    sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC está no ")), Run.Black(L.F("top {0}%", gp.Top)) },
                        new[] { Run.Gray(L.T("entre ")), Run.Black(L.F(gp.Total == 1 ? "{0} PC" : "{0} PCs",
                            gp.Total.ToString("N0", L.Culture))), Run.Gray(".") } });
                else
                    sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC é o ")),
                        Run.Black(L.F("{0}º de {1}", gp.Pos.ToString("N0", L.Culture), gp.Total.ToString("N0", L.Culture))) },
                    new[] { Run.Gray(L.T("no geral.")) } });
                lead.Set(Lead(), Theme.Secondary, 15);
            }
            else if (Config.RankingShare == true && (problem == "refused" || problem == "limit"))
            {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Nota ")), Run.Black(bench.Total.ToString("N0", L.Culture)) },
                    new[] { Run.Gray(L.T("fora do ranking por agora.")) } });
                lead.Set(problem == "limit" ? L.T("Muitos envios agora. Tenta de novo daqui a pouco.")
                    : L.T("O ranking não aceitou este resultado. Rode o teste de novo."), Theme.Secondary, 15);
            }
            else if (!Config.RankingShare.GetValueOrDefault())
            {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Nota ")), Run.Black(bench.Total.ToString("N0", L.Culture)) },
                    new[] { Run.Gray(L.T("fora do ranking.")) } });
                lead.Set(L.T("Entre no ranking pra ver sua posição contra PCs iguais ao seu."), Theme.Secondary, 15);
            }
            else
            {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Nota ")), Run.Black(bench.Total.ToString("N0", L.Culture)) },
                    new[] { Run.Gray(L.T("lendo sua posição…")) } });
                lead.Set(Lead(), Theme.Secondary, 15);
            }
            // Every path except no-result ends by rebuilding the rows from the current state.
            list.SetRows(Rows());
        }

        // A posição mostrada vale a nota aceita: enquanto um envio suspeito
        // ainda é conferido, a conta volta ao resultado anterior.
        private bool InRanking { get { return me != null && (!me.Pending || me.Best > 0); } }
        /// <summary>
        /// The best accepted score from the server when positive, else the local total. Example:
        /// Best 9200 against Total 8800 makes Lead say "Melhor nota".
        /// </summary>
        private int Score { get { return me == null || me.Best <= 0 ? bench.Total : me.Best; } }

        /// <summary>
        /// Builds the lead line from score, nick and global position, joined with " · "; the nick
        /// and position are added only when present.
        /// </summary>
        private string Lead()
        {
            var p = new List<string> { L.F(Score > bench.Total ? "Melhor nota {0}" : "Nota {0}",
                Score.ToString("N0", L.Culture)) };
            if (Config.RankingNick.Length > 0) p.Add(Config.RankingNick);
            if (InRanking && me.Rank.Global.Has)
                p.Add(L.F("{0}º de {1} no geral", me.Rank.Global.Pos.ToString("N0", L.Culture),
                    me.Rank.Global.Total.ToString("N0", L.Culture)));
            return string.Join(" · ", p.ToArray());
        }

        /// <summary>
        /// Checks run in order: no-friends hint, then loading or empty while there is no board,
        /// then the board entries plus the user's own line if it is missing.
        /// </summary>
        private List<Row> Rows()
        {
            var rows = new List<Row>();
            bool friends = scope.Selected == 1;
            if (friends && Config.RankingFriends.Count == 0)
            {
                string mine = Config.RankingCode.Length > 0
                    ? L.F("Mande seu código {0} e adicione o de quem também usa o folga", Config.RankingCode)
                    : L.T("Adicione o código de quem também usa o folga");
                rows.Add(new Row { Title = L.T("Nenhum amigo ainda"), Detail = mine });
                return rows;
            }
            if (shown == null)
            {
                if (loading) rows.Add(new Row { Title = L.T("Carregando…") });
                return rows;
            }
            // An empty board name falls back to "geral", so Value shows the score.
            string board = shown.Name.Length > 0 ? shown.Name : "geral";
            bool inTop = false;
            foreach (var e in shown.Items)
            {
                // The user's own line is matched by nick; an empty nick never matches.
                bool mine = Config.RankingNick.Length > 0 && e.Nick == Config.RankingNick;
                if (mine) inTop = true;
                rows.Add(Entry(e, board, mine));
            }
            // Sem estar no recorte, mas com a própria posição: soma a linha no
            // lugar certo — a conta vale mesmo fora do top-50 que o site traz.
            if (!inTop && InRanking && !friends && Config.RankingShare == true)
            {
                // Only the general and same-hardware boards have a matching RankPos in the reply;
                // the cold and clock boards never get an added line.
                RankPos mp = boards.Selected == 0 ? me.Rank.Global
                    : boards.Selected == 1 ? me.Rank.Same : (RankPos)null;
                if (mp != null && mp.Has)
                    rows.Add(Entry(new RankEntry { Pos = mp.Pos, Nick = Config.RankingNick,
                        Cpu = bench.Cpu, Gpu = bench.GpuName, Score = Score, Value = Score }, board, true));
            }
            // Reached when the board came back with no entries and no line for the user was added.
            if (rows.Count == 0) rows.Add(new Row { Title = L.T("Ninguém nesta lista ainda") });
            return rows;
        }

        private Row Entry(RankEntry e, string board, bool mine)
        {
            var parts = new List<string>();
            if (e.Cpu.Length > 0) parts.Add(e.Cpu);
            if (e.Gpu.Length > 0) parts.Add(e.Gpu);
            if (e.Country.Length > 0) parts.Add(e.Country);
            // Positions 1 to 3 are the podium: first gets the brand colours, second and third the
            // soft ones, the rest no badge colour.
            bool pod = e.Pos >= 1 && e.Pos <= 3;
            var row = new Row
            {
                Title = e.Nick + (mine ? L.T(" · você") : ""),
                Detail = string.Join(" · ", parts.ToArray()),
                Right = Value(e, board),
                RightColor = pod || mine ? Theme.Ink : Theme.Secondary,
                Badge = e.Pos.ToString("N0", L.Culture),
                BadgeBack = e.Pos == 1 ? Theme.Brand : (pod ? Theme.BrandSoft : Color.Empty),
                BadgeInk = e.Pos == 1 ? Theme.OnPrimary : (pod ? Theme.Ink : Color.Empty),
                Highlight = mine,
                Tag = e,
            };
            // Opening a row shows the entry's details with the same board name, so the extra
            // detail matches the list.
            row.Opened = delegate(Row x) { ShowEntry(e, board); };
            return row;
        }

        private static string Value(RankEntry e, string board)
        {
            // "frio" shows Value in °C, both clock boards show it in MHz, and any other board
            // shows Score.
            if (board == "frio") return e.Value.ToString("N0", L.Culture) + " °C";
            if (board == "clock-gpu" || board == "clock-cpu") return e.Value.ToString("N0", L.Culture) + " MHz";
            return e.Score.ToString("N0", L.Culture);
        }

        private void ShowEntry(RankEntry e, string board)
        {
            var rows = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(L.T("Nota"), e.Score.ToString("N0", L.Culture)),
                new KeyValuePair<string, string>(L.T("Processador"), e.Cpu),
                new KeyValuePair<string, string>(L.T("Placa de vídeo"), e.Gpu),
            };
            // At most one board-specific row is added; the general boards add none.
            if (board == "frio") rows.Add(new KeyValuePair<string, string>(L.T("Temperatura no teste"), Value(e, board)));
            else if (board == "clock-gpu") rows.Add(new KeyValuePair<string, string>(L.T("Clock da GPU no teste"), Value(e, board)));
            else if (board == "clock-cpu") rows.Add(new KeyValuePair<string, string>(L.T("Clock da CPU no teste"), Value(e, board)));
            if (e.Country.Length > 0) rows.Add(new KeyValuePair<string, string>(L.T("País"), e.Country));
            DateTime when;
            // The date row appears only when At parses.
            if (Json.TryDate(e.At, false, out when)) rows.Add(new KeyValuePair<string, string>(L.T("Teste"), SessionsPage.When(when)));
            Host.AskConfirm(e.Nick, L.F("{0}º lugar", e.Pos.ToString("N0", L.Culture)), rows, null, L.T("Fechar"),
                new Action(delegate { }), false);
        }

        private void AskFriend()
        {
            // The dialog starts with the saved friend codes listed.
            var pre = Config.RankingFriends.Select(c => new KeyValuePair<string, string>(c, "")).ToList();
            Host.AskText(L.T("Adicionar amigo"),
                L.T("Cole o código de 6 letras e números que aparece no ranking do seu amigo. Um código da lista, escrito de novo, sai dela."),
                pre, L.T("Pronto"), delegate(string text)
                {
                // Returns false when no code can be read from the text and true once the codes are
                // applied, after saving and reloading the board.
                var codes = RankingApi.Codes(text);
                if (codes.Count == 0) return false;
                foreach (string c in codes)
                {
                    // The user's own code is skipped. Each other code toggles: present ones leave,
                    // new ones join while there are fewer than 50. Example: friends [A, B] and
                    // input "B C" give [A, C].
                    if (c == Config.RankingCode) continue;
                    if (Config.RankingFriends.Contains(c)) Config.RankingFriends.Remove(c);
                    else if (Config.RankingFriends.Count < 50) Config.RankingFriends.Add(c);
                }
                Persist();
                LoadBoard();
                return true;
                });
        }

        // --- Consentimento ---------------------------------------------------
        public static void AskShare(MainForm host, BenchLocal b, Action<bool> answered)
        {
            // Lists what joining would share: the result's real values when there is one,
            // otherwise general descriptions.
            var rows = new List<KeyValuePair<string, string>>();
            if (b != null)
            {
                rows.Add(new KeyValuePair<string, string>(L.T("Nota"), b.Total.ToString("N0", L.Culture)));
                var parts = new List<string>();
                if (b.Cpu.Length > 0) parts.Add(b.Cpu);
                if (b.GpuName.Length > 0) parts.Add(b.GpuName);
                rows.Add(new KeyValuePair<string, string>(L.T("Peças"), string.Join(" · ", parts.ToArray())));
                // Memory appears only with a positive size; the speed is appended only when known,
                // and numbers use L.Culture.
                if (b.RamGb > 0) rows.Add(new KeyValuePair<string, string>(L.T("Memória"),
                    b.RamGb + " GB" + (b.RamMhz > 0 ? " · " + b.RamMhz.ToString("N0", L.Culture) + " MHz" : "")));
                var temps = new List<string>();
                // Temperatures are rounded to whole degrees before formatting.
                if (b.CpuTempC != null) temps.Add(L.F("CPU {0} °C", Math.Round(b.CpuTempC.Value).ToString("N0", L.Culture)));
                if (b.GpuTempC != null) temps.Add(L.F("GPU {0} °C", Math.Round(b.GpuTempC.Value).ToString("N0", L.Culture)));
                if (temps.Count > 0) rows.Add(new KeyValuePair<string, string>(L.T("Temperaturas"), string.Join(" · ", temps.ToArray())));
                var clk = new List<string>();
                if (b.CpuMaxMhz > 0) clk.Add(L.F("CPU {0} MHz", b.CpuMaxMhz.ToString("N0", L.Culture)));
                if (b.GpuMaxMhz != null) clk.Add(L.F("GPU {0} MHz", b.GpuMaxMhz.Value.ToString("N0", L.Culture)));
                if (clk.Count > 0) rows.Add(new KeyValuePair<string, string>(L.T("Clock"), string.Join(" · ", clk.ToArray())));
            }
            else
            {
                rows.Add(new KeyValuePair<string, string>(L.T("Nota"), L.T("do teste de desempenho")));
                rows.Add(new KeyValuePair<string, string>(L.T("Peças"), L.T("processador, placa de vídeo e RAM")));
                rows.Add(new KeyValuePair<string, string>(L.T("Temperaturas e clock"), L.T("os do teste")));
            }
            rows.Add(new KeyValuePair<string, string>(L.T("País"), L.T("a sigla, pela conexão")));
            string who = Config.RankingNick.Length > 0
                ? L.F("Seu PC aparece como {0}.", Config.RankingNick)
                : L.F("Seu PC aparece com um apelido sorteado, tipo {0}.", "Capivara Gelada #4821");
            // Screenshot and Fake runs record the decline only in memory.
            bool shot = host.ShotPath != null || RankingApi.Fake;
            // Accepting changes no Config here; the caller's Join stores consent. Declining stores
            // false, so Open's prompt, which needs null, never fires again.
            host.AskConfirm(L.T("Entrar no ranking?"), who + " " + L.T("A chave fica nos Ajustes."), rows,
                null, L.T("Participar"), delegate
                {
                    answered(true);
                }, delegate
                {
                    Config.RankingShare = false;
                    if (!shot) Config.Save();
                    answered(false);
                });
        }

        /// <summary>
        /// After confirmation asks the server to forget this machine. On failure it says so and
        /// leaves Config as it was; on success it turns sharing off, clears the sent stamp, code
        /// and nick, saves outside screenshot and Fake runs, and calls done if given.
        /// </summary>
        public static void AskForget(MainForm host, Action done)
        {
            host.AskConfirm(L.T("Apagar do ranking?"),
                L.T("Some a sua nota, o apelido e o código de amigo. A chave do ranking desliga junto."),
                new List<KeyValuePair<string, string>>(), null, L.T("Apagar"), delegate
                {
                    RankingApi.Forget(delegate(bool ok)
                    {
                        host.Ui(delegate
                        {
                            if (!ok)
                            {
                                host.Say(L.T("Não deu pra apagar agora. Confira a internet e tente de novo."));
                                return;
                            }
                            Config.RankingShare = false;
                            Config.RankingSent = Config.RankingCode = Config.RankingNick = "";
                            if (host.ShotPath == null && !RankingApi.Fake) Config.Save();
                            host.Say(L.T("Seus resultados saíram do ranking"));
                            if (done != null) done();
                        });
                    });
                }, true);
        }

        // As telas isoladas do play.
        public static readonly string[] Variants = { "share", "friends", "empty", "clock", "frio" };
    }
}
