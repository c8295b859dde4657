/*
 * Draws a vertically scrolling list of rows inside one control and turns mouse, wheel and keyboard
 * input into per-row callbacks. SetRows supplies the data, and Draw places each row at its index
 * times the scaled row height minus the scroll offset. Draw also records each action pill's
 * rectangle, so later mouse moves and clicks hit-test against what was last painted. Scrolling
 * only sets a target: a 15 ms timer eases the drawn offset toward it, fades the thumb in and out,
 * and widens the thumb under the pointer. Clicks, keys and nested accessible objects all share
 * focusRow, MoveFocus and Activate, and the accessible objects expose each row to screen readers
 * by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Folga
{
    // ------------------------------------------------------------------
    //  RowList — a native-feeling settings list: rounded rows with a
    //  hover fill, switches, action buttons, and a smoothly scrolling
    //  viewport with top/bottom fades that appear only when there is
    //  something to scroll to.
    // ------------------------------------------------------------------

    /// <summary>A scroll list that behaves like a native WinUI list box: eased wheel
    /// scrolling, a thin thumb that appears on demand, and content fading out at the
    /// edges instead of clipping.</summary>
    internal sealed class RowList : Drawn
    {
        /// <summary>
        /// Row height, fade band height and the right-hand gutter kept for the thumb, in units
        /// passed through Theme.F before use; Fade also sizes the icon square and switch track, and
        /// BarGutter also serves as a font size.
        /// </summary>
        const float RowH = 54f, Fade = 22f, BarGutter = 14f;

        /// <summary>
        /// Replaced wholesale by SetRows and read by index from the accessible objects below.
        /// </summary>
        List<Row> rows = new List<Row>();
        /// <summary>
        /// When any row has an icon or badge, every row reserves the icon column so all titles
        /// start at the same x.
        /// </summary>
        bool anyIcon;
        /// <summary>
        /// Row under the pointer, or -1 when there is none.
        /// </summary>
        int hot = -1;
        int focusRow = -1;
        /// <summary>
        /// Rebuilt on every Draw with one entry per row, left Empty for rows without that pill or
        /// rows off-screen, so hit tests match the last paint.
        /// </summary>
        readonly List<RectangleF> action2Rects = new List<RectangleF>();
        readonly List<RectangleF> actionRects = new List<RectangleF>();

        /// <summary>
        /// offset is what is drawn and target is where scrolling is heading; Step closes the gap a
        /// little each tick.
        /// </summary>
        float offset, target;                       // vertical scroll, eased
        /// <summary>
        /// Both blend between 0 and 1: opacity of the thumb, and how far it has widened from 4 to 8
        /// units.
        /// </summary>
        float barAlpha, barWide;                    // thumb presence and width
        /// <summary>
        /// Environment.TickCount of the last scroll; the thumb stays wanted for 900 ms after it.
        /// </summary>
        int lastScroll;
        bool hotAction, hotAction2;
        bool overBar, dragging;
        /// <summary>
        /// Pointer y and scroll offset when a thumb drag began, so the drag maps absolute pointer
        /// travel rather than accumulating deltas.
        /// </summary>
        float dragStartY, dragStartOffset;
        /// <summary>
        /// Drives Step; started by any scroll or hover change of the bar, and stops itself once
        /// everything has settled.
        /// </summary>
        readonly Timer anim = new Timer { Interval = 15 };

        public RowList()
        {
            // Lets the control take focus so key and wheel input reach it.
            SetStyle(ControlStyles.Selectable, true);
            AccessibleRole = AccessibleRole.List;
            anim.Tick += delegate { Step(); };
        }

        /// <summary>
        /// Replaces the rows and keeps the scroll position where it still fits: shrinking a tall
        /// list to three rows clamps the offset to 0, and a focus index past the new end moves to
        /// the last row, or to -1 when the list is empty. The list is held by reference, so later
        /// changes to it show on the next paint.
        /// </summary>
        public void SetRows(List<Row> list)
        {
            rows = list;
            anyIcon = list.Exists(delegate (Row r) { return r.Icon != null || r.Badge != null; });
            // Both values are clamped together so the change does not animate.
            target = offset = Math.Max(0, Math.Min(offset, MaxOffset));
            if (focusRow >= rows.Count) focusRow = rows.Count - 1;
            Invalidate();
        }

        public List<Row> Rows { get { return rows; } }
        /// <summary>
        /// Setting goes through MoveFocus, so the value is clamped and the row is scrolled into
        /// view.
        /// </summary>
        public int FocusRow { get { return focusRow; } set { MoveFocus(value); } }
        /// <summary>
        /// Content height minus viewport height, never below 0; e.g. 10 rows at 54 in a 300-high
        /// list give 540 - 300 = 240.
        /// </summary>
        float MaxOffset { get { return Math.Max(0, rows.Count * Theme.F(RowH) - Height); } }
        public bool Scrollable { get { return MaxOffset > 0; } }

        /// <summary>
        /// Info rows count as clickable only when they have an Opened handler; this decides whether
        /// hovering paints a fill.
        /// </summary>
        static bool Clickable(Row r) { return r.Kind != RowKind.Info || r.Opened != null; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A taller viewport lowers MaxOffset, so the offset is pulled back to stay in range.
            target = offset = Math.Max(0, Math.Min(offset, MaxOffset));
        }

        /// <summary>
        /// Scaling both values by the ratio keeps the same content at the top when row height
        /// changes with scale, then clamps to the new range.
        /// </summary>
        public override void Rescaled(float ratio)
        {
            target = Math.Max(0, Math.Min(MaxOffset, target * ratio));
            offset = Math.Max(0, Math.Min(MaxOffset, offset * ratio));
            Invalidate();
        }

        /// <summary>
        /// Clamps the target, stamps lastScroll so the thumb shows, and starts the easing; when
        /// Theme.Motion is off the offset jumps straight to the target.
        /// </summary>
        void ScrollTo(float value)
        {
            target = Math.Max(0, Math.Min(MaxOffset, value));
            lastScroll = Environment.TickCount;
            if (!Theme.Motion) offset = target;
            anim.Start();
        }

        /// <summary>
        /// Clamps the index and scrolls just enough to show the row plus one fade band of margin.
        /// Example with RowH 54, Fade 22, Height 300 and target 0, focusing row 5: top 270, bottom
        /// 324; 324 + 22 exceeds 300, so it scrolls to 46.
        /// </summary>
        void MoveFocus(int i)
        {
            if (rows.Count == 0) { focusRow = -1; return; }
            i = Math.Max(0, Math.Min(rows.Count - 1, i));
            bool moved = i != focusRow;
            focusRow = i;
            float top = i * Theme.F(RowH), bottom = top + Theme.F(RowH);
            // Without scrolling there are no fade bands, so no margin is needed.
            float pad = Scrollable ? Theme.F(Fade) : 0;
            if (top - pad < target) ScrollTo(top - pad);
            else if (bottom + pad > target + Height) ScrollTo(bottom + pad - Height);
            Invalidate();
            // Screen readers are told only when focus actually changed while the control has
            // focus.
            if (moved && Focused) AccessibilityNotifyClients(AccessibleEvents.Focus, focusRow);
        }

        /// <summary>
        /// Each tick moves the offset 22% of the remaining gap, e.g. a gap of 100 drops to 78, and
        /// snaps once the gap is within 0.4. The thumb is wanted while dragging, hovered, or within
        /// 900 ms of a scroll.
        /// </summary>
        void Step()
        {
            bool moving = Math.Abs(target - offset) > 0.4f;
            offset = moving ? offset + (target - offset) * 0.22f : target;
            bool showBar = Scrollable && (dragging || overBar || Environment.TickCount - lastScroll < 900);
            barAlpha += ((showBar ? 1f : 0f) - barAlpha) * 0.2f;
            barWide += ((overBar || dragging ? 1f : 0f) - barWide) * 0.25f;
            // Stopping waits until scrolling has settled and both blends are within 0.02 of their
            // goals.
            if (!moving && Math.Abs(barAlpha - (showBar ? 1 : 0)) < 0.02f
                        && Math.Abs(barWide - ((overBar || dragging) ? 1 : 0)) < 0.02f)
            {
                // Snapping to 0 lets Draw's 0.02 threshold skip the thumb once the fade is done.
                if (!showBar) barAlpha = 0;
                if (!showBar) anim.Stop();
                else if (!dragging && !overBar && Environment.TickCount - lastScroll >= 900) anim.Stop();
            }
            Invalidate();
        }

        /// <summary>
        /// The thumb's length is the viewport's share of the content, at least 32 units, and its y
        /// position follows the scroll fraction. With Height 300 and content 540, length = 90000 /
        /// 540 ≈ 166.7; at offset 240 (the maximum), y = 133.3, so the thumb's bottom meets the
        /// list's bottom.
        /// </summary>
        RectangleF Thumb()
        {
            float content = rows.Count * Theme.F(RowH);
            float thickness = Theme.F(4) + Theme.F(4) * barWide;             // 4px, widens to 8 on hover
            float len = Math.Max(Theme.F(32), Height * Height / content);
            float y = (Height - len) * (MaxOffset > 0 ? offset / MaxOffset : 0);
            return new RectangleF(Width - Theme.F(3) - thickness, y, thickness, len);
        }

        /// <summary>
        /// When the list scrolls, rows narrow by the gutter so the thumb never overlaps them.
        /// </summary>
        float RowWidth { get { return Width - (Scrollable ? Theme.F(BarGutter) : 0); } }

        /// <summary>
        /// Paints the rows, then draws the fade bands and thumb over them. Within a row, the
        /// right-hand items are placed first, moving rightEdge leftwards (switch or pills, then the
        /// Right text). The width left over goes to the title and detail, which are ellipsized to
        /// fit.
        /// </summary>
        protected override void Draw(Graphics g)
        {
            actionRects.Clear();
            action2Rects.Clear();
            Font title = Theme.UI(15, true), detail = Theme.UI(13, false);
            Font subFont = Theme.UI(BarGutter, false), badge = Theme.UI(13, true);
            float rowW = RowWidth;
            // Badge column width: a fixed sample string plus padding when any badge exists,
            // otherwise the plain icon size.
            float iconCol = rows.Exists(delegate (Row b) { return b.Badge != null; })
                ? Theme.Measure("8.888", Theme.UI(10, true)) + Theme.F(10)
                : Theme.F(Fade);
            // Widened to fit the widest badge, measured in the same font the badge is drawn with.
            foreach (Row nr in rows)
                if (nr.Badge != null) iconCol = Math.Max(iconCol, Theme.Measure(nr.Badge, Theme.UI(nr.Badge.Length > 2 ? 10 : 12, true)) + Theme.F(10));
            for (int i = 0; i < rows.Count; i++)
            {
                Row r = rows[i];
                float y = i * Theme.F(RowH) - offset;
                // Slots are added before the visibility test, so both lists stay indexed by row
                // even for skipped rows.
                actionRects.Add(RectangleF.Empty); action2Rects.Add(RectangleF.Empty);
                // Rows lying wholly above or below the viewport are not drawn.
                if (y + Theme.F(RowH) < 0 || y > Height) continue;

                RectangleF box = new RectangleF(0, y, rowW, Theme.F(RowH));
                bool focused = i == focusRow && FocusVisible;
                if (r.Highlight)
                    Theme.FillRound(g, Theme.Tint(Theme.Brand, Theme.Dark ? 0.16f : 0.09f), box, Theme.F(8));
                // Focus fills the row even when it isn't clickable; hover fills it only when it
                // is.
                if ((i == hot && Clickable(r)) || focused)
                    Theme.FillRound(g, Theme.FillHover, box, Theme.F(8));
                if (focused) FocusRing(g, box, Theme.F(8));

                float x = box.X + Theme.F(12);
                if (r.Icon != null || anyIcon)
                {
                    float s = Theme.F(Fade);
                    RectangleF ic = new RectangleF(x, y + (box.Height - s) / 2, s, s);
                    // An image wins over a badge, and a badge wins over the initial-letter tile.
                    if (r.Icon != null) g.DrawImage(r.Icon, ic);
                    else if (r.Badge != null)
                    {
                        // Badges longer than two characters get the smaller font.
                        Font bf = Theme.UI(r.Badge.Length > 2 ? 10 : 12, true);
                        // The pill is never narrower than the square icon slot, and it is centred
                        // within the shared badge column.
                        float w = Math.Max(s, Theme.Measure(r.Badge, bf) + Theme.F(10));
                        RectangleF pill = new RectangleF(ic.X + (iconCol - w) / 2, ic.Y, w, s);
                        // Color.Empty on a row means the theme default colour is used.
                        Theme.FillRound(g, r.BadgeBack == Color.Empty ? Theme.Fill : r.BadgeBack, pill, s / 2);
                        Theme.Write(g, r.Badge, bf, r.BadgeInk == Color.Empty ? Theme.Secondary : r.BadgeInk,
                            pill.X + (w - Theme.Measure(r.Badge, bf)) / 2, Theme.BaselineIn(pill.Y, s, bf));
                    }
                    else
                    {
                        Theme.FillRound(g, Theme.Fill, ic, Theme.F(6));
                        // An empty title gets a dot in place of an initial.
                        string ini = r.Title.Length > 0 ? r.Title.Substring(0, 1).ToUpperInvariant() : "·";
                        Font f = Theme.UI(12, true);
                        Theme.Write(g, ini, f, Theme.Secondary,
                            ic.X + (s - Theme.Measure(ini, f)) / 2, Theme.BaselineIn(ic.Y, s, f));
                    }
                    x += iconCol + Theme.F(BarGutter);
                }

                float rightEdge = box.Right - Theme.F(12);
                if (r.Kind == RowKind.Switch)
                {
                    // native-looking toggle: a track with the knob leaning on its edge
                    float tw = Theme.F(38), th = Theme.F(Fade);
                    RectangleF track = new RectangleF(rightEdge - tw, y + (box.Height - th) / 2, tw, th);
                    Theme.FillRound(g, r.On ? Theme.Brand : Theme.Hairline, track, th / 2);
                    float knob = Theme.F(18);
                    // The knob sits 2 units inside the track's right end when on and inside its
                    // left end when off.
                    float kx = r.On ? track.Right - knob - Theme.F(2) : track.X + Theme.F(2);
                    RectangleF kr = new RectangleF(kx, track.Y + Theme.F(2), knob, knob);
                    Theme.Shadow(g, kr, knob / 2, 2, 40);
                    using (SolidBrush b = new SolidBrush(Color.White)) g.FillEllipse(b, kr);
                    rightEdge = track.X - Theme.F(16);
                }
                else if (r.Kind == RowKind.Action)
                {
                    float w = Theme.Measure(r.ActionText, badge) + Theme.F(24), h = Theme.F(30);
                    RectangleF pill = new RectangleF(rightEdge - w, y + (box.Height - h) / 2, w, h);
                    // Kept so mouse hover and clicks can find this pill later.
                    actionRects[i] = pill;
                    // The pill darkens only when the pointer is on the pill itself, not merely on
                    // the row.
                    Theme.FillRound(g, i == hot && hotAction ? Theme.Hairline : Theme.Fill, pill, h / 2);
                    Theme.Write(g, r.ActionText, badge, Theme.Ink, pill.X + Theme.F(12), Theme.BaselineIn(pill.Y, pill.Height, badge));
                    rightEdge = pill.X - Theme.F(16);
                    if (!string.IsNullOrEmpty(r.Action2Text))
                    {
                        float w2 = Theme.Measure(r.Action2Text, badge) + Theme.F(24);
                        // The second pill sits 8 units to the left of the first.
                        RectangleF pill2 = new RectangleF(pill.X - Theme.F(8) - w2, pill.Y, w2, h);
                        action2Rects[i] = pill2;
                        Theme.FillRound(g, i == hot && hotAction2 ? Theme.Hairline : Theme.Fill, pill2, h / 2);
                        Theme.Write(g, r.Action2Text, badge, Theme.Ink, pill2.X + Theme.F(12), Theme.BaselineIn(pill2.Y, pill2.Height, badge));
                        rightEdge = pill2.X - Theme.F(16);
                    }
                }

                // The Right text goes to the left of any switch or pills.
                if (!string.IsNullOrEmpty(r.Right))
                {
                    float w = Theme.Measure(r.Right, subFont);
                    Theme.Write(g, r.Right, subFont, r.RightColor == Color.Empty ? Theme.Secondary : r.RightColor,
                        rightEdge - w, Theme.BaselineIn(y, box.Height, subFont));
                    rightEdge -= w + Theme.F(16);
                }

                // Whatever width the right-hand items left over.
                float textW = rightEdge - x;
                // Without detail text the title is vertically centred; with it, title and detail
                // sit on fixed baselines 24 and 42 units down.
                if (string.IsNullOrEmpty(r.Detail))
                    Theme.Write(g, Theme.Ellipsize(r.Title, title, textW), title, Theme.Ink, x, Theme.BaselineIn(y, box.Height, title));
                else
                {
                    Theme.Write(g, Theme.Ellipsize(r.Title, title, textW), title, Theme.Ink, x, y + Theme.F(24));
                    Theme.Write(g, Theme.Ellipsize(r.Detail, detail, textW), detail, Theme.Tertiary, x, y + Theme.F(42));
                }
            }

            // A list that cannot scroll has no fades and no thumb.
            if (!Scrollable) return;

            // mask each end out progressively, gone once that end is reached
            float topGain = Math.Min(1f, offset / Theme.F(Fade));
            float bottomGain = Math.Min(1f, (MaxOffset - offset) / Theme.F(Fade));
            if (topGain > 0)
                FadeBand(g, 0, Theme.F(Fade), true, topGain);
            if (bottomGain > 0)
                FadeBand(g, Height - Theme.F(Fade), Theme.F(Fade), false, bottomGain);

            // A nearly invisible thumb is skipped; dragging draws it darker (alpha 150 rather than
            // 95).
            if (barAlpha > 0.02f)
            {
                RectangleF thumb = Thumb();
                Theme.FillRound(g, Color.FromArgb((int)(barAlpha * (dragging ? 150 : 95)), Theme.Ink),
                    thumb, thumb.Width / 2);
            }
        }

        /// <summary>
        /// Covers the rows, but not the gutter, with a vertical gradient of the background colour,
        /// opaque at the band's outer edge and scaled by strength. The brush rectangle reaches one
        /// pixel past each end, so the band's edges stay inside the gradient.
        /// </summary>
        void FadeBand(Graphics g, float y, float h, bool top, float strength)
        {
            RectangleF r = new RectangleF(0, y, Width - Theme.F(BarGutter), h);
            Color solid = Color.FromArgb((int)(255 * strength), Theme.Bg);
            using (LinearGradientBrush b = new LinearGradientBrush(
                new RectangleF(0, y - 1, 10, h + 2),
                top ? solid : Color.FromArgb(0, Theme.Bg),
                top ? Color.FromArgb(0, Theme.Bg) : solid,
                LinearGradientMode.Vertical))
                g.FillRectangle(b, r);
        }

        /// <summary>
        /// Adds the scroll offset and divides by row height: pointer y 30 at offset 100 gives 130 /
        /// 54 → row 2. Points past the last row or inside the gutter return -1.
        /// </summary>
        int IndexAt(Point p)
        {
            int i = (int)((p.Y + offset) / Theme.F(RowH));
            return i >= 0 && i < rows.Count && p.X < Width - Theme.F(BarGutter) ? i : -1;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Taking focus lets wheel input come to this list.
            if (Scrollable && !Focused) Focus();    // so the wheel scrolls here
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only left presses in the gutter of a scrollable list are handled here; presses on
            // rows are handled in OnMouseClick.
            if (!Scrollable || e.Button != MouseButtons.Left || e.X < Width - Theme.F(BarGutter)) return;
            RectangleF thumb = Thumb();
            // The hit area is widened 6 units on each side so the thin thumb is easy to grab.
            if (thumb.Contains(e.X, e.Y) ||
                RectangleF.Inflate(thumb, Theme.F(6), 0).Contains(e.X, e.Y))
            {
                dragging = true;                    // grab the thumb
                dragStartY = e.Y;
                dragStartOffset = offset;
            }
            else ScrollTo(target + (e.Y < thumb.Y ? -Height : Height) * 0.9f);   // page toward the click
            anim.Start();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragging)
            {
                dragging = false;
                // The thumb lingers for the usual 900 ms before fading.
                lastScroll = Environment.TickCount;   // let the bar linger, then fade
                anim.Start();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                // 1:1 with the thumb: moving the thumb's travel moves the content its travel
                RectangleF thumb = Thumb();
                // Pointer travel across the free track maps to the full scroll range: with track
                // 133.3 and MaxOffset 240, a 10-unit drag scrolls 18.
                float track = Height - thumb.Height;
                // A thumb as tall as the list leaves no track, and dividing by it would fail.
                if (track > 0)
                    target = offset = Math.Max(0, Math.Min(MaxOffset,
                        dragStartOffset + (e.Y - dragStartY) / track * MaxOffset));
                lastScroll = Environment.TickCount;
                Invalidate();
                return;
            }
            // Entering or leaving the gutter restarts the timer so the thumb can widen or narrow.
            bool bar = Scrollable && e.X >= Width - Theme.F(BarGutter);
            if (bar != overBar) { overBar = bar; anim.Start(); }
            int i = IndexAt(e.Location);
            // Tested against rectangles from the last paint, so the pill hover state follows what
            // is on screen.
            bool ho = i >= 0 && i < actionRects.Count && actionRects[i].Contains(e.Location);
            bool ho2 = i >= 0 && i < action2Rects.Count && action2Rects[i].Contains(e.Location);
            // The hand cursor shows for switches, openable rows and pills, even on action rows
            // whose body does nothing.
            bool clickable = i >= 0 && (rows[i].Kind == RowKind.Switch || rows[i].Opened != null || ho || ho2);
            Cursor = clickable ? Cursors.Hand : Cursors.Default;
            // The list is repainted only when the hover state changes.
            if (i != hot || ho != hotAction || ho2 != hotAction2)
            {
                hot = i; hotAction = ho; hotAction2 = ho2;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hot = -1; hotAction = false;
            if (overBar) { overBar = false; anim.Start(); }
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!Scrollable) return;
            // one wheel click ~1.5 rows, eased rather than jumped
            ScrollTo(target - e.Delta / 120f * Theme.F(RowH) * 1.5f);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // The first row gets focus on entry only when KeyboardNav is set.
            if (focusRow < 0 && rows.Count > 0 && KeyboardNav) MoveFocus(0);
            if (focusRow >= 0) AccessibilityNotifyClients(AccessibleEvents.Focus, focusRow);
        }

        protected override bool IsInputKey(Keys key)
        {
            // Returning true keeps these keys from being used for form navigation and sends them
            // to OnKeyDown; combinations with Control or Alt are left to the base.
            Keys k = key & Keys.KeyCode;
            if ((key & (Keys.Control | Keys.Alt)) != 0) return base.IsInputKey(key);
            return k == Keys.Prior || k == Keys.Next || k == Keys.Home || k == Keys.End
                || k == Keys.Up || k == Keys.Down || k == Keys.Space || k == Keys.Return
                || k == Keys.Right || base.IsInputKey(key);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (rows.Count == 0 || e.Control || e.Alt) return;
            // One page is the count of whole visible rows minus one, at least 1: a height of 300
            // with 54-unit rows gives 5 - 1 = 4.
            int page = Math.Max(1, (int)(Height / Theme.F(RowH)) - 1);
            int cur = focusRow < 0 ? -1 : focusRow;
            switch (e.KeyCode)
            {
                case Keys.Down: MoveFocus(cur + 1); break;
                // Up with no row focused goes to the first row rather than to -1.
                case Keys.Up: MoveFocus(cur < 0 ? 0 : cur - 1); break;
                case Keys.Next: MoveFocus(cur + page); break;
                case Keys.Prior: MoveFocus(cur - page); break;
                case Keys.Home: MoveFocus(0); break;
                case Keys.End: MoveFocus(rows.Count - 1); break;
                case Keys.Space: if (cur >= 0) Activate(cur, false, false); break;
                // Shift+Enter runs the second action; plain Enter prefers opening the row.
                case Keys.Return: if (cur >= 0) Activate(cur, e.Shift, true); break;
                case Keys.Right: if (cur >= 0) Activate(cur, true, false); break;   // Right = the second action
                case Keys.Left: return;
                default: return;
            }
            // Reached only for handled keys; Left and other keys returned earlier.
            KeyboardNav = true;
            Invalidate();
            // Suppressing the key press keeps, e.g., Space from producing a character or a click
            // elsewhere.
            e.Handled = e.SuppressKeyPress = true;
        }

        // second: run only the row's second action; enter: the Enter key, which
        // prefers opening the row over its switch or action
        void Activate(int i, bool second, bool enter)
        {
            // The order of these tests sets the precedence: Space on an action row that also has
            // Opened runs Clicked, while Enter on the same row opens it. Switch rows never open on
            // Enter.
            Row r = rows[i];
            if (second) { if (r.Clicked2 != null) r.Clicked2(r); }
            else if (enter && r.Opened != null && r.Kind != RowKind.Switch) r.Opened(r);
            else if (r.Kind != RowKind.Info && r.Clicked != null) r.Clicked(r);
            else if (r.Opened != null) r.Opened(r);
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (dragging) return;                                          // releasing a thumb drag is not a click
            if (e.X >= Width - Theme.F(BarGutter) && Scrollable) return;   // the bar is not a row
            int i = IndexAt(e.Location);
            if (i < 0) return;
            // Set directly, so a click neither scrolls the list nor raises an accessibility event.
            focusRow = i;                                                  // click puts focus on the row too
            Row r = rows[i];
            // The second pill is tested first and runs only Clicked2.
            if (r.Clicked2 != null && i < action2Rects.Count && action2Rects[i].Contains(e.Location))
            { r.Clicked2(r); Invalidate(); return; }
            bool onBtn = i < actionRects.Count && actionRects[i].Contains(e.Location);
            // Action rows fire Clicked only when the pill is hit; a click anywhere else on the row
            // opens it.
            if (r.Kind == RowKind.Switch || (r.Kind == RowKind.Action && onBtn)) { if (r.Clicked != null) r.Clicked(r); }
            else if (r.Opened != null) r.Opened(r);
            Invalidate();
        }

        // One AccessibleObject per row, so the list is not a single opaque
        // blob: a screen reader announces each row's title, value and action.
        protected override AccessibleObject CreateAccessibilityInstance()
            => new ListAccessible(this);

        protected override void Dispose(bool disposing)
        {
            if (disposing) anim.Dispose();
            base.Dispose(disposing);
        }

        sealed class ListAccessible : ControlAccessibleObject
        {
            readonly RowList list;
            public ListAccessible(RowList list) : base(list) { this.list = list; }
            public override AccessibleRole Role { get { return AccessibleRole.List; } }
            /// <summary>
            /// One child per row, with a fresh object created on each request and tied to the row
            /// by index only.
            /// </summary>
            public override int GetChildCount() { return list.rows.Count; }
            public override AccessibleObject GetChild(int index)
                => index >= 0 && index < list.rows.Count ? new RowAccessible(list, index) : null;
            public override AccessibleObject GetFocused()
                => list.Focused && list.focusRow >= 0 && list.focusRow < list.rows.Count
                    ? GetChild(list.focusRow) : base.GetFocused();
        }

        sealed class RowAccessible : AccessibleObject
        {
            readonly RowList list;
            readonly int index;
            public RowAccessible(RowList list, int index) { this.list = list; this.index = index; }

            /// <summary>
            /// Reads the current list on each access, so after SetRows the object describes
            /// whatever row now sits at its index.
            /// </summary>
            Row R { get { return list.rows[index]; } }

            public override string Name
            {
                get
                {
                    Row r = R;
                    // Title, detail and right-hand text are joined with commas, skipping empty
                    // parts.
                    string n = r.Title;
                    if (!string.IsNullOrEmpty(r.Detail)) n += ", " + r.Detail;
                    if (!string.IsNullOrEmpty(r.Right)) n += ", " + r.Right;
                    return n;
                }
            }

            public override AccessibleRole Role
                => R.Kind == RowKind.Switch ? AccessibleRole.CheckButton : AccessibleRole.ListItem;

            public override AccessibleStates State
            {
                get
                {
                    AccessibleStates s = AccessibleStates.Focusable | AccessibleStates.Selectable;
                    // Only the focused row is Selected, and it is also Focused while the list
                    // itself has focus.
                    if (index == list.focusRow)
                        s |= AccessibleStates.Selected | (list.Focused ? AccessibleStates.Focused : 0);
                    if (R.Kind == RowKind.Switch && R.On) s |= AccessibleStates.Checked;
                    // a row scrolled out of view is not offered as available
                    float y = index * Theme.F(RowH) - list.offset;
                    // Same visibility test that Draw uses to skip a row.
                    if (y + Theme.F(RowH) < 0 || y > list.Height) s |= AccessibleStates.Offscreen;
                    return s;
                }
            }

            public override string DefaultAction
            {
                get
                {
                    Row r = R;
                    // A switch names the change it would make, so the wording flips with its
                    // state.
                    if (r.Kind == RowKind.Switch) return r.On ? L.T("Desligar") : L.T("Ligar");
                    if (r.Kind == RowKind.Action) return r.ActionText;
                    return r.Opened != null ? L.T("Abrir") : null;
                }
            }

            /// <summary>
            /// Points screen-reader users to the Shift+Enter shortcut, but only when a second
            /// action exists.
            /// </summary>
            public override string Description
                => string.IsNullOrEmpty(R.Action2Text) ? null : L.F("Shift+Enter: {0}", R.Action2Text);

            public override void DoDefaultAction()
            {
                // Guards against the rows having shrunk since this object was created.
                if (index >= list.rows.Count) return;
                list.Activate(index, false, false);
            }

            public override void Select(AccessibleSelection flags)
            {
                // Either flag moves keyboard focus to this row and scrolls it into view.
                if ((flags & (AccessibleSelection.TakeFocus | AccessibleSelection.TakeSelection)) != 0)
                    list.MoveFocus(index);
            }

            public override AccessibleObject Parent { get { return list.AccessibilityObject; } }

            public override Rectangle Bounds
            {
                get
                {
                    // Row rectangle in client coordinates, converted to the screen; it can lie
                    // partly outside the visible list.
                    Rectangle r = new Rectangle(0, (int)(index * Theme.F(RowH) - list.offset),
                        (int)list.RowWidth, (int)Theme.F(RowH));
                    return list.RectangleToScreen(r);
                }
            }
        }
    }

    /// <summary>A styled piece of text. Muted pieces are drawn pale.</summary>
    internal sealed class Run
    {
        public string Text;
        public bool Pick;
        public bool Muted;
        /// <summary>
        /// Muted pieces use the tertiary colour; all others use the ink colour.
        /// </summary>
        public Color Color { get { return Muted ? Theme.Tertiary : Theme.Ink; } }
        /// <summary>
        /// Gray sets Muted, Picker sets Pick, and Black leaves both false.
        /// </summary>
        public static Run Gray(string t) { return new Run { Text = t, Muted = true }; }
        public static Run Black(string t) { return new Run { Text = t }; }
        public static Run Picker(string t) { return new Run { Text = t, Pick = true }; }
    }
}
