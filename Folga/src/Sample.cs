/*
 * Holds one snapshot of CPU, GPU and RAM usage figures, plus byte counts for used VRAM and RAM.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Management;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga {
    internal sealed class Sample {
        public float Cpu;
        public float CpuGhz;
        public float Gpu;
        public float Ram;
        public long VramUsed;
        public long RamUsed;
        public long RamTotal;
    }
}
