/*
 * Shows one of three sections (notices, release notes, or questions and ideas) in a single
 * RowList, chosen by a segment control; the page is kept out of the tab bar. Render dispatches on
 * the section index, and each builder sets the heading sentence and lead, creates Row objects with
 * their callbacks and hands them to SetRows. Showing notices marks them seen in State; answering
 * or voting updates and saves State first, re-renders, and then posts to Api. Feed changes
 * re-render only while the page is visible, and Back returns to the page type set through BackTo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Folga {
    // Avisos, Novidades e Ideias em uma página.
    internal sealed class InboxPage : Page {
        public override string Tab { get { return L.T("Avisos"); } }
        public override bool InTabs { get { return false; } }

        /// <summary>
        /// The order of the segments is the section number Render uses: 0 is notices, 1 is news,
        /// and any other value is ideas.
        /// </summary>
        private readonly Segments seg = new Segments(new[] { L.T("Avisos"), L.T("Novidades"), L.T("Ideias") });
        private readonly RowList list = new RowList();
        private int section;
        /// <summary>
        /// Defaults to SummaryPage when no caller sets BackTo.
        /// </summary>
        private System.Type back = typeof(SummaryPage);

        /// <summary>
        /// Write-only. Setting it before Open picks the section that Render shows, and it also
        /// moves the segment highlight.
        /// </summary>
        public int Section { set { section = value; seg.Selected = value; } }
        /// <summary>
        /// A null value is ignored, so the previous target stays in place.
        /// </summary>
        public Type BackTo { set { if (value != null) back = value; } }

        public InboxPage(MainForm host) : base(host) {
            Controls.Add(seg);
            Controls.Add(list);
            seg.Changed += i => { section = i; Render(); };
            secondary.Click += delegate { Back(); };
            // The redraw goes through Ui. A hidden page skips it, because Open calls Render again
            // anyway.
            Feed.Changed += delegate { Ui(() => { if (Visible) Render(); }); };
        }

        /// <summary>
        /// Always returns true, so the caller treats the back action as handled.
        /// </summary>
        public override bool Back() { Host.Show(back); return true; }

        protected override void LayoutBody() {
            seg.Bounds = new Rectangle(Left0, Theme.S(204f), seg.NaturalWidth, seg.Height);
            list.Bounds = ListArea(Theme.S(254f));
        }

        public override void Open() {
            Buttons(null, L.T("Voltar"));
            footer.Set("", Theme.Tertiary);
            Render();
            Cascade(seg, list);
        }

        private void Render() {
            // Keeps the segment highlight in step with section, whether the value came from the
            // Section setter or from the segment event.
            seg.Selected = section;
            if (section == 0) Notices();
            else if (section == 1) News();
            else Ideas();
        }

        private void Notices() {
            var notices = Feed.Notices();
            // Counts notices not yet in State.Seen before this visit marks them. With three unseen
            // notices, L.P picks the plural form and the heading reads "3 novos"; with exactly one
            // it picks the singular.
            int news = notices.Count(n => !State.Seen.Contains(n.Id));
            sentence.Set(news > 0
                ? new[] { new[] { Run.Black(L.T("Avisos")) }, new[] { Run.Black(L.P(news, "{0} novo", "{0} novos")) } }
                : new[] { new[] { Run.Black(L.T("Avisos")) }, new[] { Run.Gray(L.T("nada novo por aqui")) } });
            lead.Set(L.T("Recados do folga: novidades, manutenção e dicas."), Theme.Secondary);
            var rows = notices.Select(n => new Row {
                Title = n.Title, Detail = n.Text,
                Kind = n.Url != null ? RowKind.Link : RowKind.Info,
                ActionText = string.IsNullOrEmpty(n.Action) ? L.T("Abrir") : n.Action,
                Right = State.Seen.Contains(n.Id) ? "" : L.T("Novo"), RightColor = Theme.Brand,
                Tag = n,
                Clicked = (Row r) => Host.OpenLink(((Notice)r.Tag).Url),
                Opened = (Row r) => Read(((Notice)r.Tag).Title, ((Notice)r.Tag).Text),
            }).ToList();
            // A pending update is inserted at index 0, so it sits above every notice. It has no
            // Tag because its callbacks use only Host and the row's own text.
            var pending = Host.PendingUpdate;
            if (pending != null) rows.Insert(0, new Row {
                Kind = RowKind.Action,
                Title = L.F("Versão {0} disponível", pending.Version),
                Detail = string.IsNullOrEmpty(pending.Notes) ? L.T("O folga fecha e abre de novo sozinho.") : pending.Notes,
                ActionText = L.T("Atualizar"), Right = L.T("Novo"), RightColor = Theme.Brand,
                Clicked = (Row r) => Host.AskUpdate(),
                Opened = (Row r) => Read(r.Title, r.Detail),
            });
            // When there are no notices and no update, a placeholder row without callbacks is
            // shown.
            if (rows.Count == 0) rows.Add(new Row {
                Title = L.T("Nenhum aviso por enquanto"),
                Detail = L.T("Quando tiver novidade, o sino ganha um ponto verde."),
            });
            list.SetRows(rows);
            // Notices are marked seen only after the rows are built, so their "Novo" labels still
            // appear on this rendering. Save and the bell refresh run only if Add reported at
            // least one new id, so re-rendering an already-read list writes nothing.
            bool changed = false;
            foreach (var n in notices) changed |= State.Seen.Add(n.Id);
            if (changed) { State.Save(); Host.RefreshBell(); }
        }

        private void News() {
            sentence.Set(new[] { new[] { Run.Black(L.T("Novidades")) }, new[] { Run.Gray(L.T("da versão ")), Run.Black("1.1.4") } });
            lead.Set(L.T("O que mudou em cada versão do folga."), Theme.Secondary);
            var rows = new List<Row>();
            // Each changelog item becomes its own row; a release with three items yields three
            // rows that share one version and date line.
            foreach (var release in Feed.Current.Changelog) {
                string when = release.Date;
                DateTime d;
                // The date is parsed with the invariant culture and re-shown as a short date in
                // the interface culture. If parsing fails the raw text is kept, and an empty date
                // adds no separator.
                if (DateTime.TryParse(release.Date, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out d)) when = d.ToString("d", L.Culture);
                foreach (string item in release.Items) rows.Add(new Row {
                    Title = item,
                    Detail = L.F("Versão {0}", release.Version) + (when.Length > 0 ? " · " + when : "") + (release.Version == Installer.Version ? L.T(" · a sua") : ""),
                    Opened = (Row r) => Read(r.Detail, r.Title),
                });
            }
            if (rows.Count == 0) rows.Add(new Row {
                Title = L.T("Ainda sem novidades por aqui"),
                Detail = L.T("Elas chegam junto com os avisos do noticias.example."),
            });
            list.SetRows(rows);
        }

        private void Ideas() {
            sentence.Set(new[] { new[] { Run.Black(L.T("Ajude a decidir")) }, new[] { Run.Gray(L.T("o que vem a seguir")) } });
            lead.Set(Config.Anonymous ? L.T("Seu voto vai sem nome. Dá pra desligar isso nos Ajustes.")
                : L.T("Respostas anônimas estão desligadas nos Ajustes."), Theme.Secondary);
            var rows = new List<Row>();
            var q = Feed.Current.Question;
            // The question is shown only while it is unanswered and has at least one option. After
            // Answer saves and re-renders, the whole block disappears.
            if (q != null && !State.Answered.Contains(q.Id) && q.Options.Count > 0) {
                rows.Add(new Row { Title = q.Text, Detail = L.T("Escolha uma opção"), Opened = (Row r) => Read(L.T("Ajude a decidir"), q.Text) });
                for (int i = 0; i < q.Options.Count; i++) {
                    rows.Add(new Row {
                        Kind = RowKind.Action,
                        Title = i < q.Labels.Count ? q.Labels[i] : q.Options[i],
                        ActionText = L.T("Escolher"), Tag = q.Options[i],
                        Clicked = (Row r) => Answer(q, (string)r.Tag),
                    });
                }
            }
            foreach (var idea in Feed.Current.Ideas) {
                // The button text and checkmark reflect only the locally stored vote.
                bool voted = State.Voted.Contains(idea.Id);
                rows.Add(new Row {
                    Kind = RowKind.Action, Title = idea.Title, Detail = idea.Text, Tag = idea,
                    ActionText = voted ? L.T("Votado") : L.T("Quero"), Right = voted ? "✓" : "",
                    RightColor = Theme.Brand,
                    Clicked = (Row r) => Vote((Idea)r.Tag),
                    Opened = (Row r) => Read(((Idea)r.Tag).Title, ((Idea)r.Tag).Text),
                });
            }
            rows.Add(new Row { Kind = RowKind.Action, Title = L.T("Mandar sugestão"),
                Detail = L.T("Ideia, crítica ou algo que deu errado"), ActionText = L.T("Escrever"),
                Clicked = (Row r) => Host.AskFeedback() });
            // This row appears only when the feed supplies a Discord value.
            if (Feed.Current.Discord != null) rows.Add(new Row { Kind = RowKind.Action, Title = L.T("Discord do folga"), Detail = L.T("Converse com quem usa e com quem faz"), ActionText = L.T("Entrar"), Clicked = (Row r) => Host.OpenLink("folga:discord") });
            list.SetRows(rows);
        }

        /// <summary>
        /// Empty text falls back to the title, so the reader never opens blank.
        /// </summary>
        private void Read(string title, string text) { Host.ShowText(title, string.IsNullOrEmpty(text) ? title : text); }

        private void Answer(Question q, string option) {
            // The answer is saved and the page re-rendered before posting, so the question
            // disappears at once and stays answered whatever the post returns; the message shown
            // reflects the ok flag.
            State.Answered.Add(q.Id); State.Save(); Render();
            Api.Post("answer", new Dictionary<string, string> { { "question", q.Id }, { "option", option } },
                ok => Ui(() => Host.Say(ok ? L.T("Valeu! Resposta enviada.") : L.T("Não deu pra enviar agora, mas ficou anotado."), null, null)));
        }

        private void Vote(Idea idea) {
            // Works as a toggle: a second click removes the vote and posts on=false. The post
            // passes no callback, so its result is not reported, and the local state keeps the
            // change either way.
            bool on = !State.Voted.Contains(idea.Id);
            if (on) State.Voted.Add(idea.Id); else State.Voted.Remove(idea.Id);
            State.Save(); Render();
            Api.Post("vote", new Dictionary<string, string> { { "feature", idea.Id }, { "on", on ? "true" : "false" } }, null);
        }
    }
}
