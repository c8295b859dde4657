/*
 * Measures what fills a drive and lists its largest apps and folders. Run walks the tree once from
 * a root and adds each directory's file bytes to one category, chosen by Classify from the
 * directory's path. It also rolls those bytes into r.Dirs for every folder up to Depth levels
 * below the root, then sets r.Done. Biggest reads r.Dirs to size installed apps, found in the
 * uninstall registry keys, and a chosen set of folders. Split parses an app's uninstall command
 * for UninstallerPath and StartUninstall.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace Folga
{
    /// <summary>
    /// What fills a drive: one walk over every file, its bytes added to one of seven categories
    /// and to the folders above it, then the biggest installed apps and folders.
    /// </summary>
    static class SpaceScan
    {
        // SpacePage has one colour per name. Index 5 takes the used space the walk can't see.
        public static readonly string[] Names = { "Jogos", "Programas", "Dados de apps", "Downloads", "Seus arquivos", "Windows e sistema", "Outros" };

        // Os folders ficam em Dirs até esta profundidade abaixo da raiz: a de um app instalado só
        // pro usuário, Users\<nome>\AppData\Local\Programs\<App>.
        const int Depth = 6;

        /// <summary>
        /// Lowercase, backslashes and one trailing backslash make prefix tests whole-folder:
        /// "c:\games\" does not match "c:\gamesx\".
        /// </summary>
        static string Norm(string path)
        {
            string p = path.Replace('/', '\\').ToLowerInvariant();
            return p.EndsWith("\\") ? p : p + "\\";
        }

        static string Folder(Environment.SpecialFolder f)
        {
            // An empty or failing lookup gives null, which Where filters out or checks before use.
            try { string p = Environment.GetFolderPath(f); return p.Length == 0 ? null : Norm(p); } catch { return null; }
        }

        sealed class Places
        {
            public string[] Programs, AppData;
            public string Downloads, Home, Windows;
        }

        static Places Where()
        {
            string home = Folder(Environment.SpecialFolder.UserProfile);
            string windir = Environment.GetEnvironmentVariable("WINDIR");
            // Every path here is normalized, so Classify can compare with StartsWith; Downloads is
            // taken to sit directly in the home folder.
            return new Places
            {
                Programs = new[] { Folder(Environment.SpecialFolder.ProgramFiles), Folder(Environment.SpecialFolder.ProgramFilesX86) }.Where(p => p != null).ToArray(),
                AppData = new[] { Folder(Environment.SpecialFolder.LocalApplicationData), Folder(Environment.SpecialFolder.ApplicationData), Folder(Environment.SpecialFolder.CommonApplicationData) }.Where(p => p != null).ToArray(),
                Home = home,
                Downloads = home == null ? null : home + "downloads\\",
                Windows = string.IsNullOrEmpty(windir) ? null : Norm(windir),
            };
        }

        static int Classify(string norm, Places w)
        {
            if (GameWatch.Roots.Any(r => norm.Contains(r))) return 0;
            if (w.Windows != null && norm.StartsWith(w.Windows)) return 5;
            if (w.Programs.Any(p => norm.StartsWith(p))) return 1;
            if (w.AppData.Any(p => norm.StartsWith(p))) return 2;
            if (w.Downloads != null && norm.StartsWith(w.Downloads)) return 3;
            if (w.Home != null && norm.StartsWith(w.Home)) return 4;
            return 6;
        }

        public static void Run(string root, SpaceResult r)
        {
            try
            {
                Places w = Where();
                var todo = new Stack<KeyValuePair<string, int>>();
                todo.Push(new KeyValuePair<string, int>(root, 0));
                // own collects folder totals privately and is copied into r.Dirs only after the
                // walk, so Size reads 0 until then.
                var own = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
                while (todo.Count > 0)
                {
                    var d = todo.Pop();
                    DirectoryInfo dir;
                    FileSystemInfo[] entries;
                    // A directory that can't be listed is skipped along with its whole subtree and
                    // counts nowhere.
                    try { dir = new DirectoryInfo(d.Key); entries = dir.GetFileSystemInfos(); } catch { continue; }
                    // All files directly in a directory take that directory's category; files are
                    // not classified one by one.
                    int cat = Classify(Norm(d.Key), w);
                    long bytes = 0;
                    foreach (FileSystemInfo e in entries)
                    {
                        // Junctions and symbolic links are skipped, so no folder is counted twice
                        // or walked in a loop.
                        if ((e.Attributes & FileAttributes.ReparsePoint) != 0) continue;
                        if (e is DirectoryInfo)
                        {
                            Interlocked.Increment(ref r.Folders);
                            todo.Push(new KeyValuePair<string, int>(e.FullName, d.Value + 1));
                            continue;
                        }
                        long len;
                        // A file whose length can't be read is left out of both the byte total and
                        // the file count.
                        try { len = ((FileInfo)e).Length; } catch { continue; }
                        bytes += len;
                        Interlocked.Increment(ref r.Files);
                    }
                    // Counters are updated through Interlocked, so they can be read while the walk
                    // runs.
                    Interlocked.Add(ref r.Cat[cat], bytes);
                    // O tamanho sobe pras pastas de cima, até Depth abaixo da raiz.
                    string p = dir.FullName.TrimEnd('\\', '/');
                    // Climbs from the directory through its parents, counting depth down to the
                    // root at 0. A folder at depth 8 holding 100 bytes adds nothing at depths 8
                    // and 7, then adds 100 to each ancestor from depth 6 down to the root, so each
                    // total includes everything beneath it.
                    for (int depth = d.Value; p != null && depth >= 0; depth--, p = Path.GetDirectoryName(p))
                    {
                        // continue still runs the loop's step, so p keeps climbing.
                        if (depth > Depth) continue;
                        long v;
                        own.TryGetValue(p, out v);
                        own[p] = v + bytes;
                    }
                }
                lock (r.Dirs) foreach (var kv in own) r.Dirs[kv.Key] = kv.Value;
            }
            catch { }
            // Done is set even after an exception escapes the walk.
            r.Done = true;
        }

        static long Size(SpaceResult r, string path)
        {
            long v;
            // Keys carry no trailing separator, so the path is trimmed to match; a null or unknown
            // path gives 0.
            lock (r.Dirs) return path != null && r.Dirs.TryGetValue(path.TrimEnd('\\', '/'), out v) ? v : 0;
        }

        /// <summary>
        /// The largest installed apps on this drive and the largest folders: the user's folders,
        /// each game and the folders at the top of the drive.
        /// </summary>
        public static List<SpaceItem> Biggest(SpaceResult r, string root)
        {
            var items = new List<SpaceItem>();
            try
            {
                Places w = Where();
                string nroot = Norm(root);
                // Apps, pelas chaves de desinstalação (todos os usuários, 32 bits e só este usuário).
                var keys = new[] {
                    new { Root = Registry.LocalMachine, Path = @"Software\Microsoft\Windows\CurrentVersion\Uninstall", User = false },
                    new { Root = Registry.LocalMachine, Path = @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", User = false },
                    new { Root = Registry.CurrentUser, Path = @"Software\Microsoft\Windows\CurrentVersion\Uninstall", User = true },
                };
                // Apps are deduplicated by display name, so the first key listing a name wins, in
                // the order above.
                var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var k in keys)
                {
                    try
                    {
                        using (var u = k.Root.OpenSubKey(k.Path))
                        {
                            if (u == null) continue;
                            foreach (string n in u.GetSubKeyNames())
                                using (var a = u.OpenSubKey(n))
                                {
                                    string name = a == null ? null : a.GetValue("DisplayName") as string;
                                    string place = a == null ? null : a.GetValue("InstallLocation") as string;
                                    // Entries without a name or install location, and those with
                                    // SystemComponent = 1, are skipped.
                                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(place) || Convert.ToInt32(a.GetValue("SystemComponent", 0)) == 1) continue;
                                    // Only apps whose install location lies on the scanned drive
                                    // are kept.
                                    if (!Norm(place).StartsWith(nroot) || !seen.Add(name)) continue;
                                    long bytes = Size(r, place);
                                    // Without a measured folder, the registry's EstimatedSize in
                                    // kilobytes is used: 2048 becomes 2,097,152 bytes.
                                    if (bytes == 0) bytes = Convert.ToInt64(a.GetValue("EstimatedSize", 0)) * 1024;
                                    items.Add(new SpaceItem
                                    {
                                        Name = name, Path = place.TrimEnd('\\', '/'), Detail = a.GetValue("Publisher") as string ?? "",
                                        Uninstall = a.GetValue("UninstallString") as string, IsApp = true, PerUser = k.User, Bytes = bytes,
                                        Category = Classify(Norm(place), w),
                                        Icon = a.GetValue("DisplayIcon") is string ? Icons.FromSpec((string)a.GetValue("DisplayIcon")) : null,
                                    });
                                }
                        }
                    }
                    catch { }
                }
                // Pastas: as do usuário com nome traduzido, cada jogo e o que está no topo do disco.
                var folders = new List<KeyValuePair<string, string>>();
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                foreach (var f in new[] { new[] { "Videos", "Vídeos" }, new[] { "Pictures", "Imagens" }, new[] { "Documents", "Documentos" }, new[] { "Desktop", "Área de Trabalho" }, new[] { "Downloads", "Downloads" } })
                    folders.Add(new KeyValuePair<string, string>(Path.Combine(home, f[0]), L.T(f[1])));
                lock (r.Dirs)
                    foreach (string d in r.Dirs.Keys.ToList())
                    {
                        string parent = Path.GetDirectoryName(d);
                        if (parent == null) continue;
                        string np = Norm(parent);
                        // A folder counts when its parent is the drive root or a steamapps\common
                        // folder, or ends with a GameWatch.Roots entry; it is labelled with its
                        // own name.
                        if (np == nroot || (np.EndsWith("\\steamapps\\common\\") || GameWatch.Roots.Any(g => np.EndsWith(g))))
                            folders.Add(new KeyValuePair<string, string>(d, Path.GetFileName(d)));
                        else if (np.EndsWith("\\steamapps\\workshop\\content\\"))
                            folders.Add(new KeyValuePair<string, string>(d, L.F("Workshop do Steam ({0})", Path.GetFileName(d))));
                    }
                var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var f in folders)
                {
                    long bytes = Size(r, f.Key);
                    string n = Norm(f.Key);
                    // Skips folders of size 0, folders already listed and folders that are exactly
                    // an app's install path, so nothing shows twice.
                    if (bytes == 0 || !taken.Add(n) || items.Any(i => i.IsApp && Norm(i.Path) == n)) continue;
                    // IsSystem marks the Windows category and the exact Program Files and app data
                    // roots.
                    int cat = Classify(n, w);
                    items.Add(new SpaceItem
                    {
                        Name = f.Value, Path = f.Key, Detail = "", Bytes = bytes, Category = cat,
                        IsSystem = cat == 5 || w.Programs.Contains(n) || w.AppData.Contains(n),
                    });
                }
            }
            catch { }
            // Apps and folders compete in one list, largest first, capped at 60.
            return items.OrderByDescending(i => i.Bytes).Take(60).ToList();
        }

        // O executável do desinstalador, ou null se ele não existe mais.
        public static string UninstallerPath(SpaceItem it)
        {
            string exe, args;
            return Split(it.Uninstall, out exe, out args) && File.Exists(exe) ? exe : null;
        }

        static bool Split(string command, out string exe, out string args)
        {
            exe = args = "";
            string c = (command ?? "").Trim();
            if (c.Length == 0) return false;
            if (c.StartsWith("\""))
            {
                int end = c.IndexOf('"', 1);
                if (end < 0) return false;
                exe = c.Substring(1, end - 1);
                args = c.Substring(end + 1).Trim();
            }
            else
            {
                // Unquoted, the executable ends at the first ".exe", so spaces in its path are
                // kept. Without ".exe" the whole text is the executable and args is empty.
                int at = c.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                exe = at < 0 ? c : c.Substring(0, at + 4);
                args = at < 0 ? "" : c.Substring(at + 4).Trim();
            }
            // "MsiExec.exe /X{…}" sem pasta: é o do Windows.
            if (!Path.IsPathRooted(exe) && Environment.SystemDirectory.Length > 0) exe = Path.Combine(Environment.SystemDirectory, exe);
            return true;
        }

        public static bool StartUninstall(SpaceItem it)
        {
            try
            {
                string exe, args;
                if (!Split(it.Uninstall, out exe, out args) || !File.Exists(exe)) return false;
                // Returns true once the process starts; it does not wait for the uninstaller to
                // finish.
                using (Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = true })) return true;
            }
            catch { return false; }
        }
    }
}
