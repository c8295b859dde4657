/*
 * Finds the folders that hold a drive's junk categories, totals their sizes and deletes their
 * files. Build assembles the Category list for one drive from environment folders, browser profile
 * folders and the library paths read by SteamLibraries. Add drops empty and duplicate roots, and
 * it leaves out any category that has no roots left. Scan fills Category.Bytes by walking every
 * root through Files, and Clean walks the same roots again to delete, so what Clean finds can
 * differ from what Scan counted. The recycle bin is handled on its own, per drive, through
 * shell32, and OnlyOld categories filter files through Counts against OldDays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Folga {
	/// <summary>
	/// The junk categories of a drive, their size and their deletion. Build, Scan and Clean run on
	/// worker threads with no try around them, so nothing here throws: a folder that can't be read
	/// counts as empty, a file in use is skipped.
	/// </summary>
	static class Cleaner {
		/// <summary>
		/// OnlyOld categories keep what changed in the last OldDays days. The weekly clean sets 7.
		/// </summary>
		public static int OldDays = 1;

		// A unidade do Windows no formato "C:\", pela variável SystemDrive.
		public static string SystemDrive {
			get {
				string d = Environment.GetEnvironmentVariable("SystemDrive");
				if (string.IsNullOrEmpty(d)) d = "C:";
				// Falls back to C: when the variable is missing and adds a backslash only if
				// neither separator already ends it, so "D:" becomes "D:\" and "D:\" stays as it
				// is.
				return d.EndsWith("\\") || d.EndsWith("/") ? d : d + "\\";
			}
		}

		/// <summary>
		/// With Pack = 1 the struct takes 20 bytes: the int size field followed directly by the two
		/// longs. Scan fills cbSize from this same layout before each query.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct SHQUERYRBINFO { public int cbSize; public long i64Size; public long i64NumItems; }
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		static extern int SHQueryRecycleBin(string root, ref SHQUERYRBINFO info);
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		static extern int SHEmptyRecycleBin(IntPtr hwnd, string root, int flags);

		static string Local { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); } }
		static string Roaming { get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); } }
		/// <summary>
		/// An unset WINDIR gives an empty string, and Join turns every path built on it into an
		/// empty string too, which Add then discards.
		/// </summary>
		static string Windows { get { return Environment.GetEnvironmentVariable("WINDIR") ?? ""; } }
		static string ProgramData { get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); } }

		/// <summary>
		/// An empty root gives an empty string rather than a relative path such as "Temp", so a
		/// missing base folder produces no root at all.
		/// </summary>
		static string Join(string root, params string[] parts) {
			return root.Length == 0 ? "" : Path.Combine(new[] { root }.Concat(parts).ToArray());
		}

		// Cada pasta de perfil de um navegador (Default, Profile 1, …) com as caches dele.
		static IEnumerable<string> Profiles(string userData, params string[] caches) {
			// Pairs every subfolder of userData with every cache name, so two profiles and three
			// cache names give six paths. Existence isn't checked here, because Files skips roots
			// that don't exist. An error partway through returns the paths gathered so far.
			var all = new List<string>();
			try {
				if (userData.Length == 0 || !Directory.Exists(userData)) return all;
				foreach (string p in Directory.GetDirectories(userData))
					foreach (string c in caches) all.Add(Path.Combine(p, c));
			} catch { }
			return all;
		}

		public static List<Category> Build() { return Build(SystemDrive); }

		/// <summary>
		/// Only the system drive gets the per-user and Windows categories. Every drive gets its own
		/// recycle bin entry and the library categories for the libraries on it. List order follows
		/// the order of the calls, and an exception partway through returns the categories built so
		/// far.
		/// </summary>
		public static List<Category> Build(string drive) {
			var list = new List<Category>();
			try {
				// Apart from case the comparison is exact, so "c:\" matches but "C:" without a
				// separator does not and is treated as another drive.
				bool system = string.Equals(drive, SystemDrive, StringComparison.OrdinalIgnoreCase);
				if (system) {
					Add(list, "temp", "Arquivos temporários", "Sobras de instaladores e programas", true,
						Path.GetTempPath(), Join(Windows, "Temp"));
					// The recycle bin is added directly because it has no roots for Add to check.
					// Its Drive is set here, while the other categories get theirs in the loop at
					// the end.
					list.Add(new Category { Key = "bin", Name = L.T("Lixeira"), Note = L.T("O que você já tinha apagado"), RecycleBin = true, Drive = drive });
					Add(list, "wu", "Atualizações do Windows baixadas", "Já instaladas, não fazem falta", false,
						Join(Windows, "SoftwareDistribution", "Download"));
					string[] web = { "Cache", "Code Cache", "GPUCache" };
					Add(list, "web", "Cache dos navegadores", "Sites abrem um pouco mais devagar na 1ª vez", false,
						Profiles(Join(Local, "Google", "Chrome", "User Data"), web)
						.Concat(Profiles(Join(Local, "Microsoft", "Edge", "User Data"), web))
						.Concat(Profiles(Join(Local, "BraveSoftware", "Brave-Browser", "User Data"), web))
						.Concat(Profiles(Join(Local, "Vivaldi", "User Data"), web))
						.Concat(new[] { Join(Local, "Opera Software", "Opera Stable", "Cache") })
						.Concat(Profiles(Join(Local, "Mozilla", "Firefox", "Profiles"), "cache2")).ToArray());
					// Tries the same three cache folder names used for browsers under each of
					// three Roaming folder names, nine paths in all, plus three fixed folders
					// under Local.
					Add(list, "apps", "Cache de apps", "Discord, Spotify, Steam e outros · abrem mais devagar na 1ª vez", false,
						new[] { "discord", "discordptb", "discordcanary" }.SelectMany(d => web.Select(c => Join(Roaming, d, c)))
						.Concat(new[] { Join(Local, "Spotify", "Data"), Join(Local, "Spotify", "Storage"), Join(Local, "Steam", "htmlcache") }).ToArray());
					Add(list, "dev", "Cache de programação", "npm, pip e yarn baixam de novo se precisar", false,
						Join(Local, "npm-cache"), Join(Roaming, "npm-cache"), Join(Local, "pip", "Cache"), Join(Local, "Yarn", "Cache"));
					Add(list, "err", "Relatórios de erro", "Registros de travamentos antigos", false,
						Join(Local, "CrashDumps"), Join(ProgramData, "Microsoft", "Windows", "WER", "ReportArchive"),
						Join(ProgramData, "Microsoft", "Windows", "WER", "ReportQueue"));
					Add(list, "shader", "Cache de shaders dos jogos", "Jogos podem engasgar um pouco na 1ª vez", false,
						Join(Local, "D3DSCache"), Join(Local, "NVIDIA", "DXCache"), Join(Local, "NVIDIA", "GLCache"),
						Join(Local, "AMD", "DxCache"), Join(Local, "AMD", "DxcCache"), Join(Local, "AMD", "VkCache"));
				} else {
					list.Add(new Category { Key = "bin", Name = L.T("Lixeira"), Note = L.T("O que você já tinha apagado neste disco"), RecycleBin = true, Drive = drive });
				}
				// As bibliotecas do Steam podem estar em qualquer disco: só entram as deste.
				string[] libs = SteamLibraries().Where(l => l.StartsWith(drive, StringComparison.OrdinalIgnoreCase)).ToArray();
				// Each library on this drive adds two roots. With no library here both arrays are
				// empty, and Add leaves these two categories out.
				Add(list, "steam", "Sobras do Steam", "Downloads que não terminaram e arquivos temporários", false,
					libs.SelectMany(l => new[] { Join(l, "steamapps", "downloading"), Join(l, "steamapps", "temp") }).ToArray());
				Add(list, "steamshader", "Cache de shaders do Steam", "Jogos podem engasgar um pouco na 1ª vez", false,
					libs.Select(l => Join(l, "steamapps", "shadercache")).ToArray());
				// Categories created by Add have a null Drive until this loop fills it. The
				// recycle bin entries already carry theirs.
				foreach (Category c in list) if (c.Drive == null) c.Drive = drive;
			} catch { }
			return list;
		}

		/// <summary>
		/// Name and note go through L.T. Roots are deduplicated ignoring case, keeping the first
		/// spelling.
		/// </summary>
		static void Add(List<Category> list, string key, string name, string note, bool onlyOld, params string[] roots) {
			var c = new Category { Key = key, Name = L.T(name), Note = L.T(note), OnlyOld = onlyOld };
			foreach (string r in roots.Where(r => !string.IsNullOrEmpty(r)).Distinct(StringComparer.OrdinalIgnoreCase))
				c.Roots.Add(r);
			if (c.Roots.Count > 0) list.Add(c);
		}

		// A pasta do Steam e as bibliotecas do libraryfolders.vdf.
		static List<string> SteamLibraries() {
			var libs = new List<string>();
			try {
				// Any failure reading the registry or the file keeps whatever libraries were
				// already found.
				string steam = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Valve\Steam", "SteamPath", null) as string;
				if (string.IsNullOrEmpty(steam)) return libs;
				// Forward slashes in the stored path are turned into the platform separator before
				// any joining.
				steam = steam.Replace('/', Path.DirectorySeparatorChar);
				libs.Add(steam);
				string vdf = Join(steam, "steamapps", "libraryfolders.vdf");
				// The regex captures each quoted "path" value, and the doubled backslashes of the
				// file's escaping are collapsed, so C:\\Games becomes C:\Games.
				if (File.Exists(vdf))
					foreach (Match m in Regex.Matches(File.ReadAllText(vdf), "\"path\"\\s+\"([^\"]+)\""))
						libs.Add(m.Groups[1].Value.Replace("\\\\", "\\"));
			} catch { }
			// The main folder and a listed library with the same path, differing only in case,
			// collapse into one entry.
			return libs.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		}

		/// <summary>
		/// Categories without OnlyOld count every file. OnlyOld categories count a file only if it
		/// was last written before now minus OldDays, so with OldDays at 7 a file written five days
		/// ago is kept. The cutoff is recomputed on each call.
		/// </summary>
		static bool Counts(Category c, FileInfo f) {
			return !c.OnlyOld || f.LastWriteTime < DateTime.Now.AddDays(-OldDays);
		}

		// Every file under a root, depth first; a folder that can't be read is passed over.
		static IEnumerable<FileInfo> Files(string root) {
			var todo = new Stack<DirectoryInfo>();
			try { if (Directory.Exists(root)) todo.Push(new DirectoryInfo(root)); } catch { }
			while (todo.Count > 0) {
				DirectoryInfo d = todo.Pop();
				FileSystemInfo[] entries;
				try { entries = d.GetFileSystemInfos(); } catch { continue; }
				foreach (FileSystemInfo e in entries) {
					// Links de pasta não são seguidos: apontam pra fora da cache.
					if ((e.Attributes & FileAttributes.ReparsePoint) != 0) continue;
					if (e is DirectoryInfo) todo.Push((DirectoryInfo)e);
					else yield return (FileInfo)e;
				}
			}
		}

		/// <summary>
		/// Bytes is assigned once, at the end. A file whose length can't be read is left out, and a
		/// failed recycle-bin query leaves the total at 0.
		/// </summary>
		public static void Scan(Category c) {
			long total = 0;
			try {
				if (c.RecycleBin) {
					var info = new SHQUERYRBINFO { cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO)) };
					try { if (SHQueryRecycleBin(c.Drive, ref info) == 0) total = info.i64Size; } catch { }
				} else {
					foreach (string r in c.Roots)
						foreach (FileInfo f in Files(r))
							try { if (Counts(c, f)) total += f.Length; } catch { }
				}
			} catch { }
			c.Bytes = total;
		}

		/// <summary>
		/// Deletes for good, adding what went to Freed; a file in use or locked counts in Skipped.
		/// </summary>
		public static void Clean(Category c, Progress p) {
			try {
				if (c.RecycleBin) {
					// Scan runs first so Bytes holds the bin's size just before it is emptied.
					// That size is added to Freed only if the shell call returns 0, and Skipped is
					// never touched for the bin.
					Scan(c);
					// SHERB_NOCONFIRMATION | SHERB_NOPROGRESSUI | SHERB_NOSOUND
					try { if (SHEmptyRecycleBin(IntPtr.Zero, c.Drive, 7) == 0) p.Freed += c.Bytes; } catch { }
					if (p.Tick != null) p.Tick();
					return;
				}
				foreach (string r in c.Roots) {
					// ToList finishes the whole walk before the first delete, so the tree isn't
					// changed while it is still being enumerated.
					foreach (FileInfo f in Files(r).ToList()) {
						try {
							// The continue skips the Tick below, so files kept by Counts advance
							// no progress.
							if (!Counts(c, f)) continue;
							long size = f.Length;
							// Clears the read-only flag so Delete can remove the file. If Delete
							// then fails, the flag stays cleared.
							if ((f.Attributes & FileAttributes.ReadOnly) != 0) f.Attributes &= ~FileAttributes.ReadOnly;
							f.Delete();
							p.Freed += size;
						} catch { p.Skipped++; }
						if (p.Tick != null) p.Tick();
					}
				}
			} catch { }
		}
	}
}
