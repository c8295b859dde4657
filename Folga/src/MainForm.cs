/*
 * Hosts a borderless main window that draws its own title bar and tab strip, shows one cached page
 * at a time below the header, and layers a bottom note and a single Confirm overlay above the
 * page. Navigation goes through Show, which refuses to leave a Busy page and keeps the tab strip's
 * selection in step. Work from other threads comes back to the UI thread through Ui, which queues
 * actions until the handle exists. Start-up runs once through Started, from OnShown or from
 * SetVisibleCore when the window starts hidden in the tray. With --shot set, Started opens only
 * the requested page, waits for it to settle, saves a PNG and closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Folga
{
    /// <summary>
    /// The main window: a drawn title bar with the tab strip, one page at a time below it, an
    /// inline note at the bottom and the Confirm overlays. Pages are created once and kept; the
    /// window also runs the start-up recoveries, the feed and update checks, the tray, and the
    /// --shot capture.
    /// </summary>
    internal sealed class MainForm : Form
    {
        // As abas, na ordem do Resumo: disco, inicialização, jogos e memória.
        static readonly Type[] TabPages =
        {
            typeof(SummaryPage), typeof(CleanPage), typeof(SpacePage), typeof(StartupPage),
            typeof(GamesPage), typeof(HardwarePage), typeof(UpgradePage), typeof(AppsPage)
        };

        // Os nomes que --shot aceita, além do nome da classe sem "Page".
        static readonly Dictionary<string, Type> ShotIds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "summary", typeof(SummaryPage) }, { "clean", typeof(CleanPage) }, { "space", typeof(SpacePage) },
            { "startup", typeof(StartupPage) }, { "games", typeof(GamesPage) }, { "hardware", typeof(HardwarePage) },
            { "upgrade", typeof(UpgradePage) }, { "apps", typeof(AppsPage) }, { "bench", typeof(BenchPage) },
            { "ranking", typeof(RankingPage) }, { "details", typeof(DetailsPage) }, { "cpu", typeof(CpuPowerPage) },
            { "gpu", typeof(GpuControlPage) }, { "bios", typeof(BiosGuidePage) }, { "disk", typeof(DiskSpeedPage) },
            { "sessions", typeof(SessionsPage) }, { "settings", typeof(SettingsPage) }, { "about", typeof(AboutPage) },
            { "inbox", typeof(InboxPage) }, { "history", typeof(SummaryPage) },
        };

        /// <summary>
        /// Header height in unscaled pixels; pages are placed starting at Theme.S(HeaderPx), and
        /// the initial and minimum client heights add it to the body height.
        /// </summary>
        const int HeaderPx = 88;

        /// <summary>
        /// Each page type is built at most once by Get and then kept, hidden or shown, for the life
        /// of the window.
        /// </summary>
        readonly Dictionary<Type, Page> pages = new Dictionary<Type, Page>();
        /// <summary>
        /// Actions posted through Ui before the window handle exists; OnHandleCreated posts them,
        /// and the same list is the lock both methods use.
        /// </summary>
        readonly List<Action> early = new List<Action>();
        readonly Segments tabs;
        readonly TitleBtn settings = new TitleBtn(false) { Settings = true };
        readonly TitleBtn bell = new TitleBtn(false) { Bell = true };
        readonly TitleBtn minimize = new TitleBtn(false);
        readonly TitleBtn maximize = new TitleBtn(false, true);
        readonly TitleBtn close = new TitleBtn(true);
        readonly Note note = new Note();
        Confirm ask;
        TrayHost tray;
        /// <summary>
        /// exiting lets Close go through the tray and busy checks; updating marks a download in
        /// progress so AnyWorking stays true; toldTray makes the tray hint show once per run.
        /// </summary>
        bool exiting, updating, toldTray;

        public Page Current { get; private set; }
        public bool StartHidden { get; set; }
        public string ShotPath { get; set; }
        public string ShotTab { get; set; }
        public string ShotVariant { get; set; }
        public float ShotScaleTo { get; set; }
        public bool RestartRequested { get; private set; }
        public Updater.Release PendingUpdate { get; private set; }

        [DllImport("user32.dll")]
        static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public MainForm()
        {
            Text = "folga";
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.Bg;
            DoubleBuffered = true;
            KeyPreview = true;
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
            // At scale 1 this is 880 by 688: 880 wide, 88 of header plus a 600 body.
            ClientSize = new Size(Theme.S(880), Theme.S(HeaderPx) + Theme.S(600));
            MinimumSize = new Size(Theme.S(720), Theme.S(HeaderPx) + Theme.S(420));

            // Reading each page's Tab label calls Get, so all eight tab pages are built here; the
            // selection stays -1 until the first Show.
            tabs = new Segments(TabPages.Select(t => Get(t).Tab).ToArray()) { Selected = -1 };
            tabs.Changed += i => Show(TabPages[i]);
            // Settings remembers the page it was opened from, so its Back can return there.
            settings.Click += delegate { Get<SettingsPage>().BackTo = Current == null ? null : Current.GetType(); Show(typeof(SettingsPage)); };
            bell.Click += delegate { ShowInbox(0); };
            minimize.Click += delegate { WindowState = FormWindowState.Minimized; };
            maximize.Click += delegate
            {
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                // Restore mirrors the new state so the button can draw the matching glyph.
                maximize.Restore = WindowState == FormWindowState.Maximized;
            };
            close.Click += delegate { Close(); };
            note.Visible = false;
            Controls.AddRange(new Control[] { tabs, settings, bell, minimize, maximize, close, note });
            // Arrange runs here because OnResize skips it while tabs is still null, which is the
            // case when ClientSize is set above.
            Arrange();
        }

        // ------------------------------------------------------ páginas

        Page Get(Type t)
        {
            // A page is created with this form as its constructor argument and starts hidden; it
            // is added to Controls only when first shown.
            Page p;
            if (!pages.TryGetValue(t, out p))
            {
                p = (Page)Activator.CreateInstance(t, this);
                p.Visible = false;
                pages[t] = p;
            }
            return p;
        }

        T Get<T>() where T : Page { return (T)Get(typeof(T)); }

        /// <summary>
        /// Opens a page. A Busy page can't be left: the request is refused with a note.
        /// </summary>
        public void Show(Type page)
        {
            // Leaving a Busy page is refused, but showing that same page again is allowed.
            if (Current != null && Current.GetType() != page && Current.Busy)
            {
                Say(L.T("Espera terminar o que está rodando"));
                // The strip has already moved to the clicked tab before Changed fired, so it is
                // pointed back at the current page.
                tabs.Selected = Array.IndexOf(TabPages, Current.GetType());
                return;
            }
            Page next = Get(page);
            if (Current != null && Current != next)
            {
                // The old page's Close runs before the new page's Open, so at most one page is
                // open at a time.
                Current.Close();
                Current.Visible = false;
            }
            if (!Controls.Contains(next)) Controls.Add(next);
            Current = next;
            Place(next);
            next.Visible = true;
            // The page was just made visible, so the note and any overlay are raised again to stay
            // on top of it.
            note.BringToFront();
            if (ask != null) ask.BringToFront();
            tabs.Selected = Array.IndexOf(TabPages, page);
            next.Open();
            // Telemetry is not allowed to break navigation, so any exception it throws is ignored.
            try { Telemetry.Page(page.Name); } catch { }
        }

        void Place(Page p)
        {
            // The 1-pixel inset on the left, right and bottom leaves the hairline border drawn by
            // OnPaint visible.
            p.Bounds = new Rectangle(1, Theme.S(HeaderPx), ClientSize.Width - 2, ClientSize.Height - Theme.S(HeaderPx) - 1);
            // A page born at this size never got a resize: its body is laid out here.
            p.Rescale();
        }

        public void ShowRanking()
        {
            var p = Get<RankingPage>();
            p.BackTo = Current == null ? null : Current.GetType();
            // The variant only applies during a --shot capture.
            if (ShotPath != null) p.Variant = ShotVariant;
            Show(typeof(RankingPage));
        }

        public void ShowInbox(int section)
        {
            var p = Get<InboxPage>();
            p.Section = section;
            // BackTo changes only when arriving from another page, so reopening the inbox from
            // itself keeps its earlier return target.
            if (Current != null && Current != p) p.BackTo = Current.GetType();
            Show(typeof(InboxPage));
        }

        public void ShowDetails(int section)
        {
            Get<DetailsPage>().Section = section;
            Show(typeof(DetailsPage));
        }

        public void ShowBiosGuide(string topic)
        {
            var p = Get<BiosGuidePage>();
            p.Topic = topic;
            p.BackTo = Current == null ? null : Current.GetType();
            Show(typeof(BiosGuidePage));
        }

        public void ShowHistory()
        {
            // Entries come newest first; each row shows the entry's text, with its key formatted
            // by SessionsPage.When as the time.
            var h = History.Recent(8);
            AskConfirm(h.Count == 0 ? L.T("Nada mudou ainda") : L.T("O que o folga mudou"),
                L.T("As 8 mudanças mais recentes, da mais nova pra mais antiga."),
                h.Select(e => new KeyValuePair<string, string>(e.Value, SessionsPage.When(e.Key))).ToList(),
                null, L.T("Fechar"), delegate { }, false);
        }

        public void ShowText(string title, string text)
        {
            Open(Confirm.Reader(this, title, text), null, null);
        }

        // ------------------------------------------------------ avisos e diálogos

        public void Say(string text, string actionText = null, Action action = null)
        {
            // Each call replaces the note's text and action and restarts its hide timer.
            note.Set(text, actionText, action);
            PlaceNote();
            note.Visible = true;
            note.BringToFront();
        }

        // Just above the page's buttons (S(42) tall, centred S(48) above its bottom), so that it
        // covers none of them.
        void PlaceNote()
        {
            // The offsets add up to 117 above the bottom border. With a client height of 688 at
            // scale 1, the note spans Y 570 to 610, and the button top at 688-1-48-21 = 618 leaves
            // an 8-pixel gap.
            note.Bounds = new Rectangle(Theme.S(56), ClientSize.Height - 1 - Theme.S(48 + 21 + 8 + 40), ClientSize.Width - Theme.S(112), Theme.S(40));
        }

        /// <summary>
        /// A change that can be undone: said with "Desfazer" and kept in the history.
        /// </summary>
        public void Notify(string text, Action undo = null)
        {
            // The text is recorded even when there is no undo; an undo that runs records a second
            // entry, "Desfeito: ...".
            History.Add(text);
            if (undo == null) { Say(text); return; }
            Say(text, L.T("Desfazer"), delegate
            {
                undo();
                string done = L.F("Desfeito: {0}", text);
                History.Add(done);
                Say(done);
            });
        }

        // Null when no overlay can show (window hidden or closing): the caller reverts at once.
        Confirm Open(Confirm c, Action onOk, Action onCancel)
        {
            // The overlay it was given is disposed here, so the caller does not have to clean it
            // up.
            if (IsDisposed || Disposing || !Visible) { c.Dispose(); return null; }
            // Only one overlay exists at a time: a new one replaces and disposes the previous one
            // without running its callbacks.
            if (ask != null) CloseConfirm(ask);
            ask = c;
            // The overlay is closed before the callback runs, so the callback can open another
            // overlay without it being removed afterwards.
            c.Confirmed += delegate { CloseConfirm(c); if (onOk != null) onOk(); };
            c.Cancelled += delegate { CloseConfirm(c); if (onCancel != null) onCancel(); };
            Controls.Add(c);
            c.BringToFront();
            c.FocusSafe();
            return c;
        }

        public Confirm AskConfirm(string title, string subtitle, List<KeyValuePair<string, string>> rows, string warn, string okText, Action onOk, bool showCancel = true)
        {
            if (IsDisposed || !Visible) return null;
            return Open(new Confirm(this, title, subtitle, rows, warn, okText, showCancel), onOk, null);
        }

        public Confirm AskConfirm(string title, string subtitle, List<KeyValuePair<string, string>> rows, string warn, string okText, Action onOk, Action onCancel)
        {
            if (IsDisposed || !Visible) return null;
            return Open(new Confirm(this, title, subtitle, rows, warn, okText, true), onOk, onCancel);
        }

        public void CloseConfirm(Confirm c)
        {
            // Tolerates a null or already disposed overlay, so a double close does nothing.
            if (c == null || c.IsDisposed) return;
            // ask is cleared only when it still points at this overlay, so closing a replaced one
            // does not drop the newer one.
            if (ask == c) ask = null;
            Controls.Remove(c);
            c.Dispose();
            // Focus goes back to the page so keys reach it after the overlay is gone.
            if (Current != null) Current.Focus();
        }

        // onOk recebe o texto; true fecha, false deixa aberto.
        public void AskText(string title, string subtitle, List<KeyValuePair<string, string>> rows, string okText, Func<string, bool> onOk)
        {
            if (IsDisposed || !Visible) return;
            var c = new Confirm(this, title, subtitle, rows, null, okText, true, true);
            if (ask != null) CloseConfirm(ask);
            ask = c;
            // Unlike Open, the text overlay stays open when onOk returns false, so the user can
            // correct the input.
            c.Confirmed += delegate { if (onOk(c.Input.Text)) CloseConfirm(c); };
            c.Cancelled += delegate { CloseConfirm(c); };
            Controls.Add(c);
            c.BringToFront();
            c.FocusSafe();
        }

        public void AskFeedback()
        {
            AskText(L.T("Mandar sugestão"), L.T("Ideia, crítica ou algo que deu errado. Vai sem nome."),
                new List<KeyValuePair<string, string>>(), L.T("Enviar"), delegate(string text)
                {
                    // Blank input returns false: nothing is sent and the box stays open.
                    if (text.Trim().Length == 0) return false;
                    // The Post callback is passed through Ui, so the thanks or failure note is
                    // shown on the UI thread.
                    Api.Post("feedback", new Dictionary<string, string> { { "text", text.Trim() } }, ok => Ui(delegate
                    {
                        Say(ok ? L.T("Valeu! Sua sugestão chegou.") : L.T("Não deu pra enviar agora. Tenta de novo mais tarde."));
                    }));
                    return true;
                });
        }

        public void OpenLink(string url)
        {
            // folga: links are handled inside the window; only the discord one is turned into an
            // address, taken from the current feed.
            if (url == "folga:news") { ShowInbox(1); return; }
            if (url == "folga:feedback") { AskFeedback(); return; }
            if (url == "folga:discord") url = Feed.Current.Discord;
            if (string.IsNullOrEmpty(url)) return;
            // Any failure to open the link is ignored.
            try { Process.Start(url); } catch { }
        }

        // ------------------------------------------------------ linhas de execução

        /// <summary>
        /// Runs on the UI thread. Before the handle exists the action waits for it; after the
        /// window is gone it is dropped.
        /// </summary>
        public void Ui(Action a)
        {
            // A disposed window drops the action at once.
            if (IsDisposed) return;
            lock (early)
                if (!IsHandleCreated) { early.Add(a); return; }
            // The window can be disposed between the check above and this call; those exceptions
            // are swallowed so the action is simply dropped.
            try { BeginInvoke(a); } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            lock (early)
            {
                // Anything queued by Ui before the handle existed is posted now, in the order it
                // was added.
                foreach (Action a in early) BeginInvoke(a);
                early.Clear();
            }
        }

        public void Later(int ms, Action a)
        {
            // The delay is raised to at least 1 ms, since a WinForms timer needs a positive
            // interval; the timer fires once and disposes itself.
            var t = new System.Windows.Forms.Timer { Interval = Math.Max(1, ms) };
            t.Tick += delegate { t.Stop(); t.Dispose(); if (!IsDisposed) a(); };
            t.Start();
        }

        // ------------------------------------------------------ bandeja e saída

        public void ApplyTray()
        {
            // The first call creates the tray host; later calls reapply its settings.
            if (tray == null) tray = new TrayHost(this);
            else tray.Apply();
        }

        public void ShowFromTray()
        {
            // StartHidden is cleared so a later SetVisibleCore shows the window normally.
            StartHidden = false;
            base.Show();
            if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
            Activate();
            BringToFront();
        }

        /// <summary>
        /// True while an update download runs or any page, shown or hidden, reports Working.
        /// </summary>
        bool AnyWorking { get { return updating || pages.Values.Any(p => p.Working); } }

        // O instalador pediu pra sair: só sai se nada está rodando.
        public void QuitIfIdle()
        {
            if (!AnyWorking) ExitApp();
        }

        public void ExitApp()
        {
            // exiting makes OnFormClosing skip both the tray hide and the busy refusal.
            exiting = true;
            Close();
        }

        protected override void SetVisibleCore(bool value)
        {
            // Na bandeja desde o início: a janela existe (Ui funciona), mas não aparece.
            if (StartHidden && value && !IsHandleCreated) { CreateHandle(); base.SetVisibleCore(false); Started(); return; }
            // When the window starts hidden, OnShown never fires, which is why the branch above
            // calls Started itself.
            base.SetVisibleCore(value);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // With the tray enabled, the user's close only hides the window; a --shot run always
            // closes for real.
            if (!exiting && e.CloseReason == CloseReason.UserClosing && Config.Tray && ShotPath == null)
            {
                e.Cancel = true;
                Hide();
                if (!toldTray && tray != null)
                {
                    toldTray = true;
                    tray.Tell(L.T("O folga continua na bandeja"), L.T("Pra sessão de jogo e alertas. Clique no ícone pra ver o PC ou sair."), null);
                }
                return;
            }
            // When not in tray mode, a user close is refused while work is running; closes started
            // by ExitApp or the system go ahead.
            if (!exiting && AnyWorking && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Say(L.T("Espera terminar o que está rodando"));
                return;
            }
            // The base call can let other handlers cancel the close, so cleanup waits until the
            // close is certain.
            base.OnFormClosing(e);
            if (e.Cancel) return;
            if (Current != null) Current.Close();
            try { GameWatch.Stop(); } catch { }
            if (tray != null) { tray.Dispose(); tray = null; }
        }

        // ------------------------------------------------------ atualizações

        public void RefreshBell()
        {
            // The dot shows while there are unseen feed items or an update is waiting.
            bell.Dot = Feed.Unseen() > 0 || PendingUpdate != null;
            bell.Invalidate();
        }

        public void OfferUpdate(Updater.Release r)
        {
            PendingUpdate = r;
            RefreshBell();
            AskUpdate();
        }

        public void AskUpdate()
        {
            Updater.Release r = PendingUpdate;
            if (r == null) return;
            // Only the installed copy, compared by full path ignoring case, can update itself; any
            // other copy gets a note instead.
            if (!Installer.Installed || !string.Equals(System.IO.Path.GetFullPath(Application.ExecutablePath), System.IO.Path.GetFullPath(Installer.Exe), StringComparison.OrdinalIgnoreCase))
            {
                Say(L.T("Esta cópia não é a instalada. Baixe a versão nova em folga.dev."));
                return;
            }
            AskConfirm(L.T("Atualizar o folga?"), L.T("O folga fecha e abre de novo sozinho."),
                new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>(L.T("Versão de agora"), Installer.Version),
                    new KeyValuePair<string, string>(L.T("Versão nova"), r.Version) },
                null, L.F("Atualizar pra {0}", r.Version), delegate
                {
                    // Checked again when the user confirms, since work may have started while the
                    // overlay was open.
                    if (AnyWorking) { Say(L.T("A versão nova entra quando terminar o que está rodando")); return; }
                    // Set before the thread starts, so AnyWorking blocks closes and other restarts
                    // during the download.
                    updating = true;
                    new Thread(delegate()
                    {
                        // Progress callbacks come from the worker thread and are passed through
                        // Ui; a null result means success.
                        string error = Updater.Apply(r, p => Ui(delegate { Say(L.F("Baixando {0}%", p)); }), true);
                        Ui(delegate
                        {
                            updating = false;
                            // The retry action reopens the same confirmation with the release
                            // still pending.
                            if (error != null) { Say(L.F("Não deu pra atualizar: {0}", error), L.T("Tentar de novo"), AskUpdate); return; }
                            // RestartRequested is exposed for whoever runs the form after it
                            // closes.
                            RestartRequested = true;
                            ExitApp();
                        });
                    }) { IsBackground = true }.Start();
                });
        }

        // ------------------------------------------------------ tema, idioma, janela

        public void ApplyTheme(bool dark)
        {
            // The old background colour is captured before Theme.Apply changes it, so Recolor can
            // tell which controls were using it.
            Color old = Theme.Bg;
            Theme.Apply(dark);
            BackColor = Theme.Bg;
            // Hidden pages are included even if they were never added to Controls; Distinct avoids
            // visiting shown pages twice.
            foreach (Control c in pages.Values.Cast<Control>().Concat(Controls.Cast<Control>()).Distinct().ToList()) Recolor(c, old);
            Invalidate(true);
        }

        static void Recolor(Control c, Color old)
        {
            // Only drawn controls and pages whose background was the old theme background change,
            // so controls with their own colour keep it; ToArgb compares the raw colour values
            // only.
            if ((c is Drawn || c is Page) && c.BackColor.ToArgb() == old.ToArgb()) c.BackColor = Theme.Bg;
            foreach (Control k in c.Controls) Recolor(k, old);
        }

        public void ApplyLanguage()
        {
            // The strings are reloaded now and the tray relabelled, but the note says the full
            // change waits for a restart.
            L.Init(Config.Language);
            if (tray != null) tray.Relabel();
            Say(L.T("O idioma muda quando o folga reiniciar"), L.T("Reiniciar"), delegate
            {
                if (AnyWorking) { Say(L.T("Espera terminar o que está rodando")); return; }
                RestartRequested = true;
                ExitApp();
            });
        }

        public void DragWindow()
        {
            if (WindowState == FormWindowState.Maximized) return;
            // WM_NCLBUTTONDOWN na barra de título: o Windows arrasta a janela.
            try { ReleaseCapture(); SendMessage(Handle, 0xA1, (IntPtr)2, IntPtr.Zero); } catch { }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A left press on the form's own surface, which is the header outside the buttons,
            // starts a window drag.
            if (e.Button == MouseButtons.Left) DragWindow();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys key)
        {
            // Tab is noted for drawn controls to show keyboard focus, then handled as usual.
            if (key == Keys.Tab || key == (Keys.Tab | Keys.Shift)) Drawn.KeyboardNav = true;
            if (key == Keys.Escape || key == (Keys.Alt | Keys.Left))
            {
                // Escape or Alt+Left first cancels an open overlay, then asks the page to go back;
                // if neither applies, the key passes on.
                if (ask != null) { ask.Cancel(); return true; }
                if (Current != null && Current.Back()) return true;
            }
            return base.ProcessCmdKey(ref msg, key);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (tabs != null) Arrange();
        }

        void Arrange()
        {
            int w = ClientSize.Width, top = Theme.S(6);
            int x = w - Theme.S(6);
            // Buttons are placed from the right edge leftwards, 6 scaled pixels in, so close ends
            // up rightmost and settings leftmost.
            foreach (TitleBtn b in new[] { close, maximize, minimize, bell, settings })
            {
                x -= b.Width;
                b.Location = new Point(x, top);
            }
            // The tab strip is as wide as it needs to be, up to the space left after the 56-pixel
            // left margin.
            tabs.Bounds = new Rectangle(Theme.S(56) - 1, Theme.S(44), Math.Min(tabs.NaturalWidth, w - Theme.S(56)), tabs.Height);
            if (Current != null) Place(Current);
            if (ask != null) ask.Refit(this);
            if (note.Visible) PlaceNote();
            Invalidate();
        }

        /// <summary>
        /// A new scale: every drawn control, page and overlay re-derives its sizes.
        /// </summary>
        void Rescale(float scale)
        {
            // Sizes scale by the ratio of the new scale to the old one: going from 1 to 1.5 turns
            // an 880 by 688 client into 1320 by 1032.
            float ratio = scale / Theme.Scale;
            Theme.Scale = scale;
            ClientSize = new Size((int)Math.Round(ClientSize.Width * ratio), (int)Math.Round(ClientSize.Height * ratio));
            CenterToScreen();
            // Drawn controls rescale first, across hidden pages as well as window children; then
            // every page lays out its body again.
            foreach (Control c in pages.Values.Cast<Control>().Concat(Controls.Cast<Control>()).Distinct().ToList()) Rescaled(c, ratio);
            foreach (Page p in pages.Values) p.Rescale();
            Arrange();
        }

        static void Rescaled(Control c, float ratio)
        {
            var d = c as Drawn;
            if (d != null) d.Rescaled(ratio);
            foreach (Control k in c.Controls) Rescaled(k, ratio);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Theme.Prepare(g);
            Font f = Theme.UI(17, true);
            Theme.Write(g, "folga", f, Theme.Ink, Theme.S(56) - 1, Theme.F(28));
            // The window has no system border, so a one-pixel hairline is drawn around the client
            // area.
            using (var p = new Pen(Theme.Hairline)) g.DrawRectangle(p, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        // ------------------------------------------------------ arranque

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Started();
        }

        bool started;

        void Started()
        {
            // Runs once, whether it is reached from OnShown or from SetVisibleCore in the hidden
            // start.
            if (started) return;
            started = true;
            // A capture run skips the tray, feed, recoveries and update check.
            if (ShotPath != null) { Shot(); return; }
            Show(typeof(SummaryPage));
            ApplyTray();
            // Feed changes reach the bell through Ui, so they can be raised from any thread.
            Feed.Changed += () => Ui(RefreshBell);
            RefreshBell();
            // O que ficou pela metade da última vez: sessão de jogo, placa, processador.
            new Thread(delegate()
            {
                // Each recovery has its own try, so one failure does not skip the others.
                try { SessionLog.RecoverPending(); } catch { }
                try { GameWatch.RecoverPending(); } catch { }
                string cpu = null, gpu = null;
                try { cpu = CpuPower.Recover(); } catch { }
                try { gpu = GpuControl.RecoverOnStart(); } catch { }
                // The results are shown on the UI thread; the feed refresh and the update check
                // continue on this worker thread after that.
                Ui(delegate
                {
                    GameWatch.Apply();
                    if (cpu != null) Notify(L.T("Processador de volta ao padrão: o ajuste anterior não foi confirmado"));
                    if (gpu != null) Say(gpu);
                });
                Feed.Refresh();
                if (Config.AutoUpdate && Updater.Enabled)
                {
                    bool failed;
                    Updater.Release r = Updater.Check(out failed);
                    if (r != null) Ui(delegate
                    {
                        PendingUpdate = r;
                        RefreshBell();
                        // Clicking the tray message opens the inbox's first section.
                        if (tray != null) tray.Tell(L.F("Versão {0} do folga", r.Version), L.T("Clique pra ver o que mudou e atualizar."), () => ShowInbox(0));
                    });
                }
            }) { IsBackground = true }.Start();
            WhatsNew();
        }

        // Depois de uma atualização, o que mudou nesta versão.
        void WhatsNew()
        {
            string seen = State.LastSeenVersion;
            // The current version is saved before anything is shown, so the changelog appears only
            // once per version.
            State.LastSeenVersion = Installer.Version;
            try { State.Save(); } catch { }
            // Nothing is shown on a first run, when no version has been saved yet, or when the
            // version has not changed.
            if (seen.Length == 0 || seen == Installer.Version) return;
            Change c = Feed.Current.Changelog.FirstOrDefault(x => x.Version == Installer.Version);
            if (c == null) return;
            AskConfirm(L.F("Novidades da versão {0}", Installer.Version), L.T("O que mudou nesta atualização."),
                c.Items.Select(i => new KeyValuePair<string, string>(i, "")).ToList(), null, L.T("Legal"), delegate { }, false);
        }

        // --shot: abre a aba pedida, espera a página assentar, muda a escala se pedido e grava o PNG.
        void Shot()
        {
            Type t;
            string id = ShotTab ?? "clean";
            if (!ShotIds.TryGetValue(id, out t))
                t = pages.Keys.Concat(ShotIds.Values).FirstOrDefault(x => string.Equals(x.Name.Replace("Page", ""), id, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Get(x).Tab, id, StringComparison.OrdinalIgnoreCase)) ?? typeof(CleanPage);
            // These settings are applied before the page is shown, so its first Open already uses
            // them.
            if (t == typeof(BenchPage)) Get<BenchPage>().ShotResult = ShotVariant != null;
            if (t == typeof(DiskSpeedPage)) Get<DiskSpeedPage>().Fake = true;
            if (t == typeof(RankingPage)) ShowRanking();
            else if (t == typeof(BiosGuidePage)) ShowBiosGuide(ShotVariant);
            else if (t == typeof(InboxPage)) ShowInbox(ShotVariant == null ? 0 : Math.Max(0, Array.IndexOf(new[] { "notices", "news", "ideas" }, ShotVariant)));
            else if (t == typeof(DetailsPage)) ShowDetails(ShotVariant == null ? 0 : Math.Max(0, Array.IndexOf(new[] { "cpu", "gpu", "ram", "board" }, ShotVariant)));
            else Show(t);
            // "history" maps to SummaryPage in ShotIds; the history overlay is then opened on top
            // of it.
            if (string.Equals(id, "history", StringComparison.OrdinalIgnoreCase)) ShowHistory();
            // space and apps wait 20 seconds before capturing, other pages 4 seconds.
            int settle = id == "space" || id == "apps" ? 20000 : 4000, at = Environment.TickCount;
            var wait = new System.Windows.Forms.Timer { Interval = 250 };
            bool scaled = false;
            wait.Tick += delegate
            {
                // Polls every 250 ms and keeps waiting while the settle time runs or the page is
                // Busy.
                if (Environment.TickCount - at < settle || (Current != null && Current.Busy)) return;
                // A requested scale is applied once, and the wait restarts for another 1.5 seconds
                // before capturing.
                if (ShotScaleTo > 0 && !scaled) { scaled = true; Rescale(ShotScaleTo); at = Environment.TickCount; settle = 1500; return; }
                wait.Stop();
                SaveShot(ShotPath);
                // exiting makes the close go through even with the tray enabled.
                exiting = true;
                Close();
            };
            wait.Start();
        }

        // O que está na tela: DrawToBitmap do Mono deixa os filhos de fora.
        void SaveShot(string path)
        {
            try
            {
                // The window is activated and pending paints are processed so the screen shows its
                // current state before copying.
                Activate();
                Application.DoEvents();
                using (var b = new Bitmap(ClientSize.Width, ClientSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, ClientSize);
                    b.Save(path, ImageFormat.Png);
                }
            }
            catch
            {
                // If copying from the screen fails, the window draws itself into the bitmap
                // instead.
                using (var b = new Bitmap(ClientSize.Width, ClientSize.Height))
                {
                    DrawToBitmap(b, new Rectangle(Point.Empty, ClientSize));
                    b.Save(path, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// The inline note at the bottom of the window, with an optional action. It goes away
        /// after a few seconds, or when its action runs.
        /// </summary>
        sealed class Note : Drawn
        {
            /// <summary>
            /// text is never null, because Set replaces null with an empty string.
            /// </summary>
            string text = "", actionText;
            Action action;
            RectangleF link;
            readonly System.Windows.Forms.Timer hide = new System.Windows.Forms.Timer();

            public Note()
            {
                // The timer hides the note only once, and Set starts it again for the next
                // message.
                hide.Tick += delegate { hide.Stop(); Visible = false; };
            }

            public void Set(string text, string actionText, Action action)
            {
                this.text = text ?? "";
                this.actionText = actionText;
                this.action = action;
                Cursor = action != null ? Cursors.Hand : Cursors.Default;
                hide.Stop();
                // A note with an action stays for 10 seconds, one without for 6.
                hide.Interval = action != null ? 10000 : 6000;
                hide.Start();
                Invalidate();
            }

            protected override void Draw(Graphics g)
            {
                var r = new RectangleF(0, 0, Width, Height);
                Theme.FillRound(g, Theme.Ink, r, Theme.F(10));
                Font f = Theme.UI(14), b = Theme.UI(14, true);
                // The action area is the bold action text's width plus 32, taken from the right
                // edge; with no action text it is zero wide.
                float aw = actionText == null ? 0 : Theme.Measure(actionText, b) + Theme.F(32);
                link = new RectangleF(Width - aw, 0, aw, Height);
                // The message is cut to fit the width left of the action area, minus the padding.
                Theme.Write(g, Theme.Ellipsize(text, f, Width - aw - Theme.F(32)), f, Theme.OnPrimary, Theme.F(16), Theme.BaselineIn(0, Height, f));
                if (actionText != null) Theme.Write(g, actionText, b, Theme.Mix(Theme.OnPrimary, Theme.Brand, 0.35f), link.X + Theme.F(16), Theme.BaselineIn(0, Height, b));
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
                Action a = action;
                // When there is action text, only clicks inside its area count; an action with no
                // action text runs on a click anywhere.
                if (a == null || (actionText != null && !link.Contains(e.Location))) return;
                // The action is cleared first so it can run only once, and the note is hidden
                // before it runs, so a new message the action shows, such as the undo confirmation
                // from Notify, stays visible.
                action = null;
                Visible = false;
                a();
            }

            protected override void Dispose(bool disposing)
            {
                // The hide timer belongs to the note and is disposed with it.
                if (disposing) hide.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
