using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Folga
{
    /// <summary>
    /// One program that opens with Windows: a Run value of HKCU or HKLM, or a file in a Startup
    /// folder.
    /// </summary>
    internal sealed class StartupItem
    {
        public string Name = "", Command = "";
        /// <summary>
        /// The StartupApproved key that holds its switch: Run, Run32 or StartupFolder.
        /// </summary>
        public string Source = "";
        public bool AllUsers, Enabled = true;
    }

    /// <summary>
    /// The programs that open with Windows, as Task Manager lists them. Turning one off only sets
    /// its flag under Explorer\StartupApproved, as Task Manager does: nothing is deleted.
    /// </summary>
    internal static class Startup
    {
        const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";
        const string Run32 = @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Run";
        const string Approved = @"Software\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\";

        public static List<StartupItem> Load()
        {
            var list = new List<StartupItem>();
            Values(list, Registry.CurrentUser, Run, "Run", false);
            Values(list, Registry.LocalMachine, Run, "Run", true);
            Values(list, Registry.LocalMachine, Run32, "Run32", true);
            Folder(list, Environment.SpecialFolder.Startup, false);
            Folder(list, Environment.SpecialFolder.CommonStartup, true);
            return list.OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        static void Values(List<StartupItem> list, RegistryKey root, string path, string source, bool all)
        {
            try
            {
                using (var k = root.OpenSubKey(path))
                {
                    if (k == null) return;
                    foreach (string n in k.GetValueNames())
                    {
                        if (n.Length == 0) continue;
                        var i = new StartupItem { Name = n, Command = Convert.ToString(k.GetValue(n)), Source = source, AllUsers = all };
                        i.Enabled = On(i);
                        list.Add(i);
                    }
                }
            }
            catch { }
        }

        static void Folder(List<StartupItem> list, Environment.SpecialFolder where, bool all)
        {
            try
            {
                string dir = Environment.GetFolderPath(where);
                if (dir.Length == 0 || !Directory.Exists(dir)) return;
                foreach (string f in Directory.GetFiles(dir))
                {
                    if (string.Equals(Path.GetFileName(f), "desktop.ini", StringComparison.OrdinalIgnoreCase)) continue;
                    var i = new StartupItem { Name = Path.GetFileName(f), Command = f, Source = "StartupFolder", AllUsers = all };
                    i.Enabled = On(i);
                    list.Add(i);
                }
            }
            catch { }
        }

        static RegistryKey Root(StartupItem i) { return i.AllUsers ? Registry.LocalMachine : Registry.CurrentUser; }
        // The StartupFolder flags use the file name, Run flags the value name; Name is both.
        static string Flag(StartupItem i) { return i.Name; }

        // The first byte of the flag is even when on; a missing flag is on.
        static bool On(StartupItem i)
        {
            try
            {
                using (var k = Root(i).OpenSubKey(Approved + i.Source))
                {
                    byte[] v = k == null ? null : k.GetValue(Flag(i)) as byte[];
                    return v == null || v.Length == 0 || v[0] % 2 == 0;
                }
            }
            catch { return true; }
        }

        /// <summary>
        /// Turns a program on or off for the next start. False when Windows refused (an all-users
        /// entry without admin rights).
        /// </summary>
        public static bool Set(StartupItem i, bool on)
        {
            try
            {
                var flag = new byte[12];
                flag[0] = (byte)(on ? 2 : 3);
                // Desligado guarda também quando foi desligado, como o Gerenciador de Tarefas.
                if (!on) Array.Copy(BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()), 0, flag, 4, 8);
                using (var k = Root(i).CreateSubKey(Approved + i.Source)) k.SetValue(Flag(i), flag, RegistryValueKind.Binary);
                i.Enabled = on;
                return On(i) == on;
            }
            catch { return false; }
        }
    }
}
