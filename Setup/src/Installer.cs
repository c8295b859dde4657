/*
 * Installs, updates and removes folga for all users. Install stops running copies, writes the exe
 * into Program Files, creates Start menu and desktop shortcuts and registers an uninstall entry
 * under HKLM. Uninstall undoes these steps and also deletes scheduled tasks and the local report
 * folder. Running copies are matched by full module path, so same-named programs elsewhere are
 * left alone. Others builds that list, and AskToExit signals a named event before Uninstall kills
 * whatever remains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace Folga
{
    internal static class Installer
    {
        public const string Version = "1.6.0";
        /// <summary>
        /// Install creates or reopens this key, and Uninstall deletes its whole tree.
        /// </summary>
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\folga";

        public static string Dir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "folga"); } }
        public static string Exe { get { return Path.Combine(Dir, "folga.exe"); } }

        private static string StartMenuLink
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "folga.lnk"); }
        }

        private static string DesktopLink
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "folga.lnk"); }
        }

        public static bool Installed { get { return File.Exists(Exe); } }

        public static void Install(byte[] exe)
        {
            // quem esta na frente de outro folga? mata antes de trocar o arquivo
            foreach (Process p in Process.GetProcessesByName("folga"))
            {
                try
                {
                    // MainModule can throw for processes this one can't inspect; the empty catch
                    // skips those, and Dispose below still runs.
                    if (string.Equals(p.MainModule.FileName, Exe, StringComparison.OrdinalIgnoreCase))
                    {
                        p.Kill();
                        // Waits up to 3 s per process; if the process is still alive,
                        // WriteAllBytes below may hit a locked file.
                        p.WaitForExit(3000);
                    }
                }
                catch { }
                p.Dispose();
            }

            Directory.CreateDirectory(Dir);
            // Unlike the shortcuts, a failure here or in the registry block propagates, so the
            // caller sees the install fail.
            File.WriteAllBytes(Exe, exe);
            Shortcut(StartMenuLink);
            Shortcut(DesktopLink);

            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                k.SetValue("DisplayName", "folga");
                k.SetValue("DisplayVersion", Version);
                k.SetValue("Publisher", "folga");
                k.SetValue("DisplayIcon", Exe);
                k.SetValue("InstallLocation", Dir);
                // The path is quoted because the Program Files path contains a space; the
                // --uninstall flag is passed to the installed exe.
                k.SetValue("UninstallString", "\"" + Exe + "\" --uninstall");
                k.SetValue("NoModify", 1, RegistryValueKind.DWord);
                k.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // Size is in KB and truncated: a 3,145,728-byte exe gives 3072.
                k.SetValue("EstimatedSize", exe.Length / 1024, RegistryValueKind.DWord);
            }
        }

        // pede pro folga em execucao (ou pra limpeza) fechar; devolve true se a janela fechou
        public static bool AskToExit(int waitMs)
        {
            List<Process> others = Others();
            try
            {
                if (others.Count == 0) return true;

                try
                {
                    // Signals the named event folga-sair. If no process created it, OpenExisting
                    // throws and the catch goes straight to waiting.
                    using (EventWaitHandle sair = EventWaitHandle.OpenExisting("folga-sair"))
                        sair.Set();
                }
                catch { }

                // One deadline is shared by every process. With waitMs 10000, if the first takes
                // 7000 ms the second gets at most 3000, and Math.Max turns an overdue remainder
                // into 0, a mere check.
                DateTime fim = DateTime.Now.AddMilliseconds(waitMs);
                bool fechou = true;
                foreach (Process p in others)
                {
                    int resta = Math.Max(0, (int)(fim - DateTime.Now).TotalMilliseconds);
                    try { if (!p.WaitForExit(resta)) fechou = false; } catch { }
                }
                return fechou;
            }
            finally
            {
                // Others hands over undisposed Process objects, so this method disposes them.
                foreach (Process p in others) p.Dispose();
            }
        }

        private static List<Process> Others()
        {
            // Excluding its own Id keeps the installed exe, when started with --uninstall, from
            // listing itself.
            int self = Process.GetCurrentProcess().Id;
            List<Process> others = new List<Process>();
            foreach (Process p in Process.GetProcessesByName("folga"))
            {
                bool mesma = false;
                // A process whose MainModule can't be read counts as not ours and is disposed at
                // once.
                try { mesma = p.Id != self && string.Equals(p.MainModule.FileName, Exe, StringComparison.OrdinalIgnoreCase); } catch { }
                if (mesma) others.Add(p);
                else p.Dispose();
            }
            return others;
        }

        public static void Uninstall(int waitMs = 10000)
        {
            // tarefas agendadas: folga (entrada) e folga-limpeza (manutencao)
            foreach (string t in new string[] { "folga", "folga-limpeza" })
            {
                try
                {
                    using (Process p = Process.Start(new ProcessStartInfo("schtasks.exe", "/Delete /TN " + t + " /F")
                        { CreateNoWindow = true, UseShellExecute = false }))
                        p.WaitForExit(10000);
                }
                catch { }
            }

            // The close request comes first; anything still running after it is killed below.
            AskToExit(waitMs);
            foreach (Process p in Others())
            {
                try { p.Kill(); p.WaitForExit(3000); } catch { }
                p.Dispose();
            }

            TryDelete(StartMenuLink);
            TryDelete(DesktopLink);
            try { Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false); } catch { }

            // os relatorios em %LOCALAPPDATA%\folga
            try
            {
                string local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "folga");
                if (Directory.Exists(local)) Directory.Delete(local, true);
            }
            catch { }

            // a casca (exe + DLLs) esta rodando desta propria pasta: apaga depois de sair
            string self = Assembly.GetExecutingAssembly().Location;
            // Files in use by this running process can't be deleted yet, so a hidden cmd waits 2 s
            // and then removes the folder recursively; Dir is deleted only on this path.
            if (string.Equals(Path.GetDirectoryName(self), Dir, StringComparison.OrdinalIgnoreCase))
                Process.Start(new ProcessStartInfo("cmd.exe",
                    "/c timeout /t 2 /nobreak >nul & rmdir /s /q \"" + Dir + "\"")
                    { CreateNoWindow = true, UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden });
        }

        private static void TryDelete(string path)
        {
            try { if (File.Exists(path)) File.Delete(path); }
            catch { }
        }

        private static void Shortcut(string link)
        {
            try
            {
                // Uses late-bound COM through the WScript.Shell ProgID, so no interop assembly is
                // needed. CreateShortcut builds the link in memory and Save writes the .lnk; any
                // failure leaves the shortcut out without failing Install.
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                object shell = Activator.CreateInstance(t);
                object l = t.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { link });
                Type tl = l.GetType();
                tl.InvokeMember("TargetPath", BindingFlags.SetProperty, null, l, new object[] { Exe });
                tl.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, l, new object[] { Dir });
                // The description goes through L.T, so its language is whatever L.Init chose, or
                // Portuguese if Init hasn't run.
                tl.InvokeMember("Description", BindingFlags.SetProperty, null, l, new object[] { L.T("Limpa, otimiza e mostra o hardware do PC") });
                tl.InvokeMember("Save", BindingFlags.InvokeMethod, null, l, null);
            }
            catch { }
        }
    }
}
