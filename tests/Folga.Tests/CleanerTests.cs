using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Folga.Tests
{
    public class CleanerTests
    {
        static string Local { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); } }

        // --auto-clean: only old files of the kept categories go; the rest stays.
        [Fact]
        public void AutoCleanDeletesOldFilesOfTheKeptCategories()
        {
            Home.Fresh();
            string tmp = Path.GetTempPath();
            string oldTemp = Home.File(Path.Combine(tmp, "setup", "old.tmp"), 4096, 10);
            string newTemp = Home.File(Path.Combine(tmp, "new.tmp"), 4096, 0);
            string dump = Home.File(Path.Combine(Local, "CrashDumps", "app.dmp"), 8192, 30);
            string npm = Home.File(Path.Combine(Local, "npm-cache", "old.tgz"), 4096, 30);
            // A link in temp to a folder of the user's: nothing behind it goes, empty folders neither.
            string docs = Path.Combine(Home.Root, "Documents", "vazia");
            Directory.CreateDirectory(docs);
            Process.Start("ln", "-s \"" + Path.GetDirectoryName(docs) + "\" \"" + Path.Combine(tmp, "docs") + "\"").WaitForExit();
            Stats.Total = 0;
            Assert.Equal(0, AutoClean.Run());
            Assert.False(File.Exists(oldTemp));
            Assert.True(Directory.Exists(docs));
            Assert.False(File.Exists(dump));
            Assert.True(File.Exists(newTemp));
            Assert.True(File.Exists(npm));
            Assert.True(File.Exists(Path.Combine(Json.Dir, "limpeza-auto.json")));
            Assert.StartsWith("Limpeza automática liberou", History.Recent(1)[0].Value);
            Assert.Equal(12288, AutoClean.JustFreed());
        }

        // What the clean page does: scan counts what Clean would delete; a locked folder is skipped.
        [Fact]
        public void ScanAndCleanHonourOnlyOld()
        {
            Home.Fresh();
            Home.File(Path.Combine(Path.GetTempPath(), "a.tmp"), 1000, 5);
            Home.File(Path.Combine(Path.GetTempPath(), "b.tmp"), 500, 0);
            Category temp = Cleaner.Build().First(c => c.Key == "temp");
            Assert.True(temp.OnlyOld);
            Cleaner.OldDays = 1;
            Cleaner.Scan(temp);
            Assert.Equal(1000, temp.Bytes);
            temp.OnlyOld = false;
            Cleaner.Scan(temp);
            Assert.Equal(1500, temp.Bytes);
            var p = new Progress();
            int ticks = 0;
            p.Tick = () => ticks++;
            Cleaner.Clean(temp, p);
            Assert.Equal(1500, p.Freed);
            Assert.Equal(2, ticks);
            Assert.Empty(Directory.GetFileSystemEntries(Path.GetTempPath()));
        }

        [Fact]
        public void BuildForAnotherDriveHasOnlyItsRecycleBin()
        {
            Home.Fresh();
            var other = Cleaner.Build("/mnt/outro/");
            Assert.Single(other);
            Assert.True(other[0].RecycleBin);
            Assert.Contains(Cleaner.Build(), c => c.RecycleBin && c.Key == "bin");
        }

        // The window and the separate --auto-clean process write the same history.
        [Fact]
        public void HistoryIsNewestFirstAcrossProcesses()
        {
            Home.Fresh();
            History.Add("primeiro");
            string store = Path.Combine(Json.Dir, "historico.json");
            // Another process added a line a minute later.
            string text = File.ReadAllText(store);
            File.WriteAllText(store, text.Replace("[{", "[{\"at\":\"" + DateTime.Now.AddMinutes(1).ToString("yyyy-MM-ddTHH:mm:ss") + "\",\"text\":\"do outro\"},{"));
            History.Add("terceiro");
            var h = History.Recent(0);
            Assert.Equal(new[] { "do outro", "terceiro", "primeiro" }, h.Select(e => e.Value).ToArray());
            Assert.Equal(2, History.Recent(2).Count);
            Assert.Equal(0, h[1].Key.Millisecond);
        }
    }
}
