/*
 * Runs the longer jobs end to end: the clean and sessions pages in a live MainForm, the space scan
 * with an app's own uninstaller, and the GPU switches through folga.exe as child processes. It
 * also covers the firmware report, disk speed, app updates, start with Windows, the connection
 * test and the benchmark. Pump drives the WinForms message loop until a condition holds. Folga
 * runs the built executable under mono with extra environment pairs and returns its exit code and
 * stdout. Home.Keep and the call in Dispose put back the environment and Feed.Current after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Folga.Tests
{
    public class JobsTests : IDisposable
    {
        readonly Action putBack = Home.Keep();
        public void Dispose() { putBack(); }

        /// <summary>
        /// Checks the condition every 20 ms, calling Application.DoEvents so that posted UI work
        /// and timers run, until it holds or ms have passed. The final Assert checks it again, so a
        /// timeout fails the test instead of passing silently. Subtracting TickCount values stays
        /// correct across the counter's wrap, because int arithmetic is unchecked by default.
        /// </summary>
        static void Pump(Func<bool> until, int ms = 20000)
        {
            for (int t = Environment.TickCount; !until() && Environment.TickCount - t < ms;) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(until());
        }

        // folga.exe as a user runs it, with the stand-ins beside it.
        static int Folga(string args, out string stdout, params string[] env)
        {
            // args is appended as it is, so the caller must quote any path that may contain
            // spaces.
            var si = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "folga.exe") + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true };
            // env holds name and value pairs; a trailing name without a value is skipped, because
            // the loop needs i + 1 in range. For example, ("A","1","B") sets only A.
            for (int i = 0; i + 1 < env.Length; i += 2) si.EnvironmentVariables[env[i]] = env[i + 1];
            using (Process p = Process.Start(si))
            {
                // Reading stdout to its end before WaitForExit keeps a child that fills the pipe
                // from blocking both processes.
                stdout = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // The clean page: scan, choose, confirm, clean.
        [Fact]
        public void CleanPageCleansWhatItFound()
        {
            Home.Fresh();
            // With OldDays at 1, the three-day-old 70000-byte file counts as old and the file
            // written now does not. Only old.tmp is cleaned, and Stats.Total ends at exactly
            // 70000.
            Cleaner.OldDays = 1;
            string old = Home.File(Path.Combine(Path.GetTempPath(), "old.tmp"), 70000, 3);
            string fresh = Home.File(Path.Combine(Path.GetTempPath(), "new.tmp"), 1000, 0);
            // A closed local port, so no page reaches a real server during the test.
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            var form = new MainForm();
            form.Show();
            form.Show(typeof(CleanPage));
            var page = (CleanPage)form.Current;
            // AskConfirm is called on every poll until a Confirm control appears, so the test does
            // not depend on how soon the page is ready to ask.
            Pump(() => { page.AskConfirm(); return form.Controls.OfType<Confirm>().Any(); });
            form.Controls.OfType<Confirm>().First().Accept();
            // The clean is seen as finished when its history entry, whose text starts with
            // "Limpeza liberou", is written.
            Pump(() => History.Recent(1).Any(h => h.Value.StartsWith("Limpeza liberou")));
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
            Assert.Equal(70000, Stats.Total);
            form.ExitApp();
        }

        // The space page's scan: categories, the biggest items, and an app's own uninstaller.
        [Fact]
        public void SpaceFindsTheBiggestAndStartsTheUninstaller()
        {
            Home.Fresh();
            string drive = Path.Combine(Home.Root, "drive");
            // The 300000 bytes under the Games path are expected in category 0, and they appear
            // below as the item named Jogo.
            Home.File(Path.Combine(drive, "Games", "steamapps", "common", "Jogo", "jogo.pak"), 300000, 0);
            // Installed for this user only: six folders below the drive's root.
            string app = Path.Combine(drive, "Users", "eu", "AppData", "Local", "Programs", "Editor");
            // The app folder will hold editor.bin and the uninstaller script, so its size is
            // 200000 plus the script's length.
            Home.File(Path.Combine(app, "editor.bin"), 200000, 0);
            string marker = Path.Combine(Home.Root, "desinstalou");
            string uninstaller = Path.Combine(app, "uninstall.sh");
            // The script writes its first argument to the marker file, which lets the test see the
            // arguments the uninstaller received.
            File.WriteAllText(uninstaller, "#!/bin/sh\necho \"$1\" > \"" + marker + "\"\n");
            Process.Start("chmod", "+x \"" + uninstaller + "\"").WaitForExit();
            string key = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\EditorTeste";
            using (var k = Registry.CurrentUser.CreateSubKey(key))
            {
                k.SetValue("DisplayName", "Editor Teste");
                k.SetValue("InstallLocation", app);
                // The quoted path is followed by /S. UninstallerPath must return the bare path,
                // and StartUninstall must pass /S through.
                k.SetValue("UninstallString", "\"" + uninstaller + "\" /S");
            }
            // The finally removes the Uninstall key even when an assertion fails, so a later run
            // does not find Editor Teste.
            try
            {
                var r = new SpaceResult();
                SpaceScan.Run(Cleaner.SystemDrive, r);
                Assert.True(r.Done);
                Assert.Equal(300000, r.Cat[0]);
                List<SpaceItem> big = SpaceScan.Biggest(r, Cleaner.SystemDrive);
                SpaceItem editor = big.First(i => i.IsApp);
                Assert.Equal("Editor Teste", editor.Name);
                Assert.Equal(200000 + new FileInfo(uninstaller).Length, editor.Bytes);
                Assert.Contains(big, i => !i.IsApp && i.Name == "Jogo" && i.Category == 0);
                Assert.Equal(uninstaller, SpaceScan.UninstallerPath(editor));
                Assert.True(SpaceScan.StartUninstall(editor));
                // The uninstaller runs on its own, so the test waits up to five seconds for the
                // marker.
                Pump(() => File.Exists(marker), 5000);
                Assert.Equal("/S", File.ReadAllText(marker).Trim());
            }
            finally { Registry.CurrentUser.DeleteSubKeyTree(key, false); }
        }

        // --gpu-*: on the simulator, a change confirmed by a second process is kept (exit 0), one
        // left alone goes back (exit 2); with no output file the JSON goes to the console.
        [Fact]
        public void GpuSwitchesApplyConfirmAndRollBack()
        {
            Home.Fresh();
            string data = Path.Combine(Home.Root, "data"), output;
            string wanted = Path.Combine(Home.Root, "quiet.json");
            // The wanted setting, powerPercent -6, which --gpu-apply reads from this file.
            File.WriteAllText(wanted, "{\"powerPercent\": -6}");
            // FOLGA_FAKE_GPU=1 selects the simulated card, and XDG_DATA_HOME makes the child use
            // the same data folder as the test.
            Assert.Equal(0, Folga("--gpu-read", out output, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data));
            Assert.StartsWith("{\"ok\":true,\"simulado\":true", output);
            string applied = Path.Combine(Home.Root, "apply.json");
            // --gpu-apply waits for a confirmation, so it runs on another thread while this one
            // watches the state file.
            var apply = new Thread(() => { string o; Assert.Equal(0, Folga("--gpu-apply \"" + wanted + "\" \"" + applied + "\"", out o, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data)); });
            apply.Start();
            string state = Path.Combine(data, "folga", "controle-estado-simulado.json");
            // The test waits for "aplicando" in the state file, so the confirm is not sent before
            // the apply is pending.
            Pump(() => File.Exists(state) && File.ReadAllText(state).Contains("aplicando"), 15000);
            Assert.Equal(0, Folga("--gpu-confirm", out output, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data));
            apply.Join();
            Assert.StartsWith("{\"ok\":true,\"kept\":true,\"applied\":{\"powerPercent\":-6}", File.ReadAllText(applied));
            // Reset brings the card back to factory before the unconfirmed run.
            Assert.Equal(0, Folga("--gpu-reset", out output, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data));
            Assert.Contains("\"atFactory\":true", output);
            // Nothing confirms this run, so it exits 2 and the output file records kept false with
            // a successful revert.
            Assert.Equal(2, Folga("--gpu-apply \"" + wanted + "\" \"" + applied + "\"", out output, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data));
            Assert.Contains("\"kept\":false,\"revert\":\"ok\"", File.ReadAllText(applied));
            // An unknown --gpu- switch exits 1.
            Assert.Equal(1, Folga("--gpu-nada", out output, "FOLGA_FAKE_GPU", "1", "XDG_DATA_HOME", data));

            // Restoring a card that was already off factory before folga's first change puts back
            // its clock offset too.
            Environment.SetEnvironmentVariable("FOLGA_FAKE_GPU", "nvidia-restore");
            Assert.Null(GpuControl.Apply(GpuControl.Read(), new GpuSettings { Power = 5 }));
            // With the saved original deleted, the next Apply runs on a card whose power was
            // already changed. RestoreOriginal is then expected to return the offset to 0, its
            // value before the -100 change.
            File.Delete(GpuControl.OriginalPath);
            Assert.Null(GpuControl.Apply(GpuControl.Read(), new GpuSettings { ClockOffset = -100 }));
            Assert.Equal(-100, GpuControl.Read().ClockOffset.Value);
            Assert.Null(GpuControl.RestoreOriginal());
            Assert.Equal(0, GpuControl.Read().ClockOffset.Value);
        }

        [Fact]
        public void FirmwareReadOfTheSimulatedBoard()
        {
            Home.Fresh();
            // The report echoes this value in its first line and takes the brand from it for the
            // guide.
            Environment.SetEnvironmentVariable("FOLGA_FAKE_FIRMWARE", "xmp-off, asus");
            string report = Firmware.Report(Firmware.Load());
            Assert.StartsWith("folga 1.1.4 --firmware-read (simulado: xmp-off, asus)", report);
            Assert.Contains("marca para o guia: asus", report);
        }

        // The disk speed test, on this machine's disk, in the temp folder made for the run.
        [Fact]
        public void DiskSpeedMeasuresAndLeavesNoFile()
        {
            Home.Fresh();
            // 64L << 20 is 64 MiB, or 67108864 bytes. The progress callback is ignored and the
            // cancel callback always returns false, so the run goes to the end.
            DiskSpeed.Result r = DiskSpeed.Run(Cleaner.SystemDrive, 64L << 20, (phase, frac, mbs) => { }, () => false);
            Assert.Null(r.Error);
            Assert.True(r.Write > 0 && r.Read > 0);
            Assert.Equal(64L << 20, r.Bytes);
            // The test's scratch files are named folga-velocidade-* in the temp folder, and none
            // may remain afterwards.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "folga-velocidade-*"));
        }

        // Apps: winget's stand-in where Winget looks for it.
        [Fact]
        public void AppsUpdateThroughWinget()
        {
            Home.Fresh();
            string pkg = Path.Combine(Home.Root, "pf", "WindowsApps", "Microsoft.DesktopAppInstaller_1.9.25180.0_x64__8wekyb3d8bbwe");
            Directory.CreateDirectory(pkg);
            File.Copy(Path.Combine(Home.Stubs, "winget"), Path.Combine(pkg, "winget.exe"));
            Process.Start("chmod", "+x \"" + Path.Combine(pkg, "winget.exe") + "\"").WaitForExit();
            // ProgramW6432 points at Home.Root/pf, so the package folder made above is the one
            // searched.
            Environment.SetEnvironmentVariable("ProgramW6432", Path.Combine(Home.Root, "pf"));
            Assert.True(Winget.Available());
            List<AppUpdate> ups = Winget.Updates();
            // Two updates are listed in this order. After the first is upgraded one remains, and
            // with the fail flag Updates returns null rather than an empty list.
            Assert.Equal(new[] { "Mozilla.Firefox", "Discord.Discord" }, ups.Select(u => u.Id).ToArray());
            Assert.Equal(0, Winget.Upgrade(ups[0]));
            Assert.Single(Winget.Updates());
            Environment.SetEnvironmentVariable("FOLGA_FAKE_WINGET_FAIL", "1");
            Assert.Null(Winget.Updates());
        }

        // Start with Windows: the task XML through schtasks when the Task Scheduler's COM is
        // missing, and the uninstaller's removal.
        [Fact]
        public void StartWithWindowsTaskThroughSchtasks()
        {
            Home.Fresh();
            // SCHTASKS_STATE sends the schtasks tool to a folder under Home.Root, where the
            // registered task lands as folga.xml.
            Environment.SetEnvironmentVariable("SCHTASKS_STATE", Path.Combine(Home.Root, "tasks"));
            Assert.False(AutoStart.Exists());
            Assert.True(AutoStart.Register("folga", "<?xml version=\"1.0\" encoding=\"UTF-16\"?>\n<Task version=\"1.2\"><Actions><Exec><Command>folga.exe</Command><Arguments>--tray</Arguments></Exec></Actions></Task>\n"));
            Assert.True(AutoStart.Exists());
            Assert.Contains("--tray", File.ReadAllText(Path.Combine(Home.Root, "tasks", "folga.xml")));
            // Set(false) removes the task, so Exists reads false again.
            Assert.True(AutoStart.Set(false));
            Assert.False(AutoStart.Exists());
        }

        // The games page's connection test, aimed at this machine.
        [Fact]
        public void ConnectionTestOnLoopback()
        {
            // The first target is taken as the router and the rest as internet hosts. All are
            // loopback, so no packet is lost and the grade is Good.
            Environment.SetEnvironmentVariable("FOLGA_NET_TARGETS", "127.0.0.1,127.0.0.2,127.0.0.3");
            NetCheck.Result r = NetCheck.Run();
            Assert.Equal("127.0.0.1", r.Router.Address);
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, r.Internet.Select(t => t.Address).ToArray());
            // Each internet target is sent exactly NetCheck.Packets probes.
            Assert.All(r.Internet, t => Assert.Equal(NetCheck.Packets, t.Sent));
            Assert.Equal(0, r.Best.Lost);
            Assert.Equal(NetCheck.Grade.Good, r.Grade);
        }

        // The benchmark scores without Direct3D and keeps its result for the ranking page.
        [Fact]
        public void BenchScoresAndSavesTheResult()
        {
            Home.Fresh();
            State.Load();
            // As in the disk test, progress is ignored and cancel never fires; every part score
            // and the total must be positive.
            BenchResult r = Bench.Run((part, frac, score) => { }, () => false);
            Assert.True(r.Cpu1 > 0 && r.CpuN > 0 && r.Ram > 0 && r.Disk > 0);
            Assert.True(r.Total > 0);
            // Save followed by BenchLocal.Load must give back the same Total.
            Bench.Save(r);
            BenchLocal saved = BenchLocal.Load();
            Assert.Equal(r.Total, saved.Total);
        }

        // Sessions: the page builds the comparison and the timeline from the sessions file.
        [Fact]
        public void SessionsPageShowsTheSavedSessions()
        {
            // Start gives a fresh home and a shown form, so Json.Dir holds no sessions before
            // sessoes.json is written.
            MainForm form = MainFormTests.Start();
            // Builds one entry in the file's JSON shape: started days ago, 600 seconds, the
            // profile as raw JSON (null or a quoted string) and the average temperature.
            Func<int, string, int, string> session = (days, profile, temp) => "{ \"game\": \"Jogo\", \"start\": \""
                + DateTime.Now.AddDays(-days).ToString("yyyy-MM-ddTHH:mm:ss") + "\", \"seconds\": 600, \"samples\": 300, \"profile\": "
                + profile + ", \"temp\": { \"avg\": " + temp + ", \"max\": 80 } }";
            // The older session has no profile and an average of 70, and the newer one has
            // gpu:undervolt and 63. The comparison's After is therefore gpu:undervolt, and its
            // temp delta is 63 - 70 = -7.
            File.WriteAllText(Path.Combine(Json.Dir, "sessoes.json"),
                "{ \"sessions\": [" + session(2, "null", 70) + ", " + session(1, "\"gpu:undervolt\"", 63) + "] }");
            form.Show(typeof(SessionsPage));
            RowList list = form.Current.Controls.OfType<RowList>().First();
            // Three rows: the comparison first, tagged with a SessionLog.Compare, then one
            // timeline row for each session.
            Pump(() => list.Rows.Count == 3);
            var compare = (SessionLog.Compare)list.Rows[0].Tag;
            Assert.Equal("gpu:undervolt", compare.After);
            Assert.Equal(-7, compare.Delta("temp"));
            Assert.Equal(new[] { "Jogo", "Jogo" }, list.Rows.Skip(1).Select(r => r.Title).ToArray());
            form.ExitApp();
        }
    }
}
