using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Folga.Tests
{
    public class MainFormTests : IDisposable
    {
        readonly Action putBack = Home.Keep();
        public void Dispose() { putBack(); }

        // A page that stays busy until the test lets it go.
        sealed class Stuck : Page
        {
            public static bool Running;
            public Stuck(MainForm host) : base(host) { }
            public override string Tab { get { return "Preso"; } }
            public override void Open() { }
            public override bool Busy { get { return Running; } }
        }

        internal static MainForm Start()
        {
            Home.Fresh();
            // No product host is called from a test: the servers' address is a closed local port.
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            var form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        // The start as Program runs it: the window opens on the summary, and every tab opens.
        [Fact]
        public void StartsOnTheSummaryAndOpensEveryTab()
        {
            MainForm form = Start();
            Assert.IsType<SummaryPage>(form.Current);
            foreach (Type t in new[] { typeof(CleanPage), typeof(SpacePage), typeof(StartupPage), typeof(GamesPage),
                typeof(HardwarePage), typeof(UpgradePage), typeof(AppsPage), typeof(SettingsPage), typeof(AboutPage) })
            {
                form.Show(t);
                Application.DoEvents();
                Assert.IsType(t, form.Current);
                Assert.True(form.Current.Visible);
            }
            form.ShowHistory();
            Assert.Contains(form.Controls.Cast<Control>(), c => c is Confirm);
            form.ExitApp();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void BusyPageCantBeLeftAndHoldsTheQuit()
        {
            MainForm form = Start();
            form.Show(typeof(Stuck));
            Stuck.Running = true;
            form.Show(typeof(CleanPage));
            Assert.IsType<Stuck>(form.Current);
            form.QuitIfIdle();
            Assert.False(form.IsDisposed);
            Stuck.Running = false;
            form.Show(typeof(CleanPage));
            Assert.IsType<CleanPage>(form.Current);
            form.QuitIfIdle();
            Assert.True(form.IsDisposed);
        }

        // Notify keeps the change in the history, where the summary sees it.
        [Fact]
        public void NotifyRecordsTheChange()
        {
            MainForm form = Start();
            form.Notify("Modo de Jogo desligado", () => { });
            Assert.Equal("Modo de Jogo desligado", History.Recent(1)[0].Value);
            form.ExitApp();
        }
    
        // --tray: the window starts hidden but runs (pages, Ui calls); the tray panel opens.
        [Fact]
        public void TrayStartIsHiddenAndThePanelOpens()
        {
            Home.Fresh();
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:9");
            var form = new MainForm { StartHidden = true };
            form.Visible = true;
            Assert.False(form.Visible);
            Assert.IsType<SummaryPage>(form.Current);
            bool ran = false;
            form.Ui(() => ran = true);
            Application.DoEvents();
            Assert.True(ran);
            var panel = new TrayPanel(form);
            panel.ShowNearTray();
            Application.DoEvents();
            Assert.True(panel.Visible);
            panel.Close();
            form.ShowFromTray();
            Assert.True(form.Visible);
            form.ExitApp();
        }
    }
}
