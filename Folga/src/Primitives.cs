/*
 * Plain data holders for CPU power state: CpuSettings holds Boost, Epp, Min and Max as Ac/Dc pairs
 * plus the scheme, CpuSample one reading, and CpuRecord pairs a CpuProfile with its settings and
 * labels.
 */
using System.Drawing.Drawing2D;
using System.Management;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga {
    internal sealed class CpuSettings {
        public bool Ok, Autonomous;
        public uint BoostAc, BoostDc, EppAc, EppDc, MinAc, MinDc, MaxAc, MaxDc;
        public string Scheme = "", SchemeName = "";
        /// <summary>
        /// Compares only the eight numeric values; Ok, Autonomous and the scheme fields are
        /// ignored, and null gives false.
        /// </summary>
        public bool SameAs(CpuSettings o) { return o != null && BoostAc == o.BoostAc && BoostDc == o.BoostDc
            && EppAc == o.EppAc && EppDc == o.EppDc && MinAc == o.MinAc && MinDc == o.MinDc && MaxAc == o.MaxAc && MaxDc == o.MaxDc; }
        /// <summary>
        /// Field-by-field clone; the strings are shared, which is harmless since they are
        /// immutable.
        /// </summary>
        public CpuSettings Copy() { return (CpuSettings)MemberwiseClone(); }
    }
    internal sealed class CpuSample {
        /// <summary>
        /// Limit starts at 100 until set.
        /// </summary>
        public bool Ok; public float Mhz, Perf, Load, Limit = 100;
    }
    internal sealed class CpuRecord {
        public CpuProfile Profile; public CpuSettings Values;
        public string Scheme = "", SchemeName = "", Duplicate = "", State = "", SessionFrom = "";
    }
}
