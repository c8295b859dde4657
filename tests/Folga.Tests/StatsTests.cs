/*
 * Checks the one-time migration of the old line-based stats.txt into stats.json when Stats.Load
 * runs.
 */
using System;
using System.IO;
using Xunit;

namespace Folga.Tests
{
    [Collection("data folder")]
    public class StatsTests
    {
        [Fact]
        public void LoadMigratesStatsTxtToJsonOnce()
        {
            string dir = Home.Fresh();
            long ticks = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc).Ticks;
            // The "junk" line has no key, and the load must skip it without failing.
            File.WriteAllLines(Path.Combine(dir, "stats.txt"), new[] { "total=5000", "junk", "last=" + ticks });
            // Resetting Total first means the 5000 can only come from the file.
            Stats.Total = 0;
            Stats.Load();
            Assert.Equal(5000, Stats.Total);
            Assert.Equal(ticks, Stats.Last.Value.Ticks);
            // Migration deletes the text file, so it is never read a second time.
            Assert.False(File.Exists(Path.Combine(dir, "stats.txt")));
            Assert.Contains("\"freedBytes\": 5000", File.ReadAllText(Path.Combine(dir, "stats.json")));
        }
    }
}
