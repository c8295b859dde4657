using System;
using System.IO;

namespace Folga.Tests
{
    // Every test runs with its own data folder (Json.Dir), never the user's.
    static class Home
    {
        public static string Fresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "folga-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            Directory.CreateDirectory(Json.Dir);
            return Json.Dir;
        }
    }
}
