/*
 * Shows a borderless popup listing categories, each with a selection disc, name, note and size,
 * and closes itself when it loses focus. The caller's list of Category objects is changed in
 * place, and every change goes through Notify, which repaints and raises Changed. OnPaint rebuilds
 * the hit rectangles (openRects, allRect) on each paint, and the mouse handlers test against them,
 * so clicks match the last frame drawn. FitHeight should run before the form is shown; it shrinks
 * rows and limits how many are visible, and scrolling then moves the first visible index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Folga {
 /// <summary>A janela sem borda do seletor; fecha ao perder o foco.</summary>
 internal sealed class Picker : Form {
  /// <summary>
  /// Layout sizes in unscaled units; they are converted to pixels with Theme.S or Theme.F before
  /// use.
  /// </summary>
  const float Pad = 6, Wd = 460, Foot = 50;
  readonly List<Category> items;
  /// <summary>
  /// Holds one rectangle per item, but only the hovered row's "Abrir" chip is ever non-empty after
  /// a paint.
  /// </summary>
  readonly RectangleF[] openRects;
  RectangleF allRect;
  /// <summary>
  /// first is the index of the top visible row and shown is how many rows fit; hot and openHot are
  /// -1 when nothing is under the pointer or keyboard focus.
  /// </summary>
  int first, shown, hot = -1, openHot = -1;
  bool allHot;
  /// <summary>
  /// Row height is 58 units unless FitHeight shrinks it to 48.
  /// </summary>
  float row = 58;
  public event EventHandler Changed;

  readonly Timer fade = new Timer { Interval = 15 };
  public Picker(List<Category> items) {
   this.items = items;
   openRects = new RectangleF[items.Count];
   FormBorderStyle = FormBorderStyle.None;
   ShowInTaskbar = false;
   StartPosition = FormStartPosition.Manual;
   BackColor = Theme.Bg;
   KeyPreview = true;
   SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
   shown = items.Count;
   // Height is padding on both sides, the rows and the footer; for three items that is 12 + 174 +
   // 50 = 236 units before scaling.
   ClientSize = new Size(Theme.S(Wd), Theme.S(Pad * 2 + row * shown + Foot));
   if (Theme.Motion) {
    Opacity = 0;
    // Each 15 ms tick adds 0.16 opacity, so the seventh tick reaches 1, clamped by Math.Min, and
    // the timer stops.
    fade.Tick += (_, e) => {
     Opacity = Math.Min(1, Opacity + 0.16);
     if (Opacity >= 1) fade.Stop();
    };
   }
  }
  protected override void OnShown(EventArgs e) {
   base.OnShown(e);
   if (Theme.Motion) fade.Start();
  }
  protected override CreateParams CreateParams {
   get {
    CreateParams cp = base.CreateParams;
    cp.ClassStyle |= 0x00020000;               // com a sombra do Windows
    cp.ExStyle |= 0x00000080;                  // fora da barra de tarefas e do Alt+Tab
    return cp;
   }
  }
  protected override void OnDeactivate(EventArgs e) {
   base.OnDeactivate(e);
   // Checking IsDisposed keeps Close from running on a form already torn down.
   if (!IsDisposed) Close();
  }
  /// <summary>Cabe na altura dada encolhendo as linhas; passando daí, rola.</summary>
  public void FitHeight(int max) {
   // When everything fits at the normal row height, the layout set by the constructor stays.
   if (Theme.S(Pad * 2 + row * items.Count + Foot) <= max) return;
   row = 48;
   // Dividing by Theme.F(1) puts the pixel limit in the same units as Pad and row; at a scale of 1
   // and max 400, avail is 338, giving 7 rows of 48.
   float avail = max / Theme.F(1) - Pad * 2 - Foot;
   shown = Math.Max(1, Math.Min(items.Count, (int)(avail / row)));
   ClientSize = new Size(Theme.S(Wd), Theme.S(Pad * 2 + row * shown + Foot));
  }
  /// <summary>
  /// Rows are placed relative to first, so rows off screen get rectangles outside the list area;
  /// callers check OnScreen.
  /// </summary>
  RectangleF RowRect(int i) { return new RectangleF(Theme.F(6), Theme.F(Pad + row * (i - first)), ClientSize.Width - Theme.F(12), Theme.F(row)); }
  bool OnScreen(int i) { return i >= first && i < first + shown; }
  void ScrollTo(int i) {
   // With 7 shown, first 0 and i = 9, first becomes 3 so row 9 is the last visible; the clamp
   // keeps it within 0 to Count minus shown.
   if (i < first) first = i; else if (i >= first + shown) first = i - shown + 1;
   first = Math.Max(0, Math.Min(items.Count - shown, first));
  }
  /// <summary>
  /// All is true for an empty list, so the footer then offers to clear.
  /// </summary>
  bool AllSelected { get { return items.All(c => c.Selected); } }

  protected override void OnPaint(PaintEventArgs e) {
   Graphics g = e.Graphics;
   g.Clear(Theme.Bg);
   Theme.Prepare(g);
   using (var pen = new Pen(Theme.Border)) g.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
   using (Font title = Theme.UI(15, true))
   using (Font note = Theme.UI(13)) using (Font size = Theme.UI(14)) using (Font open = Theme.UI(13, true)) {
    for (int i = 0; i < items.Count; i++) {
     // Cleared for every row so a chip from an earlier paint cannot stay clickable.
     openRects[i] = RectangleF.Empty;
     if (!OnScreen(i)) continue;
     Category c = items[i];
     RectangleF r = RowRect(i);
     if (i == hot) Theme.FillRound(g, Theme.FillHover, r, Theme.F(8));
     float dot = Theme.F(20), left = r.X + Theme.F(12), dy = r.Y + (r.Height - dot) / 2;
     RectangleF disc = new RectangleF(left, dy, dot, dot);
     if (c.Selected) {
      using (var fill = new SolidBrush(Theme.Brand)) g.FillEllipse(fill, disc);
      using (var tick = new Pen(Color.White, Theme.F(2))) {
       tick.StartCap = tick.EndCap = LineCap.Round; tick.LineJoin = LineJoin.Round;
       g.DrawLines(tick, new[] { new PointF(left + dot * 0.28f, dy + dot * 0.52f),
         new PointF(left + dot * 0.44f, dy + dot * 0.67f), new PointF(left + dot * 0.73f, dy + dot * 0.36f) });
      }
     } else using (var ring = new Pen(Theme.Hairline, Theme.F(1.5f))) g.DrawEllipse(ring, RectangleF.Inflate(disc, -Theme.F(0.75f), -Theme.F(0.75f)));
     string sz = Format.Size(c.Bytes);
     // Laid out right to left: the size sits 12 units from the row edge, and the text column ends
     // 16 units before it.
     float szw = Theme.Measure(sz, size), right = r.Right - Theme.F(12) - szw, textRight = right - Theme.F(16);
     if (i == hot) { // na linha focada, o atalho da pasta no disco
      string go = L.T("Abrir");
      float gw = Theme.Measure(go, open);
      RectangleF chip = new RectangleF(right - Theme.F(20) - gw - Theme.F(8), r.Y + (r.Height - Theme.F(26)) / 2, gw + Theme.F(16), Theme.F(26));
      openRects[i] = chip;
      Theme.FillRound(g, i == openHot ? Theme.Hairline : Theme.Fill, chip, Theme.F(13));
      Theme.Write(g, go, open, Theme.Ink, chip.X + Theme.F(8), Theme.BaselineIn(chip.Y, chip.Height, open));
      // On the hovered row the text must stop short of the chip instead.
      textRight = chip.X - Theme.F(12);
     }
     float tx = left + dot + Theme.F(14), tw = textRight - tx;
     Theme.Write(g, Theme.Ellipsize(c.Name, title, tw), title, Theme.Ink, tx, r.Y + Theme.F(row / 2f - 4));
     Theme.Write(g, Theme.Ellipsize(c.Note, note, tw), note, Theme.Tertiary, tx, r.Y + Theme.F(row / 2f + 14));
     Theme.Write(g, sz, size, c.Selected ? Theme.Ink : Theme.Tertiary, right, Theme.BaselineIn(r.Y, r.Height, size));
    }
    if (shown < items.Count) { // trilho de rolagem
     // The thumb is proportional with a 24-unit minimum; with 20 items, 5 shown and rows of 48,
     // the track is 240 and the thumb 60, and at first = 15 its top is 180 below the padding. The
     // divisor is non-zero because shown is below Count here.
     float trackH = Theme.F(row * shown), barH = Math.Max(Theme.F(24), trackH * shown / items.Count);
     float barTop = Theme.F(Pad) + (trackH - barH) * first / (items.Count - shown);
     Theme.FillRound(g, Theme.Hairline, new RectangleF(ClientSize.Width - Theme.F(5), barTop, Theme.F(3), barH), Theme.F(1.5f));
    }
    float fy = Theme.F(Pad + row * shown + 4);
    using (var soft = new Pen(Theme.Fill, 1)) g.DrawLine(soft, Theme.F(18), fy, ClientSize.Width - Theme.F(18), fy);
    using (Font strong = Theme.UI(14, true))
    using (Font quiet = Theme.UI(14)) {
     string act = AllSelected ? L.T("Desmarcar tudo") : L.T("Marcar tudo");
     float aw = Theme.Measure(act, strong);
     allRect = new RectangleF(Theme.F(10), fy + Theme.F(8), aw + Theme.F(20), Theme.F(32));
     if (allHot) Theme.FillRound(g, Theme.FillHover, allRect, Theme.F(8));
     Theme.Write(g, act, strong, Theme.Ink, allRect.X + Theme.F(10), Theme.BaselineIn(allRect.Y, allRect.Height, strong));
     string total = Format.Size(items.Where(c => c.Selected).Sum(c => c.Bytes)); // o total do que está marcado, à direita
     float tw = Theme.Measure(total, strong), sx = ClientSize.Width - Theme.F(18) - tw;
     float sy = Theme.BaselineIn(allRect.Y, allRect.Height, strong);
     Theme.Write(g, total, strong, Theme.Ink, sx, sy);
     string lead = L.T("Total ");
     // The label is drawn right-aligned against the number so the two read as one phrase.
     Theme.Write(g, lead, quiet, Theme.Tertiary, sx - Theme.Measure(lead, quiet), sy);
    }
   }
  }

  int IndexAt(Point p) {
   for (int i = 0; i < items.Count; i++) if (OnScreen(i) && RowRect(i).Contains(p)) return i;
   return -1;
  }
  protected override void OnMouseMove(MouseEventArgs e) {
   base.OnMouseMove(e);
   // fresh2 can only match the hovered row, since only that row's chip was recorded by the last
   // paint.
   int fresh = IndexAt(e.Location), fresh2 = fresh >= 0 && openRects[fresh].Contains(e.Location) ? fresh : -1;
   bool allChip = allRect.Contains(e.Location);
   Cursor = fresh >= 0 || allChip ? Cursors.Hand : Cursors.Default;
   // Repaints only when some hover state changed, not on every pointer move.
   if (fresh != hot || fresh2 != openHot || allChip != allHot) { hot = fresh; openHot = fresh2; allHot = allChip; Invalidate(); }
  }
  protected override void OnMouseWheel(MouseEventArgs e) {
   base.OnMouseWheel(e);
   if (shown >= items.Count) return;
   // Moves one row per wheel event whatever the delta size; scrolling up lowers first.
   first = Math.Max(0, Math.Min(items.Count - shown, first - Math.Sign(e.Delta)));
   // Rows have moved under the pointer, so hover is dropped until the next mouse move.
   hot = openHot = -1;
   Invalidate();
  }
  protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); hot = openHot = -1; allHot = false; Invalidate(); }
  protected override void OnMouseClick(MouseEventArgs e) {
   base.OnMouseClick(e);
   // Checked before the rows, setting every item to the opposite of the current all-selected
   // state.
   if (allRect.Contains(e.Location)) { // inverte o monte inteiro
    bool yes = !AllSelected;
    foreach (Category c in items) c.Selected = yes;
    Notify();
    return;
   }
   int i = IndexAt(e.Location);
   if (i < 0) return;
   if (openRects[i].Contains(e.Location)) { Open(items[i]); return; } // o atalho da pasta
   Toggle(i);                                                         // no resto da linha, marca
  }
  static void Open(Category c) {
   try {
    // The Recycle Bin opens through its shell folder; other categories open their first root,
    // quoted for paths with spaces, and categories with neither open nothing. Errors starting
    // Explorer are ignored.
    if (c.RecycleBin) Process.Start("explorer.exe", "shell:RecycleBinFolder");
    else if (c.Roots.Count > 0) Process.Start("explorer.exe", "\"" + c.Roots[0] + "\"");
   } catch { }
  }
  protected override void OnKeyDown(KeyEventArgs e) {
   base.OnKeyDown(e);
   if (e.KeyCode == Keys.Escape) { Close(); return; }
   // From no highlight (-1), Down goes to row 0, and so does Up through the Math.Max clamp.
   if (e.KeyCode == Keys.Down) { hot = Math.Min(items.Count - 1, hot + 1); ScrollTo(hot); Invalidate(); return; }
   if (e.KeyCode == Keys.Up) { hot = Math.Max(0, hot - 1); ScrollTo(hot); Invalidate(); return; }
   if ((e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) && hot >= 0) { Toggle(hot); return; }
   // Ctrl+A always selects all rather than toggling, and marks the key handled.
   if (e.KeyCode == Keys.A && e.Control) { foreach (Category c in items) c.Selected = true; Notify(); e.Handled = true; return; }
   if (e.KeyCode == Keys.O && !e.Control && hot >= 0) Open(items[hot]); // a pasta, pelo teclado
  }
  void Toggle(int i) { items[i].Selected = !items[i].Selected; Notify(); }
  /// <summary>
  /// Every selection change repaints first and then tells listeners.
  /// </summary>
  void Notify() { Invalidate(); if (Changed != null) Changed(this, EventArgs.Empty); }
  protected override void Dispose(bool disposing) {
   // The fade timer belongs to this form and is disposed with it.
   if (disposing) fade.Dispose();
   base.Dispose(disposing);
  }
 }
}
