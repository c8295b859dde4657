/*
 * Runs the winget command-line tool as a hidden child process and turns its text table output into
 * AppUpdate lists. Updates runs an upgrade listing, parses it through Table and Clean, repairs
 * shortened Ids with FullId through a second list query, and stores the result in Cached and
 * CachedAt. Every call goes through Run, which locates the executable with Exe on each call and
 * captures stdout and stderr. Run reports -1 on timeout, start failure or missing executable. Hint
 * turns exit codes, including that -1, into user-facing messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Folga
{
    internal static class Winget
    {
        /// <summary>
        /// For a reparse point, FindFirstFile puts the reparse tag in dwReserved0, which
        /// IsAppExecLink compares against this value.
        /// </summary>
        const uint IO_REPARSE_TAG_APPEXECLINK = 0x8000001B;
        const int FILE_ATTRIBUTE_REPARSE_POINT = 0x400;

        /// <summary>
        /// Written only by a successful Updates, so it stays null until the first parsed table, and
        /// null returns leave the previous list in place.
        /// </summary>
        public static List<AppUpdate> Cached;
        public static DateTime CachedAt;

        /// <summary>
        /// Mirrors the Unicode Win32 find-data layout, where 260 and 14 are the fixed character
        /// sizes of the long and short name buffers.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private struct WIN32_FIND_DATA
        {
            public int dwFileAttributes; public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime; public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime; public uint nFileSizeHigh; public uint nFileSizeLow; public uint dwReserved0; public uint dwReserved1;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)] public string cFileName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 14)] public string cAlternateFileName;
        }
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        static extern IntPtr FindFirstFile(string name, out WIN32_FIND_DATA data);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")] static extern bool FindClose(IntPtr h);

        public static bool Available()
        {
            // Needs trimmed output starting with "v" and exit code 0; a missing executable gives
            // "" and -1, so the result is false.
            int code; return Run("--version", 15000, out code).Trim().StartsWith("v") && code == 0;
        }

        /// <summary>null quando o winget quebra, lista vazia quando está em dia</summary>
        public static List<AppUpdate> Updates()
        {
            // Setting this variable to "1" forces the failure path (null) without running winget.
            if (Environment.GetEnvironmentVariable("FOLGA_FAKE_WINGET_FAIL") == "1") return null;
            int code;
            string table = Run("upgrade --accept-source-agreements --disable-interactivity", 120000, out code);
            var rows = Table(table);
            // No dashed rule line means no table: exit code 0 or either of these two codes counts
            // as up to date (empty list), and anything else, including -1, is a failure (null).
            if (rows == null) return code == 0 || code == unchecked((int)0x8A150014) || code == unchecked((int)0x8A15002B) ? new List<AppUpdate>() : null;

            var list = new List<AppUpdate>();
            foreach (var c in rows)
            {
                // Columns are read by position as Name, Id, current version and available version;
                // rows with fewer than four cells are skipped.
                if (c.Length < 4) continue;
                var u = new AppUpdate { Name = c[0], Id = c[1], Current = c[2], Available = c[3] };
                // Rows with an empty Id, an Id containing a space, or no available version are
                // dropped.
                if (u.Id.Length == 0 || u.Id.Contains(" ") || u.Available.Length == 0) continue;
                // The shortened Id cannot be passed to upgrade --id --exact, so FullId tries to
                // recover it and falls back to the shortened value.
                if (u.Truncated) u.Id = FullId(u);
                list.Add(u);
            }
            Cached = list; CachedAt = DateTime.Now;
            return list;
        }

        /// <summary>a tabela encurta o Id quando não cabe; o --id no upgrade exige o Id inteiro</summary>
        static string FullId(AppUpdate app)
        {
            // For example, "Foo.Ba…" gives the prefix "Foo.Ba".
            string prefix = app.Id.TrimEnd('…');
            // No lookup when the Name is itself shortened, contains a quote that would break the
            // quoted argument, or the Id was nothing but the ellipsis.
            if (app.Name.EndsWith("…") || app.Name.Contains("\"") || prefix.Length == 0) return app.Id;

            int code;
            var rows = Table(Run("list --name \"" + app.Name + "\" --exact --accept-source-agreements --disable-interactivity", 30000, out code));
            if (rows == null || code != 0) return app.Id;

            // Rows must match the name exactly, extend the prefix, and be neither shortened nor
            // contain spaces; only a single distinct match is accepted, and none or several keep
            // the short Id.
            var matches = rows.Where(delegate(string[] c) { return c.Length > 1 && c[0] == app.Name && c[1].StartsWith(prefix, StringComparison.Ordinal) && !c[1].EndsWith("…") && !c[1].Contains(" "); }).Select(delegate(string[] c) { return c[1]; }).Distinct().ToList();
            return matches.Count == 1 ? matches[0] : app.Id;
        }

        public static int Upgrade(AppUpdate app)
        {
            int code;
            // Allows up to 15 minutes; the raw exit code, -1 on timeout or failed start, is
            // returned for Hint.
            Run("upgrade --id \"" + app.Id + "\" --exact --silent --accept-package-agreements --accept-source-agreements --disable-interactivity", 900000, out code);
            return code;
        }

        public static string Hint(int code)
        {
            // Casting to uint lets the case labels be written as unsigned hex; -1 arrives as
            // 0xFFFFFFFF.
            switch (unchecked((uint)code))
            {
                case 0x8A150101U: case 0x8A150103U: case 0x8A150111U: return L.T("O app parece estar aberto. Feche ele e tente de novo.");
                case 0x8A150102U: return L.T("Outra instalação está rodando. Espere ela terminar e tente de novo.");
                case 0x8A150104U: return L.T("Falta espaço no disco pra instalar.");
                case 0x8A150108U: case 0x8A150109U: return L.T("Reinicie o PC e tente de novo.");
                case 0x8A15010BU: return L.T("A instalação foi cancelada.");
                case 0x8A15010EU: return L.T("Uma política do Windows bloqueou a instalação.");
                case 0x8A150008U: case 0x8A150106U: return L.T("Não deu pra baixar. Confira a internet e tente de novo.");
                case 0x8A150011U: return L.T("O arquivo baixado não bateu com o esperado. Tente mais tarde.");
                case 0x8A15002BU: case 0x8A150114U: return L.T("Esse app não atualiza pelo winget. Use o atualizador dele.");
                case 0xFFFFFFFFU: return L.T("Demorou demais ou o winget não abriu. Tente de novo.");
            }
            // Unlisted codes are shown in hex, e.g. -2 formats as "0xFFFFFFFE".
            return L.F("O winget devolveu o código {0}.", "0x" + code.ToString("X8"));
        }

        /// <summary>tabela do winget: cabeçalhos no alinhamento das colunas; repetições são redesenhos da barra de progresso</summary>
        static List<string[]> Table(string text)
        {
            // Each line is cleaned first, so progress redraws collapse to their final text before
            // the rule and header are searched.
            var lines = text.Split('\n').Select(Clean).ToList();
            // The header is the line just before the first run of ten or more dashes, so a rule at
            // index 0 or no rule returns null.
            int rule = lines.FindIndex(delegate(string l) { return Regex.IsMatch(l, @"^-{10,}\s*$"); });
            if (rule < 1) return null;

            string head = lines[rule - 1];
            var starts = new List<int>();
            // A column starts wherever a non-space follows a space or the line start, e.g. "Name
            // Id   Version" gives 0, 7 and 12.
            for (int i = 0; i < head.Length; i++)
                if (head[i] != ' ' && (i == 0 || head[i - 1] == ' ')) starts.Add(i);

            var rows = new List<string[]>();
            // Fewer than three columns returns an empty list rather than null, which Updates
            // treats as up to date.
            if (starts.Count < 3) return rows;

            for (int r = rule + 1; r < lines.Count; r++)
            {
                string line = lines[r];
                // Parsing stops at the first blank line or the first line too short to reach the
                // second-to-last column, which ends the table before any trailing text.
                if (line.Trim().Length == 0 || line.Length <= starts[starts.Count - 2]) break;
                var c = new string[starts.Count];
                for (int i = 0; i < starts.Count; i++)
                {
                    // Each cell spans from its start to the next start, and the last cell runs to
                    // the line end; starts beyond the line yield "".
                    int a = starts[i], b = i + 1 < starts.Count ? starts[i + 1] : line.Length;
                    c[i] = a >= line.Length ? "" : line.Substring(a, Math.Min(b, line.Length) - a).Trim();
                }
                rows.Add(c);
            }
            return rows;
        }

        /// <summary>terminal redesenha a linha com \r; faz o papel dele e descarta spinner e barra</summary>
        static string Clean(string line)
        {
            // Only text after the last carriage return is kept, as a terminal overwrite would show
            // it; the first TrimEnd keeps a CRLF ending from leaving an empty line.
            line = line.TrimEnd('\r');
            int cr = line.LastIndexOf('\r');
            if (cr >= 0) line = line.Substring(cr + 1);
            line = line.TrimEnd('\r');

            var sb = new StringBuilder();
            foreach (char c in line)
            {
                // A backspace erases the previous kept character, and other control characters
                // except tab are dropped.
                if (c == 8) { if (sb.Length > 0) sb.Length--; }
                else if (c >= ' ' || c == '\t') sb.Append(c);
            }
            return sb.ToString().TrimEnd();
        }

        static string Exe()
        {
            // em session 0 (SYSTEM) o reparse do AppExecution nunca lança; acha o MSIX por caminho
            try
            {
                // ProgramW6432 names the 64-bit Program Files even in a 32-bit process; otherwise
                // the process's own folder is used.
                string pf = Environment.GetEnvironmentVariable("ProgramW6432");
                if (string.IsNullOrEmpty(pf)) pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string best = null; Version bestV = null;
                // Picks the highest version parsed from the folder name that actually holds
                // winget.exe; any exception here falls through to the alias.
                foreach (var d in Directory.GetDirectories(Path.Combine(pf, "WindowsApps"), "Microsoft.DesktopAppInstaller_*_x64__8wekyb3d8bbwe"))
                {
                    var mv = Regex.Match(Path.GetFileName(d), @"^Microsoft\.DesktopAppInstaller_([\d.]+)_x64__8wekyb3d8bbwe$");
                    Version v; if (!mv.Success || !Version.TryParse(mv.Groups[1].Value, out v)) continue;
                    string exe = Path.Combine(d, "winget.exe");
                    if ((bestV == null || v > bestV) && File.Exists(exe)) { bestV = v; best = exe; }
                }
                if (best != null) return best;
            }
            catch { }
            try
            {
                // The per-user alias is accepted only if it is an app execution link reparse
                // point.
                string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\WindowsApps\winget.exe");
                if (IsAppExecLink(link)) return link;
            }
            catch { }
            return null;
        }

        static bool IsAppExecLink(string path)
        {
            WIN32_FIND_DATA data; var h = FindFirstFile(path, out data);
            // An invalid handle means the file was not found.
            if (h == new IntPtr(-1)) return false;
            FindClose(h);
            return (data.dwFileAttributes & FILE_ATTRIBUTE_REPARSE_POINT) != 0 && data.dwReserved0 == IO_REPARSE_TAG_APPEXECLINK;
        }

        static string Run(string args, int timeout, out int code)
        {
            code = -1;
            // Without an executable the result is "" and -1, which Updates treats as failure.
            string exe = Exe(); if (exe == null) return "";
            try
            {
                var si = new System.Diagnostics.ProcessStartInfo(exe, args)
                {
                    UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8, WorkingDirectory = Environment.SystemDirectory
                };
                var o = new StringBuilder(); var e = new StringBuilder();
                var oDone = new System.Threading.ManualResetEvent(false); var eDone = new System.Threading.ManualResetEvent(false);
                using (var p = new System.Diagnostics.Process())
                {
                    p.StartInfo = si;
                    // Null Data marks end of stream; appends are locked because these handlers run
                    // on other threads.
                    p.OutputDataReceived += delegate(object s, System.Diagnostics.DataReceivedEventArgs ev) { if (ev.Data == null) oDone.Set(); else lock (o) { o.Append(ev.Data).Append('\n'); } };
                    p.ErrorDataReceived += delegate(object s, System.Diagnostics.DataReceivedEventArgs ev) { if (ev.Data == null) eDone.Set(); else lock (e) { e.Append(ev.Data).Append('\n'); } };
                    p.Start(); p.BeginOutputReadLine(); p.BeginErrorReadLine();
                    if (p.WaitForExit(timeout)) code = p.ExitCode;
                    else { try { p.Kill(); } catch {} p.WaitForExit(5000); }
                    // Waits are bounded, but they let output still in flight after exit reach the
                    // buffers.
                    oDone.WaitOne(5000); eDone.WaitOne(2000);
                    try { p.CancelOutputRead(); p.CancelErrorRead(); } catch {}
                    // Stderr is appended after stdout, so Table sees both.
                    string text; lock (o) text = o.ToString(); lock (e) text += e.ToString();
                    return text;
                }
            }
            catch { code = -1; return ""; }
        }
    }
}
