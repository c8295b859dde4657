/*
 * Holds a GPU benchmark outcome in public fields: score, error, check value, timing, and clock,
 * temperature and power readings.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Folga {
    internal sealed class BenchGpuResult {
        public int Score;
        public string Error;
        public string CheckHex;
        public int VendorId;
        public double Gflops;
        public bool CheckMatchesCpu;
        public int DurationMs;
        public int Iters;
        /// <summary>
        /// Clock, temperature and power fields start at -1 and keep it unless a caller assigns
        /// them.
        /// </summary>
        public int MaxMhz = -1;
        public int AvgMhz = -1;
        public double TempC = -1.0;
        public double HotspotC = -1.0;
        public double PowerW = -1.0;
        public string Adapter = "";
    }
}
