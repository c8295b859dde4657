using System.Collections.Generic;
using System.Diagnostics;

namespace Folga
{
    // O tempo de cada etapa ate a janela abrir, para ver onde vai a demora.
    static class Perf
    {
        public static bool On;
        static readonly Stopwatch watch = Stopwatch.StartNew();
        static long last;
        public static readonly List<string> Log = new List<string>();

        public static void Mark(string what)
        {
            // While this is off, the reference point also stays put.
            if (!On) return;
            long now = watch.ElapsedMilliseconds;
            // Each line holds the time since the previous mark or Reset, not since start.
            lock (Log) Log.Add((now - last).ToString().PadLeft(6) + " ms  " + what);
            last = now;
        }

        public static void Reset() { last = watch.ElapsedMilliseconds; }
    }
}
