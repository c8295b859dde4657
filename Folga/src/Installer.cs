/*
 * Installs the program as a machine-wide copy under Program Files, with Start menu and desktop
 * shortcuts and an Uninstall registry entry, and removes all of it again. Both Install and
 * Uninstall first deal with running copies whose main module is the installed exe. Install kills
 * them outright, while Uninstall deletes scheduled tasks, signals the named event through
 * AskToExit, waits, and then kills whatever is left. Most steps swallow their own exceptions so
 * one failure does not stop the rest; writing the exe and the registry in Install are not guarded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Folga {
    internal static class Installer {
        /// <summary>
        /// Written as DisplayVersion and compared with changelog versions elsewhere.
        /// </summary>
        public const string Version = "1.1.4";

        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\folga";

        public static string Dir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "folga"); } }
        public static string Exe { get { return Path.Combine(Dir, "folga.exe"); } }

        private static string StartMenuLink {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "folga.lnk"); }
        }
        private static string DesktopLink {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "folga.lnk"); }
        }

        /// <summary>
        /// Based only on whether the exe exists, not on the registry entry.
        /// </summary>
        public static bool Installed { get { return File.Exists(Exe); } }

        // Grava o arquivo em si. Regrava em cima se já existir; se um processo antigo
        // estiver segurando o .exe aberto, mata antes.
        public static void Install(byte[] exe) {
            // Only processes whose main module path matches Exe are killed. MainModule can throw
            // for processes that cannot be inspected, and the empty catch skips those. The wait of
            // up to 3 s lets the file handle close before the exe is overwritten.
            foreach (var p in Process.GetProcessesByName("folga")) {
                try {
                    if (string.Equals(p.MainModule.FileName, Exe, StringComparison.OrdinalIgnoreCase)) { p.Kill(); p.WaitForExit(3000); }
                } catch { }
                p.Dispose();
            }
            Directory.CreateDirectory(Dir);
            File.WriteAllBytes(Exe, exe);
            Shortcut(StartMenuLink);
            Shortcut(DesktopLink);
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey)) {
                key.SetValue("DisplayName", "folga");
                key.SetValue("DisplayVersion", Version);
                key.SetValue("Publisher", "folga");
                key.SetValue("DisplayIcon", Exe);
                key.SetValue("InstallLocation", Dir);
                // The exe path is quoted so the spaces in Program Files survive; the command
                // passes --uninstall to the installed exe.
                key.SetValue("UninstallString", "\"" + Exe + "\" --uninstall");
                key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // The size is stored in KB using integer division, so 3,500,000 bytes is stored as
                // 3417.
                key.SetValue("EstimatedSize", exe.Length / 1024, RegistryValueKind.DWord);
            }
        }

        // Pede para os outros folga fecharem (pelo evento "folga-sair") e espera.
        public static bool AskToExit(int waitMs) {
            var others = Others();
            try {
                if (others.Count == 0) return true;
                // If no process has created the event, OpenExisting throws and the error is
                // ignored; the wait still runs, so other copies can exit on their own or time out.
                try { using (var e = EventWaitHandle.OpenExisting("folga-sair")) e.Set(); } catch { }
                // One shared deadline is used, and each wait gets only the time that remains. With
                // waitMs 10000 and the first wait taking 7000, the rest share 3000; Max clamps to
                // 0 once the deadline passes.
                DateTime deadline = DateTime.Now.AddMilliseconds(waitMs);
                bool all = true;
                foreach (var o in others) {
                    int left = Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds);
                    // A wait that throws does not clear all, so a process that cannot be observed
                    // counts as exited.
                    try { if (!o.WaitForExit(left)) all = false; } catch { }
                }
                return all;
            } finally {
                // Every handle in the list is disposed, including on the early return for an empty
                // list.
                foreach (var o in others) o.Dispose();
            }
        }

        private static System.Collections.Generic.List<Process> Others() {
            int me = Process.GetCurrentProcess().Id;
            var list = new System.Collections.Generic.List<Process>();
            foreach (var p in Process.GetProcessesByName("folga")) {
                bool ours = false;
                // Excludes the current process by Id. A process whose module cannot be read keeps
                // ours false and is disposed rather than returned.
                try { ours = p.Id != me && string.Equals(p.MainModule.FileName, Exe, StringComparison.OrdinalIgnoreCase); } catch { }
                if (ours) list.Add(p); else p.Dispose();
            }
            return list;
        }

        // Desfaz tudo: tarefas agendadas, atalhos, chave de desinstalação, cache
        // %LOCALAPPDATA%\folga e a pasta do programa. O próprio .exe não consegue se
        // apagar, então deixa um cmd escondido fazendo isso.
        public static void Uninstall(int waitMs = 10000) {
            // Each schtasks call waits up to 10 s. A failure to start it is ignored, and its exit
            // code is not checked.
            foreach (var task in new[] { "folga", "folga-limpeza" }) {
                try {
                    using (var p = Process.Start(new ProcessStartInfo("schtasks.exe", "/Delete /TN " + task + " /F")
                        { CreateNoWindow = true, UseShellExecute = false })) p.WaitForExit(10000);
                } catch { }
            }
            AskToExit(waitMs);
            // O que não saiu a tempo leva o golpe.
            foreach (var p in Others()) {
                try { p.Kill(); p.WaitForExit(3000); } catch { }
                p.Dispose();
            }
            TryDelete(StartMenuLink);
            TryDelete(DesktopLink);
            try { Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false); } catch { }
            try {
                // This is the same per-user folder as Json.Dir, and it is deleted recursively.
                string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "folga");
                if (Directory.Exists(data)) Directory.Delete(data, true);
            } catch { }
            string self = Assembly.GetExecutingAssembly().Location;
            // The delayed rmdir runs only when the running assembly is inside Dir; a copy run from
            // elsewhere leaves Dir in place. The 2 s timeout runs before rmdir, giving this
            // process time to exit and release its exe.
            if (string.Equals(Path.GetDirectoryName(self), Dir, StringComparison.OrdinalIgnoreCase)) {
                Process.Start(new ProcessStartInfo("cmd.exe",
                    "/c timeout /t 2 /nobreak >nul & rmdir /s /q \"" + Dir + "\"")
                    { CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden });
            }
        }

        private static void TryDelete(string path) { try { if (File.Exists(path)) File.Delete(path); } catch { } }

        // Atalho .lnk feito por WScript.Shell (COM nativo), sem precisar de referência a libs.
        private static void Shortcut(string link) {
            try {
                // These are late-bound COM calls. If the ProgID is missing, CreateInstance throws
                // on the null type, and that error, like any other, is swallowed with no shortcut
                // made.
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                object shell = Activator.CreateInstance(t);
                object sc = t.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { link });
                Type st = sc.GetType();
                st.InvokeMember("TargetPath", BindingFlags.SetProperty, null, sc, new object[] { Exe });
                st.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, sc, new object[] { Dir });
                st.InvokeMember("Description", BindingFlags.SetProperty, null, sc, new object[] { L.T("Limpa, otimiza e mostra o hardware do PC") });
                st.InvokeMember("Save", BindingFlags.InvokeMethod, null, sc, null);
            } catch { }
        }
    }
}
