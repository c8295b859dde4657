/*
 * Measures a Direct3D 11 GPU's 32-bit float throughput and turns it into a score against a fixed
 * GFLOPS reference. Run starts a worker thread that runs Work, and the two share a Job whose
 * volatile fields carry progress, phase, abort and completion. Run polls that Job every 50 ms,
 * reads clock, temperature and power sensors during warm-up and measurement, and enforces
 * cancellation and a timeout. Work drives the nested Gpu class in a fixed order: Open, Prepare,
 * calibration, warm-up, a timed window and a correctness check compared byte for byte with
 * CpuCheck. Gpu reaches Direct3D only through vtable slots read by Slot, and frees every COM
 * object with Release.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Folga
{
    // Teste da placa de vídeo. Conta quantas operações decimais ela faz por segundo (GFLOPS).
    // Nota 10000 é a placa de referência -uma RX 7600 a 2465 MHz-, então nota maior quer
    // dizer placa mais rápida.
    //
    // Eu compilo um shader em HLSL na hora e mando a placa rodar: multiplicação e subtração
    // decimal, sempre a mesma conta. No fim confiro o resultado com a mesma conta feita na CPU.
    internal static class BenchGpu
    {
        /// <summary>
        /// Score is linear in this value: measuring 5540 GFLOPS yields 10000, and 2770 yields 5000.
        /// </summary>
        private const double ReferenceGflops = 5540.0;

        /// <summary>
        /// Each full dispatch launches this many thread groups of 64, so Threads must stay equal to
        /// Groups × 64 or the FLOP count in Work is wrong.
        /// </summary>
        private const int Groups = 16384; // despacho
        private const int Threads = 1048576; // 16384 × 64
        /// <summary>
        /// Per outer shader iteration, 8 unrolled steps each do a multiply and a subtract on four
        /// float4 vectors (16 lanes); abs is not counted. CpuCheck also uses this as its step
        /// count, which equals CheckIters × 8.
        /// </summary>
        private const int FlopsPerIter = 256; // 16 pistas × 8 × (multiplicação + subtração)
        /// <summary>
        /// The check dispatch runs CheckThreads / 64 = 64 groups, and only these first 4096 outputs
        /// are copied back and compared.
        /// </summary>
        private const int CheckThreads = 4096;
        private const int CheckIters = 32;
        private const uint CheckSeed = 0x464F4C47u;
        private const float KA = 1.7f;
        private const float KB = 0.85f;

        /// <summary>
        /// CalibMs is the target duration of one dispatch; TimeoutMs bounds the whole Run call,
        /// measured from its start.
        /// </summary>
        private const double CalibMs = 30, WarmMs = 1500, MeasureMs = 13000, TimeoutMs = 30000;

        /// <summary>
        /// The cbuffer field order (iters, seed, ka, kb) must match the byte offsets written in
        /// Params, and lane() and the loop must stay step for step identical to Lane and CpuCheck,
        /// or the CPU comparison fails.
        /// </summary>
        private const string Hlsl =
            "\r\n" +
            "cbuffer P : register(b0) { uint iters; uint seed; float ka; float kb; };\r\n" +
            "RWStructuredBuffer<uint> o : register(u0);\r\n" +
            "\r\n" +
            "float lane(uint h, uint k)\r\n" +
            "{\r\n" +
            "    uint v = h + k * 0x9E3779B9u;\r\n" +
            "    v ^= v >> 15; v *= 0x2C1B3C6Du; v ^= v >> 12;\r\n" +
            "    precise float f = (float)(v % 55000u) * 0.0000152587890625;\r\n" +
            "    return f;\r\n" +
            "}\r\n" +
            "\r\n" +
            "[numthreads(64, 1, 1)]\r\n" +
            "void main(uint3 id : SV_DispatchThreadID)\r\n" +
            "{\r\n" +
            "    uint h = id.x * 2654435761u + seed;\r\n" +
            "    precise float4 x0 = float4(lane(h, 0), lane(h, 1), lane(h, 2), lane(h, 3));\r\n" +
            "    precise float4 x1 = float4(lane(h, 4), lane(h, 5), lane(h, 6), lane(h, 7));\r\n" +
            "    precise float4 x2 = float4(lane(h, 8), lane(h, 9), lane(h, 10), lane(h, 11));\r\n" +
            "    precise float4 x3 = float4(lane(h, 12), lane(h, 13), lane(h, 14), lane(h, 15));\r\n" +
            "    [loop] for (uint i = 0; i < iters; i++)\r\n" +
            "    {\r\n" +
            "        [unroll] for (uint j = 0; j < 8; j++)\r\n" +
            "        {\r\n" +
            "            x0 = abs(x0 * ka - kb);\r\n" +
            "            x1 = abs(x1 * ka - kb);\r\n" +
            "            x2 = abs(x2 * ka - kb);\r\n" +
            "            x3 = abs(x3 * ka - kb);\r\n" +
            "        }\r\n" +
            "    }\r\n" +
            "    uint4 r = asuint(x0) ^ asuint(x1) ^ asuint(x2) ^ asuint(x3);\r\n" +
            "    o[id.x] = r.x ^ r.y ^ r.z ^ r.w;\r\n" +
            "}";

        /// <summary>
        /// In fake mode no GPU is touched, and FakeWork supplies fixed results.
        /// </summary>
        public static bool Fake { get { return Bench.Fake; } }
        /// <summary>
        /// Null means no probe has finished yet; after a probe it holds the cached outcome of
        /// Available.
        /// </summary>
        public static bool? Known { get { return Fake ? true : available; } }

        /// <summary>
        /// When the answer is already known, done runs at once on the caller's thread; otherwise it
        /// runs on the background probe thread after Available finishes, and exceptions from both
        /// are swallowed.
        /// </summary>
        public static void Probe(Action done)
        {
            if (Known != null) { if (done != null) done(); return; }
            var t = new Thread(delegate() { try { var x = Available; } catch {} if (done != null) { try { done(); } catch {} } });
            t.IsBackground = true; t.Name = "folga gpu probe"; t.Priority = ThreadPriority.BelowNormal; t.Start();
        }

        private static bool? available;
        public static bool Available
        {
            get
            {
                if (Fake) return true;
                // The lock makes concurrent callers share a single probe; the first outcome,
                // success or failure, is cached for the process lifetime.
                lock (probing)
                {
                    if (available == null)
                    {
                        bool ok = false;
                        try
                        {
                            // Both DLLs must load and a device must open for the GPU to count as
                            // available; the device is disposed straight away and nothing from the
                            // probe is reused by Run.
                            if (LoadLibrary("d3dcompiler_47.dll") != IntPtr.Zero && LoadLibrary("d3d11.dll") != IntPtr.Zero)
                            {
                                var g = new Gpu();
                                try { ok = g.Open(); } finally { g.Dispose(); }
                            }
                        }
                        catch { ok = false; }
                        available = ok;
                    }
                    return available.Value;
                }
            }
        }
        private static readonly object probing = new object();

        /// <summary>
        /// State shared between the polling thread in Run and the worker in Work. Progress runs 0
        /// to 100; Phase is 0 during setup and calibration, 1 for warm-up, 2 for measurement, 3 for
        /// the check and 4 when finished.
        /// </summary>
        private sealed class Job
        {
            public volatile int Progress;
            public volatile int Phase;
            public volatile bool Abort;
            public volatile bool Done;
            /// <summary>
            /// First writer wins: Work only sets Error if it is still null, so a cancel or timeout
            /// message from Run is kept when the worker then fails inside Wait.
            /// </summary>
            public string Error;
            public BenchGpuResult Result = new BenchGpuResult();
        }

        /// <summary>
        /// Blocks the caller until the worker finishes, the user cancels, or TimeoutMs passes. On
        /// cancel or timeout it sets Abort and returns at once without joining the worker, which
        /// stops at its next Wait or loop check.
        /// </summary>
        public static BenchGpuResult Run(Action<int> progress, Func<bool> cancelled)
        {
            var sw = Stopwatch.StartNew();
            var job = new Job();
            if (progress == null) progress = delegate(int p) {};
            if (cancelled == null) cancelled = delegate() { return false; };

            var worker = new Thread(delegate() { Work(job); });
            worker.IsBackground = true; worker.Name = "folga bench gpu"; worker.Priority = ThreadPriority.AboveNormal;
            try { worker.Start(); }
            catch (Exception ex) { return new BenchGpuResult { Error = L.T("Não deu pra começar o teste da placa de vídeo.") + " " + ex.Message }; }

            // Sensor accumulators; -1 means no valid reading, which is what the result fields
            // receive when a sensor gives nothing.
            int samples = 0, mhzMax = -1;
            long mhzSum = 0, nextRead = 0;
            double tempMax = -1, hotMax = -1, wattSum = 0;
            int wattN = 0;
            int lastReported = -1;
            string sensor = null;

            while (!job.Done)
            {
                if (cancelled()) { job.Abort = true; job.Error = L.T("Teste cancelado."); break; }
                if (sw.ElapsedMilliseconds > TimeoutMs)
                {
                    job.Abort = true;
                    job.Error = L.T("A placa de vídeo demorou demais pra responder.");
                    break;
                }

                int phase = job.Phase;
                // Clock, temperatura e consumo: lidos a cada meio segundo enquanto a placa trabalha.
                if ((phase == 1 || phase == 2) && sw.ElapsedMilliseconds >= nextRead)
                {
                    nextRead = sw.ElapsedMilliseconds + 500;
                    // Resolved once, after Work has stored the vendor id; an unknown vendor yields
                    // an empty name and all sensor reads are skipped.
                    if (sensor == null) sensor = SensorName(job.Result.VendorId);
                    if (sensor.Length > 0)
                    {
                        GpuReading r = null;
                        try { r = GpuSensors.Read(sensor); } catch {}
                        if (r != null)
                        {
                            // Maximum clock covers warm-up and measurement, but the average clock
                            // and power use only phase 2 samples, so they describe the timed
                            // window.
                            if (r.CoreMhz > 0) { mhzMax = Math.Max(mhzMax, r.CoreMhz); if (phase == 2) { mhzSum += r.CoreMhz; samples++; } }
                            if (r.Temp > 0) tempMax = Math.Max(tempMax, r.Temp);
                            if (r.Hotspot > 0) hotMax = Math.Max(hotMax, r.Hotspot);
                            if (r.PowerW > 0 && phase == 2) { wattSum += r.PowerW; wattN++; }
                        }
                    }
                }

                // Progress is reported only when it changes, and callback exceptions are ignored
                // so a faulty callback cannot stop the polling.
                int p = job.Progress;
                if (p != lastReported)
                {
                    lastReported = p;
                    try { progress(p); } catch {}
                }
                Thread.Sleep(50);
            }

            BenchGpuResult res;
            // A worker that finished with no error gets its result; a broken loop leaves Done
            // false and lands in the else branch, keeping only adapter name and vendor.
            if (job.Done && job.Error == null)
            {
                res = job.Result;
                // FakeWork already filled the sensor fields, so they are returned without being
                // overwritten.
                if (Fake)
                {
                    // Resultado simulado: sem leitura de sensor.
                    try { progress(100); } catch {}
                    res.DurationMs = (int)sw.ElapsedMilliseconds;
                    return res;
                }
                res.MaxMhz = mhzMax;
                // Example: samples 2400 and 2460 MHz give round(4860 / 2) = 2430.
                res.AvgMhz = samples > 0 ? (int)Math.Round((double)mhzSum / samples) : -1;
                res.TempC = tempMax;
                res.HotspotC = hotMax;
                res.PowerW = wattN > 0 ? Math.Round(wattSum / wattN, 1) : -1;
                try { progress(100); } catch {}
            }
            else
                res = new BenchGpuResult { Error = job.Error ?? L.T("O teste da placa de vídeo parou no meio."), Adapter = job.Result.Adapter, VendorId = job.Result.VendorId };

            res.DurationMs = (int)sw.ElapsedMilliseconds;
            return res;
        }

        /// <summary>
        /// The strings are passed to GpuSensors.Read; only these two vendor ids get sensor data.
        /// </summary>
        private static string SensorName(int vendor)
        {
            if (vendor == 0x10DE) return "NVIDIA";
            if (vendor == 0x1002) return "AMD Radeon";
            return "";
        }

        private static void Work(Job job)
        {
            var g = new Gpu();
            try
            {
                // The Gpu object is still disposed by the finally below, which is harmless because
                // it never opened anything.
                if (Fake) { FakeWork(job); return; }

                if (LoadLibrary("d3d11.dll") == IntPtr.Zero)
                    throw new Fail(L.T("Esse Windows não tem Direct3D 11."));
                if (LoadLibrary("d3dcompiler_47.dll") == IntPtr.Zero)
                    throw new Fail(L.T("Falta o compilador de shaders do Windows (d3dcompiler_47.dll)."));
                if (!g.Open())
                    throw new Fail(g.Why ?? L.T("Não achei placa de vídeo com Direct3D 11."));

                // Stored before Prepare so a later failure still reports which adapter was used.
                job.Result.Adapter = g.Name;
                job.Result.VendorId = g.Vendor;
                g.Prepare();
                job.Progress = 2;

                // Calibra: aumenta as iterações até um disparo levar perto de 30 ms.
                uint iters = 8;
                // This first timing is discarded; it only absorbs the cost of the first dispatch.
                g.TimeOne(iters, job);
                for (int i = 0; i < 14 && !job.Abort; i++)
                {
                    double ms = g.TimeOne(iters, job);
                    // Stops once a dispatch takes at least 19.8 ms (two thirds of 30 ms) or iters
                    // reaches the 4194304 cap, and the loop ends after 14 rounds anyway.
                    if (ms >= CalibMs * 0.66 || iters >= 4 * 1024 * 1024) break;
                    // Under 0.5 ms the time is too small to scale from, so it grows eightfold;
                    // otherwise growth aims at 30 ms, capped at 8×.
                    double scale = ms < 0.5 ? 8.0 : Math.Min(8.0, CalibMs / ms);
                    // At least doubles each round. Example: iters 8 at 0.2 ms becomes 64; iters
                    // 4096 at 5 ms gets scale 6 and becomes 24576.
                    iters = (uint)Math.Min(4 * 1024 * 1024, Math.Max(iters * 2, Math.Round(iters * scale)));
                }
                job.Progress = 5;

                job.Phase = 1;
                var sw = Stopwatch.StartNew();
                // Warm-up keeps the queue full for 1.5 s so clocks ramp before timing; progress
                // moves from 5 to 12.
                while (sw.ElapsedMilliseconds < WarmMs && !job.Abort) { g.Pump(iters, job); job.Progress = 5 + (int)(7 * sw.ElapsedMilliseconds / WarmMs); }
                // Draining here means the measurement window starts with an empty queue and times
                // only its own dispatches.
                g.Drain(job);

                job.Phase = 2;
                long ticks = 0;
                // Progress runs from 12 to 97 here; the final drain is inside the timed span, so
                // the wall time counts all completed ticks.
                var window = Stopwatch.StartNew();
                while (window.ElapsedMilliseconds < MeasureMs && !job.Abort)
                {
                    g.Pump(iters, job);
                    ticks++;
                    job.Progress = 12 + (int)Math.Min(85, 85.0 * window.ElapsedMilliseconds / MeasureMs);
                }
                g.Drain(job);
                double wall = window.Elapsed.TotalSeconds;
                // An aborted run stores no score; Run already holds the error message.
                if (job.Abort) return;

                // Example: ticks 2000, iters 100, Threads 1048576, FlopsPerIter 256 gives 5.37e13
                // FLOPs; over 13 s that is about 4129.8 GFLOPS and a score of round(4129.8 / 5540
                // × 10000) = 7455.
                double flops = (double)ticks * iters * Threads * FlopsPerIter;
                double gf = flops / wall / 1e9;
                job.Result.Gflops = Math.Round(gf, 1);
                job.Result.Iters = (int)iters;
                job.Result.Score = (int)Math.Round(gf / ReferenceGflops * 10000);

                job.Phase = 3;
                byte[] got = g.RunCheck(job);
                job.Result.CheckHex = Hex(got);
                // A mismatch is recorded in the result but does not turn the run into an error.
                job.Result.CheckMatchesCpu = Same(got, CpuCheck());
                job.Progress = 100;
                job.Phase = 4;
            }
            catch (Fail fail) { if (job.Error == null) job.Error = fail.Message; }
            catch (Exception ex) { if (job.Error == null) job.Error = L.T("O driver de vídeo falhou no teste.") + " " + ex.Message; }
            finally { try { g.Dispose(); } catch {} job.Done = true; }
        }

        /// <summary>
        /// Runs about 1.5 s (31 steps of 50 ms) and honours Abort the same way as real work; it
        /// never enters phases 1 or 2, so Run takes no sensor readings.
        /// </summary>
        private static void FakeWork(Job job)
        {
            job.Result.Adapter = "AMD Radeon RX 7600 (simulada)";
            for (int i = 0; i <= 30 && !job.Abort; i++) { job.Progress = i * 100 / 30; Thread.Sleep(50); }
            if (job.Abort) return;
            job.Result.Score = 10000; job.Result.Gflops = ReferenceGflops;
            job.Result.CheckHex = Hex(CpuCheck()); job.Result.CheckMatchesCpu = true;
            job.Result.MaxMhz = 2465; job.Result.AvgMhz = 2434; job.Result.TempC = 61; job.Result.HotspotC = 89; job.Result.PowerW = 96.7;
            job.Result.Iters = 512;
            job.Phase = 4;
        }

        // --- a conta, do jeito que a placa faz dentro do shader ---

        // Tem que espelhar o HLSL ponto por ponto: mesma mistura, mesma ordem,
        // tudo em decimal de 32 bits.
        private static float Lane(uint h, uint k)
        {
            // Same hash as lane() in the HLSL; uint arithmetic wraps the same way in C# unchecked
            // context and in the shader.
            uint v = h + k * 0x9E3779B9u;
            v ^= v >> 15; v *= 0x2C1B3C6Du; v ^= v >> 12;
            // Result lies in [0, 54999/65536], about 0 to 0.839; 1/65536 equals the shader's
            // 0.0000152587890625. Example: v % 55000 = 32768 gives 0.5.
            return (v % 55000u) * (1.0f / 65536.0f);
        }

        /// <summary>
        /// Rebuilds the 16384 bytes the check dispatch writes for threads 0 to 4095.
        /// </summary>
        private static byte[] CpuCheck()
        {
            var ans = new byte[CheckThreads * 4];
            var x = new float[16];
            for (uint t = 0; t < CheckThreads; t++)
            {
                // 0x9E3779B1 is the shader's 2654435761, so each t here matches id.x there.
                uint h = t * 0x9E3779B1u + CheckSeed;
                // Lane k 0 to 15 corresponds to x0.x through x3.w in the shader.
                for (uint k = 0; k < 16; k++) x[k] = Lane(h, k);
                // 256 steps, equal to CheckIters × 8 in the shader. Starting below 1, every value
                // stays in [0, 0.85]: 0.5 gives abs(0.85 − 0.85) = 0, 0 gives 0.85.
                for (int i = 0; i < FlopsPerIter; i++)
                    for (int k = 0; k < 16; k++)
                    {
                        // The float casts force rounding to 32 bits after the multiply and after
                        // the subtract, matching the precise float math in the shader.
                        float p = (float)(x[k] * KA);
                        x[k] = Math.Abs((float)(p - KB));
                    }
                uint v = 0;
                // XOR of all 16 lane bit patterns equals the shader's XOR of four uint4 values
                // followed by XOR of their components.
                for (int k = 0; k < 16; k++) v ^= BitConverter.ToUInt32(BitConverter.GetBytes(x[k]), 0);
                // Written low byte first, the same layout the raw uint buffer has when
                // Marshal.Copy reads it back.
                ans[t * 4] = (byte)v; ans[t * 4 + 1] = (byte)(v >> 8); ans[t * 4 + 2] = (byte)(v >> 16); ans[t * 4 + 3] = (byte)(v >> 24);
            }
            return ans;
        }

        private static bool Same(byte[] a, byte[] b)
        {
            // A null array or a length mismatch counts as different.
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        /// <summary>
        /// Returns the SHA-256 of the data as 64 lowercase hex characters, a short fingerprint of
        /// the 16384 check bytes.
        /// </summary>
        private static string Hex(byte[] data)
        {
            byte[] h;
            using (var sha = SHA256.Create()) h = sha.ComputeHash(data);
            var sb = new StringBuilder(64);
            foreach (byte b in h) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        // --- Gpu: o Direct3D 11 chamado direto pela vtable COM de cada interface.
        //            Cada método tem um endereço na vtable; eu leio esse endereço e chamo.
        //            As posições saem do d3d11.h da Microsoft. ---

        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate uint ReleaseFn(IntPtr self);
        /// <summary>
        /// ID3DBlob methods: slot 3 gives the data pointer and slot 4 its size.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate nint BlobPtrFn(nint self);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate nuint BlobSizeFn(nint self);

        /// <summary>
        /// Mirrors DXGI_ADAPTER_DESC1: a 128-character description, sizes as pointer-sized unsigned
        /// values, and the LUID split into low and high parts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct AdapterDesc1
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Description;
            public uint VendorId, DeviceId, SubSysId, Revision;
            public nuint DedicatedVideoMemory, DedicatedSystemMemory, SharedSystemMemory;
            public uint LuidLow; public int LuidHigh; public uint Flags;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int EnumAdapters1Fn(IntPtr self, uint index, out IntPtr adapter);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int GetDesc1Fn(IntPtr self, out AdapterDesc1 desc);

        /// <summary>
        /// Field order follows D3D11_BUFFER_DESC; Stride is needed only for the structured buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct BufferDesc
        {
            public uint ByteWidth, Usage, BindFlags, CpuAccess, Misc, Stride;
        }
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CreateBufferFn(IntPtr self, ref BufferDesc desc, IntPtr init, out IntPtr buffer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CreateComputeShaderFn(IntPtr self, IntPtr code, nuint size, IntPtr linkage, out IntPtr shader);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CreateUavFn(IntPtr self, IntPtr resource, ref UavDesc desc, out IntPtr view);
        /// <summary>
        /// Format and dimension followed by the buffer range (first element, element count) and
        /// flags.
        /// </summary>
        private struct UavDesc { public uint Format, Dimension, First, Count, Flags; }
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int CreateQueryFn(IntPtr self, ref QueryDesc desc, out IntPtr query);
        private struct QueryDesc { public uint Query, Misc; }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DeviceRemovedFn(IntPtr self);

        /// <summary>
        /// Each delegate takes the COM object pointer first, as vtable calls need.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void SetShaderFn(IntPtr ctx, IntPtr shader, IntPtr instances, uint count);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void SetUavsFn(IntPtr ctx, uint start, uint count, ref IntPtr uav, IntPtr counts);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void SetCBuffersFn(IntPtr ctx, uint start, uint count, ref IntPtr buffer);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void DispatchFn(IntPtr ctx, uint x, uint y, uint z);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void EndFn(IntPtr ctx, IntPtr query);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int GetDataFn(IntPtr ctx, IntPtr query, IntPtr data, uint size, uint flags);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void UpdateSubresourceFn(IntPtr ctx, IntPtr res, uint sub, IntPtr box, IntPtr data, uint rowPitch, uint depthPitch);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int MapFn(IntPtr ctx, IntPtr res, uint sub, int type, uint flags, out Mapped mapped);
        [StructLayout(LayoutKind.Sequential)]
        private struct Mapped { public IntPtr Data; public uint RowPitch, DepthPitch; }
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void UnmapFn(IntPtr ctx, IntPtr res, uint sub);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void VoidFn(IntPtr ctx);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] private static extern IntPtr LoadLibrary(string name);
        [DllImport("dxgi.dll")] private static extern int CreateDXGIFactory1(ref Guid riid, out IntPtr factory);
        [DllImport("d3d11.dll")]
        private static extern int D3D11CreateDevice(IntPtr adapter, int driverType, IntPtr software, uint flags, int[] levels, uint numLevels, uint sdkVersion, out IntPtr device, out int level, out IntPtr context);
        [DllImport("d3dcompiler_47.dll", CharSet = CharSet.Ansi)]
        private static extern int D3DCompile(byte[] src, nuint size, string name, IntPtr defines, IntPtr include, string entry, string target, uint flags1, uint flags2, out IntPtr code, out IntPtr errors);

        /// <summary>
        /// Carries a message meant for the user; Work shows it as it is, while other exceptions get
        /// the driver failure prefix.
        /// </summary>
        private sealed class Fail : Exception { public Fail(string m) : base(m) {} }

        /// <summary>
        /// Owns every Direct3D object of a run. Open must succeed before Prepare, Prepare must run
        /// before any dispatch, and Dispose releases whatever was created, even after a partial
        /// failure.
        /// </summary>
        private sealed class Gpu : IDisposable
        {
            public string Name = "";
            public string Why;
            public int Vendor;

            private IntPtr factory, adapter, device, ctx;
            private IntPtr shader, buffer, staging, view, cbuffer, cbData;
            /// <summary>
            /// Ring of event queries: head is the next slot to use and inFlight counts dispatches
            /// not yet confirmed, never more than 4.
            /// </summary>
            private readonly IntPtr[] queries = new IntPtr[4];
            private int head;
            private int inFlight;

            // Os métodos usados a cada disparo ficam guardados pra não ler a vtable toda vez.
            private SetShaderFn setShader;
            private SetUavsFn setUavs;
            private SetCBuffersFn setCb;
            private DispatchFn dispatch;
            private EndFn end;
            private GetDataFn getData;
            private UpdateSubresourceFn update;
            private MapFn map;
            private UnmapFn unmap;
            private DeviceRemovedFn removed;

            /// <summary>
            /// Starting at uint.MaxValue forces the first Params call to write the constant buffer,
            /// which is created without initial data.
            /// </summary>
            private uint lastIters = uint.MaxValue, lastSeed;

            public bool Open()
            {
                Guid iid = new Guid("770aae78-f26f-4dba-a829-253c83d1b387"); // IDXGIFactory1
                if (CreateDXGIFactory1(ref iid, out factory) < 0 || factory == IntPtr.Zero) { Why = L.T("Não achei placa de vídeo com Direct3D 11."); return false; }

                // Asks for at most 16 adapters and stops at the first failed or empty index.
                var enumAdapters1 = Slot<EnumAdapters1Fn>(factory, 12);
                ulong best = 0;
                for (uint i = 0; i < 16; i++)
                {
                    IntPtr a;
                    if (enumAdapters1(factory, i, out a) < 0 || a == IntPtr.Zero) break;
                    bool keep = false;
                    var getDesc = Slot<GetDesc1Fn>(a, 10);
                    AdapterDesc1 d;
                    // Skips adapters with the software flag (bit 2) or vendor 0x1414.
                    if (getDesc(a, out d) >= 0 && (d.Flags & 2) == 0 && d.VendorId != 0x1414 /* Microsoft Basic */) // DXGI_ADAPTER_FLAG_SOFTWARE
                    {
                        ulong mem = ((UIntPtr)d.DedicatedVideoMemory).ToUInt64();
                        // The first usable adapter is always taken; a later one replaces it only
                        // with strictly more dedicated memory, so on a tie the earlier one stays.
                        if (adapter == IntPtr.Zero || mem > best)
                        {
                            Release(ref adapter);
                            adapter = a;
                            best = mem;
                            keep = true;
                            Name = (d.Description ?? "").Trim();
                            Vendor = (int)d.VendorId;
                        }
                    }
                    // Every adapter not kept is released right away; the kept one is released by
                    // Dispose or when a better one replaces it.
                    if (!keep) Release(ref a);
                }
                if (adapter == IntPtr.Zero) { Why = L.T("Não achei placa de vídeo com Direct3D 11."); return false; }

                int level;
                // Driver type 0 is used because an explicit adapter is passed. Levels 0xB100 and
                // 0xB000 are 11_1 and 11_0.
                int hr = D3D11CreateDevice(adapter, 0 /*UNKNOWN*/, IntPtr.Zero, 0, new[] { 0xB100, 0xB000 }, 2, 7 /*SDK*/, out device, out level, out ctx);
                // Retries with 11_0 alone so a runtime that rejects the 11_1 entry can still
                // create a device.
                if (hr < 0) hr = D3D11CreateDevice(adapter, 0, IntPtr.Zero, 0, new[] { 0xB000 }, 1, 7, out device, out level, out ctx);
                if (hr < 0 || device == IntPtr.Zero || ctx == IntPtr.Zero) { Why = L.T("Essa placa de vídeo não roda Direct3D 11."); return false; }
                return true;
            }

            public void Prepare()
            {
                byte[] src = Encoding.ASCII.GetBytes(Hlsl);
                IntPtr code, errors;
                int hr = D3DCompile(src, (UIntPtr)src.Length, "folga", IntPtr.Zero, IntPtr.Zero, "main", "cs_5_0", 0x8000 | 0x2000, 0, out code, out errors);
                if (hr < 0 || code == IntPtr.Zero)
                {
                    string err = "";
                    if (errors != IntPtr.Zero)
                    {
                        // On compile failure the error blob text is added to the message shown to
                        // the user.
                        err = Marshal.PtrToStringAnsi(Slot<BlobPtrFn>(errors, 3)(errors)) ?? "";
                        Release(ref errors);
                    }
                    throw new Fail(L.T("O compilador de shaders do Windows falhou.") + (err.Length > 0 ? " " + err.Trim() : ""));
                }
                Release(ref errors);
                try
                {
                    // The bytecode blob is used only to create the shader and is released in the
                    // finally whether or not creation succeeds.
                    IntPtr bytes = Slot<BlobPtrFn>(code, 3)(code);
                    nuint size = Slot<BlobSizeFn>(code, 4)(code);
                    Check(Slot<CreateComputeShaderFn>(device, 18)(device, bytes, size, IntPtr.Zero, out shader));
                }
                finally { Release(ref code); }

                var createBuffer = Slot<CreateBufferFn>(device, 3);
                // 1048576 pistas × 4 bytes, buffer estruturado
                var desc = new BufferDesc { ByteWidth = 1048576u * 4, Usage = 0, BindFlags = 128 /*UAV*/, Misc = 64 /*buffer estruturado*/, Stride = 4 };
                // One 4-byte uint per thread of a full dispatch; the shader writes o[id.x].
                Check(createBuffer(device, ref desc, IntPtr.Zero, out buffer));
                // Staging buffer the CPU can read, sized for the 4096 check results only.
                var st = new BufferDesc { ByteWidth = 4096u * 4, Usage = 3 /*STAGING*/, CpuAccess = 0x20000 /*READ*/ };
                Check(createBuffer(device, ref st, IntPtr.Zero, out staging));
                // 16 bytes, matching the four 4-byte fields of cbuffer P.
                var cb = new BufferDesc { ByteWidth = 16, Usage = 0, BindFlags = 4 /*CONST_BUFFER*/ };
                Check(createBuffer(device, ref cb, IntPtr.Zero, out cbuffer));

                var uav = new UavDesc { Format = 0 /*UNKNOWN é buffer estruturado*/, Dimension = 1 /*BUFFER*/, First = 0, Count = 1048576 };
                Check(Slot<CreateUavFn>(device, 8)(device, buffer, ref uav, out view));

                var qdesc = new QueryDesc { Query = 0 /*EVENT*/ };
                var createQuery = Slot<CreateQueryFn>(device, 24);
                // Creates the four event queries used by the ring, TimeOne and RunCheck.
                for (int i = 0; i < queries.Length; i++) Check(createQuery(device, ref qdesc, out queries[i]));

                // These delegates are cached once here; every dispatch after this depends on them.
                removed = Slot<DeviceRemovedFn>(device, 39);
                setShader = Slot<SetShaderFn>(ctx, 69);
                setUavs = Slot<SetUavsFn>(ctx, 68);
                setCb = Slot<SetCBuffersFn>(ctx, 71);
                dispatch = Slot<DispatchFn>(ctx, 41);
                end = Slot<EndFn>(ctx, 28);
                getData = Slot<GetDataFn>(ctx, 29);
                map = Slot<MapFn>(ctx, 14);
                unmap = Slot<UnmapFn>(ctx, 15);
                update = Slot<UpdateSubresourceFn>(ctx, 48);

                cbData = Marshal.AllocHGlobal(16);
                // Shader, UAV and constant buffer are bound once and never rebound, so every later
                // dispatch, including the check, reuses this state.
                setShader(ctx, shader, IntPtr.Zero, 0);
                IntPtr u = view;
                setUavs(ctx, 0, 1, ref u, IntPtr.Zero);
                IntPtr c = cbuffer;
                setCb(ctx, 0, 1, ref c);
            }

            private static void Check(int hr) { if (hr < 0) throw new Fail(L.T("O driver de vídeo recusou o teste.") + " 0x" + hr.ToString("X8")); }

            // Atualiza os parâmetros por *UpdateSubresource*, que entra na fila de comandos
            // em ordem com os disparos seguintes.
            private void Params(uint iters, uint seed)
            {
                // Skips the upload when nothing changed; the measurement loops call it every time
                // with the same values.
                if (iters == lastIters && seed == lastSeed) return;
                Marshal.WriteInt32(cbData, 0, (int)iters);
                Marshal.WriteInt32(cbData, 4, (int)seed);
                // KA and KB are stored as their raw float bits, since the shader reads them as
                // float.
                Marshal.WriteInt32(cbData, 8, BitConverter.ToInt32(BitConverter.GetBytes(KA), 0));
                Marshal.WriteInt32(cbData, 12, BitConverter.ToInt32(BitConverter.GetBytes(KB), 0));
                update(ctx, cbuffer, 0, IntPtr.Zero, cbData, 0, 0);
                lastIters = iters; lastSeed = seed;
            }

            // GetData devolve 1 enquanto o marcador não chegou e 0 quando chegou; sem a flag
            // DONOTFLUSH ele manda a fila pra placa antes de responder.
            private void Wait(IntPtr query, Job job, bool spin = false)
            {
                // Each wait is limited to 5 s, separate from the 30 s limit in Run.
                var sw = Stopwatch.StartNew();
                for (;;)
                {
                    int hr = getData(ctx, query, IntPtr.Zero, 0, 0);
                    if (hr == 0) return;
                    // A negative result or a removed device ends the run as a driver failure.
                    if (hr < 0 || removed(device) != 0) throw new Fail(L.T("O driver de vídeo falhou no teste."));
                    // Abort from Run ends the worker here, carrying the message Run stored.
                    if (job.Abort) throw new Fail(job.Error ?? L.T("Teste cancelado."));
                    if (sw.ElapsedMilliseconds > 5000) throw new Fail(L.T("A placa de vídeo demorou demais pra responder."));
                    // Spin mode yields instead of sleeping so TimeOne's measurement is not padded
                    // by sleep granularity.
                    if (spin) Thread.Yield(); else Thread.Sleep(1);
                }
            }

            /// <summary>Um disparo só, medido do *Dispatch* até o marcador (query de evento) voltar pronto.</summary>
            public double TimeOne(uint iters, Job job)
            {
                // Uses queries[0] directly; it runs only during calibration, before Pump has put
                // anything in the ring.
                Params(iters, 1);
                var sw = Stopwatch.StartNew();
                dispatch(ctx, Groups, 1, 1);
                end(ctx, queries[0]);
                Wait(queries[0], job, spin: true);
                return sw.Elapsed.TotalMilliseconds;
            }

            /// <summary>Mantém até 4 disparos na fila; com a fila cheia, espera o mais velho antes de mandar outro.</summary>
            public void Pump(uint iters, Job job)
            {
                // Seed 1 is used for all timed dispatches; only the check uses CheckSeed.
                Params(iters, 1);
                if (inFlight == queries.Length)
                {
                    // The oldest pending slot is (head − inFlight) mod 4; adding 8 keeps the value
                    // positive. With a full ring it is head itself, so it must finish before
                    // queries[head] is reused below. Example: head 1, inFlight 4 gives (1 − 4 + 8)
                    // % 4 = 1.
                    Wait(queries[(head - inFlight + queries.Length * 2) % queries.Length], job);
                    inFlight--;
                }
                dispatch(ctx, Groups, 1, 1);
                end(ctx, queries[head]);
                head = (head + 1) % queries.Length;
                inFlight++;
            }

            /// <summary>
            /// Waits for pending dispatches oldest first until the ring is empty.
            /// </summary>
            public void Drain(Job job)
            {
                while (inFlight > 0)
                {
                    Wait(queries[(head - inFlight + queries.Length * 2) % queries.Length], job);
                    inFlight--;
                }
            }

            /// <summary>Roda a conta de conferência -32 iterações em 4096 pistas- e devolve os 16384 bytes do resultado.</summary>
            public byte[] RunCheck(Job job)
            {
                // The ring must be empty before queries[0] is reused below.
                Drain(job);
                Params(CheckIters, CheckSeed);
                // 4096 / 64 = 64 groups, so only the first 4096 elements of the output buffer are
                // rewritten with 32 iterations and CheckSeed.
                dispatch(ctx, CheckThreads / 64, 1, 1);
                // The copy is queued after the dispatch, and the event after the copy, so a
                // finished wait means the staging buffer holds the check results.
                CopyFirst();
                end(ctx, queries[0]);
                Wait(queries[0], job);

                Mapped m;
                // Map type 1 is read; unmap runs even if the copy throws.
                int hr = map(ctx, staging, 0, 1 /*READ*/, 0, out m);
                if (hr < 0 || m.Data == IntPtr.Zero) throw new Fail(L.T("Não deu pra ler o resultado da placa de vídeo."));
                var ans = new byte[CheckThreads * 4];
                try { Marshal.Copy(m.Data, ans, 0, ans.Length); }
                finally { unmap(ctx, staging, 0); }
                return ans;
            }

            /// <summary>
            /// Region in bytes for a buffer: Left to Right is the byte range, with the other axes
            /// spanning 0 to 1.
            /// </summary>
            private struct Box { public uint Left, Top, Front, Right, Bottom, Back; }
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate void CopyRegionFn(IntPtr ctx, IntPtr dst, uint dstSub, uint x, uint y, uint z, IntPtr src, uint srcSub, ref Box box);

            private void CopyFirst()
            {
                var box = new Box { Left = 0, Right = CheckThreads * 4, Top = 0, Bottom = 1, Front = 0, Back = 1 };
                // Copies the first 16384 bytes of the output buffer into the staging buffer.
                Slot<CopyRegionFn>(ctx, 46)(ctx, staging, 0, 0, 0, 0, buffer, 0, ref box);
            }

            public void Dispose()
            {
                // Calls the no-argument context method at slot 110 before anything is released.
                if (ctx != IntPtr.Zero) { try { Slot<VoidFn>(ctx, 110)(ctx); } catch {} }
                for (int i = 0; i < queries.Length; i++) Release(ref queries[i]);
                // Views and resources are released before the context, device, adapter and
                // factory; Release skips null pointers, so a partly built Gpu can be disposed
                // safely.
                Release(ref view); Release(ref cbuffer); Release(ref staging); Release(ref buffer); Release(ref shader);
                Release(ref ctx); Release(ref device); Release(ref adapter); Release(ref factory);
                if (cbData != IntPtr.Zero) { Marshal.FreeHGlobal(cbData); cbData = IntPtr.Zero; }
            }
        }

        /// <summary>
        /// The first pointer-sized field of a COM object points to its vtable; the function pointer
        /// sits at slot × pointer size. A new delegate is created on every call.
        /// </summary>
        private static T Slot<T>(IntPtr obj, int slot) where T : class
        {
            IntPtr vtbl = Marshal.ReadIntPtr(obj);
            IntPtr fn = Marshal.ReadIntPtr(vtbl, slot * IntPtr.Size);
            return Marshal.GetDelegateForFunctionPointer(fn, typeof(T)) as T;
        }

        private static void Release(ref IntPtr p)
        {
            if (p == IntPtr.Zero) return;
            // Slot 2 of every COM interface is IUnknown Release; the pointer is zeroed so
            // releasing it again does nothing.
            try { Slot<ReleaseFn>(p, 2)(p); } catch {}
            p = IntPtr.Zero;
        }
    }
}
