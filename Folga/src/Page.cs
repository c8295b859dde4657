/*
 * Lays out the shell shared by every page: a large sentence and a lead line at the top, a body
 * region, and a footer with right-aligned primary and secondary buttons at the bottom. Subclasses
 * fill in text in Open, place body controls in LayoutBody and call Buttons and Cascade. Resizing
 * and rescaling recompute compact mode, move the shell with Arrange and then call LayoutBody.
 * Compact mode is chosen when the height drops below a scaled threshold; it puts the sentence on
 * one line, hides the lead and lets ListArea raise the body.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Folga
{
    internal abstract class Page : Panel
    {
        // Everything lines up on one grid: text, list, and buttons all start
        // at this x and have one width.
        protected const int Gutter = 56;
        /// <summary>
        /// Unscaled width of the text column; every use passes it through Theme.S.
        /// </summary>
        protected const int ContentW = 768;

        // Below this height the sentence moves up by S(12) and keeps to one
        // line, the explanation hides, and the band tops lift by Lift.
        private const int CompactBelow = 590;
        /// <summary>
        /// Unscaled distance; Lift returns it scaled, and only in compact mode.
        /// </summary>
        private const int LiftPx = 76;

        /// <summary>
        /// Owning form, used for navigation, running work on the UI thread and dragging the window.
        /// </summary>
        protected readonly MainForm Host;
        protected readonly Btn primary;
        protected readonly Btn secondary;
        private bool compact;

        public abstract string Tab { get; }
        public abstract void Open();
        public virtual bool InTabs { get { return true; } }
        public virtual bool Busy { get { return false; } }
        /// <summary>
        /// Defaults to Busy; subclasses can report work without blocking navigation.
        /// </summary>
        public virtual bool Working { get { return Busy; } }
        public virtual bool Back() { return false; }

        public void Entrance()
        {
            // Reveals each visible Drawn child in order of Top, 45 ms apart, so the page builds
            // downward; hidden children are skipped and take no slot.
            var shown = new List<Drawn>();
            foreach (Control c in Controls)
            {
                var d = c as Drawn;
                if (d != null && d.Visible) shown.Add(d);
            }
            shown.Sort((x, y) => x.Top.CompareTo(y.Top));
            int delay = 0;
            foreach (Drawn d in shown) { d.Reveal(delay); delay += 45; }
        }

        protected readonly Sentence sentence = new Sentence();
        protected readonly TextLine lead = new TextLine();
        protected readonly TextLine footer = new TextLine();

        protected Page(MainForm host)
        {
            Host = host;
            BackColor = Theme.Bg;
            DoubleBuffered = true;
            // This resize runs OnResize before the buttons exist, which is why OnResize checks
            // primary for null.
            Size = new Size(Theme.S(880) - 2, Theme.S(516) - 1);

            primary = new Btn("ok", true);
            secondary = new Btn("ok", false);
            primary.Visible = secondary.Visible = false;

            Controls.AddRange(new Control[] { sentence, lead, footer, secondary, primary });

            sentence.Location = new Point(Theme.S(Gutter) - 1, Theme.S(52));
            sentence.Width = Theme.S(ContentW);
            lead.Bounds = new Rectangle(Theme.S(Gutter) - 1, Theme.S(162), Theme.S(ContentW), Theme.S(24));
            Arrange();
        }

        /// <summary>
        /// Width minus a scaled gutter on each side, plus 2 for the −1 offsets: if Theme.S(n) gives
        /// n, the starting width 878 yields 878 − 112 + 2 = 768, which equals ContentW.
        /// </summary>
        protected int ContentWidth { get { return Width - 2 * Theme.S(Gutter) + 2; } }

        protected Rectangle ListArea(int top)
        {
            // The list is raised only in compact mode, and only when no other body control sits
            // between the header and top, because raising it would cover that control.
            return ListArea(top, Compact && !BodyAbove(top));
        }

        protected Rectangle ListArea(int top, bool lift)
        {
            if (lift) top -= Lift;
            // The list extends S(12) past the text column on each side. Its height leaves S(86) at
            // the bottom for the buttons but never goes below S(60).
            return new Rectangle(
                Left0 - Theme.S(12), top,
                ContentWidth + Theme.S(24),
                Math.Max(Theme.S(60), Height - Theme.S(86) - top));
        }

        protected bool Compact { get { return compact; } }
        protected int Lift { get { return compact ? Theme.S(LiftPx) : 0; } }

        private bool BodyAbove(int top)
        {
            foreach (Control c in Controls)
            {
                if (c == sentence || c == lead || c == footer
                    || c == primary || c == secondary) continue;
                // A control counts as lying above the list if it starts at or below S(100), under
                // the sentence, and ends at or before top.
                if (c.Top >= Theme.S(100) && c.Bottom <= top) return true;
            }
            return false;
        }

        private void ApplyCompact(bool force = false)
        {
            bool next = Height < Theme.S(CompactBelow);
            // Returns early unless the mode flips; Rescale forces a pass so the sentence and lead
            // pick up the new scale.
            if (next == compact && !force) return;
            compact = next;

            sentence.OneLine = next;
            sentence.Top = Theme.S(next ? 52 - 12 : 52);
            // A zero height hides the lead without changing Visible, so Entrance still counts it.
            lead.Height = next ? 0 : Theme.S(24);
        }

        protected virtual void LayoutBody() { }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Also reached from the constructor's Size assignment, before primary is assigned.
            if (primary == null) return;
            ApplyCompact(false);
            sentence.Width = ContentWidth;
            lead.Width = ContentWidth;
            Arrange();
            LayoutBody();
        }

        // DPI changed: re-derive every horizontal position from the new scale.
        public void Rescale()
        {
            sentence.Left = Left0;
            lead.Bounds = new Rectangle(Left0, Theme.S(162), ContentWidth, Theme.S(24));
            ApplyCompact(true);
            sentence.Width = ContentWidth;
            Arrange();
            LayoutBody();
        }

        public virtual void Close() { }

        // Same column as the content grid (Gutter).
        protected int Left0 { get { return Theme.S(Gutter) - 1; } }

        protected void Arrange()
        {
            // Buttons are centred vertically on a line S(48) above the bottom, and the primary's
            // right edge meets the right edge of the text column.
            int bottom = this.Height - Theme.S(48);
            primary.Location = new Point(Width - Theme.S(Gutter) + 1 - primary.Width,
                                         bottom - primary.Height / 2);

            // When primary is hidden, secondary moves into its slot at the right edge.
            int right = primary.Visible ? primary.Left - Theme.S(10)
                                        : Width - Theme.S(Gutter) + 1;
            secondary.Location = new Point(right - secondary.Width, bottom - secondary.Height / 2);

            // The footer ends S(16) before the leftmost visible button, and its width is clamped
            // at zero.
            int stops = secondary.Visible ? secondary.Left
                      : primary.Visible ? primary.Left
                      : Width - Theme.S(Gutter);
            footer.Bounds = new Rectangle(Left0, bottom - Theme.S(12),
                Math.Max(0, stops - Theme.S(16) - Left0), Theme.S(24));
        }

        protected void Buttons(string primaryText, string secondaryText)
        {
            // A null label hides the button and keeps its previous text; primary is enabled again
            // on every call.
            primary.Visible = primaryText != null;
            if (primaryText != null) primary.Text = primaryText;
            primary.Enabled = true;

            secondary.Visible = secondaryText != null;
            if (secondaryText != null) secondary.Text = secondaryText;

            Arrange();
        }

        protected void Cascade(params Drawn[] body)
        {
            // The order is fixed: sentence at 0, lead at 60 ms, body controls 50 ms apart from 120
            // ms, then footer and buttons together; two body controls reveal at 120 and 170, and
            // the footer at 220.
            sentence.Reveal(0);
            lead.Reveal(60);
            int delay = 120;
            foreach (Drawn c in body) { c.Reveal(delay); delay += 50; }
            footer.Reveal(delay);
            primary.Reveal(delay);
            secondary.Reveal(delay);
        }

        protected void Ui(Action a) { Host.Ui(a); }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A left press on the bare panel, not on a child, drags the window.
            if (e.Button == MouseButtons.Left) Host.DragWindow();
        }
    }
}
