/*
 * Plain data holders for a hardware inventory: HwInfo collects CPU, RAM, GPU, board, OS, battery
 * and disk descriptions, with one DiskInfo per entry in Disks. Neither class has behaviour; string
 * fields start empty rather than null, and several numeric fields use 0 or -1 for unknown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO.Pipes;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.PropertyGridInternal;
using Microsoft.Win32;

namespace Folga {
    internal sealed class HwInfo {
        public readonly List<DiskInfo> Disks = new List<DiskInfo>();

        public int Cores;
        public int Threads;
        public int MaxMhz;
        public bool Laptop;
        public long Vram; // total VRAM bytes, 0 unknown
        public long RamTotal;
        public bool HasSsd;
        public bool HasHdd;
        public int RamSlots;
        public int RamSticks;
        public int RamMhz; // configured speed
        public long RamStick; // bytes per stick
        public string Cpu = "", CpuShort = "", CpuDetail = "";
        public string RamTitle = "", RamDetail = "";
        public string Gpu = "", GpuShort = "", GpuDetail = "";
        public string GpuDriverRaw = "";
        public string GpuVendor = "";
        /// <summary>
        /// Stays DateTime.MinValue unless a driver date is assigned.
        /// </summary>
        public DateTime GpuDriverDate = DateTime.MinValue;
        public string Board = "", Bios = "";
        public string Os = "", OsDetail = "";
        /// <summary>
        /// Defaults to the moment this object is constructed.
        /// </summary>
        public DateTime Boot = DateTime.Now;

        public string Socket = "";
        public string Cache = "";
        public string Display = "";
        public string Features = "";
        public string Pcie = "";
        public string Battery = "";
        public int BatteryHealth = -1; // % of design capacity, -1 unknown
        public string RamKind = "";
        public readonly List<string[]> Sticks = new List<string[]>();
    }

    internal sealed class DiskInfo {
        public string Name;
        public string Detail;
        /// <summary>
        /// Temperature starts at -1 and Healthy at true until something sets them.
        /// </summary>
        public int Temperature = -1;
        public bool Healthy = true;
    }
}
