/*
 * Checks the hardware probe and its report, driver advice against the feed, which tweaks count as
 * issues, and the tweak and startup switches. Driver checks set Feed.Current directly and build
 * HwInfo by hand through the Nvidia helper. The registry and power-plan tests start from
 * Home.Fresh, write real values and read them back through the same classes. Home.Keep is taken at
 * construction and its action runs in Dispose, so environment variables and Feed.Current set by a
 * test are put back afterwards.
 */
using System;
using System.Linq;
using Xunit;

namespace Folga.Tests
{
    public class HardwareTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own snapshot of the
        /// shared environment.
        /// </summary>
        readonly Action putBack = Home.Keep();
        public void Dispose() { putBack(); }

        // --info: the report Program writes, from a fresh probe (WMI is off here, as on a PC
        // without it).
        [Fact]
        public void InfoReportHasEverySection()
        {
            Home.Fresh();
            HwInfo h = Hardware.Load();
            // With WMI off, the probe must still yield a positive RAM total and thread count.
            Assert.True(h.RamTotal > 0);
            Assert.True(h.Threads > 0);
            string report = HardwarePage.Report(h);
            Assert.StartsWith("Specs do PC (folga 1.1.4)", report);
            // The memory and OS headings are built from the probed values, so the report must
            // carry the same RamTitle and Os text.
            foreach (string line in new[] { "- Cache e instruções", "- Tela principal", "- Memória " + h.RamTitle, "- Placa-mãe", "- " + h.Os })
                Assert.Contains(line, report);
            Assert.True(Hardware.CommitUsed() > 0);
        }

        /// <summary>
        /// Fills only the GPU fields and the laptop flag; the vendor key is the same one used for
        /// the Drivers entry in the feed below.
        /// </summary>
        static HwInfo Nvidia(string raw, DateTime date, bool laptop = false)
        {
            return new HwInfo { Gpu = "NVIDIA GeForce RTX 4060", GpuVendor = "nvidia", GpuDriverRaw = raw, GpuDriverDate = date, Laptop = laptop };
        }

        [Fact]
        public void DriverCheckAgainstTheFeed()
        {
            Feed.Current = new FeedData();
            Feed.Current.Drivers["nvidia"] = new DriverFeed { Version = "566.36", Url = "https://www.nvidia.com/drivers" };
            // Raw 32.0.15.6094 reads as 560.94, below the feed's 566.36, so Newer is set; Old is
            // set as well, although the driver is only twenty days old.
            DriverStatus newer = Drivers.Check(Nvidia("32.0.15.6094", DateTime.Now.AddDays(-20)));
            Assert.Equal("560.94", newer.Current);
            Assert.True(newer.Newer);
            Assert.True(newer.Old);
            Assert.Contains("566.36", newer.Advice);
            Assert.Equal("https://www.nvidia.com/drivers", newer.Url);

            // The same raw family ending in 6636 equals the feed's 566.36, so with a recent date
            // nothing is flagged and Advice is empty.
            DriverStatus same = Drivers.Check(Nvidia("32.0.15.6636", DateTime.Now.AddDays(-20)));
            Assert.False(same.Newer);
            Assert.False(same.Old);
            Assert.Equal("", same.Advice);

            // At eight months the same version turns Old without Newer, and the laptop flag makes
            // the advice mention notebook.
            DriverStatus old = Drivers.Check(Nvidia("32.0.15.6636", DateTime.Now.AddMonths(-8), true));
            Assert.False(old.Newer);
            Assert.True(old.Old);
            Assert.Contains("notebook", old.Advice);
        }

        [Fact]
        public void TweakIssues()
        {
            // A switch that is not recommended counts as an issue only while it is on, and never
            // when it is marked as a Preference.
            var recorder = new Tweak { Kind = RowKind.Switch, Recommended = false };
            Assert.True(Tweaks.IsIssue(recorder, true));
            Assert.False(Tweaks.IsIssue(recorder, false));
            Assert.False(Tweaks.IsIssue(new Tweak { Kind = RowKind.Switch, Recommended = false, Preference = true }, true));
            // A power switch counts even when off, as does an action tied to a display output;
            // other actions follow CountsAsIssue.
            Assert.True(Tweaks.IsIssue(new Tweak { Kind = RowKind.Switch, Power = true }, false));
            Assert.True(Tweaks.IsIssue(new Tweak { Kind = RowKind.Action, Screen = new Display.Output() }, false));
            Assert.False(Tweaks.IsIssue(new Tweak { Kind = RowKind.Action, CountsAsIssue = false }, false));
            Assert.True(Tweaks.IsIssue(new Tweak { Kind = RowKind.Action, CountsAsIssue = true }, false));
        }

        // The games page's switches: written to the registry and read back; the power plan
        // through powercfg's stand-in.
        [Fact]
        public void TweakSwitchesReadBackWhatTheyWrite()
        {
            Home.Fresh();
            var all = Tweaks.All();
            Tweak gameMode = all.First(t => t.Title == "Modo de Jogo do Windows");
            // Writing off and then on, with a read after each write, shows that the value read
            // comes from the write and not from a default.
            gameMode.Write(false);
            Assert.False(gameMode.Read());
            gameMode.Write(true);
            Assert.True(gameMode.Read());
            Tweak plan = all.First(t => t.Power);
            // On a fresh plan the power tweak reads off. Turned on, the active scheme must count
            // as high performance, and turned off it must return to the fixed scheme id checked
            // below.
            Assert.False(plan.Read());
            plan.Write(true);
            Assert.True(plan.Read());
            Assert.True(Tweaks.IsHighPerformance(Tweaks.ActiveScheme().Key));
            plan.Write(false);
            Assert.Equal("381b4222-f694-41f0-9685-ff5bb260df2e", Tweaks.ActiveScheme().Key);
        }

        [Fact]
        public void StartupProgramsSwitchOffWithoutBeingDeleted()
        {
            Home.Fresh();
            using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                k.SetValue("Teste" + Guid.NewGuid().ToString("N").Substring(0, 6), "/opt/teste --tray");
            StartupItem item = Startup.Load().First(i => i.Name.StartsWith("Teste") && i.Enabled);
            // Switching the item off must keep it in the list, with its command unchanged, and
            // Set(true) must bring it back enabled.
            Assert.True(Startup.Set(item, false));
            StartupItem again = Startup.Load().First(i => i.Name == item.Name);
            Assert.False(again.Enabled);
            Assert.Equal("/opt/teste --tray", again.Command);
            Assert.True(Startup.Set(again, true));
            Assert.True(Startup.Load().First(i => i.Name == item.Name).Enabled);
            using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run")) k.DeleteValue(item.Name);
        }
    }
}
