/*
 * Draws a horizontal bar split into proportional segments, with a header and hint above it and a
 * legend line below, and reports clicks on segments. Seg holds each slice's weight, colors and two
 * text lines. SetSegs replaces the list, and Rects turns the weights into rectangles across the
 * track. Draw and the hit test in At both use Rects, so what is drawn and what is clicked always
 * agree. Every setter invalidates, and Busy starts a timer that only repaints, while Draw works
 * out the sheen position from elapsed ticks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Folga
{
    /// <summary>
    /// One proportional slice of a DriveBar: Value is a relative weight (bytes, seconds, points).
    /// </summary>
    internal sealed class Seg
    {
        public double Value;
        public Color Fill, Ink, SubInk;
        public string Label, Sub;

        public static Seg Make(double value, Color fill, Color ink, Color subInk, string label, string sub)
        {
            // Negative weights become 0 and null texts become empty, so drawing can measure Label
            // and Sub without null checks.
            return new Seg { Value = Math.Max(0, value), Fill = fill, Ink = ink, SubInk = subInk, Label = label ?? "", Sub = sub ?? "" };
        }
    }

    /// <summary>
    /// The drive bar: a header line, the segments with their labels inside, and a legend under
    /// them. One segment can show progress, one can be selected, and Busy runs a sheen over it.
    /// </summary>
    internal sealed class DriveBar : Drawn
    {
        private string header = "", hint = "", legend = "";
        private Color swatch = Color.Empty;
        private List<Seg> segs = new List<Seg>();
        /// <summary>
        /// Indices into segs, with -1 meaning none. hot is the segment under the mouse.
        /// </summary>
        private int progressSeg = -1, selected = -1, hot = -1;
        private float progress;
        private bool busy;
        /// <summary>
        /// The timer's only job is to repaint every 30 ms while Busy.
        /// </summary>
        private readonly Timer sheen = new Timer { Interval = 30 };
        private int sheenAt;
        private Action<int> clicked;

        public event Action<int> SegmentClicked
        {
            // Adding a handler switches the cursor to a hand and turns on hover highlighting in
            // OnMouseMove.
            add { clicked += value; Cursor = Cursors.Hand; }
            remove { clicked -= value; }
        }

        public string Header { get { return header; } set { header = value ?? ""; Invalidate(); } }
        public string Hint { get { return hint; } set { hint = value ?? ""; Invalidate(); } }
        public string Legend { get { return legend; } set { legend = value ?? ""; Invalidate(); } }
        public Color LegendSwatch { get { return swatch; } set { swatch = value; Invalidate(); } }
        public int ProgressSeg { get { return progressSeg; } set { progressSeg = value; Invalidate(); } }
        public int Selected { get { return selected; } set { selected = value; Invalidate(); } }
        /// <summary>
        /// Clamped to the range 0 to 1, so 1.5 becomes 1 and -0.2 becomes 0.
        /// </summary>
        public float Progress { get { return progress; } set { progress = Math.Max(0f, Math.Min(1f, value)); Invalidate(); } }

        public bool Busy
        {
            get { return busy; }
            set
            {
                busy = value;
                // Setting Busy true resets sheenAt, so the sweep restarts from the left. With
                // Theme.Motion off the timer stays stopped and Draw holds the band still at the
                // middle.
                if (busy && Theme.Motion) { sheenAt = Environment.TickCount; sheen.Start(); }
                else sheen.Stop();
                Invalidate();
            }
        }

        public DriveBar()
        {
            // The same scaled height is applied again in Rescaled, so the fixed offsets used in
            // Draw stay inside the control.
            Height = Theme.S(112);
            sheen.Tick += delegate { Invalidate(); };
        }

        public override void Rescaled(float ratio) { Height = Theme.S(112); }

        public void SetSegs(List<Seg> list)
        {
            segs = list ?? new List<Seg>();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) sheen.Dispose();
            base.Dispose(disposing);
        }

        private RectangleF Track { get { return new RectangleF(0, Theme.F(34), Width, Theme.F(52)); } }

        // Each segment's rectangle inside the track, in list order.
        private List<RectangleF> Rects()
        {
            var r = new List<RectangleF>();
            RectangleF t = Track;
            double sum = segs.Sum(s => s.Value);
            float x = t.X;
            foreach (Seg s in segs)
            {
                // Each width is its share of the sum: weights 30, 10 and 60 on a 400-pixel track
                // give 120, 40 and 240. With all weights at 0 every width is 0, and nothing is
                // drawn or clickable.
                float w = sum <= 0 ? 0f : (float)(t.Width * s.Value / sum);
                r.Add(new RectangleF(x, t.Y, w, t.Height));
                x += w;
            }
            return r;
        }

        protected override void Draw(Graphics g)
        {
            Font hf = Theme.UI(15f, true), sf = Theme.UI(13f);
            float hintW = Theme.Measure(hint, sf);
            Theme.Write(g, Theme.Ellipsize(header, hf, Width - hintW - Theme.F(16)), hf, Theme.Ink, 0, Theme.F(20));
            Theme.Write(g, hint, sf, Theme.Tertiary, Width - hintW, Theme.F(20));

            RectangleF track = Track;
            Theme.FillRound(g, Theme.Fill, track, Theme.F(10));
            List<RectangleF> rects = Rects();
            // The previous clip is saved so the labels and sheen drawn afterwards aren't cut by
            // the rounded path.
            Region old = g.Clip;
            // Só as pontas da barra são redondas: os pedaços se encostam dentro dela.
            using (var path = Theme.RoundPath(track, Theme.F(10))) g.SetClip(path);
            for (int i = 0; i < segs.Count; i++)
            {
                RectangleF r = rects[i];
                if (r.Width <= 0f) continue;
                Color fill = segs[i].Fill;
                // Com um pedaço escolhido, os outros somem um pouco no fundo.
                if (selected >= 0 && i != selected) fill = Theme.Mix(fill, Theme.Bg, 0.6f);
                else if (i == hot) fill = Theme.Mix(fill, Theme.Ink, 0.08f);
                using (var b = new SolidBrush(fill)) g.FillRectangle(b, r);
                // The overlay covers the segment from its left edge for the Progress fraction of
                // its width, in the brand color, over the segment's fill.
                if (i == progressSeg && progress > 0f)
                    using (var b = new SolidBrush(Theme.Brand)) g.FillRectangle(b, r.X, r.Y, r.Width * progress, r.Height);
            }
            g.Clip = old;
            // Labels are drawn in a second pass after the clip is restored, so no later segment
            // fill covers a neighbour's text.
            for (int i = 0; i < segs.Count; i++) DrawLabels(g, segs[i], rects[i]);

            if (busy)
            {
                // A faixa clara que corre pela barra enquanto mede.
                float t = Theme.Motion ? ((Environment.TickCount - sheenAt) % 1400) / 1400f : 0.5f;
                // The band is 18% of the track wide and moves from just left of the track to just
                // right of it every 1.4 s. At t = 0.5 on a 400-pixel track, w is 72 and x is -72 +
                // 472 × 0.5 = 164. The intersection then trims it to the track.
                float w = track.Width * 0.18f, x = track.X - w + (track.Width + w) * t;
                var band = RectangleF.Intersect(track, new RectangleF(x, track.Y, w, track.Height));
                Theme.FillRound(g, Color.FromArgb(50, 255, 255, 255), band, Theme.F(6));
            }

            float lx = 0;
            // The swatch dot and the 16-pixel indent appear only when a swatch color and legend
            // text are both set.
            if (swatch != Color.Empty && legend.Length > 0)
            {
                Theme.FillRound(g, swatch, new RectangleF(0, Theme.F(100), Theme.F(10), Theme.F(10)), Theme.F(5));
                lx = Theme.F(16);
            }
            Theme.Write(g, Theme.Ellipsize(legend, sf, Width - lx), sf, Theme.Secondary, lx, Theme.F(109));
        }

        private void DrawLabels(Graphics g, Seg s, RectangleF r)
        {
            Font lf = Theme.UI(13f, true), sf = Theme.UI(12f);
            float pad = Theme.F(10), room = r.Width - pad * 2;
            // A segment too narrow for 24 scaled pixels of text room shows no text at all. Each
            // line is drawn only if it fits whole, so the label and sub line can appear
            // independently.
            if (room < Theme.F(24)) return;
            if (Theme.Measure(s.Label, lf) <= room) Theme.Write(g, s.Label, lf, s.Ink, r.X + pad, r.Y + Theme.F(22));
            if (s.Sub.Length > 0 && Theme.Measure(s.Sub, sf) <= room) Theme.Write(g, s.Sub, sf, s.SubInk, r.X + pad, r.Y + Theme.F(40));
        }

        private int At(Point p)
        {
            List<RectangleF> rects = Rects();
            // Returns the first segment whose rectangle holds the point, or -1 when the point is
            // outside every segment.
            for (int i = 0; i < rects.Count; i++) if (rects[i].Width > 0 && rects[i].Contains(p)) return i;
            return -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With no click handler hot stays -1, so nothing highlights. A repaint happens only
            // when the hovered index changes.
            int i = clicked == null ? -1 : At(e.Location);
            if (i != hot) { hot = i; Invalidate(); }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int i = At(e.Location);
            if (i >= 0 && clicked != null) clicked(i);
        }
    }
}
