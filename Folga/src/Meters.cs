/*
 * Draws three gauge cards in equal columns and animates their bars. Callers fill Values, Details
 * and Fracs by index 0 to 2, then call Glide. A 16 ms timer eases the private shown fractions
 * toward Fracs and stops once all three settle. Draw paints the bars from shown, never from Fracs
 * directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Folga
{
    /// <summary>
    /// Three live gauges side by side: a title, a big value, a detail line and a bar each. The
    /// bars glide toward Fracs once Glide is called, as CoreBars does.
    /// </summary>
    internal sealed class Meters : Drawn
    {
        public readonly string[] Titles = { L.T("Processador"), L.T("Placa de vídeo"), L.T("Memória") };
        // Nunca um 0% confiante antes da primeira leitura.
        public readonly string[] Values = { "—", "—", "—" };
        public readonly string[] Details = { "", "", "" };
        /// <summary>
        /// Targets for the bars; any float is accepted, since Clamp turns NaN into 0 and limits the
        /// rest to 0..1 before use.
        /// </summary>
        public readonly float[] Fracs = new float[3];
        /// <summary>
        /// The meter whose bar turns Danger at 90 %; -1 for none. CPU and GPU at full load are
        /// normal in games, so only memory warns by default.
        /// </summary>
        public int DangerIndex = 2;
        private readonly float[] shown = new float[3];
        private readonly Timer anim = new Timer { Interval = 16 };
        private bool compact;

        public Meters()
        {
            Height = Theme.S(104);
            anim.Tick += delegate
            {
                bool go = false;
                for (int i = 0; i < 3; i++)
                {
                    // Each tick closes 18 % of the remaining gap: going from 0 to 1 the bar shows
                    // 0.18, then 0.33, and the gap falls under 0.003 after about 30 ticks.
                    shown[i] += (Clamp(Fracs[i]) - shown[i]) * 0.18f;
                    // A bar within 0.003 of its target snaps onto it; one bar still moving keeps
                    // the timer running for all three.
                    if (Math.Abs(Clamp(Fracs[i]) - shown[i]) > 0.003f) go = true;
                    else shown[i] = Clamp(Fracs[i]);
                }
                if (!go) anim.Stop();
                Invalidate();
            };
        }

        public bool Compact
        {
            get { return compact; }
            set { compact = value; Height = Theme.S(compact ? 72 : 104); Invalidate(); }
        }

        public override void Rescaled(float ratio) { Height = Theme.S(compact ? 72 : 104); }

        static float Clamp(float v) { return float.IsNaN(v) ? 0f : Math.Max(0f, Math.Min(1f, v)); }

        public void Glide()
        {
            // Without motion the bars jump at once; the timer still starts, but it stops on its
            // first tick because no gap remains.
            if (!Theme.Motion) for (int i = 0; i < 3; i++) shown[i] = Clamp(Fracs[i]);
            anim.Start();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) anim.Dispose();
            base.Dispose(disposing);
        }

        protected override void Draw(Graphics g)
        {
            // Two gaps split three equal cards: a Width of 600 with a gap of 12 gives w = 192.
            float gap = Theme.F(12), w = (Width - gap * 2) / 3f;
            Font tf = Theme.UI(12f), vf = Theme.UI(compact ? 19f : 26f, true), df = Theme.UI(12f);
            for (int i = 0; i < 3; i++)
            {
                var r = new RectangleF(i * (w + gap), 0, w, Height);
                Theme.FillRound(g, Theme.Fill, r, Theme.F(10));
                float x = r.X + Theme.F(14), room = r.Width - Theme.F(28);
                Theme.Write(g, Theme.Ellipsize(Titles[i], tf, room), tf, Theme.Secondary, x, Theme.F(22));
                float vy = compact ? Theme.F(46) : Theme.F(58);
                Theme.Write(g, Values[i] ?? "—", vf, Theme.Ink, x, vy);
                if (!compact) Theme.Write(g, Theme.Ellipsize(Details[i], df, room), df, Theme.Tertiary, x, Theme.F(80));
                else
                {
                    // In compact mode the detail sits on the value's line, starting just after the
                    // measured value and ellipsized to the card's right padding.
                    float dx = x + Theme.Measure(Values[i], vf) + Theme.F(6);
                    Theme.Write(g, Theme.Ellipsize(Details[i], df, r.Right - Theme.F(14) - dx), df, Theme.Tertiary, dx, vy);
                }
                var track = new RectangleF(x, r.Bottom - Theme.F(12), room, Theme.F(3));
                Theme.FillRound(g, Theme.Hairline, track, track.Height / 2);
                float v = shown[i];
                // Danger follows the animated value, so the bar changes colour as it glides past
                // 0.9, not when Fracs is set.
                Color c = i == DangerIndex && v >= 0.9f ? Theme.Danger : Theme.Brand;
                // The fill is never narrower than the track is tall, so 0 still shows a round dot.
                Theme.FillRound(g, c, new RectangleF(track.X, track.Y, Math.Max(track.Height, track.Width * v), track.Height), track.Height / 2);
            }
        }
    }
}
