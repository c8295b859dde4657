/*
 * Registers or removes a Task Scheduler logon task that starts the installed exe with --tray. Set
 * builds the task XML and passes it to Register, which tries the Task Scheduler COM service
 * through late-bound calls and falls back to schtasks.exe importing a temp copy of the XML. Exists
 * and the delete path run schtasks directly, and every schtasks result is read from its exit code.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace Folga {
    internal static class AutoStart {
        private const string Name = "folga";

        public static bool Installed {
            // Only a copy running from the install folder, with its exe in place, counts.
            get {
                string dir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                return string.Equals(dir, Installer.Dir, StringComparison.OrdinalIgnoreCase) && File.Exists(Installer.Exe);
            }
        }

        public static bool Set(bool on) {
            // If the delete fails, it still counts as off when no task is left.
            if (!on) return Schtasks("/Delete /TN " + Name + " /F") || !Exists();
            // Turning on requires the installed copy, so a copy run from anywhere else returns
            // false and leaves the scheduler untouched.
            if (!Installed) return false;
            // Highest privileges at logon, without a prompt each time.
            string exe = Installer.Exe;
            // Escape turns XML special characters into entities, so a domain or user name
            // containing & or < keeps the task XML well formed.
            string user = SecurityElement.Escape(Environment.UserDomainName + "\\" + Environment.UserName);
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-16\"?>\n"
                + "<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\">\n"
                + "  <Triggers><LogonTrigger><Enabled>true</Enabled><UserId>" + user + "</UserId><Delay>PT15S</Delay></LogonTrigger></Triggers>\n"
                + "  <Principals><Principal id=\"Author\"><UserId>" + user + "</UserId><LogonType>InteractiveToken</LogonType><RunLevel>HighestAvailable</RunLevel></Principal></Principals>\n"
                + "  <Settings><MultipleInstancesPolicy>IgnoreNew</MultipleInstancesPolicy><DisallowStartIfOnBatteries>false</DisallowStartIfOnBatteries><StopIfGoingOnBatteries>false</StopIfGoingOnBatteries><ExecutionTimeLimit>PT0S</ExecutionTimeLimit><Priority>7</Priority></Settings>\n"
                + "  <Actions Context=\"Author\"><Exec><Command>" + SecurityElement.Escape(exe) + "</Command><Arguments>--tray</Arguments></Exec></Actions>\n"
                + "</Task>\n";
            return Register(Name, xml);
        }

        // The Task Scheduler COM service first; schtasks with the same XML if that fails.
        public static bool Register(string name, string xml) {
            try {
                Type type = Type.GetTypeFromProgID("Schedule.Service");
                if (type != null) {
                    // The ProgID resolved to a COM class; when it doesn't, the code skips straight
                    // to the schtasks fallback.
                    object service = Activator.CreateInstance(type);
                    try {
                        Call(service, "Connect");
                        object folder = Call(service, "GetFolder", "\\");
                        // 6: create or update; 3: interactive token.
                        Call(folder, "RegisterTask", name, xml, 6, null, null, 3, null);
                        // True only when no call threw; any exception is swallowed so the fallback
                        // gets its turn.
                        return true;
                    } finally { Marshal.FinalReleaseComObject(service); }
                }
            } catch { }
            return RegisterFromFile(name, xml);
        }

        private static object Call(object target, string method, params object[] args) {
            // Late binding needs no interop assembly; an error inside the COM method arrives
            // wrapped in an exception that Register catches.
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
        }

        // The fallback for when the COM route fails: the same XML, imported by schtasks.
        private static bool RegisterFromFile(string name, string xml) {
            // A fresh GUID name plus CreateNew means an existing file is never reused or
            // overwritten.
            string temp = Path.Combine(Path.GetTempPath(), "folga-" + Guid.NewGuid().ToString("N") + ".xml");
            try {
                using (var file = new FileStream(temp, FileMode.CreateNew, FileAccess.Write, FileShare.Read)) {
                    // UTF-16 little-endian bytes with their BOM, matching the encoding the XML
                    // header declares.
                    var text = Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(xml)).ToArray();
                    file.Write(text, 0, text.Length); file.Flush(true);
                    // schtasks runs while the stream is still open; FileShare.Read lets it read
                    // the file, and Flush(true) has already put the bytes on disk.
                    return Schtasks("/Create /TN \"" + name + "\" /XML \"" + temp + "\" /F");
                }
            } catch { return false; }
            finally { try { File.Delete(temp); } catch { } }
        }

        public static bool Exists() { return Schtasks("/Query /TN " + Name); }

        private static bool Schtasks(string args) {
            try {
                var psi = new ProcessStartInfo("schtasks.exe", args) {
                    UseShellExecute = false, CreateNoWindow = true,
                    RedirectStandardOutput = true, RedirectStandardError = true
                };
                using (var p = Process.Start(psi)) {
                    // Standard output is drained before waiting, so a full pipe can't stall the
                    // child.
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit(15000);
                    // If the 15-second wait ran out, ExitCode throws, and the catch turns that
                    // into false.
                    return p.ExitCode == 0;
                }
            } catch { return false; }
        }
    }
}
