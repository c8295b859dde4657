using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // The tray icon. One click opens a panel near the tray; a double click opens the window.
    internal sealed class TrayHost : IDisposable {
        private readonly MainForm form;
        private readonly NotifyIcon icon;
        private TrayPanel panel;
        private Action onBalloon;
        private EventWaitHandle autoCleaned;
        private RegisteredWaitHandle autoCleanedWait;

        // Reopen on the new language: an open panel is closed and opens fresh on the next click.
        public void Relabel() { if (panel != null && !panel.IsDisposed) panel.Close(); }
        // Every five minutes is fine for a disk or a memory warning.
        private readonly System.Windows.Forms.Timer alerts = new System.Windows.Forms.Timer { Interval = 300000 };
        private DateTime lastDisk = DateTime.MinValue;
        private DateTime lastRam = DateTime.MinValue;

        public TrayHost(MainForm form) {
            this.form = form;
            icon = new NotifyIcon {
                Icon = form.Icon ?? SystemIcons.Application,
                Text = "folga",
            };
            icon.MouseUp += (o, e) => {
                if (e.Button != System.Windows.Forms.MouseButtons.Left
                    && e.Button != System.Windows.Forms.MouseButtons.Right) return;
                // A click while the panel is open only closes it.
                if (panel != null && !panel.IsDisposed) { panel.Close(); return; }
                // A click within 250 ms of the panel closing is the one that closed it, so it must
                // not reopen the panel straight away.
                if ((DateTime.Now - TrayPanel.ClosedAt).TotalMilliseconds < 250) return;
                panel = new TrayPanel(form);
                panel.ShowNearTray();
            };
            icon.DoubleClick += (o, e) => { if (panel != null && !panel.IsDisposed) panel.Close(); form.ShowFromTray(); };
            icon.BalloonTipClicked += (o, e) => { form.ShowFromTray(); var a = onBalloon; if (a != null) a(); };
            alerts.Tick += (o, e) => CheckAlerts();
            // Keep sampling while the icon is up, so the panel opens on a number, not a gap.
            TrayStats.Poke();

            // While a game runs the cleaning holds back; when it stops, say what happened.
            GameWatch.Started += (game, what) => form.Ui(() => Tell(L.F("Jogando {0}", game),
                Capitalize(what) + L.T(". Volta tudo quando você fechar o jogo."), null));
            GameWatch.Ended += game => form.Ui(() => Tell(L.T("Sessão de jogo terminou"),
                L.T("Os apps e o plano de energia voltaram como estavam."), null));
            // The headless auto-clean signals a named event when it ends.
            // Read what it stashed and let the tray say it.
            try {
                // Named, so the separate auto-clean process can signal it. Auto-reset, so each
                // signal wakes the wait once. If it can't be created, the tray runs without this
                // notice.
                autoCleaned = new EventWaitHandle(false, EventResetMode.AutoReset, "folga-limpeza-terminou");
                // Timeout -1 and not once-only, so the callback fires on a pool thread for every
                // signal. That is why it is marshalled to the UI thread.
                autoCleanedWait = ThreadPool.RegisterWaitForSingleObject(autoCleaned, (o, timedOut) => form.Ui(AutoCleaned), null, -1, false);
            } catch { }

            Apply();
        }

        // The auto-clean has finished: say how much it freed.
        private void AutoCleaned() {
            Stats.Load();
            long got = AutoClean.JustFreed();
            // Nothing freed, nothing to say.
            if (got <= 0) return;
            Tell(L.T("Limpeza automática terminou"), L.F("Liberou {0} em temporários e caches parados.", Format.Size(got)),
                () => form.Show(typeof(CleanPage)));
        }

        /// <summary>
        /// An empty string is returned as is, since s[0] would throw.
        /// </summary>
        private static string Capitalize(string s) { return s.Length == 0 ? s : char.ToUpper(s[0]) + s.Substring(1); }

        public void Apply() {
            icon.Visible = Config.Tray;
            alerts.Enabled = Config.Alerts;
        }

        // A balloon while hidden in the tray, an inline note when visible — so a tip is never said twice.
        public void Tell(string title, string text, Action click) {
            // Inside the window, never a system balloon: the in-window note is used instead.
            if (form.Visible && form.WindowState != FormWindowState.Minimized) { form.Say(title + " · " + text, null, null); return; }
            if (!icon.Visible) return;
            // Replaced on every balloon, even with null, so clicking never runs the action of an
            // earlier tip.
            onBalloon = click;
            icon.ShowBalloonTip(6000, title, text, ToolTipIcon.None);
        }

        // Quiet, opt-in warnings: only the extremes are said aloud, a few times a day at most.
        private void CheckAlerts() {
            try {
                var d = new DriveInfo(Cleaner.SystemDrive);
                // Low means under 10 GiB free or under 8% free, whichever trips first. A 500 GB
                // disk warns below 40 GB; a 64 GB disk warns below 10 GiB.
                bool low = d.TotalFreeSpace < 10L * 1024 * 1024 * 1024 || d.TotalFreeSpace * 1.0 / d.TotalSize < 0.08;
                // lastDisk starts at MinValue, so the first low reading warns. After that it warns
                // at most once a day.
                if (low && DateTime.Now - lastDisk > TimeSpan.FromHours(24)) {
                    lastDisk = DateTime.Now;
                    Tell(L.F("Disco {0} quase cheio", Cleaner.SystemDrive.TrimEnd('\\')),
                         L.F("{0} livres. O folga pode liberar espaço.", Format.Size(d.TotalFreeSpace)),
                         () => form.Show(typeof(CleanPage)));
                }
                // dwLength must hold the struct size before the call.
                var m = new LiveCounters.MEMORYSTATUSEX { dwLength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(LiveCounters.MEMORYSTATUSEX)) };
                // If the call fails, ram stays 0 and the memory check is skipped.
                long ram = LiveCounters.GlobalMemoryStatusEx(ref m) ? (long)m.ullTotalPhys : 0;
                long used = Hardware.CommitUsed();
                // Warns when commit exceeds 130% of physical RAM, e.g. over 20.8 GB with 16 GB,
                // and at most every six hours.
                if (ram > 0 && used > ram * 1.30 && DateTime.Now - lastRam > TimeSpan.FromHours(6)) {
                    lastRam = DateTime.Now;
                    Tell(L.T("Memória no limite"), L.F("Em uso: {0} com {1} de RAM.", Format.Size(used), Format.Size(ram)),
                         () => form.Show(typeof(UpgradePage)));
                }
            } catch { }
        }

        public void Dispose() {
            // The wait is unregistered before its event is disposed.
            if (autoCleanedWait != null) autoCleanedWait.Unregister(null);
            if (autoCleaned != null) autoCleaned.Dispose();
            alerts.Dispose();
            if (panel != null && !panel.IsDisposed) panel.Close();
            icon.Visible = false;
            icon.Dispose();
        }
    }
}
