using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Folga {

// Measures how fast a drive writes and reads. It writes a temporary file and reads it back,
// unbuffered and write-through, so both measures are the disk and not memory. Both are in MB/s,
// counting 1 MB as 1,000,000 bytes. The size of the test follows the free space (SizeFor), and
// each phase stops on its own after PhaseLimitMs. Windows deletes the file when it is closed, so
// a stopped or failed run leaves nothing behind. Results are kept in a JSON file, newest first.
internal static class DiskSpeed {

    /// <summary>
    /// One MiB per call. Unbuffered I/O only accepts sizes that are whole multiples of the sector
    /// size, and 1 MiB is one for the usual sector sizes.
    /// </summary>
    const int    Block    = 1 << 20;
    const long   MinFree  = 2L << 30;        // below this, no test is run
    const int    PhaseLimitMs = 30000;       // a phase stops here, so testing a slow disk is not a long wait
    const int    Keep     = 50;              // results kept, over all drives

    // How big the test is for a free space, or 0 if it should not be done. Big enough to
    // look like a copy: a small one stays in cache and reads come back at memory speed.
    public static long SizeFor(long free) => free > 10L << 30 ? 1L << 30 :
                                             free >= MinFree  ? 1L << 28 : 0;

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    static extern Microsoft.Win32.SafeHandles.SafeFileHandle CreateFile(string name, uint access,
        uint share, IntPtr security, uint disposition, uint flags, IntPtr template);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool WriteFile(Microsoft.Win32.SafeHandles.SafeFileHandle h, IntPtr buffer,
        int count, out uint written, IntPtr overlapped);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool ReadFile(Microsoft.Win32.SafeHandles.SafeFileHandle h, IntPtr buffer,
        int count, out uint read, IntPtr overlapped);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool SetFilePointerEx(Microsoft.Win32.SafeHandles.SafeFileHandle h, long distance,
        out long newPos, uint method);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern bool SetEndOfFile(Microsoft.Win32.SafeHandles.SafeFileHandle h);
    [DllImport("kernel32.dll", SetLastError = true)]
    static extern IntPtr VirtualAlloc(IntPtr address, UIntPtr size, uint type, uint protect);
    [DllImport("kernel32.dll")]
    static extern bool VirtualFree(IntPtr address, UIntPtr size, uint type);
    [DllImport("shell32.dll")]
    static extern int SHQueryUserNotificationState(out int state);

    // The kind of disk a drive letter lives on, from the bus and media type of its
    // MSFT_PhysicalDisk, or null when it cannot be told.
    public static string Kind(string drive) {
        try {
            char letter = char.ToUpperInvariant(drive[0]);
            long disk = -1;
            using (var parts = new System.Management.ManagementObjectSearcher(
                       @"root\Microsoft\Windows\Storage", "SELECT DriveLetter, DiskNumber FROM MSFT_Partition")) {
                foreach (System.Management.ManagementObject p in parts.Get())
                    using (p) {
                        var l = p["DriveLetter"];
                        if (l != null && char.ToUpperInvariant(Convert.ToChar(l)) == letter)
                            disk = Convert.ToInt64(p["DiskNumber"]);
                    }
            }
            if (disk < 0) return null;

            using (var phys = new System.Management.ManagementObjectSearcher(
                       @"root\Microsoft\Windows\Storage",
                       "SELECT BusType, MediaType FROM MSFT_PhysicalDisk WHERE DeviceId = '" + disk + "'"))
                foreach (System.Management.ManagementObject d in phys.Get())
                    using (d) {
                        // A missing property counts as 0, which matches none of the cases below.
                        long bus   = Convert.ToInt64(d["BusType"]   ?? (object)0),
                             media = Convert.ToInt64(d["MediaType"] ?? (object)0);
                        // Bus is checked before media, so an SSD in a USB case reports as USB.
                        if (bus == 7)  return "USB";                 // BusTypeUsb
                        if (bus == 17) return "NVMe";                // BusTypeNvme
                        if (media == 3) return "HD";                 // MSFT_PhysicalDisk.MediaType is a different enum than WMI's
                        if (media == 4) return "SSD";
                    }
        } catch {}
        return null;
    }

    /// <summary>
    /// Typical read speeds, in MB/s on the same 1,000 scale as Rate. An unknown kind or null gives
    /// 0, which callers take to mean no comparison.
    /// </summary>
    public static double Expected(string kind) {
        switch (kind) {
            case "HD":   return 80;    // spinning, one head
            case "SSD":  return 380;   // SATA wall
            case "NVMe": return 1500;
            case "USB":  return 25;
            default:     return 0;
        }
    }

    // True while a game is being watched, or while Windows says something runs full screen
    // or in Direct3D full screen: then the test is skipped, not delayed.
    public static bool FullscreenBusy() {
        if (GameWatch.Current != null) return true;
        // Only S_OK with state 2 or 3 counts as busy. If the call fails, the test is allowed.
        try { int s; return SHQueryUserNotificationState(out s) == 0 && (s == 2 || s == 3); }
        catch { return false; }
    }

    public sealed class Result {
        public string   Drive, Kind, Error;
        public double   Read, Write;          // MB/s, on 1000
        public long     Bytes;
        public DateTime When;
    }

    /// <summary>
    /// Same as the overload below, with the standard per-phase limit.
    /// </summary>
    public static Result Run(string drive, long bytes, Action<int, float, double> progress, Func<bool> stop) {
        return Run(drive, bytes, progress, stop, PhaseLimitMs);
    }

    // progress(phase, 0-1 over the whole test, MB/s so far): 0 writing, 1 reading. Returns null
    // when stopped. A phase cut short by `phaseLimitMs` writes less than `bytes` and says so in
    // `Bytes`, and still keeps the rate of what it measured.
    public static Result Run(string drive, long bytes, Action<int, float, double> progress, Func<bool> stop, int phaseLimitMs) {
        // The trailing backslash is trimmed, so "C:\" is stored as "C:", the same form the page
        // compares against.
        var r = new Result { Drive = drive.TrimEnd('\\'), When = DateTime.Now, Kind = Kind(drive) };

        // The test goes in the temporary folder when it is on this drive, else in the drive's root.
        string tmp = System.IO.Path.GetTempPath();
        string folder = string.Equals(System.IO.Path.GetPathRoot(tmp), System.IO.Path.GetPathRoot(drive),
                                      StringComparison.OrdinalIgnoreCase) ? tmp : System.IO.Path.GetPathRoot(drive);
        // Leftovers of an earlier run that did not get to remove its file.
        try {
            // Only files untouched for 10 minutes are deleted. A failure on one file skips just
            // that file.
            foreach (string f in System.IO.Directory.GetFiles(folder, "folga-velocidade-*.tmp"))
                try { if (System.IO.File.GetLastWriteTimeUtc(f) < DateTime.UtcNow.AddMinutes(-10))
                          System.IO.File.Delete(f); } catch {}
        } catch {}

        const uint FILE_FLAG_WRITE_THROUGH = 0x80000000, FILE_FLAG_NO_BUFFERING = 0x20000000,
                   FILE_FLAG_DELETE_ON_CLOSE = 0x04000000, PAGE_READWRITE = 0x04, MEM_COMMIT = 0x1000,
                   MEM_RESERVE = 0x2000, MEM_RELEASE = 0x8000, FILE_BEGIN = 0;
        const uint GENERIC_READ = 0x80000000, GENERIC_WRITE = 0x40000000,
                   CREATE_NEW = 1, FILE_SHARE_NONE = 0;

        string path = System.IO.Path.Combine(folder,
                      "folga-velocidade-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".tmp");
        // VirtualAlloc returns page-aligned memory, which unbuffered I/O needs. A managed array is
        // not aligned that way and can move during a call.
        IntPtr buf = VirtualAlloc(IntPtr.Zero, (UIntPtr)Block, MEM_COMMIT | MEM_RESERVE, PAGE_READWRITE);
        if (buf == IntPtr.Zero) { r.Error = "VirtualAlloc"; return r; }

        try {
            byte[] fill = new byte[Block];
            // Random bytes do not compress, so a drive that compresses cannot report more than it
            // wrote.
            new Random().NextBytes(fill);
            System.Runtime.InteropServices.Marshal.Copy(fill, 0, buf, Block);

            using (var h = CreateFile(path, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_NONE,
                                      IntPtr.Zero, CREATE_NEW,
                                      FILE_FLAG_WRITE_THROUGH | FILE_FLAG_NO_BUFFERING | FILE_FLAG_DELETE_ON_CLOSE, IntPtr.Zero)) {
                if (h.IsInvalid) { r.Error = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message; return r; }
                long ignore;
                // Allocate on disk first so Windows does not spend the timed part going
                // out looking for free space; failing here just means the first write is slower.
                if (SetFilePointerEx(h, bytes, out ignore, FILE_BEGIN)) SetEndOfFile(h);
                // Extending the file left the pointer at the end, so this rewinds it before the
                // timed writes.
                SetFilePointerEx(h, 0, out ignore, FILE_BEGIN);

                // The remainder below one block is dropped. For example, 1 GiB is 1024 blocks.
                long blocks = bytes / Block, done = 0;
                var w = Stopwatch.StartNew();
                long next = 0;
                for (long i = 0; i < blocks; i++) {
                    // Stop is checked before each block. Returning closes the handle, so
                    // delete-on-close removes the file, and finally frees the buffer.
                    if (stop()) return null;
                    // Un-compressible data that still differs block to block, so a drive
                    // or cache that dedups the same block cannot cheat the measure.
                    System.Runtime.InteropServices.Marshal.WriteInt64(buf, i);
                    uint wrote;
                    if (!WriteFile(h, buf, Block, out wrote, IntPtr.Zero) || wrote != Block) {
                        r.Error = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message; return r;
                    }
                    done++;
                    // Progress is reported at most every 100 ms. Writing covers 0–0.5 of the bar
                    // and reading covers 0.5–1.
                    if (w.ElapsedMilliseconds - next >= 100) { next = w.ElapsedMilliseconds;
                        progress(0, (float)done / blocks / 2, Rate(done, w)); }
                    // Checked after the write, so a run that hits the limit still has at least one
                    // block measured.
                    if (w.ElapsedMilliseconds > phaseLimitMs) break;
                }
                r.Write = Rate(done, w);
                // Only what was written counts. The read phase reads back these same `done` blocks
                // and never goes past them.
                r.Bytes = done * (long)Block;

                SetFilePointerEx(h, 0, out ignore, FILE_BEGIN);
                // The stopwatch restarted, so the throttle mark goes back to zero with it.
                w.Restart(); next = 0;
                long read = 0;
                for (long i = 0; i < done; i++) {
                    if (stop()) return null;
                    uint got;
                    if (!ReadFile(h, buf, Block, out got, IntPtr.Zero) || got != Block) {
                        r.Error = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message; return r;
                    }
                    read++;
                    if (w.ElapsedMilliseconds - next >= 100) { next = w.ElapsedMilliseconds;
                        progress(1, .5f + (float)read / done / 2, Rate(read, w)); }
                    if (w.ElapsedMilliseconds > phaseLimitMs) break;
                }
                r.Read = Rate(read, w);
            }
            progress(1, 1, r.Read);
            return r;
        } catch (Exception e) {
            r.Error = e.Message; return r;
        } finally {
            // MEM_RELEASE needs a size of 0 and frees the whole block. It runs on every exit,
            // including a stop or an error.
            VirtualFree(buf, UIntPtr.Zero, MEM_RELEASE);
        }
    }
    static double Rate(long blocks, Stopwatch w) {
        double s = w.Elapsed.TotalSeconds;
        // Decimal MB per second. For example, 256 blocks in 2 s is 256 × 1,048,576 / 1e6 / 2 ≈
        // 134.2 MB/s. It returns 0 before any time has passed.
        return s > 0 ? blocks * (double)Block / 1e6 / s : 0;
    }

    static string Store { get { return System.IO.Path.Combine(Json.Dir, "disk-speed.json"); } }

    public static List<Result> Past() {
        var list = new List<Result>();
        try {
            if (!System.IO.File.Exists(Store)) return list;
            var arr = Json.Read(Store) as object[]; if (arr == null) return list;
            foreach (var o in arr) {
                var d = o as Dictionary<string, object>; object v;
                if (d == null || !d.TryGetValue("when", out v) || !Json.TryDate(v, false, out var when)) continue;
                var r = new Result { When = when };
                if (d.TryGetValue("drive",  out v)) r.Drive = v as string;
                if (d.TryGetValue("kind",   out v)) r.Kind  = v as string;
                // A value that will not convert throws, and reading stops there. Entries read
                // before it are kept.
                if (d.TryGetValue("readMBs",  out v)) r.Read  = Convert.ToDouble(v);
                if (d.TryGetValue("writeMBs", out v)) r.Write = Convert.ToDouble(v);
                if (d.TryGetValue("bytes",  out v)) r.Bytes = Convert.ToInt64(v);
                // Entries without a drive or a positive read are dropped, so failed runs never
                // show up.
                if (r.Drive != null && r.Read > 0) list.Add(r);
            }
        } catch {}
        return list.OrderByDescending(r => r.When).ToList();
    }

    public static void Save(Result r) {
        try {
            // The new result goes first, so Take(Keep) drops the oldest ones, counted over all
            // drives.
            var all = Past(); all.Insert(0, r);
            var sb = new System.Text.StringBuilder("[\n"); var inv = System.Globalization.CultureInfo.InvariantCulture;
            var keep = all.Take(Keep).ToList();
            for (int i = 0; i < keep.Count; i++) { var x = keep[i];
                sb.Append("  { \"when\": ").Append(Json.Local(x.When))
                  .Append(", \"drive\": ").Append(Json.Q(x.Drive))
                  .Append(", \"kind\": ").Append(x.Kind == null ? "null" : Json.Q(x.Kind))
                  .Append(", \"readMBs\": ").Append(Math.Round(x.Read).ToString(inv))
                  .Append(", \"writeMBs\": ").Append(Math.Round(x.Write).ToString(inv))
                  .Append(", \"bytes\": ").Append(x.Bytes)
                  .Append(i < keep.Count - 1 ? " },\n" : " }\n"); }
            Json.Write(Store, sb.Append("]\n").ToString());
        } catch {}
    }
}

}
