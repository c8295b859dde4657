/*
 * Draws a rounded notice card with a title and text on the left, a pill-shaped action button and a
 * drawn X on the right, and passes clicks on either one to the caller's callbacks. Draw recomputes
 * both hit rectangles on every paint, and the mouse handlers read them back for hover highlighting
 * and click dispatch, so hit testing always uses the geometry of the last paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Folga {
    // Aviso em cartão: título e texto à esquerda, uma ação à direita e um X para fechar.
    internal sealed class BannerCard : Drawn {
        /// <summary>
        /// These are plain public fields: the caller assigns them directly, and nothing in this
        /// class repaints when they change.
        /// </summary>
        public string Title = "", Text = "", ActionText = "";
        public Action OnAction, OnClose;

        /// <summary>
        /// Assigned only in Draw. Before the first paint they are empty rectangles, so Contains is
        /// false and hovers or clicks do nothing.
        /// </summary>
        private RectangleF actionRect, closeRect;
        private bool hotAction, hotClose;

        public BannerCard() { Height = Theme.S(76f); }
        /// <summary>
        /// Height is recomputed from the same base value, so the card keeps step with Theme
        /// scaling; the ratio argument itself is not used.
        /// </summary>
        public override void Rescaled(float ratio) { Height = Theme.S(76f); }

        protected override void Draw(Graphics g) {
            var b = new RectangleF(0, 0, Width, Height);
            Theme.FillRound(g, Theme.Fill, b, Theme.F(12f));

            var actionFont = Theme.UI(13f, true);
            // The button width is the measured label plus 26 of padding, and the label is written
            // at X + 13, so the text sits centred with equal margins.
            float actionW = Theme.Measure(ActionText, actionFont) + Theme.F(26f);
            float btnH = Theme.F(32f);
            // The close box is a 24-square placed 34 from the right edge and centred vertically.
            // The action button sits 10 to its left, so its position depends on the width of its
            // label.
            closeRect = new RectangleF(b.Right - Theme.F(34f), (b.Height - Theme.F(24f)) / 2f, Theme.F(24f), Theme.F(24f));
            actionRect = new RectangleF(closeRect.X - Theme.F(10f) - actionW, (b.Height - btnH) / 2f, actionW, btnH);

            Theme.FillRound(g, hotAction ? Theme.Hairline : Theme.Bg, actionRect, btnH / 2f);
            Theme.Write(g, ActionText, actionFont, Theme.Ink, actionRect.X + Theme.F(13f), Theme.BaselineIn(actionRect.Y, btnH, actionFont));

            if (hotClose) Theme.FillRound(g, Theme.Hairline, closeRect, Theme.F(12f));
            using (var p = new Pen(Theme.Tertiary, Theme.F(1.2f))) {
                float cx = closeRect.X + closeRect.Width / 2f, cy = closeRect.Y + closeRect.Height / 2f, d = Theme.F(4f);
                g.DrawLine(p, cx - d, cy - d, cx + d, cy + d);
                g.DrawLine(p, cx + d, cy - d, cx - d, cy + d);
            }

            // The text column ends 40 before the action button, and Ellipsize trims both lines to
            // that width, so a longer action label leaves less room for the title and text.
            float textW = actionRect.X - Theme.F(40f);
            var titleFont = Theme.UI(15f, true);
            var textFont = Theme.UI(13f, false);
            Theme.Write(g, Theme.Ellipsize(Title, titleFont, textW), titleFont, Theme.Ink, Theme.F(12f), Theme.F(32f));
            Theme.Write(g, Theme.Ellipsize(Text, textFont, textW), textFont, Theme.Secondary, Theme.F(12f), Theme.F(52f));
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            bool a = actionRect.Contains(e.Location), c = closeRect.Contains(e.Location);
            Cursor = a || c ? Cursors.Hand : Cursors.Default;
            // The card repaints only when a hover state actually changes, not on every mouse move.
            if (a != hotAction || c != hotClose) { hotAction = a; hotClose = c; Invalidate(); }
        }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); hotAction = hotClose = false; Invalidate(); }
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
            // Because of the else, a single click fires at most one callback, and the action
            // button is checked first.
            if (actionRect.Contains(e.Location) && OnAction != null) OnAction();
            else if (closeRect.Contains(e.Location) && OnClose != null) OnClose();
        }
    }
}
