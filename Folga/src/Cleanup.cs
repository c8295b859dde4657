/*
 * Holds the cleanup data records (one category and a progress tally) and formats byte counts for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Folga {
	sealed class Category {
		public string Key, Name, Note;
		public readonly List<string> Roots = new List<string>();
		public bool OnlyOld, RecycleBin, Selected = true;
		public string Drive;
		public long Bytes;
	}

	sealed class Progress { public long Freed; public int Skipped; public Action Tick; }

	static class Format {
		const double GB = 1024.0*1024*1024, MB = 1024.0*1024;
		/// <summary>
		/// Precision drops as the size grows. For example, 150 GiB gives "150 GB" and 1.5 GiB gives
		/// "1.5 GB" (separator per L.Culture), while under 1 MB gives a phrase and zero or less
		/// gives "0 MB".
		/// </summary>
		public static string Size(long bytes) {
			double gb = bytes/GB; if (gb >= 100) return gb.ToString("0", L.Culture) + " GB";
			if (gb >= 1) return gb.ToString("0.0", L.Culture) + " GB";
			double mb = bytes/MB; if (mb >= 1) return mb.ToString("0", L.Culture) + " MB";
			return bytes <= 0 ? "0 MB" : L.T("menos de 1 MB");
		}
	}
}
