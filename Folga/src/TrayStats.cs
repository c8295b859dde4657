using System;
using System.Threading;

namespace Folga
{
    // What the tray panel can show without running a benchmark.
    //
    // The figure is taken on a worker thread and reported back through an
    // event. One set of counters serves the session.
    internal static class TrayStats
    {
        /// <summary>
        /// A new instance is built on every refresh, so readers holding a reference never see it
        /// change.
        /// </summary>
        public sealed class Snapshot
        {
            public float Cpu, CpuGhz, Ram, Gpu;   // Cpu, Ram and Gpu in percent, 0..100
            public long RamUsed, RamTotal;
            public long DiskFree, DiskTotal;
            /// <summary>-1 when the card has no sensor, so the panel shows a %.</summary>
            public int GpuTemp = -1;
            public string Drive = "C:";
        }

        /// <summary>
        /// Null until the first refresh completes; the panel shows dashes meanwhile.
        /// </summary>
        public static Snapshot Last;
        public static event Action Updated;

        static LiveCounters counters;
        static int busy;

        /// <summary>Starts a refresh if none is in flight; the result arrives on Updated.</summary>
        public static void Poke()
        {
            // The busy flag admits one worker at a time. The finally clears it, so a failed
            // refresh cannot block later ones.
            if (Interlocked.CompareExchange(ref busy, 1, 0) != 0) return;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    HwInfo info = Hardware.Cached;
                    string gpu = info == null ? "" : info.Gpu;
                    // Created once, lazily, on the worker. Only one worker runs at a time, so no
                    // lock guards it.
                    if (counters == null) counters = new LiveCounters(gpu);

                    Sample s = counters.Take(info == null ? 0 : info.MaxMhz);
                    Snapshot snap = new Snapshot
                    {
                        Cpu = s.Cpu, CpuGhz = s.CpuGhz, Ram = s.Ram, Gpu = s.Gpu,
                        RamUsed = s.RamUsed, RamTotal = s.RamTotal
                    };
                    // No GPU name means no sensor read; a failed read leaves -1.
                    if (gpu.Length > 0)
                    {
                        try { snap.GpuTemp = GpuSensors.Read(gpu).Temp; }
                        catch { }
                    }
                    try
                    {
                        // On failure the disk totals stay 0, which the panel shows as a dash.
                        System.IO.DriveInfo d = new System.IO.DriveInfo(Cleaner.SystemDrive);
                        snap.Drive = Cleaner.SystemDrive.TrimEnd('\\');
                        snap.DiskFree = d.TotalFreeSpace;
                        snap.DiskTotal = d.TotalSize;
                    }
                    catch { }

                    // Last is set before Updated fires, so handlers reading it see this sample.
                    // Handlers run on the pool thread.
                    Last = snap;
                    Action h = Updated;
                    if (h != null) h();
                }
                catch { }
                finally { Interlocked.Exchange(ref busy, 0); }
            });
        }
    }
}
