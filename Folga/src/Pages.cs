/*
 * Defines two pages built on Page. AboutPage shows a version sentence and a list of link rows,
 * with the QR tile beside the list when the column is wide enough; its back button returns to
 * SettingsPage. AppsPage checks for app updates through Winget on a background thread, shows one
 * of three outcomes (tool missing, no answer, a list of apps), and updates the chosen apps one by
 * one on another thread. The flags checking, updating, noWinget and failed decide what Render
 * shows and what the primary button does. Those flags and each app's Status are changed only on
 * the UI thread, the worker threads going through Ui, with Render called after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Folga
{
    internal sealed class AboutPage : Page
    {
        public override string Tab { get { return L.T("Sobre"); } }
        public override bool InTabs { get { return false; } }

        private readonly RowList list = new RowList();
        private readonly QrView qr = new QrView();

        public AboutPage(MainForm host) : base(host)
        {
            Controls.Add(list);
            Controls.Add(qr);
            // The secondary button is the page's back button.
            secondary.Click += (_, __) => Back();
        }

        /// <summary>
        /// Returning true tells the caller that the back action was handled here.
        /// </summary>
        public override bool Back() { Host.Show(typeof(SettingsPage)); return true; }

        protected override void LayoutBody()
        {
            int t = Theme.S(204);
            int side = Theme.S(176);
            var area = ListArea(t);
            // Below S(620) of content width the QR tile is hidden and the list takes the whole
            // area. Otherwise the tile sits flush right, S(4) below the list top, and the list
            // gives up the tile's width plus an S(40) gap.
            bool wide = ContentWidth >= Theme.S(620);
            qr.Visible = wide;
            if (wide)
            {
                qr.Bounds = new System.Drawing.Rectangle(Left0 + ContentWidth - side,
                    t + Theme.S(4), side, side + Theme.S(30));
                area.Width -= side + Theme.S(40);
            }
            list.Bounds = area;
        }

        public override void Open()
        {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Este é o")) },
                                 new[] { Run.Black("folga 1.1.4") } });
            lead.Set(L.T("Feito no Brasil."), Theme.Secondary, 15f);
            footer.Set("", Theme.Tertiary, 15f);
            Buttons(null, L.T("Voltar"));

            // The site and privacy rows pick the English path when L.Code is "en"; the other rows
            // go through Host.OpenLink with folga: links.
            var rows = new List<Row>
            {
                new Row { Kind = RowKind.Action, Title = L.T("Site do folga"),
                          Detail = "product.example", ActionText = L.T("Abrir"),
                          Clicked = _ => Open(L.Code == "en" ? "https://product.example/en" : "https://product.example") },
                new Row { Kind = RowKind.Action, Title = L.T("Novidades"),
                          Detail = L.T("O que mudou em cada versão"), ActionText = L.T("Ver"),
                          Clicked = _ => Host.OpenLink("folga:news") },
                new Row { Kind = RowKind.Action, Title = L.T("Mandar ideia ou problema"),
                          Detail = L.T("Vai direto pra quem faz o folga"), ActionText = L.T("Escrever"),
                          Clicked = _ => Host.OpenLink("folga:feedback") },
                new Row { Kind = RowKind.Action, Title = L.T("Privacidade"),
                          Detail = L.T("O que o folga envia e o que nunca sai do PC"), ActionText = L.T("Abrir"),
                          Clicked = _ => Open(L.Code == "en" ? "https://product.example/en/privacy" : "https://product.example/privacidade") },
            };
            // The Discord row is inserted third, and only when the current feed gives a Discord
            // value.
            if (Feed.Current.Discord != null)
                rows.Insert(2, new Row { Kind = RowKind.Action,
                    Title = L.T("Discord do folga"), Detail = L.T("Converse com quem usa e com quem faz"),
                    ActionText = L.T("Entrar"), Clicked = _ => Host.OpenLink("folga:discord") });
            list.SetRows(rows);
            LayoutBody();
            // The QR tile is passed even when hidden; Reveal only resets its animation state.
            Cascade(list, qr);
        }

        private static void Open(string url)
        {
            // A failure to open the link is swallowed, so the click does nothing.
            try { System.Diagnostics.Process.Start(url); } catch { }
        }
    }

    // Four states on one surface: idle, checking, running, result. Keeping
    // them together means the user never wonders which click belongs to
    // which action by hopping between pages.
    internal sealed class AppsPage : Page
    {
        public override string Tab { get { return L.T("Apps"); } }
        /// <summary>
        /// True only while updates run; a check in progress does not count.
        /// </summary>
        public override bool Working { get { return updating; } }

        private readonly RowList list = new RowList();
        /// <summary>
        /// Null until the first check finishes; Open uses that to decide whether to start one.
        /// </summary>
        private List<AppUpdate> apps;
        private bool checking;
        private bool updating;
        private bool noWinget;
        private bool failed;

        public AppsPage(MainForm host) : base(host)
        {
            Controls.Add(list);
            primary.Click += (_, __) =>
            {
                // What the primary button does depends on state: with the tool missing it opens
                // the Store page, after a failed check it checks again, and otherwise it asks to
                // update everything.
                if (noWinget) { try { System.Diagnostics.Process.Start("ms-windows-store://pdp/?productid=9NBLGGH4NNS1"); } catch { } return; }
                if (failed) { Check(); return; }
                AskAll();
            };
            secondary.Click += (_, __) => Check();
        }

        protected override void LayoutBody()
        {
            list.Bounds = ListArea(Theme.S(204));
        }

        public override void Open()
        {
            Cascade(list);
            // Results that already exist are rendered again; with none, a check starts unless one
            // is already running, and that check renders when it ends.
            if (apps == null || checking) { if (!checking) Check(); return; }
            Render();
        }

        private void Check()
        {
            // Checking is refused during another check or while updates run.
            if (checking || updating) return;
            checking = true;
            sentence.Set(new Run[][] { new Run[] { Run.Gray(L.T("Procurando versões")) },
                                       new Run[] { Run.Gray(L.T("novas dos seus apps…")) } });
            lead.Set(L.T("Pelo winget, o instalador oficial de apps da Microsoft. Leva alguns segundos."),
                Theme.Secondary, 15f);
            footer.Set("", Theme.Tertiary, 15f);
            Buttons(null, null);
            list.SetRows(new List<Row>());

            new System.Threading.Thread(() =>
            {
                bool has = Winget.Available();
                // A null from Updates means no answer. The UI callback turns that into failed with
                // an empty list, while a missing tool leaves both found and failed empty or false.
                var found = has ? Winget.Updates() : new List<AppUpdate>();
                if (found != null) foreach (var a in found) a.Icon = Icons.ForApp(a.Name);
                Ui(() =>
                {
                    checking = false;
                    noWinget = !has; failed = found == null;
                    apps = found ?? new List<AppUpdate>();
                    Render();
                });
            }) { IsBackground = true }.Start();
        }

        private void Render()
        {
            if (noWinget)
            {
                sentence.Set(new Run[][] { new Run[] { Run.Gray(L.T("Falta o ")), Run.Black("winget") },
                                           new Run[] { Run.Gray(L.T("neste PC")) } });
                lead.Set(L.T("É o instalador de apps da Microsoft. Vem no Windows 11 e dá pra instalar no 10 pela Store."),
                    Theme.Secondary, 15f);
                list.SetRows(new List<Row>());
                footer.Set(L.T("Depois de instalar, volte aqui e clique em Procurar de novo."), Theme.Tertiary, 15f);
                Buttons(L.T("Abrir na Microsoft Store"), L.T("Procurar de novo"));
                return;
            }
            if (failed)
            {
                sentence.Set(new Run[][] { new Run[] { Run.Black(L.T("Sem resposta")) },
                                           new Run[] { Run.Gray(L.T("do winget agora")) } });
                lead.Set(L.T("Não deu pra falar com o winget agora. Confira a internet e tente de novo."),
                    Theme.Secondary, 15f);
                list.SetRows(new List<Row>());
                footer.Set("", Theme.Tertiary, 15f);
                Buttons(L.T("Procurar de novo"), null);
                return;
            }

            // Status moves through "" (idle), "Na fila", "Atualizando…", "Atualizado" and "Não
            // deu"; every status other than "Atualizado" counts as pending.
            int pending = apps.Count(a => a.Status != "Atualizado");
            if (pending == 0)
                sentence.Set(new[] { new[] { Run.Black(L.T("Tudo atualizado.")) },
                                    new[] { Run.Gray(L.T("Nenhum app com versão nova.")) } });
            else
                sentence.Set(new[] { new[] { Run.Black(L.P(pending, "{0} app tem", "{0} apps têm")) },
                                    new[] { Run.Gray(L.T("versão nova")) } });
            lead.Set(updating
                    ? L.T("Atualizando um de cada vez. Alguns apps fecham sozinhos durante a atualização.")
                    : L.T("Atualizações instaladas pelo winget, sem abrir nenhum instalador."),
                Theme.Secondary, 15f);

            var rows = apps.Select(a => new Row
            {
                Kind = !updating && !a.Truncated && (a.Status.Length == 0 || a.Status == "Não deu") ? RowKind.Action : RowKind.Text,
                Icon = a.Icon, Title = a.Name,
                Detail = a.Current + " → " + a.Available + " · " + (a.Truncated ? L.T("o winget cortou o nome, atualize pelo próprio app") : a.Status == "Não deu" ? Winget.Hint(a.Code) : a.Id),
                ActionText = a.Status == "Não deu" ? L.T("Tentar de novo") : L.T("Atualizar"),
                Right = L.T(a.Status),
                RightColor = a.Status == "Atualizado" ? Theme.Brand : a.Status == "Não deu" ? Theme.Danger : Theme.Tertiary,
                Tag = a,
                Clicked = r => Start(new List<AppUpdate> { (AppUpdate)r.Tag }),
            }).ToList();
            list.SetRows(rows);

            footer.Set(updating
                    ? L.T("Pode continuar usando o PC enquanto atualiza.")
                    : L.T("Os apps vêm da mesma fonte que o próprio winget usa."),
                Theme.Tertiary, 15f);
            // "Atualizar tudo" shows only when idle and at least one app can be updated; no button
            // shows while updating.
            bool any = !updating && Updatable().Count > 0;
            Buttons(any ? L.T("Atualizar tudo") : null, updating ? null : L.T("Procurar de novo"));
        }

        private List<AppUpdate> Updatable()
        {
            // Leaves out apps already updated and apps whose names Winget truncated, which can
            // only be updated from the app itself.
            return apps.Where(a => a.Status != "Atualizado" && !a.Truncated).ToList();
        }

        private void AskAll()
        {
            var todo = Updatable();
            if (todo.Count == 0) return;
            // The confirmation lists at most 8 apps; with 11 to update it shows 8 lines plus "e
            // mais 3".
            var lines = todo.Select(a => new KeyValuePair<string, string>(
                a.Name, a.Current + " → " + a.Available)).Take(8).ToList();
            if (todo.Count > 8)
                lines.Add(new KeyValuePair<string, string>(L.F("e mais {0}", todo.Count - 8), ""));
            Host.AskConfirm(L.P(todo.Count, "Atualizar {0} app?", "Atualizar {0} apps?"),
                L.T("Um de cada vez, em segundo plano."), lines,
                L.T("Apps abertos podem fechar durante a atualização."),
                L.T("Atualizar"), () => Start(todo), true);
        }

        // One app at a time, on a background thread.
        private void Start(List<AppUpdate> todo)
        {
            // Only one run at a time; a second request is dropped.
            if (updating) return;
            updating = true;
            // Marking all as queued and rendering at once makes their rows non-clickable before
            // the thread starts.
            foreach (var a in todo) a.Status = "Na fila";
            Render();

            new System.Threading.Thread(() =>
            {
                int ok = 0;
                foreach (var a in todo)
                {
                    // a, code and done are new on each pass through the loop, so each posted
                    // callback updates its own app.
                    Ui(() => { a.Status = "Atualizando…"; Render(); });
                    int code = Winget.Upgrade(a);
                    // Only exit code 0 counts as success; any other code is stored for the hint
                    // text.
                    bool done = code == 0;
                    if (done) ok++;
                    Ui(() =>
                    {
                        a.Code = code; a.Status = done ? "Atualizado" : "Não deu";
                        if (done) History.Add(L.F("{0} atualizado pra {1}", a.Name, a.Available));
                        Render();
                    });
                }
                Ui(() =>
                {
                    updating = false;
                    // Any app still marked as queued goes back to idle so its row becomes
                    // clickable again.
                    foreach (var q in apps.Where(x => x.Status == "Na fila")) q.Status = "";
                    Render();
                    // Full success shows "App atualizado" for one app or the count for several;
                    // otherwise it shows the partial count, for example "2 de 3 atualizados".
                    Host.Say(ok == todo.Count
                            ? ok == 1 ? L.T("App atualizado") : L.F("{0} apps atualizados", ok)
                            : L.F("{0} de {1} atualizados. Os outros dá pra tentar de novo.", ok, todo.Count),
                        null, null);
                });
            }) { IsBackground = true }.Start();
        }
    }
}
