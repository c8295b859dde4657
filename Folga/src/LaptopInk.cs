/*
 * Declares shared types: named integer index constants, a three-value CPU profile, and the
 * contract a GPU backend implements to read, apply, reset and sense.
 */
namespace Folga
{
    static class AdlIndex
    {
        public const int GfxClock = 1, MemClock = 2, Edge = 8, MemTemp = 9, FanRpm = 14, FanPercent = 15, Activity = 19, GfxVoltage = 21, AsicPower = 23, Hotspot = 27, BoardPower = 52;
    }

    enum CpuProfile { None, Game, Quiet }

    interface IGpuBackend
    {
        string Vendor { get; }
        GpuState Read();
        string Apply(GpuSettings s);
        string ResetFactory();
        GpuReading Sensors(string gpu);
    }
}
