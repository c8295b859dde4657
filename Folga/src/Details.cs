/*
 * Collects hardware details into a DetailInfo and defines two owner-drawn controls. Load reads the
 * processor registry key, the cache table from GetLogicalProcessorInformation, WMI classes through
 * Query, Str and Long, the display driver registry keys, the firmware type, the Secure Boot state
 * and the TPM. Most steps are wrapped so that a failure leaves their fields at their defaults.
 * Segments rebuilds its item rectangles on every paint and uses them for mouse hit-testing.
 * CoreBars eases each bar toward its target on a timer and stops the timer once all bars settle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga
{
    // Os detalhes da máquina: as memórias, a cache do processador, a BIOS, a versão
    // do microcódigo, o TPM e o firmware. Uma leitura que falha ou não existe numa
    // máquina deixa o campo vazio, não derruba o relatório.
    static class Details
    {
        // Os fabricantes de placa de vídeo e de placa-mãe a partir dos códigos da PCI.
        readonly static Dictionary<string, string> Vendors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"1002", "AMD"}, {"10DE", "NVIDIA"}, {"8086", "Intel"},
            {"1043", "ASUS"}, {"1462", "MSI"}, {"1458", "Gigabyte"}, {"1DA2", "Sapphire"},
            {"148C", "PowerColor"}, {"1682", "XFX"}, {"19DA", "Zotac"}, {"3842", "EVGA"},
            {"1569", "Palit"}, {"1B4C", "Galax"}, {"7377", "Colorful"}, {"1849", "ASRock"},
            {"196E", "PNY"}, {"10B0", "Gainward"}, {"1028", "Dell"}, {"103C", "HP"},
            {"17AA", "Lenovo"}, {"1025", "Acer"}
        };

        // TBS_DEVICE_INFO: a versão e a interface do TPM.
        [StructLayout(LayoutKind.Sequential)]
        struct TpmInfo { public uint StructVersion, Version, InterfaceType, ImpRevision; }

        /// <summary>
        /// Returns zero on success; Load passes the marshaled size of TpmInfo and reads only
        /// Version from the result.
        /// </summary>
        [DllImport("tbs.dll")]
        static extern uint Tbsi_GetDeviceInfo(uint size, out TpmInfo info);

        /// <summary>
        /// One entry of the logical processor table: the mask, the relationship kind and a 16-byte
        /// union read as two ulongs. For cache entries, Caches takes the level from the low byte of
        /// A and the size from the upper 32 bits of A.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SLPI { public UIntPtr Mask; public int Relationship; public ulong A, B; }
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetLogicalProcessorInformation(IntPtr buffer, ref int length);
        [DllImport("kernel32.dll")]
        static extern bool GetFirmwareType(out int type);

        static Func<string, bool> mk;
        /// <summary>
        /// Fills a new DetailInfo section by section and returns it even when every section fails.
        /// h supplies the GPU name used to pick both the WMI video controller and the driver
        /// registry key.
        /// </summary>
        public static DetailInfo Load(HwInfo h)
        {
            var d = new DetailInfo();

            // Microcódigo: o registro guarda 8 bytes. Vale a metade de cima; se ela
            // está zerada, a de baixo.
            try
            {
                using (var k = Registry.LocalMachine.OpenSubKey(
                    @"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    if (k != null)
                    {
                        d.CpuIdentifier = ((k.GetValue("Identifier") as string) ?? "").Trim();
                        var rev = k.GetValue("Update Revision") as byte[];
                        if (rev != null && rev.Length >= 8)
                        {
                            // The value is read little-endian, so bytes 4 to 7 form hi and bytes 0
                            // to 3 form lo. For example, hi 0 and lo 0xF4 give "0x000000F4". When
                            // both halves are zero, Microcode stays unset.
                            uint hi = BitConverter.ToUInt32(rev, 4),
                                lo = BitConverter.ToUInt32(rev, 0),
                                u = hi != 0 ? hi : lo;
                            if (u != 0) d.Microcode = "0x" + u.ToString("X8");
                        }
                    }
                }
            }
            catch { }

            // O tamanho das caches, pela tabela do Windows.
            Caches(d);

            // A placa de vídeo: fabricante e chip pelos códigos da PCI, e a VBIOS
            // pelo registro.
            foreach (var x in Query(@"root\cimv2",
                @"SELECT Name, PNPDeviceID FROM Win32_VideoController"))
            {
                // Only controllers whose Name equals h.Gpu, ignoring case, are used. If several
                // match, the last one's values remain.
                if (!string.Equals(Str(x, "Name"), h.Gpu, StringComparison.OrdinalIgnoreCase)) continue;
                // For example, "VEN_10DE&DEV_2484&SUBSYS_146710DE" gives group 1 = 10DE, group 2 =
                // 2484, group 3 = 1467 and group 4 = 10DE. Group 4 is looked up as the card maker
                // and group 1 as the chip maker.
                var m = Regex.Match(Str(x, "PNPDeviceID") ?? "",
                    @"VEN_([0-9A-F]{4})&DEV_([0-9A-F]{4})&SUBSYS_([0-9A-F]{4})([0-9A-F]{4})",
                    RegexOptions.IgnoreCase);
                if (!m.Success) continue;
                string sub = m.Groups[4].Value, chip, maker;
                Vendors.TryGetValue(m.Groups[1].Value, out chip);
                // An unknown subsystem code still yields a text built from the code itself, so
                // GpuMaker is never left empty once a controller matches.
                d.GpuMaker = Vendors.TryGetValue(sub, out maker) ? maker : L.F("Fabricante {0}", sub.ToUpperInvariant());
                d.GpuIds = "PCI " + m.Groups[1].Value.ToUpperInvariant() + ":" + m.Groups[2].Value.ToUpperInvariant()
                    + L.F(" · subsistema {0}:{1}", sub.ToUpperInvariant(), m.Groups[3].Value.ToUpperInvariant())
                    + (chip != null ? " · chip " + chip : "");
            }
            // Runs even when no WMI controller matched, because it searches the registry by the
            // same name on its own.
            d.GpuBios = GpuBios(h.Gpu);

            // As memórias: tamanho, velocidade programada, fabricante, quantidade de canais.
            var chan = new HashSet<string>();
            foreach (var st in Query(@"root\cimv2",
                @"SELECT Capacity, Speed, ConfiguredClockSpeed, ConfiguredVoltage, Manufacturer, PartNumber, SMBIOSMemoryType, BankLabel, DeviceLocator FROM Win32_PhysicalMemory"))
            {
                long t = Long(st, "SMBIOSMemoryType");
                string bank = Str(st, "BankLabel");
                // A label such as "P0 CHANNEL B" counts as channel "B". A label without that
                // pattern is counted by its whole text, so identical labels count once and an
                // empty label counts as one channel.
                Match ch = Regex.Match(bank, @"CHANNEL\s*([A-Z])", RegexOptions.IgnoreCase);
                chan.Add(ch.Success ? ch.Groups[1].Value.ToUpperInvariant() : bank);
                // Kind stays empty for SMBIOS types other than 24, 26 and 34. Values that Long
                // cannot convert become 0.
                d.Sticks.Add(new StickInfo
                {
                    Where = (bank + " " + Str(st, "DeviceLocator")).Trim(),
                    Maker = Maker(st),
                    Kind = t == 26 ? "DDR4" : t == 34 ? "DDR5" : t == 24 ? "DDR3" : "",
                    Capacity = Long(st, "Capacity"),
                    RatedMhz = (int)Long(st, "Speed"),
                    RunningMhz = (int)Long(st, "ConfiguredClockSpeed"),
                    MilliVolts = (int)Long(st, "ConfiguredVoltage")
                });
            }
            // Sem canal no nome do banco, conta cada banco distinto.
            d.Channels = chan.Count;

            // A placa e a BIOS.
            var bb = Query(@"root\cimv2", @"SELECT Version FROM Win32_BaseBoard").FirstOrDefault();
            // Only the first baseboard and the first BIOS instance returned are read.
            if (bb != null) d.BoardVersion = Str(bb, "Version");
            var bios = Query(@"root\cimv2", @"SELECT Manufacturer, ReleaseDate FROM Win32_BIOS").FirstOrDefault();
            if (bios != null)
            {
                d.BiosVendor = Str(bios, "Manufacturer");
                try
                {
                    // ReleaseDate is a CIM datetime string; an empty or malformed value throws
                    // here and BiosDate keeps its default.
                    d.BiosDate = ManagementDateTimeConverter.ToDateTime(Str(bios, "ReleaseDate"))
                        .ToString("d", L.Culture);
                }
                catch { }
            }

            // Firmware, boot seguro e TPM.
            try
            {
                int fw;
                // Any firmware type other than 1 or 2, or a failed call, gives an empty text. If
                // the function cannot be loaded, the exception is caught and Firmware keeps its
                // default.
                d.Firmware = GetFirmwareType(out fw) ? (fw == 2 ? "UEFI" : (fw == 1 ? "BIOS legado" : "")) : "";
            }
            catch { }
            try
            {
                using (var k = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Control\SecureBoot\State"))
                {
                    // Only an integer value counts: 1 means on and any other integer means off. A
                    // missing key, a missing value or a value of another type reads as not
                    // available.
                    object v = k == null ? null : k.GetValue("UEFISecureBootEnabled");
                    d.SecureBoot = v is int
                        ? (((int)v) == 1 ? "ligado" : "desligado")
                        : "não disponível";
                }
            }
            catch { }
            try
            {
                TpmInfo tpm;
                // TPM versions other than 1 and 2 set an empty text. A call that fails or cannot
                // load leaves Tpm at its default.
                if (Tbsi_GetDeviceInfo((uint)Marshal.SizeOf(typeof(TpmInfo)), out tpm) == 0U)
                    d.Tpm = tpm.Version == 2U ? "TPM 2.0" : (tpm.Version == 1U ? "TPM 1.2" : "");
            }
            catch { }
            return d;
        }

        // A VBIOS da placa de vídeo: a string guardada no registro, na chave do
        // driver cuja descrição é o nome da placa.
        static string GpuBios(string name)
        {
            try
            {
                // This GUID is the Windows display adapter class; each numbered subkey under it
                // holds one installed display driver.
                using (var cls = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}"))
                {
                    if (cls == null) return "";
                    // Returns from the first subkey whose DriverDesc matches the name and whose
                    // BIOS string is a string or binary value. Subkeys that match but lack that
                    // value are skipped.
                    foreach (var n in cls.GetSubKeyNames())
                    using (var k = cls.OpenSubKey(n))
                    {
                        if (k == null || !string.Equals(k.GetValue("DriverDesc") as string, name,
                            StringComparison.OrdinalIgnoreCase))
                            continue;
                        object v = k.GetValue("HardwareInformation.BiosString");
                        if (v is string) return ((string)v).Trim();
                        // Binary values are decoded as UTF-16, with trailing NUL characters
                        // removed.
                        if (v is byte[])
                            return Encoding.Unicode.GetString((byte[])v).TrimEnd('\0').Trim();
                    }
                }
            }
            catch { }
            return "";
        }

        // O tamanho da cache de cada nível, pela tabela GetLogicalProcessorInformation.
        static void Caches(DetailInfo d)
        {
            try
            {
                int len = 0;
                // The first call, with no buffer, only reports the number of bytes needed in len.
                // A zero or negative length ends the method with the caches left at zero.
                GetLogicalProcessorInformation(IntPtr.Zero, ref len);
                if (len <= 0) return;
                IntPtr buf = Marshal.AllocHGlobal(len);
                try
                {
                    if (!GetLogicalProcessorInformation(buf, ref len)) return;
                    int size = Marshal.SizeOf(typeof(SLPI));
                    // Steps one marshaled SLPI at a time and stops where a whole entry no longer
                    // fits in the returned length.
                    for (int off = 0; off + size <= len; off += size)
                    {
                        var s = (SLPI)Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + off), typeof(SLPI));
                        if (s.Relationship != 2) continue; // RelationCache
                        int level = (int)(s.A & 0xFF);
                        // The upper 32 bits of A are added as they stand, and each entry of a
                        // level is summed. Per-core L1 caches therefore add up across all cores.
                        long kb = (long)(s.A >> 32) & 0xFFFFFFFFL;
                        if (level == 1) d.L1 += kb;
                        else if (level == 2) d.L2 += kb;
                        else if (level == 3) d.L3 += kb;
                    }
                }
                finally { Marshal.FreeHGlobal(buf); }
            }
            catch { }
        }

        public static string Kb(long bytes)
        {
            // Below 1048576 the value is divided by 1024 with truncation, so 1536 gives "1 KB".
            // Otherwise it has one optional decimal, so 1572864 gives 1.5 with the culture's
            // separator, followed by "MB".
            return bytes < 1048576 ? (bytes / 1024) + " KB" :
                (bytes / 1048576.0).ToString("0.#", L.Culture) + " MB";
        }

        // Fabricante e modelo do pente, sem os valores vazios ou de preenchimento.
        static string Maker(ManagementObject st)
        {
            // Drops empty values and placeholder values such as "Unknown", "0000" or "FFFF",
            // matching whole strings and ignoring case. If both are dropped, the result is an
            // empty string.
            var z = new[] { Str(st, "Manufacturer"), Str(st, "PartNumber") }
                .Where(p => p.Length > 0 && !Regex.IsMatch(p,
                    @"^(unknown|undefined|not specified|0+|f+)$", RegexOptions.IgnoreCase))
                .ToArray();
            return string.Join(" ", z);
        }

        /// <summary>
        /// Any exception ends the loop and is swallowed; the list is returned with whatever objects
        /// were gathered before it, or empty.
        /// </summary>
        internal static List<ManagementObject> Query(string ns, string q)
        {
            var list = new List<ManagementObject>();
            try
            {
                using (var s = new ManagementObjectSearcher(ns, q))
                    foreach (ManagementObject o in s.Get())
                        list.Add(o);
            }
            catch { }
            return list;
        }
        internal static string Str(ManagementObject o, string p)
        {
            // A missing property throws and is caught, so both a missing and a null property give
            // "".
            try { var v = o[p]; return v == null ? "" : v.ToString().Trim(); } catch { return ""; }
        }
        internal static long Long(ManagementObject o, string p)
        {
            // Values that cannot be converted to a long, including unsigned values above
            // long.MaxValue, give 0.
            try { var v = o[p]; return v == null ? 0 : Convert.ToInt64(v); } catch { return 0; }
        }
    }

    // Uma escolha entre segmentos, como abas: um fundo arredondado, com uma
    // pastilha destacada no item escolhido.
    sealed class Segments : Drawn
    {
        /// <summary>
        /// The ratio is not used; the height is simply recomputed.
        /// </summary>
        public override void Rescaled(float ratio)
        {
            Height = Theme.S(36);
        }
        public event Action<int> Changed;

        // Teclado: ← e → escolhem o segmento (setas, como em abas e radios).
        protected override bool IsInputKey(Keys key)
        { return key == Keys.Left || key == Keys.Right || base.IsInputKey(key); }
        /// <summary>
        /// Arrow keys reach this handler because IsInputKey claims them. Without that, WinForms
        /// would use them for focus navigation. At either end, Pick rejects the index, so the
        /// selection does not wrap.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left) { Pick(selected - 1); e.Handled = true; }
            else if (e.KeyCode == Keys.Right) { Pick(selected + 1); e.Handled = true; }
        }

        readonly string[] items;
        readonly List<RectangleF> rects = new List<RectangleF>();
        /// <summary>
        /// selected starts at the first item, and hover at -1 means no item is under the mouse.
        /// </summary>
        int selected, hover = -1;

        /// <summary>
        /// Selectable together with TabStop lets the control take keyboard focus, which the arrow
        /// handling needs.
        /// </summary>
        public Segments(params string[] items)
        {
            this.items = items;
            Height = Theme.S(36);
            Cursor = Cursors.Hand;
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }

        // As palavras podem crescer numa língua longa: meça antes.
        public int NaturalWidth
        {
            // Uses the same spacing as Draw: 3 on each outer edge, plus 16 of padding on each side
            // of every item. The result is rounded up, plus one.
            get
            {
                var f = Theme.UI(13f, true);
                float w = Theme.F(6f);
                foreach (var i in items) w += Theme.Measure(i, f) + Theme.F(32f);
                return (int)Math.Ceiling(w) + 1;
            }
        }

        public int Selected
        {
            get { return selected; }
            // Only repaints; Changed is raised only through Pick.
            set { selected = value; Invalidate(); }
        }

        /// <summary>
        /// Rebuilds rects on every paint, so mouse hit-testing uses the last painted layout. Before
        /// the first paint the list is empty, and clicks find index -1.
        /// </summary>
        protected override void Draw(Graphics g)
        {
            rects.Clear();
            var f = Theme.UI(13f, true);
            float x = Theme.F(3f), pad = Theme.F(16f), w;
            foreach (var t in items)
            {
                w = Theme.Measure(t, f) + pad * 2;
                rects.Add(new RectangleF(x, Theme.F(3f), w, Height - Theme.F(6f)));
                x += w;
            }
            // The rounded background spans all items plus the 3-unit margin at each end, not the
            // control's full width.
            Theme.FillRound(g, Theme.Fill, new RectangleF(0, 0, x + Theme.F(3f), Height), Theme.F(10f));
            for (int k = 0; k < items.Length; k++)
            {
                var r = rects[k];
                if (k == selected)
                {
                    if (!Theme.Dark) Theme.Shadow(g, r, Theme.F(8f), 3, 26);
                    Theme.FillRound(g, Theme.Dark ? Theme.Hairline : Theme.Card, r, Theme.F(8f));
                    FocusRing(g, r, Theme.F(8f));
                }
                Theme.Write(g, items[k], f, k == selected || k == hover ? Theme.Ink : Theme.Secondary,
                    r.X + pad, Theme.BaselineIn(r.Y, r.Height, f));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Repaints only when the hovered index changes; -1 means the mouse is between or past
            // the items.
            int h = rects.FindIndex(r => r.Contains(e.Location));
            if (h != hover) { hover = h; Invalidate(); }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hover = -1;
            Invalidate();
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Pick(rects.FindIndex(r => r.Contains(e.Location)));
        }

        // Escolhe o segmento e avisa quem escuta.
        void Pick(int i)
        {
            // Ignores -1 from a miss, indexes past either end and re-picking the current item, so
            // Changed fires only on a real change.
            if (i < 0 || i >= items.Length || i == selected) return;
            selected = i;
            Invalidate();
            if (Changed != null) Changed(i);
        }
    }

    // O uso de cada thread: uma barra vertical por thread, animada até o valor,
    // em cor de alerta acima de 90%.
    sealed class CoreBars : Drawn
    {
        public override void Rescaled(float ratio)
        {
            Height = Theme.S(64);
        }
        /// <summary>
        /// target holds the values last passed to Set, and shown holds the values being drawn; both
        /// have the same length after Set.
        /// </summary>
        float[] target = new float[0], shown = new float[0];
        /// <summary>
        /// Ticks roughly every 16 ms while any bar is still moving.
        /// </summary>
        readonly Timer anim = new Timer { Interval = 16 };

        public CoreBars()
        {
            Height = Theme.S(64);
            anim.Tick += delegate
            {
                bool go = false;
                for (int i = 0; i < shown.Length; i++)
                {
                    // Each tick covers 18% of the remaining gap; from 0 toward 1 the bar shows
                    // 0.18, then about 0.328. Once within 0.003 of the target, it snaps to the
                    // target.
                    shown[i] += (target[i] - shown[i]) * 0.18f;
                    if (Math.Abs(target[i] - shown[i]) > 0.003f) go = true;
                    else shown[i] = target[i];
                }
                if (!go) anim.Stop();
                Invalidate();
            };
        }

        public void Set(float[] values)
        {
            // A change in thread count resets all bars to zero, so they grow from the bottom.
            if (values.Length != shown.Length) shown = new float[values.Length];
            target = values;
            // With motion off, the bars jump to their targets, and the timer stops on its first
            // tick.
            if (!Theme.Motion) Array.Copy(target, shown, target.Length);
            anim.Start();
        }

        protected override void Draw(Graphics g)
        {
            var f = Theme.UI(13f, false);
            Theme.Write(g, L.T("Uso de cada thread"), f, Theme.Tertiary, 0, Theme.F(12));
            if (shown.Length == 0) return;
            float top = Theme.F(22), h = Height - top, gap = Theme.F(6);
            // The width is shared evenly after the gaps: with Width 300, four threads and a gap of
            // 6, each bar is (300 - 18) / 4 = 70.5.
            float bw = (Width - gap * (shown.Length - 1)) / shown.Length;
            for (int i = 0; i < shown.Length; i++)
            {
                var r = new RectangleF(i * (bw + gap), top, bw, h);
                Theme.FillRound(g, Theme.Fill, r, Theme.F(4));
                // Values are clamped to 0..1. At 0.01 or below, only the empty track is drawn.
                float v = Math.Max(0, Math.Min(1, shown[i]));
                if (v > 0.01f)
                {
                    // The fill keeps a minimum height so its rounded corners still show. Above 0.9
                    // it takes the danger colour.
                    float fill = Math.Max(Theme.F(4), h * v);
                    Theme.FillRound(g, v > 0.9f ? Theme.Danger : Theme.Brand,
                        new RectangleF(r.X, r.Bottom - fill, bw, fill), Theme.F(4));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to this control and is released with it.
            if (disposing) anim.Dispose();
            base.Dispose(disposing);
        }
    }
}
