/*
 * Lists the programs set to start with Windows as switch rows and lets the user turn each one off
 * or on, with undo for one program or for the whole page. Open shows a waiting sentence, loads the
 * list through Startup.Load on a background thread and renders it. Toggle and UndoAll call
 * Startup.Set and keep changed, which holds each touched program's earlier state, in step with the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Folga
{
    /// <summary>
    /// The programs that open with Windows, one switch each. Turning one off only stops it from
    /// opening on its own; "Desfazer" puts every change made here back.
    /// </summary>
    internal sealed class StartupPage : Page
    {
        public override string Tab { get { return L.T("Inicialização"); } }

        private readonly RowList list = new RowList();
        private List<StartupItem> items = new List<StartupItem>();
        // O estado de antes de cada programa mexido aqui, pro Desfazer.
        private readonly Dictionary<StartupItem, bool> changed = new Dictionary<StartupItem, bool>();

        public StartupPage(MainForm host) : base(host)
        {
            Controls.Add(list);
            // The secondary button is the Desfazer button that Render shows.
            secondary.Click += (_, __) => UndoAll();
        }

        protected override void LayoutBody() { list.Bounds = ListArea(Theme.S(204)); }

        public override void Open()
        {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Vendo o que abre")) }, new[] { Run.Gray(L.T("junto com o Windows…")) } });
            lead.Set(L.T("Desligar aqui só impede de abrir sozinho."), Theme.Secondary, 15f);
            footer.Set("", Theme.Tertiary, 15f);
            Buttons(null, null);
            list.SetRows(new List<Row>());
            new Thread(delegate()
            {
                List<StartupItem> loaded = Startup.Load();
                // Reopening replaces items and clears changed, so earlier changes can no longer be
                // undone from here.
                Ui(delegate { items = loaded; changed.Clear(); Render(); });
            }) { IsBackground = true }.Start();
            Cascade(list);
        }

        private void Render()
        {
            int on = items.Count(i => i.Enabled);
            if (items.Count == 0)
                sentence.Set(new[] { new[] { Run.Black(L.T("Nada abre sozinho")) }, new[] { Run.Gray(L.T("junto com o Windows.")) } });
            else
                sentence.Set(new[] { new[] { Run.Gray(L.T("O Windows abre com")) },
                    new[] { Run.Black(L.F("{0} de {1}", on, items.Count)), Run.Gray(L.T(items.Count == 1 ? " programa" : " programas")) } });
            list.SetRows(items.Select(i => new Row
            {
                Kind = RowKind.Switch, Title = i.Name, On = i.Enabled, Tag = i,
                Detail = i.Command + (i.AllUsers ? L.T(" · todos os usuários") : ""),
                Icon = Icons.ForPath(i.Command),
                Clicked = Toggle,
            }).ToList());
            footer.Set(items.Count == 0 ? "" : L.T("Clique num programa pra ligar ou desligar.") + " " + L.T("Vale a partir da próxima vez que ligar o PC."), Theme.Tertiary, 15f);
            // Desfazer appears only while some program differs from its recorded state.
            Buttons(null, changed.Count > 0 ? L.T("Desfazer") : null);
        }

        private void Toggle(Row row)
        {
            var i = (StartupItem)row.Tag;
            bool before = i.Enabled;
            // A failed Set changes nothing and leaves changed as it was.
            if (!Startup.Set(i, !before)) { Host.Say(L.T("Não deu pra mudar a inicialização agora")); return; }
            // The first toggle records the earlier state, and toggling back to it drops the
            // record. So off, then on again, leaves changed empty.
            if (!changed.ContainsKey(i)) changed[i] = before;
            else if (changed[i] == i.Enabled) changed.Remove(i);
            Render();
            Host.Notify(L.F(before ? "{0} não abre mais com o Windows" : "{0} volta a abrir com o Windows", i.Name), delegate
            {
                // The undo in the notice drops the record only if the record still holds the state
                // being restored.
                if (Startup.Set(i, before)) { if (changed.ContainsKey(i) && changed[i] == before) changed.Remove(i); Render(); }
            });
        }

        private void UndoAll()
        {
            int n = 0;
            // Iterates a copy because entries are removed along the way; a program whose Set fails
            // stays in changed, which keeps Desfazer visible.
            foreach (var kv in changed.ToList())
                if (Startup.Set(kv.Key, kv.Value)) { changed.Remove(kv.Key); n++; }
            Render();
            if (n > 0) Host.Notify(L.P(n, "Inicialização voltou como estava ({0} programa)", "Inicialização voltou como estava ({0} programas)"));
        }
    }
}
