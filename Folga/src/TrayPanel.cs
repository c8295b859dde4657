/*
 * A borderless, always-on-top popup opened from the tray that paints everything itself: four live
 * system tiles, a short list of actions and two footer buttons. ShowNearTray positions and
 * activates the panel, then starts a timer that keeps asking TrayStats for fresh figures. Results
 * arrive on a worker thread and are marshalled back through OnStats before a repaint. The layout
 * helpers compute every rectangle from the unscaled constants, and OnPaint and HitAt use the same
 * rectangles, so drawing and clicking stay aligned. Mouse and keyboard share the hot index, and
 * the panel closes itself when it loses focus, on Escape, or before handing off to the main
 * window.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Folga
{
    internal sealed class TrayPanel : Form
    {
        /// <summary>
        /// Unscaled layout sizes in logical pixels; every use passes through Theme.S or Theme.F.
        /// With four rows the panel is 336 wide and 58 + 66*2 + 8 + 18 + 40*4 + 10 + 56 = 442 tall
        /// before scaling.
        /// </summary>
        const float Wd = 336;
        const float Pad = 14;
        const float HeadH = 58;
        const float TileH = 66;
        const float TileGap = 8;
        const float RowH = 40;
        const float FootH = 56;

        readonly MainForm main;
        readonly System.Collections.Generic.List<Row> rows = new System.Collections.Generic.List<Row>();
        /// <summary>
        /// Latest figures shown by the tiles; null until TrayStats has produced one, and the tiles
        /// render that as a dash.
        /// </summary>
        TrayStats.Snapshot snap;
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread; it only requests a new sample, every
        /// 1.5 s while the panel is open.
        /// </summary>
        readonly Timer refresh = new Timer { Interval = 1500 };
        /// <summary>
        /// Highlighted item: a row index, 100 for the open button, 101 for quit, -1 for none. Mouse
        /// hover and the arrow keys both set it.
        /// </summary>
        int hot = -1;

        public TrayPanel(MainForm main)
        {
            this.main = main;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            KeyPreview = true;
            BackColor = Theme.Card;
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // The toggle row saves the flipped setting before GameWatch.Apply and main.ApplyTray
            // react to it, then repaints so the switch shows the new state.
            rows.Add(new Row { Title = L.T("Sessão de jogo automática"), Toggle = true, Run = delegate
            {
                Config.GameSession = !Config.GameSession;
                Config.Save();
                GameWatch.Apply();
                main.ApplyTray();
                Invalidate();
            } });
            rows.Add(new Row { Title = L.T("Limpar o PC"), Run = delegate { Go(typeof(CleanPage)); } });
            rows.Add(new Row { Title = L.T("Testar desempenho"), Run = delegate { Go(typeof(BenchPage)); } });
            rows.Add(new Row { Title = L.T("Ranking do folga"), Run = delegate { Close(); main.ShowFromTray(); main.ShowRanking(); } });

            // Height sums the header, two tile rows with their gap, the 18 spacer, one RowH per
            // row, a 10 gap and the footer, so adding a row grows the panel.
            ClientSize = new Size(Theme.S(Wd), Theme.S(HeadH + TileH * 2 + TileGap + 18 + RowH * rows.Count + 10 + FootH));
            // Starts from the last known snapshot so a reopened panel shows figures at once; the
            // subscription is removed again in OnFormClosed.
            snap = TrayStats.Last;
            TrayStats.Updated += OnStats;
            refresh.Tick += delegate { TrayStats.Poke(); };
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Rounded corners on Windows 11: DWMWCP_ROUND; a no-op where unsupported.
            try
            {
                int attr = 33;
                int pref = 2;
                DwmSetWindowAttribute(Handle, attr, ref pref, sizeof(int));
            }
            catch { }
        }

        [DllImport("dwmapi.dll")]
        static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= 0x00020000; // CS_DROPSHADOW
                cp.ExStyle |= 0x00000080;    // WS_EX_TOOLWINDOW
                return cp;
            }
        }

        /// <summary>
        /// Closes the panel before showing the main window on the requested page.
        /// </summary>
        void Go(Type page)
        {
            Close();
            main.ShowFromTray();
            main.Show(page);
        }

        /// <summary>
        /// Raised from the TrayStats thread-pool worker, so reading the snapshot and repainting are
        /// queued onto the UI thread with BeginInvoke. The handle check and the empty catch cover a
        /// panel that is closing or already gone.
        /// </summary>
        void OnStats()
        {
            try
            {
                if (IsDisposed || !IsHandleCreated) return;
                BeginInvoke((Action)delegate
                {
                    snap = TrayStats.Last;
                    Invalidate();
                });
            }
            catch { }
        }

        /// <summary>
        /// Time the panel last closed, set in OnFormClosed; DateTime.MinValue until the first
        /// close.
        /// </summary>
        public static DateTime ClosedAt = DateTime.MinValue;

        /// <summary>Opens near the cursor, above the taskbar, the way the Windows clock does.</summary>
        public void ShowNearTray()
        {
            // Example: with the cursor at x 1000 and a 336-wide panel, x starts as 832 and is
            // clamped to keep the margin from both working-area edges. y depends on which edge the
            // working area has shrunk from.
            Point cursor = Cursor.Position;
            Screen screen = Screen.FromPoint(cursor);
            Rectangle area = screen.WorkingArea;
            int margin = Theme.S(12);

            // X follows the cursor rather than sticking to a corner (#267).
            int x = Math.Max(area.Left + margin, Math.Min(cursor.X - Width / 2, area.Right - Width - margin));

            // The taskbar can sit on any edge; the panel opens on the side the cursor is on.
            int y;
            // Comparing the working area to the full bounds finds the taskbar edge. When neither
            // top nor bottom has shrunk (a side or hidden taskbar), y follows the cursor, clamped
            // inside the working area.
            if (area.Bottom < screen.Bounds.Bottom)
                y = area.Bottom - Height - margin;                   // taskbar at the bottom
            else if (area.Top > screen.Bounds.Top)
                y = area.Top + margin;                               // taskbar at the top
            else
                y = Math.Max(area.Top + margin, Math.Min(cursor.Y - Height - margin, area.Bottom - Height - margin));

            // A side taskbar overrides the cursor-following x and pins the panel against that
            // edge.
            if (area.Left > screen.Bounds.Left) x = area.Left + margin;          // taskbar on the left
            else if (area.Right < screen.Bounds.Right) x = area.Right - Width - margin; // on the right

            Location = new Point(x, y);
            Show();
            Activate();
            // Forcing the window to the foreground lets it take activation, so a later click
            // elsewhere fires OnDeactivate and closes it.
            SetForegroundWindow(Handle);
            // Requests a sample at once instead of waiting 1.5 s for the first tick.
            TrayStats.Poke();
            refresh.Start();
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr h);

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Losing focus closes the panel; the IsDisposed check skips a form that is already
            // torn down.
            if (!IsDisposed) Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Unhooking matters because the static TrayStats event outlives the form and would
            // keep calling OnStats on it. Disposing the timer stops the polling.
            ClosedAt = DateTime.Now;
            TrayStats.Updated -= OnStats;
            refresh.Dispose();
            base.OnFormClosed(e);
        }

        // ---- layout ---------------------------------------------------------

        RectangleF Tile(int i)
        {
            // Two equal columns. With width 336, w = (336 - 36) / 2 = 150, so tile 1 starts at 14
            // + 158 = 172, and tiles 2 and 3 drop by 66 + 8 = 74 to a top of 132 (unscaled).
            float w = (ClientSize.Width - Theme.F(Pad * 2 + TileGap)) / 2f;
            float col = i % 2;
            float colL = Theme.F(Pad) + col * (w + Theme.F(TileGap));
            float rowT = Theme.F(HeadH) + (i / 2) * Theme.F(TileH + TileGap);
            return new RectangleF(colL, rowT, w, Theme.F(TileH));
        }

        /// <summary>
        /// RowsTop is 58 + 132 + 8 + 18 = 216 unscaled. The rows then span 216..376 and FootTop is
        /// 442 - 56 = 386, which leaves the 10 gap.
        /// </summary>
        float RowsTop { get { return Theme.F(HeadH + TileH * 2 + TileGap + 18); } }
        RectangleF RowRect(int i) { return new RectangleF(Theme.F(8), RowsTop + Theme.F(RowH * i), ClientSize.Width - Theme.F(16), Theme.F(RowH)); }
        float FootTop { get { return ClientSize.Height - Theme.F(FootH); } }

        /// <summary>
        /// Button widths come from the measured localized label plus padding and are recomputed on
        /// each access, so OnPaint and HitAt always agree. Open sits at the left, quit at the
        /// right.
        /// </summary>
        RectangleF OpenBtn { get { Font f = Theme.UI(Pad, true); float w = Theme.Measure(L.T("Abrir o folga"), f) + Theme.F(32); return new RectangleF(Theme.F(Pad), FootTop + Theme.F(12), w, Theme.F(32)); } }
        RectangleF QuitBtn { get { Font f = Theme.UI(Pad, false); float w = Theme.Measure(L.T("Sair"), f) + Theme.F(24); return new RectangleF(ClientSize.Width - Theme.F(Pad) - w, FootTop + Theme.F(12), w, Theme.F(32)); } }

        // ---- painting -------------------------------------------------------

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Theme.Card);
            Theme.Prepare(g);
            using (Pen p = new Pen(Theme.Border)) g.DrawRectangle(p, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);

            float x = Theme.F(Pad);

            Font title = Theme.UI(17, true);
            Theme.Write(g, "folga", title, Theme.Ink, x, Theme.F(28));
            Font meta = Theme.UI(12, false);
            Theme.Write(g, "1.1.4", meta, Theme.Tertiary, x + Theme.Measure("folga", title) + Theme.F(6), Theme.F(28));

            // Three states: a game is detected, the session is on and waiting, or the session is
            // off. The dot uses the brand colour in the first two.
            string watching = GameWatch.Current != null ? L.F("Jogando {0}", GameWatch.Current)
                            : Config.GameSession ? L.T("Sessão de jogo esperando um jogo")
                            : L.T("Sessão de jogo desligada");
            Color dot = GameWatch.Current != null ? Theme.Brand : (Config.GameSession ? Theme.Brand : Theme.Quaternary);
            using (SolidBrush b = new SolidBrush(dot)) g.FillEllipse(b, x, Theme.F(39.5f), Theme.F(7), Theme.F(7));
            Theme.Write(g, Theme.Ellipsize(watching, meta, ClientSize.Width - Theme.F(13 + 14 + 15)), meta, Theme.Secondary, x + Theme.F(13), Theme.F(46));

            // Read once into a local so every tile draws from the same snapshot.
            TrayStats.Snapshot st = snap;
            // A dash while the first counter sample is pending, never a confident 0%.
            DrawTile(g, 0, L.T("Processador"), st == null ? "—" : Pct(st.Cpu), st == null || st.CpuGhz <= 0.1f ? "" : st.CpuGhz.ToString("0.0", L.Culture) + " GHz", st == null ? -1 : st.Cpu);
            // Detail is used RAM in gigabytes next to the formatted total, left out when the total
            // is unknown.
            DrawTile(g, 1, L.T("Memória"), st == null ? "—" : Pct(st.Ram),
                st == null || st.RamTotal <= 0 ? "" : (st.RamUsed / 1073741824.0).ToString("0.0", L.Culture) + " / " + Format.Size(st.RamTotal),
                st == null ? -1 : st.Ram);
            // One value, and it is a temperature when there is one (#83).
            DrawTile(g, 2, L.T("Placa de vídeo"), st == null ? "—" : st.GpuTemp >= 0 ? st.GpuTemp + " °C" : Pct(st.Gpu),
                st == null || st.GpuTemp < 0 ? "" : L.F("{0}% em uso", (int)Math.Round(st.Gpu)),
                st == null ? -1 : st.Gpu);
            // Disk load is the used share: 500 GB total with 100 GB free gives 100 * 400 / 500 =
            // 80. A value of -1 hides the bar when the size could not be read.
            bool haveDisk = st != null && st.DiskTotal > 0;
            DrawTile(g, 3, L.F("Disco {0}", st == null ? "C:" : st.Drive), haveDisk ? Format.Size(st.DiskFree) : "—",
                haveDisk ? L.T("livres") : "",
                haveDisk ? 100f * (st.DiskTotal - st.DiskFree) / st.DiskTotal : -1);

            // Separator drawn 6 above the first row.
            using (Pen p = new Pen(Theme.Hairline)) g.DrawLine(p, Theme.F(Pad), RowsTop - Theme.F(6), ClientSize.Width - Theme.F(Pad), RowsTop - Theme.F(6));

            Font row = Theme.UI(Pad, false);
            for (int i = 0; i < rows.Count; i++)
            {
                RectangleF r = RowRect(i);
                // Hover or keyboard selection is drawn as a rounded fill behind the row.
                if (i == hot) Theme.FillRound(g, Theme.Fill, r, Theme.F(8));
                string label = rows[i].Title;
                Theme.Write(g, label, row, Theme.Ink, r.X + Theme.F(10), Theme.BaselineIn(r.Y, r.Height, row));

                // Every Toggle row takes its switch state from Config.GameSession; other rows get
                // a chevron 16 in from the right edge.
                if (rows[i].Toggle) DrawSwitch(g, new RectangleF(r.Right - Theme.F(46), r.Y + r.Height / 2 - Theme.F(10), Theme.F(36), Theme.F(20)), Config.GameSession);
                else DrawChevron(g, r.Right - Theme.F(16), r.Y + r.Height / 2);
            }

            using (Pen p = new Pen(Theme.Hairline)) g.DrawLine(p, 0, FootTop, ClientSize.Width, FootTop);

            RectangleF ob = OpenBtn;
            // Hot values 100 and 101 highlight the footer buttons.
            Theme.FillRound(g, hot == 100 ? Theme.PrimaryHover : Theme.Ink, ob, ob.Height / 2);
            Font bf = Theme.UI(Pad, true);
            Theme.Write(g, L.T("Abrir o folga"), bf, Theme.OnPrimary, ob.X + Theme.F(16), Theme.BaselineIn(ob.Y, ob.Height, bf));

            RectangleF qb = QuitBtn;
            if (hot == 101) Theme.FillRound(g, Theme.Fill, qb, qb.Height / 2);
            Font qf = Theme.UI(Pad, false);
            Theme.Write(g, L.T("Sair"), qf, Theme.Secondary, qb.X + Theme.F(12), Theme.BaselineIn(qb.Y, qb.Height, qf));
        }

        /// <summary>
        /// Rounds to the nearest whole percent, e.g. 42.6 gives 43%.
        /// </summary>
        static string Pct(float v) { return (int)Math.Round(v) + "%"; }

        /// <summary>
        /// load is a 0..100 percentage for the bar, or negative for no bar.
        /// </summary>
        void DrawTile(Graphics g, int i, string label, string value, string detail, float load)
        {
            RectangleF r = Tile(i);
            Theme.FillRound(g, Theme.Fill, r, Theme.F(10));

            float x = r.X + Theme.F(12);
            Font l = Theme.UI(12, false);
            Theme.Write(g, Theme.Ellipsize(label, l, r.Width - Theme.F(24)), l, Theme.Secondary, x, r.Y + Theme.F(20));

            Font v = Theme.UI(19, true);
            Theme.Write(g, value, v, Theme.Ink, x, r.Y + Theme.F(44));
            if (detail.Length > 0)
            {
                Font d = Theme.UI(12, false);
                // Detail text starts 6 after the measured value and is ellipsized to end 10 before
                // the tile's right edge.
                float dx = x + Theme.Measure(value, v) + Theme.F(6);
                Theme.Write(g, Theme.Ellipsize(detail, d, r.Right - Theme.F(10) - dx), d, Theme.Tertiary, dx, r.Y + Theme.F(44));
            }

            // -1 means no sample yet, never the confident "0% in use" (#27).
            if (load >= 0)
            {
                RectangleF track = new RectangleF(x, r.Bottom - Theme.F(12), r.Width - Theme.F(24), Theme.F(3));
                Theme.FillRound(g, Theme.Hairline, track, track.Height / 2);
                // Fill width is capped at 100% and never narrower than the bar height, so a 0%
                // load still shows a round dot. A load of 90 or more switches to the danger
                // colour.
                float w = Math.Max(track.Height, track.Width * Math.Min(100, load) / 100);
                Theme.FillRound(g, load >= 90 ? Theme.Danger : Theme.Brand, new RectangleF(track.X, track.Y, w, track.Height), track.Height / 2);
            }
        }

        void DrawSwitch(Graphics g, RectangleF r, bool on)
        {
            Theme.FillRound(g, on ? Theme.Brand : Theme.Hairline, r, r.Height / 2);
            // Knob diameter is the track height minus 4, inset 2 on each side: 16 in a 20-high
            // track, placed on the right when on.
            float k = r.Height - Theme.F(4);
            float kx = on ? r.Right - k - Theme.F(2) : r.X + Theme.F(2);
            using (SolidBrush b = new SolidBrush(Color.White)) g.FillEllipse(b, kx, r.Y + Theme.F(2), k, k);
        }

        void DrawChevron(Graphics g, float x, float cy)
        {
            using (Pen p = new Pen(Theme.Tertiary, Theme.F(1.5f)))
            {
                p.StartCap = p.EndCap = LineCap.Round;
                // Three points form a right-pointing chevron 5 wide and 10 tall, centred on cy.
                g.DrawLines(p, new[] { new PointF(x - Theme.F(3), cy - Theme.F(5)), new PointF(x + Theme.F(2), cy), new PointF(x - Theme.F(3), cy + Theme.F(5)) });
            }
        }

        /// <summary>
        /// Rows are tested before the footer buttons, and the result uses the same codes as hot.
        /// </summary>
        int HitAt(Point p)
        {
            for (int i = 0; i < rows.Count; i++) if (RowRect(i).Contains(p)) return i;
            if (OpenBtn.Contains(p)) return 100;
            if (QuitBtn.Contains(p)) return 101;
            return -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int h = HitAt(e.Location);
            // Hand cursor over anything clickable; the panel repaints only when the hot item
            // changes.
            Cursor = h >= 0 ? Cursors.Hand : Cursors.Default;
            if (h != hot) { hot = h; Invalidate(); }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hot >= 0) { hot = -1; Invalidate(); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only left clicks run an item; a miss gives -1, which Run ignores.
            if (e.Button != MouseButtons.Left) return;
            Run(HitAt(e.Location));
        }

        void Run(int h)
        {
            // Both footer codes close the panel before handing off to the main window or exiting.
            if (h == 100) { Close(); main.ShowFromTray(); return; }
            if (h == 101) { Close(); main.ExitApp(); return; }
            if (h >= 0 && h < rows.Count) rows[h].Run();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape) { Close(); return; }
            // Arrow keys move through the rows only. Down from no selection picks the first row
            // and stops at the last; Up stops at the first.
            if (e.KeyCode == Keys.Down) { hot = hot < 0 ? 0 : Math.Min(rows.Count - 1, hot + 1); Invalidate(); return; }
            if (e.KeyCode == Keys.Up) { hot = Math.Max(0, hot - 1); Invalidate(); return; }
            // Enter with nothing selected opens the main window.
            if (e.KeyCode == Keys.Return) Run(hot < 0 ? 100 : hot);
        }

        /// <summary>
        /// Title is the label, Run is the action for a click or Enter, and Toggle swaps the chevron
        /// for a switch.
        /// </summary>
        sealed class Row { public string Title; public Action Run; public bool Toggle; }
    }
}
