// In-app sentences with clickable highlighted words, and game session statistics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Folga
{
    // A sentence with inline, clickable highlighted words.
    internal sealed class Sentence : Drawn
    {
        private const float Px = 38f, LineH = 46f, ChevW = 18f;   // design-reference sizes, scaled per monitor
        /// <summary>
        /// Each entry is one line of runs exactly as passed to Set; Shown may join them for
        /// drawing, but pick counting always uses this list.
        /// </summary>
        private readonly List<Run[]> lines = new List<Run[]>();
        /// <summary>
        /// Hit rectangles of the picks in drawing order, rebuilt on every Draw; hover, click and
        /// key indices all refer to this list, so it stays empty until the first paint.
        /// </summary>
        private readonly List<RectangleF> picks = new List<RectangleF>();
        /// <summary>
        /// Index of the pick under the mouse, or -1 for none.
        /// </summary>
        private int hot = -1;
        /// <summary>
        /// Keyboard-selected pick; Draw clamps it to the current pick count.
        /// </summary>
        private int focusPick;
        public event Action<Rectangle> PickerClicked;              // screen rect of the clicked pick
        /// <summary>
        /// Like PickerClicked but also passes the pick's index in drawing order; Open raises
        /// PickerClicked first, then this.
        /// </summary>
        public event Action<int, Rectangle> PickerClickedAt;

        private bool oneLine;
        public bool OneLine
        {
            get { return oneLine; }
            // Height follows the shown line count, so joining two lines gives LineH + 6 design
            // units instead of 2 × LineH + 6.
            set { oneLine = value; Height = Theme.S(LineH * Shown().Count + 6f); Invalidate(); }
        }

        public override void Rescaled(float ratio)
        {
            Height = Theme.S(LineH * Shown().Count + 6f);
        }

        // The lines actually shown: joined into a single line when OneLine is set.
        private List<Run[]> Shown()
        {
            // With fewer than two lines there is nothing to join, so the stored list itself is
            // returned.
            if (!oneLine || lines.Count < 2) return lines;
            var joined = new List<Run>();
            foreach (Run[] l in lines)
            {
                // An empty result counts as ending in a space, so the first line gets no leading
                // separator; lines "Play" and "now" become "Play", " ", "now".
                string last = joined.Count > 0 ? (joined[joined.Count - 1].Text ?? "") : " ";
                if (!last.EndsWith(" ") && l.Length > 0 && !(l[0].Text ?? "").StartsWith(" "))
                    joined.Add(Run.Gray(" "));
                joined.AddRange(l);
            }
            return new List<Run[]> { joined.ToArray() };
        }

        public void Set(params Run[][] newLines)
        {
            lines.Clear(); lines.AddRange(newLines);
            Height = Theme.S(LineH * Shown().Count + 6f);
            // The control takes focus only when at least one run is a pick.
            bool any = lines.Any(l => l.Any(r => r.Pick));
            SetStyle(ControlStyles.Selectable, any);
            TabStop = any;            // the sentence behaves as one focusable item: ←/→ walk its picks
            Invalidate();
        }

        protected override void Draw(Graphics g)
        {
            picks.Clear();
            Font font = Theme.UI(Px, bold: true);     // these headline lines are always bold
            var shown = Shown();

            // When joined onto one line that is too wide, the font shrinks to fit.
            if (oneLine && shown.Count == 1 && Width > 0)
            {
                // The estimate adds each pick's 24-unit padding, matching the token width used
                // below. Example: 300 wide in a 240-wide control gives 38 × 240 / 300 = 30.4, so
                // size 30; the size never drops below 24.
                float w = shown[0].Sum(r => Theme.Measure(r.Text, font) + (r.Pick ? Theme.F(24) : 0f));
                if (w > Width) font = Theme.UI(Math.Max(24, (int)(Px * Width / w)), bold: true);
            }
            // With no picks this yields 0, since Max(0, -1) is 0.
            focusPick = Math.Max(0, Math.Min(focusPick, CountPicks() - 1));
            for (int li = 0; li < shown.Count; li++)
            {
                float y = Theme.F(li * LineH);
                float x = 0f;
                float baseY = Theme.BaselineIn(y, Theme.F(LineH), font);
                foreach (Run r in shown[li])
                {
                    float w = Theme.Measure(r.Text, font);
                    if (!r.Pick)
                    {
                        Theme.Write(g, r.Text, font, r.Color, x, baseY);
                        x += w;
                        continue;
                    }
                    var tokRect = new RectangleF(x, y, w + Theme.F(24), Theme.F(LineH));
                    int pick = picks.Count;
                    picks.Add(tokRect);
                    // The pill marks the hovered pick, or the focused one when focus cues are
                    // visible.
                    if (pick == hot || (FocusVisible && pick == focusPick))
                    {
                        var pill = new RectangleF(tokRect.X - Theme.F(8), tokRect.Y + Theme.F(1),
                                                  tokRect.Width + Theme.F(16), tokRect.Height - Theme.F(1));
                        Theme.FillRound(g, Theme.FillHover, pill, Theme.F(10));
                    }
                    Theme.Write(g, r.Text, font, r.Color, x, baseY);
                    // Caret + underline cue, so this reads as "click to change".
                    float cx = x + w + Theme.F(6) + Theme.F(ChevW) / 2f, cy = baseY - font.Size * 0.33f, a = Theme.F(5);
                    using (var pen = new Pen(Theme.Ink, Theme.F(2.2f)) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
                        g.DrawLines(pen, new[] { new PointF(cx - a, cy - a / 2), new PointF(cx, cy + a / 2), new PointF(cx + a, cy - a / 2) });
                    using (var br = new SolidBrush(Theme.Brand))
                        g.FillRectangle(br, tokRect.X, tokRect.Bottom - Theme.F(1), tokRect.Width, Theme.F(3));
                    // Advance by the whole token, padding included, so the caret stays inside the
                    // pick's hit area.
                    x += tokRect.Width;
                }
            }
        }

        private int CountPicks()
        {
            return lines.Sum(l => l.Count(r => r.Pick));
        }

        private int IndexAt(Point p)
        {
            for (int i = 0; i < picks.Count; i++)
                if (RectangleF.Inflate(picks[i], Theme.F(8), 0f).Contains(p)) return i;
            return -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int h = IndexAt(e.Location);
            Cursor = h >= 0 ? Cursors.Hand : Cursors.Default;
            // Repaints only when the hovered pick changes.
            if (h != hot) { hot = h; Invalidate(); }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hot = -1;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int h = IndexAt(e.Location);
            if (h >= 0) Open(h);
        }

        protected override bool IsInputKey(Keys key)
        {
            switch (key)
            {
                // Claiming these keys delivers them to OnKeyDown instead of letting the form use
                // them for focus navigation.
                case Keys.Left: case Keys.Right: case Keys.Down:
                    return true;                       // arrows walk and open the picks
                default:
                    return base.IsInputKey(key);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // picks is filled by Draw, so keys do nothing before the first paint or when there are
            // no picks.
            if (picks.Count == 0) return;
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                // Clamped, not wrapped: Right on the last pick stays put.
                int next = Math.Max(0, Math.Min(picks.Count - 1, focusPick + (e.KeyCode == Keys.Right ? 1 : -1)));
                if (next != focusPick) { focusPick = next; Invalidate(); }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space || e.KeyCode == Keys.Down)
            {
                // Min keeps the index in range if focusPick has not yet been clamped by a repaint.
                Open(Math.Min(focusPick, picks.Count - 1));
                e.Handled = true;
            }
        }

        private void Open(int i)
        {
            // Client coordinates become screen coordinates, so a listener can place a popup at the
            // word.
            Rectangle screen = RectangleToScreen(Rectangle.Round(picks[i]));
            if (PickerClicked != null) PickerClicked(screen);
            if (PickerClickedAt != null) PickerClickedAt(i, screen);
        }
    }

    // Average and peak of one metric within a game session.
    internal sealed class SessionStat
    {
        /// <summary>
        /// Has tests only Avg, so a stat with Max set but Avg still -1 counts as having no data.
        /// </summary>
        public double Avg = -1, Max = -1;                 // -1 when there is no data
        public bool Has { get { return Avg >= 0; } }
    }

    internal sealed class GameSession
    {
        public string Game = "", Profile;
        public DateTime Start;
        public int Seconds;
        public int Samples;
        public bool Mixed;
        public bool Partial;
        public readonly Dictionary<string, SessionStat> Stats = new Dictionary<string, SessionStat>();   // keyed by metric

        public SessionStat Get(string key)
        {
            SessionStat s;
            // A missing key yields a new empty stat that is not added to Stats, so Has is false
            // and changes to it are not kept.
            return Stats.TryGetValue(key, out s) ? s : new SessionStat();
        }
    }
}
