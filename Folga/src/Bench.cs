/*
 * Runs a fixed set of timed jobs (one core, all cores, memory, disk through DiskSpeed and graphics
 * through BenchGpu) and turns each measured rate into points against fixed reference figures, then
 * into a weighted total. Every job's output is deterministic and is compared against precomputed
 * values. The agreed values are written into a check text whose SHA-256 digest is stored as Check.
 * Run reports progress as (part index, fraction 0..1, points or -1 while the part is still
 * running) and polls the cancel callback between steps. Save and Last keep results and a rolling
 * history in bench.json, using the JSON layout that ToJson writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Folga {
    /// <summary>
    /// Does this machine keep up? A few fixed jobs, timed: computing on one core and on
    /// every core, moving memory, writing to and reading from the disk, and the graphics card.
    ///
    /// Each job gives the same answer on every machine. The answers are combined into one
    /// digest and stored with the result, so a score can be checked rather than taken on trust.
    ///
    /// 10000 points means "as fast as the reference machine". Faster is more, slower is less.
    /// </summary>
    internal static class Bench {
        /// <summary>
        /// Version of the benchmark, written into the check text and the stored result.
        /// </summary>
        public const int Version = 1;
        /// <summary>
        /// Points multiplies a speed ratio by this, so a ratio of 1.0 against the reference figures
        /// gives exactly 10000.
        /// </summary>
        public const int Reference = 10000;

        /// <summary>
        /// These indices are the part number passed to progress and the index into Weights and
        /// Seconds; Parts is their count.
        /// </summary>
        public const int PartCpu1 = 0, PartCpuN = 1, PartRam = 2, PartDisk = 3, PartGpu = 4, Parts = 5;

        /// <summary>When set, a sample result is shown instead of a measurement.</summary>
        public static bool Fake { get{ return false; } }
        /// <summary>
        /// Any exception while probing BenchGpu.Available counts as no GPU.
        /// </summary>
        public static bool GpuAvailable { get { try { return BenchGpu.Available; } catch { return false; } } }

        /// <summary>
        /// Returns null when cancelled, and returns the partly filled result with Error set when a
        /// check fails or memory cannot be allocated. On success the returned result has every
        /// tested part filled, plus Total, Check and DurationMs.
        /// </summary>
        public static BenchResult Run(Action<int, float, int> progress, Func<bool> cancelled) {
            if (Fake) return Sample(false);
            var sw = Stopwatch.StartNew();
            // At is local time; ToJson converts it with Json.Utc and Last converts it back to
            // local time.
            var r = new BenchResult{ At = DateTime.Now };
            var h = Hardware.Get();
            FillHw(r, h);

            var check = new StringBuilder("folga-bench-" + Version + "\n");
            // The reference answers are computed once, with fresh buffers and before any timing,
            // so the timed loops only have to compare against them.
            var expected = new ulong[16]; for (int i=0;i<16;i++) expected[i] = Block(i);
            // Buffers the work runs in. Each job gets its own: the point is to measure the
            // machine, not the garbage collector.
            var buf  = new byte[LzBytes];
            // The table has 4096 slots, matching the 12-bit hash mask in Block.
            var hist = new int[4096];

            // The sampler watches clocks during both CPU phases only; it is disposed at the end of
            // this block, after its MaxMhz has been read.
            using (var clock = new ClockSampler(h.MaxMhz)) {
            // ── 1. One core ──────────────────────────────────────────────────
            long n = 0; var t = Stopwatch.StartNew(); long lastShown = 0;
            // The seed cycles through 0..15 (n & 15), so every one of the 16 expected answers is
            // exercised over and over.
            while (t.ElapsedMilliseconds < CpuMs) {
                if (cancelled()) return null;
                int seed = (int)(n & 15);
                ulong got = Block(seed, buf, hist);
                if (got != expected[seed]) { r.Error = "cpu1"; return r; }
                n++;
                // Progress is reported at most once every 100 ms, not once per block.
                if (t.ElapsedMilliseconds - lastShown >= 100) { lastShown = t.ElapsedMilliseconds; progress(0, t.ElapsedMilliseconds/(float)CpuMs, -1); }
            }
            // For example, 40000 blocks in 8 s is 5000 blocks/s, which equals RefCpu1 and gives
            // 10000 points.
            r.Cpu1Rate = n / t.Elapsed.TotalSeconds;
            r.Cpu1 = Points(r.Cpu1Rate / RefCpu1);
            // The check text takes the expected values and not the timings, so every machine that
            // passes the checks produces the same lines here.
            for (int i=0;i<16;i++) check.Append("cpu ").Append(i).Append(' ').Append(expected[i].ToString("x16")).Append('\n');
            progress(0, 1, r.Cpu1);

            // ── 2. Every core ────────────────────────────────────────────────
            int cores = Math.Max(1, Environment.ProcessorCount);
            // Each worker adds its own count to total once, when it stops, so total is complete
            // only after every thread has been joined.
            long total = 0; var flag = new Flags();
            // All workers wait on the gate until every thread exists, so they start together and
            // the wall clock covers them all.
            var ts = new Thread[cores]; var gate = new ManualResetEvent(false);
            t.Restart();
            for (int i=0;i<cores;i++) {
                int id = i;
                ts[i] = new Thread(delegate() {
                    gate.WaitOne();
                    var b2=new byte[LzBytes]; var h2=new int[4096];
                    long mine=0;
                    while (!flag.Stop) {
                        // Seeds are interleaved across threads. With 4 cores, thread 1 runs seeds
                        // 1, 5, 9, 13, 1, and so on.
                        int seed = (int)((id + mine*cores) & 15);
                        // Each thread has its own buffers because Block overwrites both the byte
                        // buffer and the hash table.
                        if (Block(seed,b2,h2) != expected[seed]) { flag.Wrong = true; break; }
                        mine++;
                    }
                    Interlocked.Add(ref total, mine);
                });
                ts[i].IsBackground = true; ts[i].Start();
            }
            // The wall clock starts just before the gate opens, so thread creation is not timed.
            var wall = Stopwatch.StartNew(); gate.Set();
            bool cancelIt = false;
            while (wall.ElapsedMilliseconds < CpuMs) {
                // The controlling thread only checks in every 100 ms, so the phase can run up to
                // about one sleep past CpuMs.
                Thread.Sleep(100);
                if (cancelled()) { cancelIt = true; break; }
                if (flag.Wrong) break;
                progress(1, wall.ElapsedMilliseconds / (float)CpuMs, -1);
            }
            // The time is read as Stop is set. Blocks that are already running finish after this
            // point and are still counted in total.
            flag.Stop = true; double wallS = wall.Elapsed.TotalSeconds;
            // The workers are joined even on the cancel path, so no worker is still running when
            // Run returns.
            foreach (var x in ts) x.Join(); gate.Dispose();
            if (cancelIt) return null;
            if (flag.Wrong) { r.Error = "cpuN"; return r; }
            // For example, 305600 blocks over 8 s is 38200 blocks/s, which equals RefCpuN and
            // gives 10000 points.
            r.CpuNRate = total / wallS;
            r.CpuN = Points(r.CpuNRate / RefCpuN);
            r.CpuMaxMhz = clock.MaxMhz;
            progress(1, 1, r.CpuN);
            }
            // ToJson writes this negative value as null.
            r.CpuTempC = -1;   // .NET exposes no CPU thermal reading at all.

            // ── 3. Memory ────────────────────────────────────────────────────
            string mem;
            // Memory returns false with Error still null when cancelled, which maps to null here;
            // a failed allocation or check leaves Error set, so the partial result is returned.
            if (!Memory(r, progress, cancelled, out mem)) return r.Error == null ? null : r;
            check.Append("ram ").Append(mem).Append('\n');
            // Geometric mean of read, write and copy speed against the reference machine.
            r.Ram = Points(Math.Pow(r.RamRead/RefRamRead * (r.RamWrite/RefRamWrite) * (r.RamCopy/RefRamCopy), 1.0/3));
            progress(2, 1, r.Ram);

            // ── 4. Disk ──────────────────────────────────────────────────────
            if (cancelled()) return null;
            // Any exception in the disk step is swallowed, and the run goes on without filling the
            // disk fields.
            try {
                string drive = Cleaner.SystemDrive;
                var di = new DriveInfo(drive);
                // When the free space gives a size of zero or less, the disk is not tested and
                // only the final progress call below is made.
                long size = DiskSpeed.SizeFor(di.TotalFreeSpace);
                if (size > 0) {
                    // Only the fraction is passed on; the phase number and the current MB/s are
                    // ignored.
                    var d = DiskSpeed.Run(drive, size, delegate(int phase, float frac, double mbs) {
                        progress(3, frac, -1);
                    }, cancelled, DiskPhaseMs);
                    // Run treats a null result from DiskSpeed as a cancellation.
                    if (d == null) return null;
                    // A disk run that reported an error or a zero speed leaves the disk part
                    // unscored but does not stop the benchmark.
                    if (d.Error == null && d.Read > 0 && d.Write > 0) {
                        r.DiskRead = d.Read; r.DiskWrite = d.Write;
                        // Geometric mean of read and write against the fixed reference — so a
                        // faster SSD scores more rather than setting its own bar.
                        r.Disk = Points(Math.Sqrt(d.Read/RefDiskRead * (d.Write/RefDiskWrite)));
                    }
                }
            } catch { }
            progress(3, 1, r.Disk);

            // ── 5. Graphics ──────────────────────────────────────────────────
            if (GpuAvailable) {
                if (cancelled()) return null;
                BenchGpuResult g = null;
                try {
                    // BenchGpu reports progress as a percentage from 0 to 100, which is converted
                    // here to a fraction.
                    g = BenchGpu.Run(delegate(int p){ progress(4, p/100f, -1); }, cancelled);
                } catch (Exception ex) { r.GpuError = ex.Message; }
                if (cancelled()) return null;
                if (g != null) {
                    // Only a run that finished with a score but disagrees with the CPU's answer
                    // fails the whole benchmark. A run that failed or was cut short is recorded in
                    // GpuError instead.
                    if (g.Error == null && g.Score > 0 && !g.CheckMatchesCpu) {
                        // The GPU produced a different answer from the CPU: the result is
                        // returned marked as an error.
                        r.Error = "gpu";
                        return r;
                    }
                    if (g.Error == null && g.Score > 0) {
                        r.Gpu = g.Score;
                        // The GPU line enters the check text only when BenchGpu supplied a check
                        // value.
                        if (!String.IsNullOrEmpty(g.CheckHex)) check.Append("gpu ").Append(g.CheckHex).Append('\n');
                    } else r.GpuError = g.Error ?? L.T("O teste da placa de vídeo parou no meio.");
                    // Clocks that are zero or below are stored as -1, which N in ToJson writes as
                    // null.
                    r.GpuMaxMhz = g.MaxMhz > 0 ? g.MaxMhz : -1;
                    r.GpuAvgMhz = g.AvgMhz > 0 ? g.AvgMhz : -1;
                    r.GpuTempC = g.TempC; r.GpuHotspotC = g.HotspotC; r.GpuPowerW = g.PowerW;
                }
                // A negative GPU score is shown as 0 points in the final progress call.
                progress(4, 1, r.Gpu < 0 ? 0 : r.Gpu);
            }

            r.Total = TotalOf(r);
            r.Check = Sha256(check.ToString());
            r.DurationMs = sw.ElapsedMilliseconds;
            return r;
        }

        // What each part counts for. The disk counts least; the GPU is left out of the total
        // when it was not tested, rather than counted as zero, or a machine that cannot run
        // it could never score well.
        static readonly double[] Weights = { 0.20, 0.30, 0.15, 0.10, 0.25 };
        /// <summary>
        /// Gives a part's share of the total. Without the GPU, one core counts 0.20 / 0.75, about
        /// 0.267, and the GPU counts 0.
        /// </summary>
        public static double Weight(int part, bool withGpu) {
            double sum = Weights[PartCpu1] + Weights[PartCpuN] + Weights[PartRam] + Weights[PartDisk] + (withGpu ? Weights[PartGpu] : 0);
            return part == PartGpu && !withGpu ? 0 : Weights[part] / sum;
        }
        /// <summary>
        /// A NaN or non-positive ratio gives 0 points; otherwise the ratio times 10000 is rounded,
        /// so 0.9876 becomes 9876.
        /// </summary>
        static int Points(double ratio) { return double.IsNaN(ratio) || ratio <= 0 ? 0 : (int)Math.Round(Reference * ratio); }
        /// <summary>
        /// A weighted average in which the GPU counts only when r.Gpu is 0 or more. For example,
        /// 10000 on one core, all cores and memory, 0 on disk and no GPU give 6500 / 0.75 = 8667.
        /// </summary>
        public static int TotalOf(BenchResult r) {
            double sum = Weights[PartCpu1]*r.Cpu1 + Weights[PartCpuN]*r.CpuN + Weights[PartRam]*r.Ram + Weights[PartDisk]*r.Disk;
            double w   = Weights[PartCpu1]+Weights[PartCpuN]+Weights[PartRam]+Weights[PartDisk];
            if (r.Gpu >= 0) { sum += Weights[PartGpu]*r.Gpu; w += Weights[PartGpu]; }
            return (int)Math.Round(sum / w);
        }
        static void FillHw(BenchResult r, HwInfo h) {
            // The thread count falls back to Environment.ProcessorCount when the hardware report
            // gives 0 or less.
            r.Cpu = h.Cpu ?? ""; r.Cores = h.Cores; r.Threads = h.Threads > 0 ? h.Threads : Environment.ProcessorCount;
            r.GpuName = h.Gpu ?? ""; r.GpuVendor = h.GpuVendor ?? "";
            // The total in bytes is divided by 2^30 and rounded to whole GiB.
            r.RamGb = (int)Math.Round(h.RamTotal / 1073741824.0); r.RamMhz = h.RamMhz; r.Os = h.Os ?? "";
        }

        // ── work ─────────────────────────────────────────────────────────────
        // Integer work (xorshift and multiply), floating point work (Mandelbrot) and
        // compression work (LZ77), combined into one value.

        public static ulong Block(int seed) { return Block(seed, new byte[LzBytes], new int[4096]); }
        /// <summary>
        /// Runs the integer, floating point and LZ77 phases in turn and folds their results
        /// together. It writes over buf and table, so each thread needs its own pair, while one
        /// thread may reuse its pair across calls.
        /// </summary>
        static ulong Block(int seed, byte[] buf, int[] table) {
            unchecked {
                // -- integer -----------------------------------------------------------
                ulong x = 0x9E3779B97F4A7C15UL ^ (ulong)(seed+1)*13787848793156543929UL;
                ulong d = 0xCBF29CE484222325UL;
                for (int i = 0; i < IntSteps; i++) {
                    x ^= x << 13; x ^= x >> 7; x ^= x << 17;      // xorshift64
                    d = (d ^ x) * 0x100000001B3UL;
                    d = (d << 29) | (d >> 35);                     // rotate left by 29
                }

                // -- floating point ----------------------------------------------------
                // The Mandelbrot set over a 24x24 grid: only multiplies, adds, subtracts and one
                // compare, so the result is the same bit for every machine.
                long sum = 0;
                // The seed moves the grid origin in steps of 0.01: its low two bits shift the real
                // part and its higher bits shift the imaginary part. Seed 6, for example, starts
                // at (-1.98, -1.24).
                double cr0 = -2.0 + (seed & 3)*0.01, ci0 = -1.25 + (seed >> 2)*0.01;
                // With 24 points per axis, each step covers 2.5/24 units.
                double step = 2.5/24;
                for (int py = 0; py < Grid; py++)
                    for (int px = 0; px < Grid; px++) {
                        double cr = cr0 + px*step, ci = ci0 + py*step;
                        double zr = 0, zi = 0;
                        int it = 0;
                        // A point stops when |z|^2 exceeds 4 or after MaxIter (48) steps, so sum
                        // is at most 24*24*48 = 27648.
                        while (it < MaxIter) {
                            double zr2 = zr*zr, zi2 = zi*zi;
                            if (zr2 + zi2 > 4) break;
                            // zi has to be updated before zr, because its formula needs the old
                            // zr.
                            zi = 2*zr*zi + ci; zr = zr2 - zi2 + cr;
                            it++;
                        }
                        sum += it;
                    }

                // -- memory: LZ77 -------------------------------------------------------
                // A hash into a table and a byte-by-byte match over generated text, the way
                // Deflate searches for repeats.
                uint lcg = (uint)(seed*2654435761L + 1);
                // Each byte is drawn from 23 cases: 0..15 give the lowercase letters from 'a' to
                // 'p', 16..19 give a space, and 20..22 copy the byte 64, 57 or 50 positions back.
                // The copies create the repeats the matcher looks for. Byte 0 is always a space,
                // and Math.Max stops indices from going below 0.
                for (int i = 0; i < LzBytes; i++) {
                    lcg = lcg*1103515245u + 12345u;
                    int r = (int)(lcg >> 16) % 23;
                    buf[i] = r < 16 ? (byte)(97+r) : r < 20 || i == 0 ? (byte)32 : buf[Math.Max(0, i-64 + (r-20)*7)];
                }
                // The table has to be reset on every call, because it is reused and -1 marks an
                // empty slot.
                for (int i = 0; i < table.Length; i++) table[i] = -1;
                long matched = 0, literals = 0;
                int p = 0;
                // The loop stops once fewer than 4 bytes remain, and those last bytes are counted
                // neither as literals nor as matches.
                while (p + 4 <= LzBytes) {
                    // The 24-bit value of three bytes is multiplied with wraparound, shifted right
                    // by 20 and masked, which gives a slot from 0 to 4095.
                    int h = ((buf[p] << 16 | buf[p+1] << 8 | buf[p+2]) * (int)0x1E35A7BD >> 20) & 4095;
                    // A slot keeps only the most recent position with that hash; it is replaced
                    // before the comparison.
                    int q = table[h]; table[h] = p;
                    int n = 0;
                    // The earlier position q is always below p, so buf[q+n] stays in range. The
                    // byte comparison also rejects hash collisions, and a match stops at 258
                    // bytes.
                    if (q >= 0) while (p+n < LzBytes && n < 258 && buf[q+n] == buf[p+n]) n++;
                    // Runs shorter than 4 bytes count as a single literal, and the scan moves on
                    // by one byte.
                    if (n >= 4) { matched += n; p += n; }
                    else { literals++; p++; }
                }

                // The four results are folded into one 64-bit value: the integer digest, the
                // scaled iteration sum, the match length shifted into the high half, and the
                // literal count.
                return d ^ (ulong)((long)sum * (long)0x9E3779B97F4A7C15UL) ^ ((ulong)matched << 32) ^ (ulong)literals;
            }
        }
        /// <summary>
        /// CpuMs applies to each CPU phase, RamPhaseMs to each of the three memory passes, and
        /// DiskPhaseMs is passed to DiskSpeed.Run.
        /// </summary>
        const int CpuMs = 8000, RamPhaseMs = 2000, DiskPhaseMs = 2500;
        // Sizes of the work in one block.
        const int IntSteps = 32768, Grid = 24, MaxIter = 48, LzBytes = 8192;
        /// <summary>
        /// Listed in the order of the Part constants.
        /// </summary>
        public static readonly int[] Seconds = { 8, 8, 7, 5, 20 };   // for the percentage while it runs

        // The reference machine's figures: blocks per second on one core and on all cores,
        // GB/s for memory and MB/s for the disk.
        const double RefCpu1 = 5000, RefCpuN = 38200;
        const double RefRamRead = 30, RefRamWrite = 18, RefRamCopy = 17;
        const double RefDiskRead = 2000, RefDiskWrite = 1500;

        // How many results the history keeps.
        const int Keep = 50;

        // ── kernels ──────────────────────────────────────────────────────────
        // Writes, sums (unrolled by four) and copies 128 MiB of longs, split over up to 16
        // threads, each for RamPhaseMs. The sums are checked against the known value, so a
        // memory measurement that read stale data is caught the same as a CPU one.
        const int RamLongs = 16 * 1024 * 1024;   // 128 MiB
        /// <summary>
        /// Each pass (write, read, copy) runs at least once and keeps repeating until RamPhaseMs
        /// has passed. Only the time inside Parallel.For is added to secs, so progress calls and
        /// checks are not counted. It returns false with r.Error left null when cancelled, and
        /// false with r.Error set when allocation or a check fails.
        /// </summary>
        static bool Memory(BenchResult r, Action<int, float, int> progress, Func<bool> cancelled, out string check) {
            check = "";
            long[] a = null, b = null;
            try { a = new long[RamLongs]; b = new long[RamLongs]; }
            catch (OutOfMemoryException) { a = null; b = null; r.Error = "ramfree"; return false; }
            try {
                unchecked {
                    // The work is split into 1 to 16 parts, and the last part takes the remainder.
                    // With 12 parts, the chunk is 1398101 longs and the last part gets 1398105.
                    int parts = Math.Max(1, Math.Min(Environment.ProcessorCount, 16));
                    int chunk = RamLongs / parts;
                    var opts = new ParallelOptions{ MaxDegreeOfParallelism = parts };
                    const long step = -7046029254386353131L;
                    const long expected = 7010656296537948160L;   // sum of i*step over the whole array, wrapping
                    const double bytes = RamLongs * 8.0;

                    // write
                    var sw = Stopwatch.StartNew(); long runs = 0; double secs = 0;
                    // The runs == 0 condition guarantees at least one pass, so secs is never zero
                    // when the rate is divided.
                    while (sw.ElapsedMilliseconds < RamPhaseMs || runs == 0) {
                        if (cancelled()) return false;
                        var one = Stopwatch.StartNew();
                        Parallel.For(0, parts, opts, delegate(int part) {
                            int from = part*chunk, to = part == parts-1 ? RamLongs : from+chunk;
                            // Each part starts from from*step, so a[i] is always i*step however
                            // the array is split, and the expected sum holds for any number of
                            // parts.
                            long v = from * step;
                            for (int i = from; i < to; i++) { a[i] = v; v += step; }
                        });
                        secs += one.Elapsed.TotalSeconds; runs++;
                        progress(2, sw.ElapsedMilliseconds / (3f*RamPhaseMs), -1);
                    }
                    // For example, 134217728 bytes times 100 runs in 0.9 s of timed work is about
                    // 14.9 GB/s.
                    r.RamWrite = bytes * runs / secs / 1e9;

                    // read
                    sw.Restart(); runs = 0; secs = 0;
                    while (sw.ElapsedMilliseconds < RamPhaseMs || runs == 0) {
                        if (cancelled()) return false;
                        // Each part writes to its own slot, so no counter is shared; the slots are
                        // added up after the loop.
                        var sums = new long[parts];
                        var one = Stopwatch.StartNew();
                        Parallel.For(0, parts, opts, delegate(int part) {
                            int from = part*chunk, to = part == parts-1 ? RamLongs : from+chunk;
                            long s0 = 0, s1 = 0, s2 = 0, s3 = 0;
                            int i = from;
                            // The sum uses four separate accumulators, and a second loop handles a
                            // chunk whose length is not a multiple of four.
                            for (; i+3 < to; i += 4) { s0 += a[i]; s1 += a[i+1]; s2 += a[i+2]; s3 += a[i+3]; }
                            for (; i < to; i++) s0 += a[i];
                            sums[part] = s0 + s1 + s2 + s3;
                        });
                        secs += one.Elapsed.TotalSeconds;
                        long sum = 0; foreach (var s in sums) sum += s;
                        // The sum is checked on every run and not just once.
                        if (sum != expected) { r.Error = "ram"; return false; }
                        runs++;
                        progress(2, (RamPhaseMs + sw.ElapsedMilliseconds) / (3f*RamPhaseMs), -1);
                    }
                    r.RamRead = bytes * runs / secs / 1e9;

                    // copy
                    sw.Restart(); runs = 0; secs = 0;
                    while (sw.ElapsedMilliseconds < RamPhaseMs || runs == 0) {
                        if (cancelled()) return false;
                        var one = Stopwatch.StartNew();
                        Parallel.For(0, parts, opts, delegate(int part) {
                            int from = part*chunk, to = part == parts-1 ? RamLongs : from+chunk;
                            // Offsets are in bytes, hence the factor of 8; the largest,
                            // 16777216*8, still fits in an int.
                            Buffer.BlockCopy(a, from*8, b, from*8, (to-from)*8);
                        });
                        secs += one.Elapsed.TotalSeconds; runs++;
                        progress(2, (2*RamPhaseMs + sw.ElapsedMilliseconds) / (3f*RamPhaseMs), -1);
                    }
                    r.RamCopy = bytes * runs / secs / 1e9;

                    long copied = 0;
                    // The copy is verified by a single-threaded sum of b, done after the timed
                    // passes so it does not count toward the speed.
                    for (int i = 0; i < RamLongs; i++) copied += b[i];
                    if (copied != expected) { r.Error = "ram"; return false; }
                    // Only the constant goes into the check text, so this line is the same on
                    // every machine that passes.
                    check = expected.ToString("x16");
                    return true;
                }
            } finally {
                // Both references are cleared and a collection is forced, so the 256 MiB can be
                // reclaimed before the disk and GPU phases.
                a = null; b = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// The digest is returned as 64 lowercase hex characters.
        /// </summary>
        static string Sha256(string s) {
            using (var sha = SHA256.Create()) {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(s));
                var sb = new StringBuilder();
                foreach (var x in hash) sb.Append(x.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// A sample result, shown instead of a measurement, with a short history of earlier
        /// results for the chart.
        /// </summary>
        public static BenchResult Sample(bool previous) {
            // The earlier sample is dated nine days before now.
            var r = new BenchResult{ At = previous ? DateTime.Now.AddDays(-9) : DateTime.Now };
            // Cached hardware is used when it exists; otherwise fixed sample values fill the
            // hardware fields.
            var h = Hardware.Cached;
            if (h != null) FillHw(r,h); else {
                r.Cpu="AMD Ryzen 5 5500"; r.Cores=6; r.Threads=12;
                r.GpuName="AMD Radeon RX 7600"; r.GpuVendor="amd"; r.RamGb=16; r.RamMhz=3200; r.Os="Windows 11 Pro";
            }
            r.Cpu1Rate  = previous ? 4880 : 4950;   r.Cpu1 = Points(r.Cpu1Rate/RefCpu1);
            r.CpuNRate  = previous ? 37100 : 37700; r.CpuN = Points(r.CpuNRate/RefCpuN);
            r.RamRead = 29.4; r.RamWrite = 17.6; r.RamCopy = 16.8;
            r.Ram = Points(Math.Pow(r.RamRead/RefRamRead * (r.RamWrite/RefRamWrite) * (r.RamCopy/RefRamCopy), 1.0/3));
            r.DiskRead  = previous ? 1890 : 2104;   r.DiskWrite = previous ? 1420 : 1512;
            r.Disk = Points(Math.Sqrt(r.DiskRead/RefDiskRead * (r.DiskWrite/RefDiskWrite)));
            r.Gpu = previous ? 9610 : 9930;
            r.CpuMaxMhz = 4240; r.GpuMaxMhz = 2780; r.GpuAvgMhz = 2655;
            r.GpuTempC = 66; r.GpuHotspotC = 84; r.GpuPowerW = 151;
            r.Total = TotalOf(r);
            // This Check is the digest of a fixed word, not of a check text.
            r.Check = Sha256("exemplo");
            r.DurationMs = 58400;
            // Only the current sample builds a history, so the recursion goes one level deep. The
            // third entry is dated 21 days before the earlier sample and has 310 fewer points.
            if (!previous) {
                var old = Sample(true);
                r.History.Add(new KeyValuePair<DateTime,int>(r.At, r.Total));
                r.History.Add(new KeyValuePair<DateTime,int>(old.At, old.Total));
                r.History.Add(new KeyValuePair<DateTime,int>(old.At.AddDays(-21), old.Total - 310));
            }
            return r;
        }

        /// <summary>
        /// The file lives in the directory given by Json.Dir.
        /// </summary>
        public static string Store { get { return Path.Combine(Json.Dir, "bench.json"); } }
        /// <summary>The previous result, or null if there was none or the store was broken.</summary>
        public static BenchResult Last() {
            // A missing "at" or "score", or any exception, yields null. Missing integers become 0,
            // missing temperatures and power become -1, missing raw rates become 0, and a null
            // "gpu" or GPU clock becomes -1, matching how ToJson writes them.
            try {
                if (!File.Exists(Store)) return null;
                var d = Json.Read(Store) as Dictionary<string,object>; if (d == null) return null;
                var r = new BenchResult();
                DateTime t; if (!Json.TryDate(Get(d,"at"), true, out t)) return null;
                r.At = t.ToLocalTime();
                var s = Get(d,"score") as Dictionary<string,object>; if (s == null) return null;
                r.Total = Int(Get(s,"total")); r.Cpu1 = Int(Get(s,"cpu1")); r.CpuN = Int(Get(s,"cpuN"));
                // A JSON null here comes from N writing a negative score, so it maps back to -1
                // ("not tested").
                r.Ram = Int(Get(s,"ram")); r.Disk = Int(Get(s,"disk")); r.Gpu = Get(s,"gpu")==null ? -1 : Int(Get(s,"gpu"));
                var hw = Get(d,"hw") as Dictionary<string,object>;
                if (hw != null) { r.Cpu = Get(hw,"cpu") as string ?? ""; r.Cores = Int(Get(hw,"cores")); r.Threads = Int(Get(hw,"threads"));
                    r.GpuName = Get(hw,"gpu") as string ?? ""; r.GpuVendor = Get(hw,"gpuVendor") as string ?? "";
                    r.RamGb = Int(Get(hw,"ramGb")); r.RamMhz = Int(Get(hw,"ramMhz")); r.Os = Get(hw,"os") as string ?? ""; }
                var l = Get(d,"load") as Dictionary<string,object>;
                if (l != null) { r.CpuMaxMhz = Int(Get(l,"cpuMaxMhz")); r.CpuTempC = Num(Get(l,"cpuTempC"));
                    r.GpuMaxMhz = Get(l,"gpuMaxMhz")==null ? -1 : Int(Get(l,"gpuMaxMhz")); r.GpuAvgMhz = Get(l,"gpuAvgMhz")==null ? -1 : Int(Get(l,"gpuAvgMhz"));
                    r.GpuTempC = Num(Get(l,"gpuTempC")); r.GpuHotspotC = Num(Get(l,"gpuHotspotC")); r.GpuPowerW = Num(Get(l,"gpuPowerW")); }
                var w = Get(d,"raw") as Dictionary<string,object>;
                if (w != null) { r.Cpu1Rate = Num0(Get(w,"cpu1PerSec")); r.CpuNRate = Num0(Get(w,"cpuNPerSec"));
                    r.RamRead = Num0(Get(w,"ramReadGBs")); r.RamWrite = Num0(Get(w,"ramWriteGBs")); r.RamCopy = Num0(Get(w,"ramCopyGBs"));
                    r.DiskRead = Num0(Get(w,"diskReadMBs")); r.DiskWrite = Num0(Get(w,"diskWriteMBs")); }
                r.Check = Get(d,"check") as string ?? "";
                r.GpuError = Get(d,"gpuError") as string;
                r.DurationMs = (long)Num0(Get(d,"durationMs"));
                var h = Get(d,"history") as object[];
                if (h != null) foreach (var o in h) { var x = o as Dictionary<string,object>; DateTime dt;
                    // History entries without a readable "at" are skipped.
                    if (x != null && Json.TryDate(Get(x,"at"), true, out dt)) r.History.Add(new KeyValuePair<DateTime,int>(dt.ToLocalTime(), Int(Get(x,"total")))); }
                return r;
            } catch { return null; }
        }
        /// <summary>
        /// The new history starts with this result, followed by at most Keep-1 earlier entries with
        /// a different time, so the file holds at most 50 entries.
        /// </summary>
        public static void Save(BenchResult r) {
            if (Fake) return;
            // The previous history has to be read from the file before it is overwritten.
            var prev = Last();
            r.History = new List<KeyValuePair<DateTime,int>>{ new KeyValuePair<DateTime,int>(r.At, r.Total) };
            // Dropping entries with the same time means saving the same result twice does not
            // duplicate it.
            if (prev != null) r.History.AddRange(prev.History.Where(x => x.Key != r.At).Take(Keep-1));
            try { Json.Write(Store, ToJson(r)); } catch { /* the result is still on screen */ }
        }
        /// <summary>
        /// F writes negative numbers as null and otherwise rounds to one decimal in the invariant
        /// culture, so 29.44 becomes "29.4" and 30.0 becomes "30". N writes negative integers as
        /// null.
        /// </summary>
        public static string ToJson(BenchResult r) {
            var I = System.Globalization.CultureInfo.InvariantCulture;
            Func<double,string> F = delegate(double v){ return v < 0 ? "null" : Math.Round(v, 1).ToString("0.#", I); };
            Func<int,string> N = delegate(int v){ return v < 0 ? "null" : v.ToString(I); };
            var sb = new StringBuilder("{\n");
            sb.Append("  \"benchVersion\": ").Append(Version).Append(",\n");
            sb.Append("  \"at\": ").Append(Json.Utc(r.At)).Append(",\n");
            sb.Append("  \"score\": { \"total\": ").Append(r.Total).Append(", \"cpu1\": ").Append(r.Cpu1).Append(", \"cpuN\": ").Append(r.CpuN)
              .Append(", \"ram\": ").Append(r.Ram).Append(", \"disk\": ").Append(r.Disk).Append(", \"gpu\": ").Append(N(r.Gpu)).Append(" },\n");
            sb.Append("  \"hw\": { \"cpu\": ").Append(Json.Q(r.Cpu)).Append(", \"cores\": ").Append(r.Cores).Append(", \"threads\": ").Append(r.Threads)
              .Append(", \"gpu\": ").Append(Json.Q(r.GpuName)).Append(", \"gpuVendor\": ").Append(Json.Q(r.GpuVendor))
              .Append(", \"ramGb\": ").Append(r.RamGb).Append(", \"ramMhz\": ").Append(r.RamMhz).Append(", \"os\": ").Append(Json.Q(r.Os)).Append(" },\n");
            sb.Append("  \"load\": { \"cpuMaxMhz\": ").Append(r.CpuMaxMhz).Append(", \"cpuTempC\": ").Append(F(r.CpuTempC))
              .Append(", \"gpuMaxMhz\": ").Append(N(r.GpuMaxMhz)).Append(", \"gpuAvgMhz\": ").Append(N(r.GpuAvgMhz))
              .Append(", \"gpuTempC\": ").Append(F(r.GpuTempC)).Append(", \"gpuHotspotC\": ").Append(F(r.GpuHotspotC)).Append(", \"gpuPowerW\": ").Append(F(r.GpuPowerW)).Append(" },\n");
            sb.Append("  \"raw\": { \"cpu1PerSec\": ").Append(F(r.Cpu1Rate)).Append(", \"cpuNPerSec\": ").Append(F(r.CpuNRate))
              .Append(", \"ramReadGBs\": ").Append(F(r.RamRead)).Append(", \"ramWriteGBs\": ").Append(F(r.RamWrite)).Append(", \"ramCopyGBs\": ").Append(F(r.RamCopy))
              .Append(", \"diskReadMBs\": ").Append(F(r.DiskRead)).Append(", \"diskWriteMBs\": ").Append(F(r.DiskWrite)).Append(" },\n");
            // The key is left out entirely when there is no GPU error; Last then reads it as null.
            if (!String.IsNullOrEmpty(r.GpuError)) sb.Append("  \"gpuError\": ").Append(Json.Q(r.GpuError)).Append(",\n");
            sb.Append("  \"check\": ").Append(Json.Q(r.Check)).Append(",\n");
            sb.Append("  \"durationMs\": ").Append(r.DurationMs).Append(",\n");
            sb.Append("  \"history\": [");
            for (int i = 0; i < r.History.Count; i++) sb.Append(i==0?"\n":",\n").Append("    { \"at\": ").Append(Json.Utc(r.History[i].Key))
                .Append(", \"total\": ").Append(r.History[i].Value).Append(" }");
            // An empty history is written as "[]" on one line.
            return sb.Append(r.History.Count>0 ? "\n  ]\n" : "]\n").Append("}\n").ToString();
        }
        /// <summary>
        /// A missing key yields null, which the converters below turn into their defaults.
        /// </summary>
        static object Get(Dictionary<string,object> d, string k) { object o; return d.TryGetValue(k, out o) ? o : null; }
        /// <summary>
        /// Null or unconvertible values become 0.
        /// </summary>
        static int Int(object v) { try { return v==null ? 0 : Convert.ToInt32(v, System.Globalization.CultureInfo.InvariantCulture); } catch { return 0; } }
        /// <summary>
        /// Null or unconvertible values become -1, the "not measured" marker.
        /// </summary>
        static double Num(object v) { try { return v==null ? -1 : Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture); } catch { return -1; } }
        /// <summary>
        /// Any negative value, including the -1 marker, becomes 0.
        /// </summary>
        static double Num0(object v) { double d = Num(v); return d < 0 ? 0 : d; }

        /// <summary>
        /// Both fields are volatile, so the workers see Stop when the controlling thread sets it,
        /// and the controller sees Wrong when a worker sets it.
        /// </summary>
        sealed class Flags { public volatile bool Stop, Wrong; }
        /// <summary>
        /// What the chip was actually clocking while the CPU jobs ran: the highest
        /// "% Processor Performance" any core reported, applied to the base clock.
        /// </summary>
        sealed class ClockSampler : IDisposable {
            /// <summary>
            /// MaxMhz is the best percentage times the base clock; for example, 118% of 3600 MHz
            /// gives 4248. With a base of 0 or below, no counters are created and MaxMhz stays 0.
            /// </summary>
            readonly int baseMhz;
            readonly List<PerformanceCounter> counters = new List<PerformanceCounter>();
            volatile bool done;
            readonly Thread thread;
            float best;
            public int MaxMhz { get { return (int)Math.Round(best * baseMhz / 100f); } }
            public ClockSampler(int baseMhz) {
                this.baseMhz = baseMhz;
                if (baseMhz <= 0) return;
                try {
                    // Instances whose names end in "_Total" are skipped, so only individual cores
                    // are sampled.
                    foreach (var name in new PerformanceCounterCategory("Processor Information").GetInstanceNames())
                        if (!name.EndsWith("_Total")) {
                            var c = new PerformanceCounter("Processor Information", "% Processor Performance", name);
                            // The first NextValue primes each counter; counters that throw on it
                            // are disposed and dropped.
                            try { c.NextValue(); counters.Add(c); } catch { c.Dispose(); }
                        }
                } catch { }
                if (counters.Count == 0) return;
                thread = new Thread(delegate() {
                    while (!done) { Thread.Sleep(250);
                        foreach (var c in counters) try { float v = c.NextValue(); if (v > best && v < 400) best = v; } catch { }
                    }
                }) { IsBackground = true, Priority = ThreadPriority.AboveNormal };
                thread.Start();
            }
            /// <summary>
            /// The sampler waits at most a second for the thread to finish before disposing the
            /// counters.
            /// </summary>
            public void Dispose() { done = true; if (thread != null) thread.Join(1000); foreach (var c in counters) c.Dispose(); }
        }
    }
}
