/*
 * Draws a confirmation over a host form. The host is captured into a bitmap and dimmed, and a
 * centred card shows a wrapped title and subtitle, a key/value table, an optional warning band, an
 * optional multiline TextBox and OK/cancel Btn buttons that raise Confirmed or Cancelled. The
 * constructor measures everything once, caps the card to the window and turns overflow rows into
 * an "e mais N" line. PlaceButtons and Draw then lay out from the same constants, so their offsets
 * must stay in step. A 15 ms timer moves k from 0 to 1 over 220 ms, fading in the dim and sliding
 * the card up. Btn and TitleBtn are self-drawn buttons that answer screen readers through
 * PressAccessible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Folga {
    // Dim + card de confirmação.
    internal sealed class Confirm : Drawn {
        /// <summary>
        /// Heights are in the same units as the layout sums in the constructor and become pixels
        /// through Theme.F when placed or drawn; changing one here changes both the card height and
        /// where Draw puts things.
        /// </summary>
        const float CardW = 460, Pad = 28, RowH = 32, WarnH = 40, InputH = 132;
        /// <summary>
        /// Around is the margin left between the card and the window height when the card is
        /// capped.
        /// </summary>
        const float TitleLineH = 28, LineH = 20, ReadLineH = 21, Around = 80;
        const int SubMaxLines = 3;

        // Input é público porque o chamador precisa usar o texto depois.
        // Nada fora daqui mexe na cor, na borda ou no recuo — é AQUI que isso fixa.
        public readonly TextBox Input;
        /// <summary>
        /// Rounded background behind Input: PlaceButtons sets it, Draw fills it, and the TextBox
        /// sits inset inside it.
        /// </summary>
        System.Drawing.RectangleF inputBox;

        /// <summary>
        /// Snapshot of the host's client area, painted first in Draw; Refit replaces it and Dispose
        /// releases it.
        /// </summary>
        Bitmap backdrop;
        readonly bool reading, showCancel;
        readonly string warn;
        readonly List<string> titleLines, subLines;
        readonly List<KeyValuePair<string, string>> rows;
        /// <summary>
        /// Rows cut off by the height cap; when positive, one extra table row reads "e mais
        /// {hidden}".
        /// </summary>
        readonly int hidden;
        readonly float head; // o quanto o título e o motivo esticaram o cartão
        readonly Btn ok, cancel;
        /// <summary>
        /// Each tick recomputes k from elapsed time, so a late tick jumps ahead instead of slowing
        /// the entrance.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 15 };
        RectangleF card;
        /// <summary>
        /// cardH keeps the height before Theme.F so Refit can recentre without measuring again; k
        /// is entrance progress from 0 to 1; start is the TickCount at construction.
        /// </summary>
        float cardH, k; int start;

        // `reading` troca essa área inteira: quem está lendo já está diante do
        // texto e não precisa de dez linhas de cabeçalho entre ele e o que leu.
        // Pelo mesmo motivo o cartão passa a crescer até a janela — o texto serve para SER LIDO.
        public static Confirm Reader(Form host, string title, string text) {
            // Reader mode: no rows, no warning, no input, no cancel button, just "Ok".
            return new Confirm(host, title, text,
                new List<KeyValuePair<string, string>>(), null, L.T("Ok"), false, false, true);
        }
        /// <summary>
        /// Confirmed comes from the OK button and Accept. Cancelled comes from the cancel button,
        /// Cancel and a click outside the card. The owner decides what each one does.
        /// </summary>
        public event EventHandler Confirmed, Cancelled;

        public Confirm(Form host, string title, string subtitle,
            List<KeyValuePair<string, string>> rows, string warn, string okText,
            bool showCancel = true, bool withInput = false) : this(host, title, subtitle,
                rows, warn, okText, showCancel, withInput, false) { }
        /// <summary>
        /// The public constructor lands here with reading false; only Reader passes true.
        /// </summary>
        Confirm(Form host, string title, string subtitle,
            List<KeyValuePair<string, string>> rows, string warn, string okText,
            bool showCancel, bool withInput, bool reading) {
            // Input exists only on request, so every later use checks it for null.
            if (withInput) {
                Input = new TextBox {
                    Multiline = true, BorderStyle = BorderStyle.None, MaxLength = 2000,
                    ScrollBars = ScrollBars.None, BackColor = Theme.Fill, ForeColor = Theme.Ink,
                    Font = InputFont(), AcceptsReturn = true,
                };
                Controls.Add(Input);
            }
            this.showCancel = showCancel;
            this.warn = warn; this.reading = reading;
            AccessibleRole = AccessibleRole.Dialog;
            AccessibleName = title; AccessibleDescription = subtitle;
            // The host is captured before this control takes its bounds; the card floats over this
            // still picture, not over the live form.
            backdrop = new Bitmap(host.ClientSize.Width, host.ClientSize.Height);
            host.DrawToBitmap(backdrop, new Rectangle(Point.Empty, host.ClientSize));
            Bounds = new Rectangle(Point.Empty, host.ClientSize);

            float inner = Theme.F(CardW - Pad * 2);
            // The title is limited to 2 lines; longer text ends in "…".
            titleLines = Wrap(title ?? "", Theme.UI(22, true), inner, 2);
            // Height without extra subtitle lines and without the table: title at 48, extra title
            // lines, gaps of 26 and 18, optional warning band plus 14, optional input, padding,
            // the 42-unit button, padding.
            float h = 48 + (titleLines.Count - 1) * TitleLineH + 26 + 18 + (warn != null ? WarnH + 14 : 0) + (withInput ? InputH : 0) + Pad + 42 + Pad;

            // Cabe o que couber; o resto vira "e mais N". Sem o teto a lista somada pode passar da janela.
            float wrapW = inner, maxCard = Math.Max(h + LineH, (Height - Theme.F(Around)) / Theme.Scale);
            float readLine = reading ? ReadLineH : LineH;
            // O que sobrar depois do título, das linhas da tabela e do resumo.
            int maxSub = reading ? Math.Max(1, (int)((maxCard - h) / readLine) + 1) : SubMaxLines;
            subLines = Wrap(subtitle ?? "", Theme.UI(14), wrapW, maxSub);
            // head runs from 28 below the card top to the table top. With one title line and one
            // subtitle line it is 20 + 26 + 18 = 64, so the table starts at 92, which is 18 below
            // the subtitle drawn at 48 + 26.
            head = LineH + (titleLines.Count - 1) * TitleLineH + 26 + (subLines.Count - 1) * readLine + 18;

            float fixedH = h + (subLines.Count - 1) * readLine;
            // fit is how many 32-unit rows still fit under maxCard once the fixed part is taken.
            int fit = Math.Max(0, (int)((maxCard - fixedH) / RowH));
            // On overflow fit - 1 rows stay and the last slot shows the summary: fit 6 with 10
            // rows shows 5, hidden 5, and the table is still 6 rows tall. GetRange builds a new
            // list, so the caller's list is not changed. With fit 0 no row remains, only the
            // summary.
            if (rows.Count > fit) {
                int shown = Math.Max(0, fit - 1);
                hidden = rows.Count - shown;
                rows = rows.GetRange(0, shown);
            }
            this.rows = rows;
            // The summary line counts as a table row in the final height.
            h = fixedH + (rows.Count + (hidden > 0 ? 1 : 0)) * RowH;

            cardH = h;
            card = new RectangleF((Width - Theme.F(CardW)) / 2, (Height - Theme.F(h)) / 2, Theme.F(CardW), Theme.F(h));

            ok = new Btn(okText, true);
            cancel = new Btn(L.T("Cancelar"), false);
            // Mesma materialidade dos demais (Ajustes): o card já é Theme.Card e branco sobre branco some.
            ok.BackColor = cancel.BackColor = Theme.Card;
            Controls.Add(ok); Controls.Add(cancel);
            // Accept raises the same event, so keys and click share one path.
            ok.Click += delegate { if (Confirmed != null) Confirmed(this, EventArgs.Empty); };
            cancel.Click += delegate { Cancel(); };
            // With motion off, k starts at 1 and the timer never runs, so everything appears at
            // once.
            k = Theme.Motion ? 0 : 1; start = Environment.TickCount;
            timer.Tick += delegate {
                // t reaches 1 after 220 ms. Theme.Ease maps it to k, and the final frame is always
                // drawn with k = 1.
                float t = (Environment.TickCount - start) / 220f;
                k = Theme.Ease(t);
                if (t >= 1) { k = 1; timer.Stop(); }
                // Buttons move with Dy on every tick, so they are placed again, not only
                // repainted.
                PlaceButtons(); Invalidate();
            };
            PlaceButtons();
            if (Theme.Motion) timer.Start();
        }

        /// <summary>
        /// Returns a new Font on each call; Refit disposes the one it replaces.
        /// </summary>
        static Font InputFont() { return new Font("Segoe UI", Theme.F(14), FontStyle.Regular, GraphicsUnit.Pixel); }

        // Relê a escala: refaz o fundo, recentra o cartão e devolve o foco a quem o tinha.
        public void Refit(Form host) {
            // Focus is read before the overlay is hidden, since hiding can move focus away.
            Control keep = null;
            foreach (Control c in Controls) if (c.Focused) keep = c;
            // Hidden while the host is captured again so the overlay does not end up in its own
            // backdrop.
            Visible = false;
            var old = backdrop; backdrop = new Bitmap(host.ClientSize.Width, host.ClientSize.Height);
            host.DrawToBitmap(backdrop, new Rectangle(Point.Empty, host.ClientSize));
            // The old bitmap is disposed only after the new one is assigned.
            old.Dispose(); Bounds = new Rectangle(Point.Empty, host.ClientSize);
            // Uses the stored cardH; wrapping and row counts are not redone, so the card only
            // moves and rescales.
            card = new RectangleF((Width - Theme.F(CardW)) / 2, (Height - Theme.F(cardH)) / 2, Theme.F(CardW), Theme.F(cardH));
            // The new font is assigned before the old one is disposed, so the TextBox never holds
            // a disposed font.
            if (Input != null) { var f = Input.Font; Input.Font = InputFont(); f.Dispose(); }
            PlaceButtons(); Visible = true;
            // Falls back to FocusSafe when the previously focused control is gone or hidden.
            if (keep != null && keep.Visible) keep.Focus(); else FocusSafe();
            Invalidate();
        }

        // A ação padrão é desistir: quem não olhar e apertar Enter NÃO aplica de surpresa.
        public void FocusSafe() { if (Input != null) Input.Focus(); else if (showCancel) cancel.Focus(); else ok.Focus(); }

        // Botões de teclado: mesmo caminho do clique, sem inventar outro.
        public void Accept() { if (Confirmed != null) Confirmed(this, EventArgs.Empty); }
        public void Cancel() { if (Cancelled != null) Cancelled(this, EventArgs.Empty); }

        /// <summary>
        /// Slide offset: 14 units down at k = 0, 7 at k = 0.5, none at k = 1. Card, buttons and
        /// input all use it.
        /// </summary>
        float Dy { get { return (1 - k) * Theme.F(14); } }
        /// <summary>
        /// Table height in rows: visible rows plus the summary row when any are hidden.
        /// </summary>
        int TableRows { get { return rows.Count + (hidden > 0 ? 1 : 0); } }

        void PlaceButtons() {
            // Buttons sit 28 units above the card bottom; OK touches the right padding, cancel
            // sits 10 units to its left.
            int by = (int)(card.Bottom - Theme.F(28) - ok.Height + Dy);
            ok.Location = new Point((int)(card.Right - Theme.F(28)) - ok.Width, by);
            cancel.Location = new Point(ok.Left - Theme.S(10) - cancel.Width, by);
            // 0.35 is the same threshold below which Draw skips the content, so text and controls
            // appear together; cancel also stays hidden when showCancel is false, though it still
            // exists.
            ok.Visible = k > 0.35f; cancel.Visible = showCancel && k > 0.35f;
            if (Input != null) {
                // Input top uses the same table top as Draw (card.Y + 28 + head), then the table
                // rows, the warning band with its gap, and 6 more.
                float bottom = card.Y + Theme.F(28 + head) + Theme.F(RowH) * TableRows
                    + (warn != null ? Theme.F(WarnH + 14) : 0) + Theme.F(6) + Dy;
                // The box is 120 tall, inside the 132 that InputH reserves in the height sum.
                inputBox = new RectangleF(card.X + Theme.F(28), bottom, card.Width - Theme.F(56), Theme.F(120));
                // Recuo de 12px nas laterais e 10px em cima e embaixo dentro da caixa desenhada.
                Input.Bounds = Rectangle.Round(RectangleF.Inflate(inputBox, -Theme.F(12), -Theme.F(10)));
                Input.Visible = k > 0.35f;
            }
        }

        protected override void Draw(Graphics g) {
            g.DrawImageUnscaled(backdrop, 0, 0);                 // sempre opaco: cobre tudo, não vaza a cor anterior
            // Dim alpha grows with k up to 0x60.
            using (var sh = new SolidBrush(Color.FromArgb((int)(0x60 * k), 0x0A, 0x0A, 0x0C))) g.FillRectangle(sh, ClientRectangle);
            var c = card; c.Offset(0, Dy);
            // The card is fully opaque from k = 0.625 (1 / 1.6) on; below 0.05 it is not drawn at
            // all.
            if (k > .05f) Theme.FillRound(g, Color.FromArgb((int)(255 * Math.Min(1, k * 1.6f)), Theme.Card), c, Theme.F(14));
            if (k < .35f) return;

            // n and r are the left and right content edges, 28 units inside the card.
            float n = c.X + Theme.F(28), r = c.Right - Theme.F(28), w = r - n;
            Font tf = Theme.UI(22, true), sf = Theme.UI(14);
            float y = c.Y + Theme.F(48);
            foreach (var line in titleLines) { Theme.Write(g, line, tf, Theme.Ink, n, y); y += Theme.F(TitleLineH); }
            // Turns the last title step into the 26-unit gap before the subtitle.
            y += Theme.F(26 - TitleLineH);
            foreach (var line in subLines) {
                Theme.Write(g, line, sf, reading ? Theme.Ink : Theme.Secondary, n, y);
                y += Theme.F(reading ? ReadLineH : LineH);
            }
            // The table top comes from head, not from the running y, so it matches the input
            // position PlaceButtons computes.
            y = c.Y + Theme.F(28 + head);
            Font bf = Theme.UI(14), bold = Theme.UI(14, true);
            using (var rule = new Pen(Theme.Fill)) {
                for (int i = 0; i < rows.Count; i++) {
                    float ry = y + Theme.F(RowH) * i;
                    // A rule is drawn above each row.
                    g.DrawLine(rule, n, ry, r, ry);
                    KeyValuePair<string, string> kv = rows[i];
                    // The value gets up to 55% of the width and keeps both ends of a path; the key
                    // gets the rest minus a 16-unit gap.
                    string rv = Fit(kv.Value, bold, w * 0.55f);
                    float rw = Theme.Measure(rv, bold); float ty = Theme.BaselineIn(ry, Theme.F(RowH), bf);
                    Theme.Write(g, Fit(rows[i].Key, bf, w - rw - Theme.F(16)), bf, Theme.Ink, n, ty);
                    Theme.Write(g, rv, bold, Theme.Ink, r - rw, ty);
                }
                if (hidden > 0) {
                    float hy = y + Theme.F(RowH) * rows.Count;
                    g.DrawLine(rule, n, hy, r, hy);
                    Theme.Write(g, L.F("e mais {0}", hidden), bf, Theme.Tertiary, n, Theme.BaselineIn(hy, Theme.F(RowH), bf));
                }
                // Closing rule under the last row. y moves to the table bottom so the warning band
                // starts 14 below it; with an empty table y stays at the table top.
                if (TableRows > 0) { float ly = y + Theme.F(RowH) * TableRows; g.DrawLine(rule, n, ly, r, ly); y = ly; }
            }
            if (warn != null) {
                // Faixa vermelha do aviso.
                var wb = new RectangleF(n, y + Theme.F(14), w, Theme.F(WarnH));
                // The band is Danger tinted at 12%.
                Theme.FillRound(g, Theme.Tint(Theme.Danger, 0.12f), wb, Theme.F(10));
                using (var dr = new SolidBrush(Theme.Danger))
                    g.FillEllipse(dr, wb.X + Theme.F(14), wb.Y + wb.Height / 2 - Theme.F(3), Theme.F(6), Theme.F(6));
                Font wf = Theme.UI(13, true);
                // Text starts 30 units in, after the 6-unit dot at 14, and is ellipsized 44 units
                // short of the band width.
                Theme.Write(g, Theme.Ellipsize(warn, wf, wb.Width - Theme.F(44)), wf, Theme.Danger, wb.X + Theme.F(30), Theme.BaselineIn(wb.Y, wb.Height, wf));
            }
            // Only the background is drawn here; the TextBox paints its own text on top.
            if (Input != null) Theme.FillRound(g, Theme.Fill, inputBox, Theme.F(10));
        }

        // Mantém o fim do caminho: é dali que se sabe qual pasta é.
        static string Fit(string text, Font f, float max) {
            // Null, empty and fitting text are returned unchanged.
            if (string.IsNullOrEmpty(text) || Theme.Measure(text, f) <= max) return text;
            // Without a slash or backslash it is a plain ellipsis at the end.
            if (text.IndexOf('\\') < 0 && text.IndexOf('/') < 0) return Theme.Ellipsize(text, f, max);
            // Tries ever shorter totals k of kept characters, with the front getting the extra
            // one. For "C:\dados\fotos" (14 chars) the first try keeps 7 + 6: "C:\dado…\fotos".
            for (int k = text.Length - 1; k > 1; k--) {
                int back = k / 2, front = k - back;
                string cand = text.Substring(0, front) + "…" + text.Substring(text.Length - back);
                if (Theme.Measure(cand, f) <= max) return cand;
            }
            // The loop stops at 1 + 1 characters; if even that does not fit, the plain end
            // ellipsis is used.
            return Theme.Ellipsize(text, f, max);
        }

        // maxLines corta o que não cabe e põe o "…" na última linha preservada.
        static List<string> Wrap(string text, Font f, float max, int maxLines) {
            var lines = new List<string>();
            // \r is removed so CRLF and LF split alike; each \n starts a paragraph, and an empty
            // paragraph becomes a blank line.
            string[] paragraphs = text.Replace("\r", "").Split('\n');
            foreach (string para in paragraphs) {
                string cur = "";
                foreach (string word in para.Split(' ')) {
                    string test = cur.Length == 0 ? word : cur + " " + word;
                    // Greedy fill: a word joins the current line while the measured line still
                    // fits.
                    if (Theme.Measure(test, f) <= max) { cur = test; continue; }
                    if (cur.Length > 0) lines.Add(cur);
                    cur = word;
                    // A word wider than max is cut into pieces. cut shrinks until the prefix fits,
                    // but not below 1, so each piece keeps at least one character and the loop
                    // ends.
                    while (cur.Length > 1 && Theme.Measure(cur, f) > max) {
                        int cut = cur.Length - 1;
                        while (cut > 1 && Theme.Measure(cur.Substring(0, cut), f) > max) cut--;
                        lines.Add(cur.Substring(0, cut)); cur = cur.Substring(cut);
                    }
                }
                // Each paragraph adds its last line, even an empty one.
                lines.Add(cur);
            }
            while (lines.Count > 1 && lines[lines.Count - 1].Trim().Length == 0) lines.RemoveAt(lines.Count - 1);
            // Over the limit: keep maxLines lines, drop blank ones at the end, then mark the cut
            // with "…" on the last kept line, shortened again if the mark makes it too wide.
            if (lines.Count > maxLines) {
                lines.RemoveRange(maxLines, lines.Count - maxLines);
                while (lines.Count > 1 && lines[lines.Count - 1].Trim().Length == 0) lines.RemoveAt(lines.Count - 1);
                int last = lines.Count - 1;
                lines[last] = Theme.Ellipsize(lines[last].TrimEnd() + "…", f, max);
            }
            return lines;
        }

        // Clique fora do cartão desiste; dentro dele não descarta nada.
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            // card is not shifted by Dy, so during the slide the hit area is the card's resting
            // place.
            if (!card.Contains(e.Location)) Cancel();
        }

        protected override void Dispose(bool disposing) {
            // The timer and the snapshot are released here; child controls are disposed by the
            // base Control.
            if (disposing) { timer.Dispose(); backdrop.Dispose(); }
            base.Dispose(disposing);
        }
    }

    // Botão sem chrome de Form: primário = sólido NEUTRO.
    internal sealed class Btn : Drawn {
        /// <summary>
        /// primary chooses the solid style in Draw and is fixed at construction.
        /// </summary>
        readonly bool primary;
        float hv;                         // intensidade do hover: desliza, não pisca
        Timer hoverTimer;
        public Btn(string text, bool primary) {
            this.primary = primary;
            // Selectable plus TabStop let the button take keyboard focus, which FocusSafe and
            // OnKeyDown rely on.
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true; Cursor = Cursors.Hand;
            Height = Theme.S(42);
            AccessibleRole = AccessibleRole.PushButton;
            // Setting Text runs OnTextChanged, which sets the accessible name and the width.
            Text = text;
        }
        protected override void OnTextChanged(EventArgs e) {
            base.OnTextChanged(e);
            AccessibleName = Text;
            // Width follows the label: bold 15 text measured, plus 52 units of side padding.
            Width = (int)Math.Ceiling(Theme.Measure(Text, Theme.UI(15, true)) + Theme.F(52));
            Invalidate();
        }
        /// <summary>
        /// Size is recomputed from the current scale rather than multiplied by ratio.
        /// </summary>
        public override void Rescaled(float ratio) {
            Height = Theme.S(42);
            Width = (int)Math.Ceiling(Theme.Measure(Text, Theme.UI(15, true)) + Theme.F(52));
        }
        // Vai do estado atual até o alvo em ~120ms. Reentrar no meio do movimento volta do ponto em que parou.
        void AnimateHover() {
            // Without motion hv jumps straight to 0 or 1.
            if (!Theme.Motion) { hv = Hovered ? 1 : 0; Invalidate(); return; }
            // The timer is created on the first hover and reused. The target is read on each tick,
            // so entering or leaving halfway only changes where hv heads from its current value.
            if (hoverTimer == null) { hoverTimer = new Timer { Interval = 15 }; hoverTimer.Tick += delegate {
                float target = Hovered && Enabled ? 1 : 0;
                hv += (target - hv) * 0.28f;                  // passo proporcional, não fixo
                // Each tick closes 28% of the gap (0, 0.28, 0.48, 0.63 …) and snaps to the target
                // once within 0.02, then stops.
                if (Math.Abs(target - hv) < 0.02f) { hv = target; hoverTimer.Stop(); }
                Invalidate(); }; }
            hoverTimer.Start();
        }
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); AnimateHover(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); AnimateHover(); }
        // Botão é pressionável (WCAG 2.1.1): Enter/Espaço ativam como no mouse.
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            // Enter and Space go through OnClick, so its Enabled check covers the keyboard too.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space) { OnClick(EventArgs.Empty); e.Handled = true; }
        }
        // Desativado NÃO ativa, venha o clique do mouse, do teclado ou da acessibilidade.
        protected override void OnClick(EventArgs e) { if (Enabled) base.OnClick(e); }
        // Reporta a propriedade Enabled e invoca o clique pelo leitor de tela.
        protected override AccessibleObject CreateAccessibilityInstance() { return new PressAccessible(this); }

        protected override void Draw(Graphics g) {
            // The half-pixel offset and one pixel less in size keep the 1px outline on whole
            // pixels.
            var r = new RectangleF(0.5f, 0.5f, Width - 1, Height - 1);
            float rr = Theme.F(10);
            Color fg;
            if (primary) {
                // Primary: disabled uses Hairline, pressed uses PrimaryPressed, otherwise Ink
                // blended toward PrimaryHover by hv.
                Theme.FillRound(g, !Enabled ? Theme.Hairline : Pressed ? Theme.PrimaryPressed : Theme.Mix(Theme.Ink, Theme.PrimaryHover, hv), r, rr);
                fg = Theme.OnPrimary;
            } else {
                // Secondary: pressed is checked before enabled, then the hover blend from
                // BackColor; the outline is always drawn.
                Theme.FillRound(g, Pressed ? Theme.Fill : Enabled ? Theme.Mix(BackColor, Theme.FillHover, hv) : BackColor, r, rr);
                Theme.StrokeRound(g, Theme.Hairline, r, rr, 1);
                fg = Enabled ? Theme.Ink : Theme.Quaternary;
            }
            FocusRing(g, r, rr);
            Font f = Theme.UI(15, true);
            // The label is centred by its measured width.
            Theme.Write(g, Text, f, fg, (Width - Theme.Measure(Text, f)) / 2f, Theme.BaselineIn(0, Height, f));
        }
        protected override void Dispose(bool disposing) {
            if (disposing && hoverTimer != null) hoverTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    // Botões da barra de título, desenhados puros (minimizar / maximizar-restaurar / fechar).
    internal sealed class TitleBtn : Drawn {
        /// <summary>
        /// close and max are set at construction; Settings, Bell, Dot and Restore are public
        /// switches read at paint time.
        /// </summary>
        readonly bool close, max;
        public bool Settings;
        public bool Bell;
        public bool Dot;
        public bool Restore;
        public TitleBtn(bool close, bool max = false) {
            this.close = close; this.max = max;
            Size = new Size(Theme.S(40), Theme.S(32));
            Cursor = Cursors.Default; AccessibleRole = AccessibleRole.PushButton;
        }
        public override void Rescaled(float ratio) { Size = new Size(Theme.S(40), Theme.S(32)); }
        /// <summary>
        /// Checked in order: close, max (Restore picks the word), Bell (Dot adds the notice),
        /// Settings, otherwise minimize.
        /// </summary>
        public string SpokenName { get {
            if (close) return L.T("Fechar");
            if (max) return Restore ? L.T("Restaurar") : L.T("Maximizar");
            if (Bell) return Dot ? L.T("Avisos (tem novidade)") : L.T("Avisos");
            if (Settings) return L.T("Ajustes");
            return L.T("Minimizar"); } }
        protected override AccessibleObject CreateAccessibilityInstance() { return new PressAccessible(this); }
        /// <summary>
        /// Glyph order is close, Bell, Settings, restore, maximize, minimize, all drawn with one
        /// 1.1-unit pen around the centre with half-size r = 5.
        /// </summary>
        protected override void Draw(Graphics g) {
            var rect = new RectangleF(0, 0, Width, Height);
            // Hover background: CloseHover for close, else Fill when pressed, else FillHover.
            if (Hovered) Theme.FillRound(g, close ? Theme.CloseHover : Pressed ? Theme.Fill : Theme.FillHover, rect, Theme.F(6));
            // Strokes turn white only on a hovered close button.
            Color stroke = close && Hovered ? Color.White : Theme.Ink;
            float cx = Width / 2f, cy = Height / 2f, r = Theme.F(5);
            using (var p = new Pen(stroke, Theme.F(1.1f))) {
                if (close) {
                    g.DrawLine(p, cx - r, cy - r, cx + r, cy + r);
                    g.DrawLine(p, cx + r, cy - r, cx - r, cy + r);
                } else if (Bell) {
                    // sininho puro (sino + badalo + ponto de aviso opcional)
                    float top = cy - r * 0.95f, baseY = cy + r * 0.55f, rad = r * 0.85f;
                    using (var gp = new System.Drawing.Drawing2D.GraphicsPath()) {
                        gp.AddLine(cx - rad, baseY, cx - rad, cy - r * 0.1f);
                        gp.AddArc(cx - rad, top, rad * 2, rad * 1.7f, 180, 180);
                        gp.AddLine(cx + rad, cy - r * 0.1f, cx + rad, baseY);
                        g.DrawPath(p, gp);
                    }
                    // The rim is 1.5 units wider than the body on each side; a small arc under it
                    // is the clapper.
                    g.DrawLine(p, cx - rad - Theme.F(1.5f), baseY, cx + rad + Theme.F(1.5f), baseY);
                    g.DrawArc(p, cx - Theme.F(2f), baseY, Theme.F(4), Theme.F(3.4f), 0, 180);
                    // Notice dot at the bell's top right, in Brand.
                    if (Dot) using (var db = new SolidBrush(Theme.Brand))
                        g.FillEllipse(db, cx + rad - Theme.F(1.5f), top - Theme.F(1.5f), Theme.F(6.5f), Theme.F(6.5f));
                } else if (Settings) {
                    // glifo de ajustes: três controles deslizantes
                    float[] vy = { cy - r * 0.8f, cy, cy + r * 0.8f };
                    // Knob positions differ per line so the three sliders read as set to different
                    // values.
                    float[] bx = { cx + r * 0.4f, cx - r * 0.5f, cx + r * 0.1f };
                    for (int i = 0; i < 3; i++) {
                        g.DrawLine(p, cx - r * 1.1f, vy[i], cx + r * 1.1f, vy[i]);
                        // Each knob is filled with BackColor first so the line does not show
                        // through it, then outlined.
                        using (var bg = new SolidBrush(BackColor))
                            g.FillEllipse(bg, bx[i] - Theme.F(2.2f), vy[i] - Theme.F(2.2f), Theme.F(4.4f), Theme.F(4.4f));
                        g.DrawEllipse(p, bx[i] - Theme.F(2.2f), vy[i] - Theme.F(2.2f), Theme.F(4.4f), Theme.F(4.4f));
                    }
                } else if (max && Restore) {
                    // Restore: front square of side 1.6r shifted down by o; for the back square
                    // only the top and right edges are drawn, shifted right by o, so it reads as
                    // lying behind.
                    float s = r * 1.6f, o = Theme.F(2.0f);
                    g.DrawRectangle(p, cx - r, cy - r + o, s, s);
                    g.DrawLines(p, new[] { new PointF(cx - r + o, cy - r), new PointF(cx - r + o + s, cy - r), new PointF(cx - r + o + s, cy - r + s) });
                } else if (max) {
                    // Maximize is a single 2r square; the last branch, minimize, is one horizontal
                    // line.
                    g.DrawRectangle(p, cx - r, cy - r, r * 2, r * 2);
                } else {
                    g.DrawLine(p, cx - r, cy, cx + r, cy);
                }
            }
        }

    }
}
