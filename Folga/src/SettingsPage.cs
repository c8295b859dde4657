/*
 * Shows the app's settings: two segmented pickers for theme and language, and a scrolling list of
 * switch and action rows. Each control flips a Config value, saves it and asks the host form to
 * apply the change. Render rebuilds every row from the current state, so it runs on open and after
 * changes that touch more than one row. A manual update check runs on a background thread and
 * posts its result back to the UI thread. Back returns to whichever page BackTo last named.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    sealed class SettingsPage : Page {
        public override string Tab { get { return L.T("Ajustes"); } }
        public override bool InTabs { get { return false; } }

        /// <summary>
        /// The order here must match the segment labels built below, because the selected segment
        /// index is used directly as an index into these arrays.
        /// </summary>
        static readonly string[] Modes = new string[] { "system", "light", "dark" };
        static readonly string[] Languages = new string[] { "system", "pt", "en", "es" };

        private readonly Segments theme = new Segments(L.T("Seguir o Windows"), L.T("Claro"), L.T("Escuro"));
        private readonly Segments language = new Segments(L.T("Automático"), "Português", "English", "Español");
        private readonly RowList list = new RowList();

        /// <summary>
        /// True while a background update check is running. Render reads it to keep the
        /// "Procurando…" label, and CheckNow uses it to ignore repeated clicks.
        /// </summary>
        private bool checking;
        /// <summary>
        /// Page to return to. Assigning null through BackTo resets it to SummaryPage.
        /// </summary>
        private Type back = typeof(SummaryPage);

        public SettingsPage(MainForm host) : base(host) {
            Controls.Add(theme);
            Controls.Add(language);
            // Returns early when the picked language is already stored, so reselecting it does not
            // save or re-apply the language. The theme handler below has no such check and saves
            // and applies on every Changed event.
            language.Changed += delegate(int i) {
                if (Config.Language == Languages[i]) return;
                Config.Language = Languages[i];
                Config.Save();
                Host.ApplyLanguage();
            };
            Controls.Add(list);

            theme.Changed += delegate(int i) {
                Config.ThemeMode = Modes[i];
                Config.Save();
                Host.ApplyTheme(Config.WantsDark);
            };
            // The secondary button is the one labelled "Voltar" in Open.
            secondary.Click += delegate { Back(); };
        }

        public Type BackTo { set { back = value ?? typeof(SummaryPage); } }

        public override bool Back() { Host.Show(back); return true; }

        protected override void LayoutBody() {
            // Offsets are scaled by Theme.S and shifted up by Lift. The theme picker sits at the
            // left content edge, and the language picker is right-aligned to the content width.
            int top = Theme.S(214) - Lift;
            theme.Bounds = new Rectangle(Left0, top, theme.NaturalWidth, theme.Height);
            language.Bounds = new Rectangle(Left0 + ContentWidth - language.NaturalWidth, top, language.NaturalWidth, language.Height);
            Rectangle area = ListArea(Theme.S(268) - Lift, false);
            float step = Theme.F(54);
            // Trims the list so its last row is not a thin sliver. For example, with step 54 and
            // height 500: extra = 500 % 54 = 14, which is below 18, and 500 > 108, so height drops
            // by (int)(14 + 27) = 41, giving 459.
            float extra = area.Height % step;
            if (extra < step / 3 && area.Height > step * 2) area.Height -= (int)(extra + step / 2);
            list.Bounds = area;
        }

        public override void Open() {
            sentence.Set(new Run[][] {
                new Run[] { Run.Black(L.T("Ajustes")) },
                new Run[] { Run.Gray(L.T("do folga ")), Run.Black("1.1.4") }
            });
            lead.Set(L.T("Tema e idioma"), Theme.Tertiary, 13f);
            // IndexOf returns -1 for a stored value that is missing or unknown, and Math.Max turns
            // that into index 0, the "system" entry.
            language.Selected = Math.Max(0, Array.IndexOf(Languages, Config.Language));
            theme.Selected = Math.Max(0, Array.IndexOf(Modes, Config.ThemeMode));
            footer.Set("", Theme.Tertiary, 15f);
            Buttons(null, L.T("Voltar"));
            // Rows must exist before Cascade runs on the list.
            Render();
            Cascade(theme, list);
        }

        /// <summary>
        /// Simple toggles update r.On in place. Handlers that change several settings at once call
        /// Render instead, so every row's On and Detail reflect Config again.
        /// </summary>
        private void Render() {
            List<Row> rows = new List<Row> {
                new Row { Kind = RowKind.Switch, Title = L.T("Animações"), Detail = L.T("Transições, barras deslizando e números contando"), On = Config.Animations, Clicked = delegate(Row r) {
                    Config.Animations = !Config.Animations; Config.Save();
                    // Motion is enabled only when both the app setting and the system animation
                    // setting allow it.
                    Theme.Motion = Config.Animations && Program.SystemAnimations(); r.On = Config.Animations;
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Ícone na bandeja"), Detail = L.T("Fechar a janela deixa o folga rodando, pra sessão de jogo e alertas"), On = Config.Tray, Clicked = delegate(Row r) { SetTray(!Config.Tray); } },
                new Row { Kind = RowKind.Switch, Title = L.T("Abrir com o Windows"), Detail = L.T("Já na bandeja, sem pedir permissão a cada vez que liga o PC"), On = Config.StartWithWindows, Clicked = delegate(Row r) {
                    bool on = !Config.StartWithWindows;
                    // Start with Windows implies the tray icon, so turning it on also turns the
                    // tray on. SetTray enforces the reverse when the tray is turned off. Config is
                    // changed only after AutoStart.Set succeeds.
                    if (on && !AutoStart.Installed) { Host.Say(L.T("Instale o folga pra abrir com o Windows"), null, null); return; }
                    if (!AutoStart.Set(on)) { Host.Say(L.T("Não deu pra mudar a inicialização agora"), null, null); return; }
                    Config.StartWithWindows = on;
                    if (on && !Config.Tray) { Config.Tray = true; Host.ApplyTray(); }
                    Config.Save(); Render();
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Alertas de disco e memória"), Detail = L.T("Avisa pela bandeja quando o disco ou a RAM chegam no limite"), On = Config.Alerts, Clicked = delegate(Row r) {
                    Config.Alerts = !Config.Alerts; Config.Save(); Host.ApplyTray(); r.On = Config.Alerts;
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Procurar atualizações"), Detail = L.T("Confere de tempos em tempos e avisa quando sai versão nova"), On = Config.AutoUpdate, Clicked = delegate(Row r) {
                    Config.AutoUpdate = !Config.AutoUpdate; Config.Save(); r.On = Config.AutoUpdate;
                } },
                new Row { Kind = RowKind.Action, Title = L.T("Procurar atualização agora"), Detail = L.F("Você está na versão {0}", "1.1.4"), ActionText = checking ? L.T("Procurando…") : L.T("Procurar"), Clicked = new Action<Row>(CheckNow) },
                new Row { Kind = RowKind.Switch, Title = L.T("Limpeza automática toda semana"), Detail = L.T("No domingo, com o PC parado e na tomada: só temporários e caches velhos"), On = AutoClean.IsOn(), Clicked = delegate(Row r) {
                    // This state lives in AutoClean rather than Config, so the new value comes
                    // from the row itself and nothing is saved to Config.
                    bool on = !r.On;
                    if (on && !Installer.Installed) { Host.Say(L.T("Instale o folga pra ligar a limpeza automática"), null, null); return; }
                    if (!AutoClean.Set(on)) { Host.Say(L.T("Não deu pra mudar a limpeza automática agora"), null, null); return; }
                    r.On = on;
                } },
                RestoreRow(),
                new Row { Kind = RowKind.Action, Title = L.T("Voltar o PC a um ponto anterior"), Detail = L.T("Abre a Restauração do Sistema do Windows, que mostra os pontos e desfaz tudo depois deles"), ActionText = L.T("Abrir"), Clicked = delegate(Row r) {
                    if (!Restore.OpenRestore()) Host.Say(L.T("Não deu pra abrir a Restauração do Sistema"), null, null);
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Enviar respostas anônimas"), Detail = L.T("Votos e respostas vão sem nome, só com um código aleatório deste PC"), On = Config.Anonymous, Clicked = delegate(Row r) {
                    Config.Anonymous = !Config.Anonymous; Config.Save(); r.On = Config.Anonymous;
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Enviar diagnóstico anônimo"), Detail = L.T("Erros, travadas, telas abertas e o modelo do PC, pra corrigir o que dá problema"), On = Config.Diagnostics, Clicked = delegate(Row r) {
                    Config.Diagnostics = !Config.Diagnostics; Config.Save(); r.On = Config.Diagnostics;
                } },
                new Row { Kind = RowKind.Switch, Title = L.T("Participar do ranking"), Detail = L.T("Nota, peças, temperaturas e clock do teste, com um apelido e o país"), On = Config.RankingShare == true, Clicked = delegate(Row r) {
                    // RankingShare is nullable, so both null and false count as off. Turning it on
                    // goes through the AskShare dialog with the locally stored benchmark, and the
                    // list is rebuilt whether the user agrees or not.
                    if (Config.RankingShare == true) {
                        Config.RankingShare = false; Config.Save(); r.On = false;
                    } else {
                        RankingPage.AskShare(Host, BenchLocal.Load(), delegate(bool ok) {
                            if (ok) { Config.RankingShare = true; Config.Save(); }
                            Render();
                        });
                    }
                } },
                new Row { Kind = RowKind.Action, Title = L.T("Apagar meus resultados do ranking"), Detail = L.T("Tira a nota, o apelido e o código de amigo do ranking.example"), ActionText = L.T("Apagar"), Clicked = delegate(Row r) { RankingPage.AskForget(Host, Render); } },
                new Row { Kind = RowKind.Action, Title = L.T("Histórico de mudanças"), Detail = L.T("Tudo o que o folga já alterou no PC"), ActionText = L.T("Ver"), Clicked = delegate(Row r) { Host.ShowHistory(); } },
                new Row { Kind = RowKind.Action, Title = L.T("Pasta de dados"), Detail = L.T("Ajustes, histórico e estatísticas ficam aqui"), ActionText = L.T("Abrir"), Clicked = delegate(Row r) {
                    // The folder is created first so Explorer always opens an existing path. The
                    // path is quoted to handle spaces, and any exception is swallowed.
                    try { Directory.CreateDirectory(Config.Folder); Process.Start("explorer.exe", "\"" + Config.Folder + "\""); } catch { }
                } },
                new Row { Kind = RowKind.Action, Title = L.T("Sobre o folga"), Detail = L.F("Versão {0}, site, quem faz e privacidade", "1.1.4"), ActionText = L.T("Ver"), Clicked = delegate(Row r) { Host.Show(typeof(AboutPage)); } }
            };
            list.SetRows(rows);
        }

        private Row RestoreRow() {
            // Read once when the row is built. False blocks toggling and offers to open the
            // protection settings; null means the state could not be read and only changes the
            // detail text.
            bool? prot = Restore.Protected;
            return new Row {
                Kind = RowKind.Switch,
                Title = L.T("Ponto de restauração antes de otimizar"),
                Detail = prot == false ? L.F("A Proteção do Sistema está desligada no {0}:, então o Windows não cria pontos", Restore.SystemDrive)
                       : prot == null ? L.T("Antes do Otimizar tudo dos Jogos · não deu pra ver se a proteção está ligada")
                       : L.T("Antes do Otimizar tudo dos Jogos · o Windows cria no máximo um por dia"),
                On = Restore.Wanted,
                Clicked = delegate(Row r) {
                    if (prot == false) { Host.Say(L.F("Ligue a Proteção do Sistema no {0}: pra usar pontos de restauração", Restore.SystemDrive), L.T("Abrir"), Restore.OpenProtection); return; }
                    // The toggle flips Restore.Wanted rather than the stored flag, then reads
                    // Restore.Wanted back, so the switch shows what Restore actually reports.
                    Config.RestoreBefore = !Restore.Wanted;
                    Config.Save();
                    r.On = Restore.Wanted;
                }
            };
        }

        private void SetTray(bool on) {
            // Turning the tray off while start with Windows is on first disables autostart. If
            // that fails, nothing is changed and the tray stays on.
            if (!on && Config.StartWithWindows) {
                if (!AutoStart.Set(false)) { Host.Say(L.T("Não deu pra mudar a inicialização agora"), null, null); return; }
                Config.StartWithWindows = false;
                Host.Say(L.T("Abrir com o Windows desligou junto: sem o ícone, o folga ficaria escondido"), null, null);
            }
            Config.Tray = on;
            Config.Save();
            Host.ApplyTray();
            Render();
        }

        /// <summary>
        /// Guards against overlapping checks, then shows the busy label right away. Updater.Check
        /// runs on a background thread that will not keep the process alive at exit. Its result is
        /// handled inside Ui, which resets the label before reporting one of three outcomes.
        /// </summary>
        private void CheckNow(Row row) {
            if (checking) return;
            if (!Updater.Updates) { Host.Say(L.T("Atualizações não estão configuradas nesta versão"), null, null); return; }
            checking = true;
            row.ActionText = L.T("Procurando…");
            list.Invalidate();
            new Thread(delegate() {
                bool failed;
                // The out flag separates a failed check from a null release, which means no newer
                // version exists.
                Updater.Release release = Updater.Check(out failed);
                Ui(delegate() {
                    checking = false;
                    row.ActionText = L.T("Procurar");
                    list.Invalidate();
                    if (failed) { Host.Say(L.T("Não deu pra procurar agora. Confira a internet e tente de novo."), null, null); return; }
                    if (release == null) { Host.Say(L.T("Você já está na versão mais nova"), null, null); return; }
                    Host.OfferUpdate(release);
                });
            }) { IsBackground = true }.Start();
        }
    }
}
