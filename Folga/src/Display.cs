/*
 * Lists the screens attached to the desktop and changes a screen's refresh rate through the user32
 * display functions. All walks the adapters, reads each one's current mode, then walks every mode
 * the adapter reports and keeps the distinct rates at the current resolution. SetHz rereads the
 * current mode and writes it back with only the frequency field flagged. Both return an empty list
 * or false on failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Folga
{
    /// <summary>
    /// The screens attached to the desktop, their current mode and the refresh rates each one
    /// takes at that resolution.
    /// </summary>
    internal static class Display
    {
        /// <summary>
        /// Device is the adapter name that SetHz expects. Rates is sorted ascending and always
        /// contains Hz, and Max is its largest entry.
        /// </summary>
        internal sealed class Output
        {
            public string Device = "", Name = "";
            public int Width, Height, Hz, Max;
            public int[] Rates = new int[0];
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
            public int dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
            public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
            public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool EnumDisplayDevices(string device, int index, ref DISPLAY_DEVICE dd, int flags);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern bool EnumDisplaySettings(string device, int mode, ref DEVMODE dm);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int ChangeDisplaySettingsEx(string device, ref DEVMODE dm, IntPtr hwnd, int flags, IntPtr param);

        const int AttachedToDesktop = 1, CurrentSettings = -1, DmDisplayFrequency = 0x400000, CdsUpdateRegistry = 1;

        /// <summary>
        /// Each API call needs a struct whose size field is set, which is why the loops below build
        /// a fresh one at every step instead of reusing the filled one.
        /// </summary>
        static DEVMODE Mode() { return new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) }; }
        static DISPLAY_DEVICE Device() { return new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) }; }

        // Lista vazia quando o Windows não responde.
        public static List<Output> All()
        {
            var list = new List<Output>();
            try
            {
                DISPLAY_DEVICE dd = Device();
                // The index counts up until EnumDisplayDevices returns false, which ends the list.
                // Adapters not attached to the desktop, or without a readable current mode, are
                // skipped.
                for (int i = 0; EnumDisplayDevices(null, i, ref dd, 0); i++, dd = Device())
                {
                    if ((dd.StateFlags & AttachedToDesktop) == 0) continue;
                    DEVMODE now = Mode();
                    if (!EnumDisplaySettings(dd.DeviceName, CurrentSettings, ref now)) continue;
                    var o = new Output { Device = dd.DeviceName, Width = now.dmPelsWidth, Height = now.dmPelsHeight, Hz = now.dmDisplayFrequency };
                    // O nome do monitor é o do primeiro dispositivo dentro da saída.
                    DISPLAY_DEVICE mon = Device();
                    // Falls back to the adapter name when there is no first monitor entry or when
                    // its description is empty.
                    o.Name = EnumDisplayDevices(dd.DeviceName, 0, ref mon, 0) && !string.IsNullOrEmpty(mon.DeviceString) ? mon.DeviceString : dd.DeviceName;
                    var rates = new SortedSet<int> { o.Hz };
                    DEVMODE m = Mode();
                    // Keeps only modes with the current width and height and drops frequencies of
                    // 0 or 1. The SortedSet removes repeats from modes that differ only in other
                    // fields, so modes at 60, 60 and 144 on a 60 Hz screen give Rates {60, 144}.
                    for (int k = 0; EnumDisplaySettings(dd.DeviceName, k, ref m); k++, m = Mode())
                        if (m.dmPelsWidth == o.Width && m.dmPelsHeight == o.Height && m.dmDisplayFrequency > 1) rates.Add(m.dmDisplayFrequency);
                    o.Rates = rates.ToArray();
                    o.Max = rates.Max;
                    list.Add(o);
                }
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Returns true only when ChangeDisplaySettingsEx returns 0. The update flag also saves the
        /// new rate to the registry.
        /// </summary>
        public static bool SetHz(string device, int hz)
        {
            try
            {
                DEVMODE dm = Mode();
                if (!EnumDisplaySettings(device, CurrentSettings, ref dm)) return false;
                dm.dmDisplayFrequency = hz;
                // With only the frequency bit in dmFields, just that field is applied and the
                // resolution read above is left as it is.
                dm.dmFields = DmDisplayFrequency;
                return ChangeDisplaySettingsEx(device, ref dm, IntPtr.Zero, CdsUpdateRegistry, IntPtr.Zero) == 0;
            }
            catch { return false; }
        }
    }
}
