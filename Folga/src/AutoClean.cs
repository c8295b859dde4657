/*
 * Runs an unattended weekly cleanup and manages the Windows Task Scheduler task that launches it.
 * Set registers or deletes that task through the Schedule.Service COM object, using the XML from
 * TaskXml, which starts the exe with --auto-clean. IsOn checks whether the task exists. Run is the
 * --auto-clean path: it gives up when the machine is busy, then cleans only the allowed categories
 * and only old files, saves the result to a JSON store and signals a named event. Last and
 * JustFreed read that store back.
 */
namespace Folga;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

static class AutoClean {
    /// <summary>
    /// task name in the Scheduler's root folder, which is why IsOn looks it up as "\\" + TaskName.
    /// </summary>
    const string TaskName = "folga-limpeza";
    // o evento "Done" que o `--auto-clean` sinaliza ao fim.
    public const string DoneEvent = "folga-limpeza-terminou";

    // estas são os keys das categorias permitidas na limpeza automática.
    static readonly string[] Keep = { "temp", "wu", "web", "apps", "err" };
    // navegador e app costumam manter arquivo ABERTO. por isso, com o
    // programa aberto, a categoria dele fica de fora desta rodada.
    static readonly string[] Browsers = { "chrome", "msedge", "brave", "vivaldi", "firefox", "opera" };
    /// <summary>
    /// process names without ".exe", as GetProcessesByName expects. Browsers gates the "web"
    /// category and Apps gates "apps".
    /// </summary>
    static readonly string[] Apps = { "Discord", "DiscordPTB", "DiscordCanary", "Spotify", "steam", "steamwebhelper" };

    [DllImport("shell32.dll")]
    static extern int SHQueryUserNotificationState(out int state);

    /// <summary>
    /// written only by Run and read by Last and JustFreed. It holds lastAutoClean (UTC) and
    /// lastAutoFreed (p.Freed).
    /// </summary>
    static string Store { get { return Path.Combine(Json.Dir, "limpeza-auto.json"); } }

    /// <summary>
    /// returns 1 when Calm says no and nothing was touched, and 0 after a cleaning pass, even one
    /// that freed nothing.
    /// </summary>
    public static int Run() {
        // só quando está parado. tela cheia (jogo, vídeo, apresentação) e
        // fora da tomada ficam pro próximo disparo.
        if (!Calm()) return 1;

        // static, set before Build and before OnlyOld is turned on, so it stays 7 for the rest of
        // this process.
        Cleaner.OldDays = 7;
        // checked once before the loop, so a browser or app opened mid-run isn't noticed.
        var browserOpen = Browsers.Any(Running);
        var appOpen = Apps.Any(Running);
        var p = new Progress();
        foreach (var c in Cleaner.Build()) {
            // RecycleBin entries are skipped even if their key is in Keep.
            if (!Keep.Contains(c.Key) || c.RecycleBin) continue;
            if (c.Key == "web" && browserOpen) continue;
            if (c.Key == "apps" && appOpen) continue;
            c.OnlyOld = true;
            Cleaner.Clean(c, p);
        }
        // Stats and History change only when something was freed, but the store below is always
        // written, so a run freeing zero still updates lastAutoClean.
        if (p.Freed > 0) { Stats.Add(p.Freed); History.Add(L.F("Limpeza automática liberou {0}", Format.Size(p.Freed))); }
        try {
            // a failed write is swallowed so that the event below still gets signaled.
            Json.Write(Store, "{\n  \"lastAutoClean\": " + Json.Utc(DateTime.UtcNow) + ",\n  \"lastAutoFreed\": " + p.Freed + "\n}\n");
        } catch { }
        try {
            // the event exists only if another process created it and is waiting; if
            // TryOpenExisting fails, nobody is waiting and nothing is set.
            EventWaitHandle done;
            if (EventWaitHandle.TryOpenExisting(DoneEvent, out done))
                using (done) done.Set();
        } catch { }
        return 0;
    }

    // quanto a última rodada liberou, só se foi agora há pouco (folga 10 min).
    public static long JustFreed() {
        try {
            var at = Last();
            // example: a run at 12:00 read back at 12:09 returns its bytes; at 12:11 it returns 0,
            // as it does with no store.
            if (at == null || DateTime.UtcNow - at.Value > TimeSpan.FromMinutes(10)) return 0;
            var doc = Json.Read(Store) as Dictionary<string, object>;
            object freed;
            if (doc != null && doc.TryGetValue("lastAutoFreed", out freed)) return Convert.ToInt64(freed);
        } catch { }
        return 0;
    }

    static bool Calm() {
        int qns;
        // the state is trusted only when the call returns 0; if it fails, this check is skipped.
        if (SHQueryUserNotificationState(out qns) == 0 && (qns == 2 || qns == 3 || qns == 4))
            return false;   // tela cheia: aplicativo, jogo ou apresentação
        try {
            // a failure reading power status or GameWatch counts as calm.
            if (SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Offline)
                return false;   // na bateria
        } catch { }
        try { if (GameWatch.FindGame() != null) return false; } catch { }
        return true;
    }

    static bool Running(string name) {
        try {
            var found = Process.GetProcessesByName(name);
            // only the count matters, so each Process is disposed at once.
            foreach (var x in found) x.Dispose();
            return found.Length > 0;
        } catch { return true; }   // na dúvida, não mexe no que está aberto
    }

    public static DateTime? Last() {
        try {
            if (!File.Exists(Store)) return null;
            var doc = Json.Read(Store) as Dictionary<string, object>;
            object at;
            DateTime t;
            // marked Utc so the subtraction against DateTime.UtcNow in JustFreed compares like
            // with like.
            if (doc != null && doc.TryGetValue("lastAutoClean", out at) && Json.TryDate(at, true, out t))
                return DateTime.SpecifyKind(t, DateTimeKind.Utc);
        } catch { }
        return null;
    }

    public static bool IsOn() {
        if (Environment.GetEnvironmentVariable("FOLGA_FAKE_AUTOCLEAN") == "1") return true;
        object folder = Folder();
        if (folder == null) return false;
        // a missing task makes GetTask throw, caught as false. The folder is released in finally
        // on every path.
        try { return Call(folder, "GetTask", "\\" + TaskName) != null; }
        catch { return false; }
        finally { Marshal.ReleaseComObject(folder); }
    }

    // liga ou desliga a tarefa; true se deu certo, false se o Agendador negou.
    public static bool Set(bool on) {
        object folder = Folder();
        if (folder == null) return false;
        try {
            if (on)
                Call(folder, "RegisterTask", TaskName, TaskXml(Installer.Exe), 6, null, null, 3, null);
            else
                try { Call(folder, "DeleteTask", TaskName, 0); } catch { }
            return true;
        } catch { return false; }
        finally { Marshal.ReleaseComObject(folder); }
    }

    public static string TaskXml(string exe) {
        string user = SecurityElement.Escape(Environment.UserDomainName + "\\" + Environment.UserName);
        // weekly on Sunday at highest available run level. Starts are skipped on battery and runs
        // stop if power drops. Missed starts run when possible after 10 idle minutes, waiting up
        // to 4 hours. Runs are capped at 30 minutes, and IgnoreNew blocks overlap.
        return "<?xml version=\"1.0\" encoding=\"UTF-16\"?>\n" +
            "<Task version=\"1.2\" xmlns=\"http://schemas.microsoft.com/windows/2004/02/mit/task\">\n" +
            "  <RegistrationInfo><Description>" + SecurityElement.Escape(L.T("Limpeza automática semanal do folga: só temporários e caches parados há mais de 7 dias.")) + "</Description></RegistrationInfo>\n" +
            "  <Triggers><CalendarTrigger><StartBoundary>2026-01-04T12:00:00</StartBoundary><Enabled>true</Enabled><ScheduleByWeek><DaysOfWeek><Sunday /></DaysOfWeek><WeeksInterval>1</WeeksInterval></ScheduleByWeek></CalendarTrigger></Triggers>\n" +
            "  <Principals><Principal id=\"Author\"><UserId>" + user + "</UserId><LogonType>InteractiveToken</LogonType><RunLevel>HighestAvailable</RunLevel></Principal></Principals>\n" +
            "  <Settings><MultipleInstancesPolicy>IgnoreNew</MultipleInstancesPolicy><DisallowStartIfOnBatteries>true</DisallowStartIfOnBatteries><StopIfGoingOnBatteries>true</StopIfGoingOnBatteries><StartWhenAvailable>true</StartWhenAvailable><IdleSettings><Duration>PT10M</Duration><WaitTimeout>PT4H</WaitTimeout><StopOnIdleEnd>false</StopOnIdleEnd><RestartOnIdle>false</RestartOnIdle></IdleSettings><ExecutionTimeLimit>PT30M</ExecutionTimeLimit><Priority>7</Priority><RunOnlyIfIdle>true</RunOnlyIfIdle></Settings>\n" +
            "  <Actions Context=\"Author\"><Exec><Command>" + SecurityElement.Escape(exe) + "</Command><Arguments>--auto-clean</Arguments></Exec></Actions>\n" +
            "</Task>\n";
    }

    static object Folder() {
        try {
            Type t = Type.GetTypeFromProgID("Schedule.Service");
            if (t == null) return null;
            object svc = Activator.CreateInstance(t);
            // Connect with nulls targets the local machine as the current user. The service is
            // released here; the caller must release the returned folder.
            try { Call(svc, "Connect", null, null, null, null); return Call(svc, "GetFolder", "\\"); }
            finally { Marshal.ReleaseComObject(svc); }
        } catch { return null; }
    }

    /// <summary>
    /// late-bound COM call via reflection, so a failure inside the method comes back as an
    /// exception the callers catch.
    /// </summary>
    static object Call(object target, string method, params object[] args) {
        return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
    }
}
