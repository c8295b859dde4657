/*
 * Holds one quick snapshot of the GPU sensors. Every field starts at -1, meaning not reported, so
 * the page shows only positive values and treats a fan at 0 RPM as stopped.
 */
namespace Folga {
    /// <summary>
    /// Leitura rápida dos sensores da GPU.
    /// </summary>
    sealed class GpuReading {
        public int Temp = -1;
        public int Hotspot = -1;
        public int MemTemp = -1;
        public int FanRpm = -1;
        public int FanPercent = -1;
        public int CoreMhz = -1;
        public int MemMhz = -1;
        public int PowerW = -1;
        public int Load = -1;
        public int MilliVolts = -1;
    }
}
