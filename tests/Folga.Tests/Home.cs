using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Folga.Tests
{
    // Every test runs with its own data folder (Json.Dir), home, temp and system drive, never the
    // user's; the stand-ins of stubs/ come first on PATH.
    static class Home
    {
        public static string Root;
        // Beside the temp folder the run gives the tests (folga.runsettings), never inside it.
        static readonly string Base = Path.Combine(Path.GetDirectoryName(Path.GetTempPath().TrimEnd('/')), "roots");

        public static string Repo
        {
            get
            {
                string d = AppDomain.CurrentDomain.BaseDirectory;
                while (d != null && !Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d);
                return d;
            }
        }

        public static string Stubs { get { return Path.Combine(Repo, "stubs"); } }

        public static string Fresh()
        {
            // The cleaning tests empty the temp folder: only ever the one made for the tests.
            string tmp = Path.GetTempPath();
            if (!tmp.Contains("folga-tests")) throw new InvalidOperationException("TMPDIR is not the tests' own folder: " + tmp);
            if (Directory.Exists(tmp)) Directory.Delete(tmp, true);
            Directory.CreateDirectory(tmp);
            Root = Path.Combine(Base, "folga-test-" + Guid.NewGuid().ToString("N"));
            foreach (string d in new[] { "data", "config", "drive", "powercfg" }) Directory.CreateDirectory(Path.Combine(Root, d));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("SystemDrive", Path.Combine(Root, "drive") + "/");
            Environment.SetEnvironmentVariable("POWERCFG_STATE", Path.Combine(Root, "powercfg"));
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(Stubs + ":")) Environment.SetEnvironmentVariable("PATH", Stubs + ":" + path);
            Directory.CreateDirectory(Json.Dir);
            // What an earlier test left in memory of state.json.
            State.LatestIssued = null;
            State.FeedSeq = 0;
            Stats.Total = 0;
            return Json.Dir;
        }

        // What tests change of the environment and of Feed.Current: a test class takes this when a
        // test starts and calls what it returns when the test ends, which puts them back.
        static readonly string[] Shared = { "FOLGA_SERVER", "ProgramW6432", "SCHTASKS_STATE", "FOLGA_NET_TARGETS", "FOLGA_FAKE_FIRMWARE", "FOLGA_FAKE_WINGET_FAIL", "FOLGA_FAKE_GPU" };

        public static Action Keep()
        {
            string[] before = Shared.Select(Environment.GetEnvironmentVariable).ToArray();
            FeedData feed = Feed.Current;
            return () =>
            {
                for (int i = 0; i < Shared.Length; i++) Environment.SetEnvironmentVariable(Shared[i], before[i]);
                Feed.Current = feed;
            };
        }

        // A file of the given size whose last change was days ago.
        public static string File(string path, int bytes, int daysAgo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllBytes(path, new byte[bytes]);
            System.IO.File.SetLastWriteTime(path, DateTime.Now.AddDays(-daysAgo));
            return path;
        }
    }

    // The stand-in for the product's servers, on a port of its own, reached through FOLGA_SERVER
    // (which the test class puts back).
    sealed class Server : IDisposable
    {
        public readonly string State;
        readonly Process process;

        public Server()
        {
            State = Path.Combine(Home.Root, "server");
            Directory.CreateDirectory(State);
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Home.Stubs, "server", "server.py") + "\" serve \"" + State + "\" 0") { UseShellExecute = false });
            string port = Path.Combine(State, "port");
            for (int i = 0; i < 200 && !(System.IO.File.Exists(port) && new FileInfo(port).Length > 0); i++) Thread.Sleep(50);
            Environment.SetEnvironmentVariable("FOLGA_SERVER", "http://127.0.0.1:" + System.IO.File.ReadAllText(port).Trim());
        }

        public void Run(params string[] args)
        {
            var p = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Home.Stubs, "server", "server.py") + "\" " + string.Join(" ", args)) { UseShellExecute = false });
            p.WaitForExit();
        }

        public void Dispose()
        {
            try { process.Kill(); process.WaitForExit(); } catch { }
        }
    }
}
