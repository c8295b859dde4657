/*
 * Finds a display adapter by its device description through SetupAPI, then uses cfgmgr32 to walk
 * the device tree from that device up toward the PCIe root port, reading link properties at each
 * node. Walk keeps the narrowest current link along the path and, separately, the card's maximum
 * link taken from non-root nodes. Prop reads each value as a 4-byte integer and gives 0 when it is
 * unavailable. Describe formats the result, and PlatformGen flags boards and processors by name so
 * Describe can say the platform caps the link.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Folga
{
    // Geracao e largura do link PCIe da placa de video.
    internal static class PciLink
    {
        /// <summary>
        /// Property ids that Prop combines with PciProps; RootPort is the DeviceType value that
        /// ends the walk.
        /// </summary>
        const uint DeviceType = 1;
        const uint CurSpeed = 9;
        const uint CurWidth = 10;
        const uint MaxSpeed = 11;
        const uint MaxWidth = 12;
        const uint RootPort = 8;

        static readonly Guid DisplayClass = new Guid("4d36e968-e325-11ce-bfc1-08002be10318");
        static readonly Guid PciProps = new Guid("3ab22e31-8264-4b4e-9af5-a8d2d8e33e62");
        // copia gravavel, para passar por ref
        static Guid displayClass = DisplayClass;

        /// <summary>
        /// Gen and Width are the lowest current values seen on the path. CardGen and CardWidth are
        /// the lowest maximums from non-root nodes, or 0 when no such node reported them.
        /// </summary>
        public sealed class Link
        {
            public int Gen;
            public int Width;
            public int CardGen;
            public int CardWidth;
        }

        /// <summary>
        /// Both structs are passed to native calls, so their fields must keep the declared order.
        /// </summary>
        struct DEVPROPKEY
        {
            public Guid fmtid;
            public uint pid;
        }

        struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr parent, uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        static extern bool SetupDiEnumDeviceInfo(IntPtr devs, uint index, ref SP_DEVINFO_DATA data);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetupDiGetDeviceRegistryProperty(IntPtr devs, ref SP_DEVINFO_DATA data, uint property, out uint type, StringBuilder buffer, uint size, out uint needed);

        [DllImport("setupapi.dll")]
        static extern bool SetupDiDestroyDeviceInfoList(IntPtr devs);

        [DllImport("cfgmgr32.dll")]
        static extern int CM_Get_Parent(out uint parent, uint node, uint flags);

        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_DevNode_PropertyW")]
        static extern int CM_Get_DevNode_Property(uint node, ref DEVPROPKEY key, out uint type, byte[] buffer, ref uint size, uint flags);

        public static Link For(string gpuName)
        {
            // A handle of -1 means the device list could not be built.
            IntPtr devs = SetupDiGetClassDevs(ref displayClass, null, IntPtr.Zero, 2); // DIGCF_PRESENT
            if (devs == new IntPtr(-1)) return null;
            try
            {
                // cbSize must hold the struct size before SetupDiEnumDeviceInfo fills it. The loop
                // ends when enumeration returns false past the last device.
                var data = new SP_DEVINFO_DATA { cbSize = (uint)Marshal.SizeOf(typeof(SP_DEVINFO_DATA)) };
                for (uint i = 0; SetupDiEnumDeviceInfo(devs, i, ref data); i++)
                {
                    var name = new StringBuilder(512);
                    uint type, needed;
                    // The 512-char buffer is the 1024 bytes passed as its size. The first device
                    // whose description equals gpuName, ignoring case, is walked; a failed read
                    // just skips that device.
                    if (SetupDiGetDeviceRegistryProperty(devs, ref data, 0, out type, name, 1024, out needed) // SPDRP_DEVICEDESC
                        && string.Equals(name.ToString(), gpuName, StringComparison.OrdinalIgnoreCase))
                        return Walk(data.DevInst);
                }
            }
            finally
            {
                // Runs on every exit, including the return from inside the loop.
                SetupDiDestroyDeviceInfoList(devs);
            }
            return null;
        }

        // Sobe da placa ate a porta raiz e fica com o menor link do caminho.
        static Link Walk(uint node)
        {
            // Starts at int.MaxValue so the first reading wins each Math.Min.
            var link = new Link { Gen = int.MaxValue, Width = int.MaxValue, CardGen = int.MaxValue, CardWidth = int.MaxValue };
            bool found = false;
            // Climbs at most 8 levels, stopping earlier at the root port or when there is no
            // parent.
            for (int depth = 0; depth < 8; depth++)
            {
                int speed = Prop(node, CurSpeed);
                int width = Prop(node, CurWidth);
                int maxSpeed = Prop(node, MaxSpeed);
                int maxWidth = Prop(node, MaxWidth);
                bool root = Prop(node, DeviceType) == RootPort;
                // Nodes missing either current value are passed over, but the walk still climbs.
                // For example, a card at current 4 x16 with max 4 x16, a bridge at current 3 x16
                // with no max values, and a root port at 3 x16 give Gen 3, Width 16, CardGen 4 and
                // CardWidth 16.
                if (speed > 0 && width > 0)
                {
                    found = true;
                    link.Gen = Math.Min(link.Gen, speed);
                    link.Width = Math.Min(link.Width, width);
                    if (!root && maxSpeed > 0 && maxWidth > 0)
                    {
                        link.CardGen = Math.Min(link.CardGen, maxSpeed);
                        link.CardWidth = Math.Min(link.CardWidth, maxWidth);
                    }
                }
                uint parent;
                if (root || CM_Get_Parent(out parent, node, 0) != 0) break;
                node = parent;
            }
            // Returns null when no node on the path reported a current link.
            if (!found) return null;
            if (link.CardGen == int.MaxValue)
            {
                link.CardGen = 0;
                link.CardWidth = 0;
            }
            return link;
        }

        static int Prop(uint node, uint pid)
        {
            var key = new DEVPROPKEY { fmtid = PciProps, pid = pid };
            var buffer = new byte[4];
            uint type;
            uint size = 4;
            // A failed call, or fewer than 4 bytes, returns 0, which callers treat as unknown.
            if (CM_Get_DevNode_Property(node, ref key, out type, buffer, ref size, 0) != 0 || size < 4) return 0;
            return BitConverter.ToInt32(buffer, 0);
        }

        public static string Describe(Link l, int platformGen)
        {
            if (l == null) return "";
            // The card's maximum is used when known; otherwise the current link is used.
            int gen = l.CardGen > 0 ? l.CardGen : l.Gen;
            int width = l.CardWidth > 0 ? l.CardWidth : l.Width;
            // CardGen 4, width 16 and platformGen 3 give the capped sentence showing 3.0 and 4.0.
            // A platformGen of 0 means no known cap.
            if (platformGen > 0 && platformGen < gen)
                return L.F("PCIe {0} x{1} · a placa aceita {2} x{1}, a plataforma limita a {0}", Gen(platformGen), width, Gen(gen));
            return "PCIe " + Gen(gen) + " x" + width;
        }

        // Placas-mae e processadores que seguram o link em PCIe 3.0.
        public static int PlatformGen(string board, string cpu)
        {
            // Board names match as case-insensitive substrings. Processor models need whole-word,
            // case-sensitive matches, so 5500 matches Ryzen 5 5500 but not 5500GT, which has its
            // own entry. Any match returns 3, otherwise 0.
            var boards = new[] { "A520", "A320", "B450", "B350", "X470", "X370", "B365", "B360", "H310", "H370", "Z390", "Z370", "H410", "B460", "H470", "Z490" };
            foreach (var b in boards)
                if (board.IndexOf(b, StringComparison.OrdinalIgnoreCase) >= 0) return 3;

            var cpus = new[] { "5500", "5600G", "5700G", "5300G", "5600GT", "5500GT", "4600G", "4500", "4100", "3200G", "3400G", "2200G", "2400G" };
            foreach (var c in cpus)
                if (Regex.IsMatch(cpu, "\\b" + c + "\\b")) return 3;

            return 0;
        }

        /// <summary>
        /// An unknown generation of 0 shows as ?.
        /// </summary>
        static string Gen(int g) { return g > 0 ? g + ".0" : "?"; }
    }
}
