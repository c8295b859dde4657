/*
 * Draws a borderless pop-up list with one fixed-height row per item. The caller builds the items
 * (Drives supplies a disk list), constructs the menu with the index to mark, subscribes to Chosen
 * and calls ShowBelow. Mouse hover and the arrow keys move the highlight (hot). A click, or Enter
 * on a highlighted row, goes through Choose, which closes the window before it raises Chosen.
 * Losing activation or pressing Esc closes the menu without raising Chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Folga {
	/* Um suspenso no estilo do resto. Serve de caixa combinada (o escolhido
	   leva uma marca à esquerda) e de cardápio; o chamador coloca a janela no
	   lugar e mostra com ShowBelow. Clicar fora ou Esc fecha. */
	sealed class ChoiceMenu : Form {
		public sealed class Item {
			/// <summary>
			/// Holds the caller's value for the row; Drives stores the drive root name here.
			/// </summary>
			public object Tag;
			public string Title = "", Detail = "", Right = "";
		}

		readonly List<Item> items;
		/// <summary>
		/// A fixed index that gets the dot mark. A value outside the list draws no mark.
		/// </summary>
		readonly int selected;
		/// <summary>
		/// These are unscaled units, passed through Theme.S or Theme.F: 6 of padding, 54 per row
		/// and 380 of width.
		/// </summary>
		const float Pad = 6f, Row = 54f, Wd = 380f;
		int hot = -1;

		public ChoiceMenu(List<Item> items, int selected) {
			this.items = items;
			this.selected = selected;
			// The highlight starts on the selected row, so Enter picks it at once. An out-of-range
			// index leaves nothing highlighted.
			hot = selected >= 0 && selected < items.Count ? selected : -1;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = Theme.Card;
			KeyPreview = true;
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// The height is the padding above and below (12) plus 54 per item. For example, 3
			// items give 174 unscaled.
			ClientSize = new Size(Theme.S(Wd), Theme.S(12 + Row * items.Count));
		}

		// Chamador: posiciona e mostra. Abaixo da área dada; se não cabe na
		// tela, acima.
		public void ShowBelow(Form owner, Rectangle at) {
			Rectangle area = Screen.FromRectangle(at).WorkingArea;
			// Starts 8 to the left of the anchor, then is clamped so the right edge stays inside
			// the working area and the left edge never goes past its left side.
			int x = Math.Max(area.Left, Math.Min(at.Left - Theme.S(8), area.Right - Width));
			int y = at.Bottom + Theme.S(8);
			// If the menu overflows below, it flips above the anchor. The Max below pins it to the
			// top of the area when neither position fits.
			if (y + Height > area.Bottom) y = at.Top - Height - Theme.S(8);
			Location = new Point(x, Math.Max(area.Top, y));
			Show(owner);
		}

		// As unidades fixas e removíveis de 1 GB ou mais, prontas para o cardápio.
		public static List<Item> Drives() {
			var list = new List<Item>();
			foreach (var d in System.IO.DriveInfo.GetDrives()) {
				try {
					// Skips drives that are not ready, are neither fixed nor removable, or are
					// under 1 GiB (1L<<30). Any drive that throws while being queried is skipped
					// by the outer catch.
					if (!d.IsReady || (d.DriveType != System.IO.DriveType.Fixed && d.DriveType != System.IO.DriveType.Removable) || d.TotalSize < 1L<<30) continue;
					string label = ""; try { label = d.VolumeLabel; } catch {}
					// For example, 500 GiB total with 125 GiB free gives 75%. The 1 GiB minimum
					// above rules out a division by zero.
					int used = (int)Math.Round(100.0*(d.TotalSize-d.TotalFreeSpace)/d.TotalSize);
					list.Add(new Item {Title = L.F("Disco {0}", d.Name.TrimEnd('\\')) + (label.Length>0 ? " · "+label : ""), Detail = Format.Size(d.TotalSize) + " · " + L.F("{0}% cheio", used)+ (d.DriveType == System.IO.DriveType.Removable ? " · " + L.T("removível") : ""), Right = L.F("{0} livres", Format.Size(d.TotalFreeSpace)), Tag = d.Name});
				} catch {}
			}
			return list;
		}

		protected override CreateParams CreateParams {
			get { CreateParams cp = base.CreateParams; cp.ClassStyle |= 0x00020000; /* CS_DROPSHADOW */ cp.ExStyle |= 0x00000080 /* WS_EX_TOOLWINDOW */; return cp; }
		}

		public event Action<Item> Chosen;

		/// <summary>
		/// Clicking outside deactivates the window, and that closes it. The IsDisposed check skips
		/// Close when the form is already disposed.
		/// </summary>
		protected override void OnDeactivate(EventArgs e) { base.OnDeactivate(e); if (!IsDisposed) Close(); }

		RectangleF RowRect(int i) {return new RectangleF(Theme.F(Pad), Theme.F(Pad + Row * i), ClientSize.Width - Theme.F(Pad*2), Theme.F(Row));}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics; g.Clear(Theme.Card); Theme.Prepare(g);
			using (var pen = new Pen(Theme.Border)) g.DrawRectangle(pen, 0, 0, ClientSize.Width-1, ClientSize.Height-1);
			Font titleFont = Theme.UI(15, true), detailFont = Theme.UI(13), rightFont = Theme.UI(14);
			for (int i = 0; i < items.Count; i++) {
				RectangleF r = RowRect(i);
				if (i == hot) Theme.FillRound(g, Theme.FillHover, r, Theme.F(8));
				float x = r.X + Theme.F(14);
				if (i == selected) using (var mark = new SolidBrush(Theme.Brand)) g.FillEllipse(mark, r.X + Theme.F(10), r.Y + r.Height/2f - Theme.F(3), Theme.F(6), Theme.F(6));
				x += Theme.F(8);
				// The text width leaves room for the right-hand text and its margins; titles and
				// details longer than that are cut with an ellipsis.
				float rw = Theme.Measure(items[i].Right, rightFont), textW = r.Right - Theme.F(12) - rw - Theme.F(16) - x;
				Theme.Write(g, Theme.Ellipsize(items[i].Title, titleFont, textW), titleFont, Theme.Ink, x, r.Y + Theme.F(24));
				Theme.Write(g, Theme.Ellipsize(items[i].Detail, detailFont, textW), detailFont, Theme.Tertiary, x, r.Y + Theme.F(42));
				Theme.Write(g, items[i].Right, rightFont, Theme.Secondary, r.Right - Theme.F(12) - rw, Theme.BaselineIn(r.Y, r.Height, rightFont));
			}
		}

		int IndexAt(Point p) {
			for (int i = 0; i < items.Count; i++) if (RowRect(i).Contains(p)) return i;
			return -1;
		}
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			int i = IndexAt(e.Location);
			Cursor = i >= 0 ? Cursors.Hand : Cursors.Default;
			if (i != hot) { hot = i; Invalidate(); }
		}
		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);
			int i = IndexAt(e.Location);
			if (i >= 0) Choose(i);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Escape) { Close(); return; }
			// From no highlight (-1), both Down and Up land on row 0. With an empty list, Down
			// keeps hot at -1, so Enter does nothing.
			if (e.KeyCode == Keys.Down) { hot = Math.Min(items.Count-1, hot+1); Invalidate(); }
			else if (e.KeyCode == Keys.Up) { hot = Math.Max(0, hot-1); Invalidate(); }
			else if (e.KeyCode == Keys.Return && hot >= 0) Choose(hot);
		}

		void Choose(int i) {
			// The item is read before Close, and the handler runs after the window has closed.
			Item chosen = items[i]; Close();
			if (Chosen != null) Chosen(chosen);
		}
	}
}
