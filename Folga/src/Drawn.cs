/*
 * Provides a custom-painted control base whose subclasses supply only Draw, plus a clickable
 * QR-style tile built on it. Drawn clears to the theme background, prepares the Graphics through
 * Theme and calls Draw. While a reveal animation runs, it instead draws into an offscreen bitmap
 * and copies it with its alpha scaled by appear and shifted down. Mouse, focus and enabled
 * handlers keep Hovered and Pressed current and invalidate, so Draw always sees the latest state.
 * KeyboardNav is static and shared by every Drawn, so a mouse press on any one of them hides focus
 * rings in all of them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Folga
{
    internal abstract class Drawn : Control
    {
        /// <summary>
        /// Set on mouse enter and cleared on leave; subclasses read it in Draw.
        /// </summary>
        protected bool Hovered;
        /// <summary>
        /// True only between a left-button press and the next mouse up or leave.
        /// </summary>
        protected bool Pressed;
        /// <summary>
        /// Tick count in milliseconds at which the fade begins; ticks before it give a negative t,
        /// which keeps appear at 0.
        /// </summary>
        private int appearAt;
        private System.Windows.Forms.Timer appearTimer;
        /// <summary>
        /// Shared by every Drawn. FocusVisible needs it true, and a mouse press on any Drawn sets
        /// it false.
        /// </summary>
        public static bool KeyboardNav;

        protected abstract void Draw(Graphics g);

        /// <summary>
        /// Reveal progress from 0 to 1; at 1 OnPaint takes the direct path, and at 0 it paints only
        /// the background.
        /// </summary>
        private float appear = 1f;

        protected Drawn()
        {
            // UserPaint with AllPaintingInWmPaint sends all painting through OnPaint, and
            // OptimizedDoubleBuffer stops flicker while the reveal repaints on every tick.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Bg;
        }

        // Fades and slides the control in after the given delay.
        public void Reveal(int delay)
        {
            // With motion off nothing changes, so appear keeps its value (1 unless set otherwise)
            // and no timer runs.
            if (!Theme.Motion) return;
            appear = 0f;
            appearAt = Environment.TickCount + delay;
            // The timer is created once and reused; later calls only reset appear and appearAt and
            // restart it.
            if (appearTimer == null)
            {
                appearTimer = new System.Windows.Forms.Timer { Interval = 15 };
                appearTimer.Tick += (_, __) =>
                {
                    // t is progress over a 300 ms fade: with delay 45, a tick 195 ms after the
                    // call gives t = 150/300 = 0.5 and appear = Theme.Ease(0.5).
                    float t = (Environment.TickCount - appearAt) / 300f;
                    appear = t <= 0f ? 0f : Theme.Ease(t);
                    // Snaps to exactly 1 so OnPaint returns to direct drawing, and stops the timer
                    // until the next Reveal.
                    if (t >= 1f)
                    {
                        appear = 1f;
                        appearTimer.Stop();
                    }
                    Invalidate();
                };
            }
            appearTimer.Start();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Fully shown or zero-sized: draw straight to the screen. The size check also keeps
            // the Bitmap below from getting a zero dimension.
            if (appear >= 1f || Width <= 0 || Height <= 0)
            {
                e.Graphics.Clear(BackColor);
                Theme.Prepare(e.Graphics);
                Draw(e.Graphics);
                return;
            }
            e.Graphics.Clear(BackColor);
            // Still inside the delay, so only the background shows.
            if (appear <= 0f) return;

            using (var frame = new Bitmap(Width, Height))
            {
                using (var g = Graphics.FromImage(frame))
                {
                    g.Clear(BackColor);
                    Theme.Prepare(g);
                    Draw(g);
                }
                using (var attrs = new ImageAttributes())
                {
                    // Matrix33 scales the alpha channel, so appear = 0.4 draws the frame at 40%
                    // opacity.
                    attrs.SetColorMatrix(new ColorMatrix { Matrix33 = appear });
                    // The frame starts Theme.F(10) lower and slides up as appear grows; at appear
                    // 0.5 the shift is round(0.5 × F(10)).
                    int shift = (int)Math.Round((1f - appear) * Theme.F(10f));
                    e.Graphics.DrawImage(frame, new Rectangle(0, shift, Width, Height),
                        0, 0, Width, Height, GraphicsUnit.Pixel, attrs);
                }
            }
        }

        public virtual void Rescaled(float ratio) { }

        /// <summary>
        /// Raises Click the same way a real click does, so OnClick overrides run as well.
        /// </summary>
        public void Press() { OnClick(EventArgs.Empty); }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            Hovered = true;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving also clears Pressed, so a press dragged off the control isn't left drawn as
            // pressed.
            Hovered = Pressed = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any mouse press switches the shared focus-ring mode off.
            KeyboardNav = false;
            if (e.Button == MouseButtons.Left)
            {
                Pressed = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Pressed = false;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected bool FocusVisible { get { return Focused && KeyboardNav; } }

        protected void FocusRing(Graphics g, RectangleF r, float radius)
        {
            // Strokes the ring 1.5 scaled units inside r, 2 units wide, in Ink at alpha 120; it
            // draws nothing unless FocusVisible.
            if (FocusVisible)
                Theme.StrokeRound(g, Color.FromArgb(120, Theme.Ink),
                    RectangleF.Inflate(r, -Theme.F(1.5f), -Theme.F(1.5f)), radius, Theme.F(2f));
        }

        protected override void Dispose(bool disposing)
        {
            // The reveal timer exists only after the first Reveal with motion on, hence the null
            // check.
            if (disposing && appearTimer != null) appearTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    internal sealed class QrView : Drawn
    {
        public QrView()
        {
            Cursor = Cursors.Hand;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Opens the link with the system handler; any failure to start is swallowed.
            try { System.Diagnostics.Process.Start("https://product.example"); } catch { }
        }

        protected override void Draw(Graphics g)
        {
            // The tile is square and leaves F(30) below it for the caption, so its side is the
            // smaller of the width and the remaining height.
            float size = Math.Min((float)Width, Height - Theme.F(30f));
            // The half-pixel inset keeps the 1-pixel border inside the control.
            var box = new RectangleF(0.5f, 0.5f, size - 1f, size - 1f);
            Theme.FillRound(g, Color.White, box, Theme.F(14f));
            if (Theme.Dark)
                Theme.StrokeRound(g, Color.FromArgb(40, 255, 255, 255), box, Theme.F(14f), 1f);
            else
                Theme.StrokeRound(g, Theme.Hairline, box, Theme.F(14f), 1f);

            int modules = Rows.Length;
            float quiet = 3f;
            // Whole-pixel cells with a three-cell quiet zone on each side: for 25 rows and size
            // 176, cell = floor(176/31) = 5 and offset = (176 − 125)/2 = 25.5.
            float cell = (float)Math.Floor(size / (modules + 2f * quiet));
            float offset = (size - cell * modules) / 2f;

            SmoothingMode smoothing = g.SmoothingMode;
            // Antialiasing is off so adjoining modules meet without seams; the previous mode is
            // restored afterwards.
            g.SmoothingMode = SmoothingMode.None;
            using (var ink = new SolidBrush(Color.FromArgb(29, 29, 31)))
            {
                for (int y = 0; y < modules; y++)
                    for (int x = 0; x < modules; x++)
                        if (Rows[y][x] == '1')
                            g.FillRectangle(ink, offset + x * cell, offset + y * cell, cell, cell);
            }
            g.SmoothingMode = smoothing;

            Font font = Theme.UI(13f, false);
            string caption = L.T("Aponte a câmera do celular");
            // The caption is centred under the tile, F(20) below its bottom edge.
            Theme.Write(g, caption, font, Theme.Tertiary, (size - Theme.Measure(caption, font)) / 2f, size + Theme.F(20f));
        }

        /// <summary>
        /// Each string is one row and '1' marks a filled module. Draw uses the row count as the
        /// column count too, so each string must be exactly that long.
        /// </summary>
        private static readonly string[] Rows =
        {
            "1111111010111010101111111",
            "1000001000111001101000001",
            "1011101011000001001011101",
            "1011101010010101101011101",
            "1011101001111011101011101",
            "1000001011111001101000001",
            "1111111010101010101111111",
            "0000000010110101000000000",
            "0101011110110010111101101",
            "1010100011010100111000001",
            "1110001000110110010100011",
            "0001100110011101111010000",
            "0101001101011010111001011",
            "0111010000100010011101101",
            "1010001110010110100110101",
            "0101100101010100110010010",
            "1101101101110001111111100",
            "0000000011000111100011001",
            "1111111010110001101011011",
            "1000001010011001100011100",
            "1011101000000110111111011",
            "1011101010111000000111100",
            "1011101001100010000110101",
            "1000001011100011110001000",
            "1111111001111001110100011",
        };
    }
}
