/*
 * Plain data holders with no logic: DetailInfo carries cache sizes, channel count and firmware,
 * TPM and graphics-card strings plus one StickInfo per memory module. Strings start empty, so
 * readers test Length instead of null.
 */
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;

namespace Folga {
    // Dados so de leitura que o Windows guarda: cache do processador, memoria,
    // placa de video, placa-mae e firmware.
    internal sealed class DetailInfo {
        public long L1, L2, L3;
        public int Channels;
        public string CpuIdentifier = "";
        public string Microcode = "";
        public string GpuMaker = "";
        public string GpuIds = "";
        public string GpuBios = "";
        public readonly List<StickInfo> Sticks = new List<StickInfo>();
        public string BoardVersion = "";
        public string BiosVendor = "";
        public string BiosDate = "";
        public string Firmware = "";
        public string SecureBoot = "";
        public string Tpm = "";
    }

    internal sealed class StickInfo {
        public long Capacity;
        /// <summary>
        /// DetailsPage compares these two values and flags a stick whose running speed is more than
        /// 50 MHz under its rating.
        /// </summary>
        public int RatedMhz;
        public int RunningMhz;
        public int MilliVolts;
        public string Where = "";
        public string Maker = "";
        public string Kind = "";
    }
}
