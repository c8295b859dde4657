namespace Folga {
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    sealed class BenchResult {
        public DateTime At;
        public int Total;
        public int Cpu1, CpuN, Ram, Disk;
        public int Cores, Threads, RamGb;
        /// <summary>
        /// 0 means the speed is unknown.
        /// </summary>
        public int RamMhz = 0;          // velocidade nominal da RAM, MHz
        public int CpuMaxMhz = 0;       // clock máximo oficial da CPU, MHz
        /// <summary>
        /// -1 means the GPU value was not measured.
        /// </summary>
        public int Gpu = -1, GpuMaxMhz = -1, GpuAvgMhz = -1;
        public string Cpu = "", GpuName = "", GpuVendor = "", Os = "";
        // TEMPERATURAS do medidor nativo: °C máximo visto durante o teste, -1 se falhou.
        public double CpuTempC = -1;     // CPU package
        public double GpuTempC = -1;     // GPU, edge
        public double GpuHotspotC = -1;  // GPU junction
        public double GpuPowerW = -1;    // potência da GPU, W
        public double Cpu1Rate;
        public double CpuNRate;
        public double RamRead;
        public double RamWrite;
        public double RamCopy;
        public double DiskRead;
        public double DiskWrite;
        public string GpuError;
        /// <summary>
        /// starts empty so it is never null.
        /// </summary>
        public string Check = "";
        public string Error;
        public long DurationMs;
        /// <summary>
        /// created empty so callers can add to it without a null check.
        /// </summary>
        public List<KeyValuePair<DateTime, int>> History = new List<KeyValuePair<DateTime, int>>();
    }
}
