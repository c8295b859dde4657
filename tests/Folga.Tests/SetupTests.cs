/*
 * Drives the setup program's form through a real install into the test folder, then checks the
 * copied exe, the uninstall registry entry and the uninstall path. InstallHere is the shared first
 * step: it resets the home folder, the working folder and the registry key, then clicks through
 * the form until it reports completion. The aliased setup assembly supplies the form and installer
 * types, while the uninstall test calls the main program's Installer.
 */
extern alias setup;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using SetupForm = setup::Folga.Setup;
using SetupInstaller = setup::Folga.Installer;

namespace Folga.Tests
{
    public class SetupTests
    {
        const string Key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\folga";

        /// <summary>
        /// The primary action is taken to be the last Button on the form.
        /// </summary>
        static Button Primary(Form f) { return f.Controls.OfType<Button>().Last(); }

        // Program Files is "" under Mono: the install lands in ./folga of the working folder.
        static void InstallHere()
        {
            Home.Fresh();
            Directory.SetCurrentDirectory(Home.Root);
            // The false argument means a missing key is not an error, so every run starts with no
            // uninstall entry.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            using (var f = new SetupForm(SetupForm.Payload()))
            {
                f.Show();
                Assert.Equal("Instalar", Primary(f).Text);
                f.Install();
                // The install finishes asynchronously. The loop pumps messages and polls for up to
                // 400 × 25 ms = 10 s until the button text changes.
                for (int i = 0; i < 400 && Primary(f).Text != "Abrir o folga"; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(25); }
                Assert.Equal("Abrir o folga", Primary(f).Text);
            }
        }

        [Fact]
        public void InstallWritesTheExeAndTheUninstallEntry()
        {
            InstallHere();
            Assert.True(SetupInstaller.Installed);
            // The installed exe must be byte-for-byte the payload.
            Assert.Equal(SetupForm.Payload(), File.ReadAllBytes(SetupInstaller.Exe));
            using (var k = Registry.LocalMachine.OpenSubKey(Key))
            {
                Assert.Equal("1.6.0", k.GetValue("DisplayVersion"));
                Assert.Equal("\"" + SetupInstaller.Exe + "\" --uninstall", k.GetValue("UninstallString"));
            }
            // A second run offers the update.
            using (var again = new SetupForm(new byte[1]))
                Assert.Equal("Atualizar", Primary(again).Text);
        }

        // --uninstall from the installed copy: Installer.Uninstall as Program calls it.
        [Fact]
        public void UninstallRemovesTheEntryAndTheData()
        {
            InstallHere();
            // Puts a file in the data folder, so uninstalling must remove a non-empty folder.
            File.WriteAllText(Path.Combine(Json.Dir, "config.json"), "{}");
            Installer.Uninstall(0);
            Assert.Null(Registry.LocalMachine.OpenSubKey(Key));
            Assert.False(Directory.Exists(Json.Dir));
        }
    }
}
