/*
 * Gathers the machine's firmware facts into a FirmwareInfo: SMBIOS structures from the raw RSMB
 * table, firmware type, Secure Boot and CPU vendor from the registry, virtualization state, TPM
 * firmware version, an ACPI OEM text used to spot rebadged boards, and the largest memory window
 * allocated to the GPU. Load runs these readers in a fixed order, most of them wrapped so that a
 * failure leaves its fields unchanged, and then lays any FOLGA_FAKE_FIRMWARE profiles over the
 * result. Get caches that result once per process. Checks turns it into memory, channel, Resizable
 * BAR and fTPM findings, and Report prints it all for --firmware-read. Key and Where map the
 * detected brand to the BIOS key and menu paths, and RebootToFirmware asks Windows to restart into
 * firmware setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Folga
{
    // O firmware da máquina: BIOS, placa-mãe, memória, vídeo, TPM e segurança.
    // Com FOLGA_FAKE_FIRMWARE dá pra pedir uma máquina fingida (--firmware-read):
    // aí o que for listado vale e o resto sai da máquina real.
    internal static class Firmware
    {
        /// <summary>
        /// Provider signatures for GetSystemFirmwareTable. They are the four ASCII letters packed
        /// as a big-endian uint, which is the form the API expects.
        /// </summary>
        const uint RSMB = 0x52534D42; // 'RSMB'
        const uint ACPI = 0x41435049; // 'ACPI'

        /// <summary>
        /// Guards the lazy fill of cached, so that concurrent callers of Get run Load only once.
        /// </summary>
        static readonly object gate = new object();
        static FirmwareInfo cached;

        /// <summary>
        /// Called twice by Table: first with a null buffer and size 0 to learn the needed size,
        /// then with a buffer of exactly that size.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint GetSystemFirmwareTable(uint provider, uint id, byte[] buffer, uint size);
        /// <summary>
        /// Fills type with the firmware kind. Load treats 2 as UEFI, which is the FirmwareTypeUefi
        /// value in the Windows API.
        /// </summary>
        [DllImport("kernel32.dll")] static extern bool GetFirmwareType(out int type);
        [DllImport("kernel32.dll")] static extern bool IsProcessorFeaturePresent(int feature);
        /// <summary>
        /// The cfgmgr32 imports below walk the resources allocated to a device node. Each handle
        /// they hand out must be released with the matching Free call, which Rebar does.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        static extern int CM_Locate_DevNodeW(out uint devInst, string id, uint flags);
        [DllImport("cfgmgr32.dll")] static extern int CM_Get_First_Log_Conf(out IntPtr logConf, uint devInst, uint flags);
        [DllImport("cfgmgr32.dll")] static extern int CM_Get_Next_Res_Des(out IntPtr resDes, IntPtr current, uint forResource, out uint resourceId, uint flags);
        [DllImport("cfgmgr32.dll")] static extern int CM_Get_Res_Des_Data_Size(out uint size, IntPtr resDes, uint flags);
        [DllImport("cfgmgr32.dll")] static extern int CM_Get_Res_Des_Data(IntPtr resDes, byte[] buffer, uint size, uint flags);
        [DllImport("cfgmgr32.dll")] static extern int CM_Free_Res_Des_Handle(IntPtr resDes);
        [DllImport("cfgmgr32.dll")] static extern int CM_Free_Log_Conf_Handle(IntPtr logConf);

        /// <summary>
        /// Returns the cached FirmwareInfo, building it on the first call. Load itself is public,
        /// and calling it directly skips the cache and returns a fresh, separate instance.
        /// </summary>
        public static FirmwareInfo Get()
        {
            lock (gate) return cached ?? (cached = Load());
        }

        /// <summary>
        /// An empty string when the variable is unset, so Apply sees length 0 and leaves the real
        /// machine untouched.
        /// </summary>
        public static string FakeSpec =>
            Environment.GetEnvironmentVariable("FOLGA_FAKE_FIRMWARE") ?? "";

        /// <summary>
        /// The order matters here: Smbios may set TpmFw, which lets the registry fallback be
        /// skipped. OemTag is read before Brand because Brand checks it. Apply comes last so the
        /// fake profiles override real readings.
        /// </summary>
        public static FirmwareInfo Load()
        {
            var f = new FirmwareInfo();
            try { Smbios(f); } catch {}
            // Uefi is only assigned when the call reports success. Otherwise it keeps its default
            // value.
            try { if (GetFirmwareType(out int t)) f.Uefi = t == 2; } catch {}
            try
            {
                using (var k = Registry.LocalMachine.OpenSubKey(
                    @"SYSTEM\CurrentControlSet\Control\SecureBoot\State"))
                {
                    // Only an int value counts: 1 becomes 1 and any other int becomes 0. A missing
                    // key or a non-int value leaves SecureBoot as it was, which the report shows
                    // as not available.
                    var v = k?.GetValue("UEFISecureBootEnabled");
                    if (v is int i) f.SecureBoot = i == 1 ? 1 : 0;
                }
            }
            catch {}
            try
            {
                // Only the first logical processor's key is read. If the key exists but
                // VendorIdentifier is missing or not a string, the fallback text contains AMD, so
                // CpuAmd becomes true.
                using (var k = Registry.LocalMachine.OpenSubKey(
                    @"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                    if (k != null)
                        f.CpuAmd = (k.GetValue("VendorIdentifier") as string ?? "AuthenticAMD")
                            .Contains("AMD");
            }
            catch {}
            Virtualization(f);
            // The registry is only a fallback, used when no SMBIOS type 43 structure gave a TPM
            // 2.0 firmware version.
            if (f.TpmFw == null) TpmFromRegistry(f);
            f.OemTag = AcpiText("BHMB");
            Brand(f);
            // Rebar is the only step that depends on other code (Hardware.Get and WMI). Its
            // exception is swallowed, leaving BarKnown false, so Checks skips the BAR finding.
            try { Rebar(f); } catch {}
            Apply(f, FakeSpec);
            return f;
        }

        // Tudo que de fato interessa, já em texto, pro Check e pro --firmware-read.
        public static List<FwCheck> Checks(FirmwareInfo f)
        {
            // Builds at most one finding per topic (xmp, channel, rebar, ftpm). Issue marks the
            // findings the user should act on.
            var c = new List<FwCheck>();
            // Memória: a velocidade informada, e se a máquina ficou no padrão de fábrica com pente compatível.
            var rodando = f.Sticks.Where(s => s.Speed > 0 && s.Configured > 0).ToList();
            // Only sticks that report both a rated speed and a configured speed take part. The
            // comparison uses the highest rated speed against the slowest configured one, so a
            // single slow stick is enough to trigger the warning.
            if (rodando.Count > 0)
            {
                int max = rodando.Max(s => s.Speed);
                int run = rodando.Min(s => s.Configured);
                // Configurado em quase metade do máximo é só a leitura em MHz contra MT/s:
                // não conta como memória lenta.
                bool party = Math.Abs(run * 2 - max) <= max / 20;
                // party absorbs firmware that reports configured speed as a clock rather than a
                // transfer rate. With max 3200 and run 1600, |3200 − 3200| = 0 ≤ 160, so nothing
                // is flagged. With max 3200 and run 2133, the gap exceeds 50 and party is false
                // (|4266 − 3200| = 1066 > 160), so the XMP warning is added.
                if (run < max - 50 && !party)
                    c.Add(new FwCheck { Topic = "xmp", Issue = true,
                        Title = L.F("Sua memória roda a {0} MHz, mas aguenta {1}", run, max),
                        Detail = L.T("Ligue o XMP/EXPO na BIOS. Jogos que dependem do processador ganham mais") });
                else if (LikelyJedec(rodando, run))
                    c.Add(new FwCheck { Topic = "xmp", Issue = true,
                        Title = L.F("Memória a {0} MHz, o padrão de fábrica", run),
                        Detail = L.T("Pentes pra jogo costumam aguentar mais com o XMP/EXPO. Confira na BIOS") });
                else
                    c.Add(new FwCheck { Topic = "xmp", Title = L.F("Memória a {0} MHz", run),
                        Detail = L.T("A velocidade máxima que os pentes informam") });
            }

            // Dual channel: dois pentes no mesmo canal voltam pra banda de um só.
            var chans = f.Sticks.Where(s => s.SizeMb > 0).Select(s => s.Channel).ToList();
            // This needs at least two populated sticks, a channel letter parsed for every one of
            // them, and a single distinct letter. One stick with an unknown channel suppresses the
            // warning entirely.
            if (chans.Count >= 2 && chans.All(x => x.Length > 0) && chans.Distinct().Count() == 1)
                c.Add(new FwCheck { Topic = "channel", Issue = true,
                    Title = L.F("Os {0} pentes estão no mesmo canal", chans.Count),
                    Detail = L.T("Mudar um de slot dobra a banda da memória. Não precisa de BIOS") });

            // BarKnown is only set when a window was measured and VRAM exceeds 256 MB, so a GPU
            // without a trustworthy reading gets no rebar finding at all.
            if (f.BarKnown && f.RebarCapable)
            {
                if (f.RebarOn)
                    c.Add(new FwCheck { Topic = "rebar", Title = L.T("Resizable BAR ligado"),
                        Detail = L.F("A placa de vídeo enxerga {0} de uma vez", Mb(f.BarMb)) });
                else
                    c.Add(new FwCheck { Topic = "rebar", Issue = true,
                        Title = L.T("Resizable BAR desligado"),
                        Detail = f.Uefi ? L.T("Ligar na BIOS dá até uns 10% em alguns jogos, de graça")
                                        : L.T("Dá até uns 10% em alguns jogos, mas pede o Windows em modo UEFI") });
            }
            // The detail text relies on f.TpmFwText, which FirmwareInfo presumably builds from
            // TpmFw; FtpmOld only returns true when TpmFw is set.
            if (FtpmOld(f))
                c.Add(new FwCheck { Topic = "ftpm", Issue = true,
                    Title = L.T("O fTPM desta BIOS causa travadinhas"),
                    Detail = L.F("Firmware {0}: a AMD corrigiu numa BIOS mais nova", f.TpmFwText) });
            return c;
        }

        // SPD no padrão do pente rodando na velocidade de nascença: faixa de tensão de
        // DDR4/DDR5. Muito acima de 1.20/1.10 já é perfil; 1.35 é XMP de DDR4 comum.
        static bool LikelyJedec(List<FwStick> sticks, int running)
        {
            // Only the first stick is checked, using its voltage and type. A missing voltage (0)
            // or an unknown type is never treated as JEDEC. Example: DDR4 running at 2400 with
            // 1200 mV returns true, while the same stick at 1350 mV returns false.
            var s = sticks[0];
            if (s.MilliVolts <= 0) return false;
            if (s.Kind == "DDR4") return running <= 2666 && s.MilliVolts <= 1200;
            if (s.Kind == "DDR5") return running <= 4800 && s.MilliVolts <= 1100;
            return false;
        }

        // fTPM de firmware antigo da AMD: a partir do 3.57.x.5 ou do 6.0.18.6 a recuperação
        // não trava. Problema nosso só quando o TPM é AMD.
        public static bool FtpmOld(FirmwareInfo f)
        {
            // Both the version and an AMD vendor are required. The vendor comes from SMBIOS, the
            // registry path never sets it, and a fake profile can override it.
            if (f.TpmFw == null || !f.TpmVendor.StartsWith("AMD", StringComparison.OrdinalIgnoreCase))
                return false;
            int[] v = f.TpmFw;
            if (v[0] == 3) return v[1] < 57 || (v[1] == 57 && v[3] < 5);
            if (v[0] == 6) return Compare(v, new[] { 6, 0, 18, 6 }) < 0;
            return false;
        }

        /// <summary>
        /// Lexicographic comparison of the four version parts, for example {6,0,18,5} against
        /// {6,0,18,6} gives −1. Both arrays must have at least four items.
        /// </summary>
        static int Compare(int[] a, int[] b)
        {
            for (int i = 0; i < 4; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return 0;
        }

        /// <summary>
        /// Values under 1024 stay in MB. Larger ones become GB with at most one decimal in
        /// L.Culture, so 8192 gives "8 GB" and 1536 gives "1.5 GB" (or "1,5 GB" with a comma
        /// separator).
        /// </summary>
        public static string Mb(long mb)
        {
            return mb < 1024 ? mb + " MB" : (mb / 1024.0).ToString("0.#", L.Culture) + " GB";
        }

        /// <summary>
        /// Restarting into firmware setup is offered only on UEFI machines, and a null info counts
        /// as not available.
        /// </summary>
        public static bool CanRebootToFirmware(FirmwareInfo f)
        {
            return f != null && f.Uefi;
        }

        // Reinicia direto na tela da BIOS (só em UEFI). Devolve null quando deu certo, senão o aviso.
        public static string RebootToFirmware(FirmwareInfo f, bool shot)
        {
            // The shot flag, a fake profile, or FOLGA_NO_REBOOT=1 each stop before the real
            // shutdown and return the test-mode message instead of null.
            if (!CanRebootToFirmware(f))
                return L.T("Este PC não inicia em UEFI: entre na BIOS pela tecla");
            if (shot || f.Fake || Environment.GetEnvironmentVariable("FOLGA_NO_REBOOT") == "1")
                return L.T("Modo de teste: o PC não foi reiniciado");
            try
            {
                // shutdown.exe is taken from the system directory rather than from PATH. The /fw
                // switch asks for the next boot to open firmware setup, and /t 0 removes the
                // delay.
                var psi = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "shutdown.exe"), "/r /fw /t 0")
                    { UseShellExecute = false, CreateNoWindow = true };
                using (var p = Process.Start(psi))
                {
                    // The wait is capped at 10 seconds. If the process is still running after
                    // that, no exit code is checked and the method reports success (null).
                    p.WaitForExit(10000);
                    if (p.HasExited && p.ExitCode != 0)
                        return L.T("O Windows não deixou reiniciar direto na BIOS. Use a tecla na hora que o PC liga");
                }
                return null;
            }
            catch
            {
                return L.T("O Windows não deixou reiniciar direto na BIOS. Use a tecla na hora que o PC liga");
            }
        }

        // ---------------- SMBIOS / RSMB ----------------
        //
        // Buffer direto da API. Layout do buffer:
        //   [0] Calling method, [1] Major version, [2] Minor version, [3] DMI Revision,
        //   [4..7] tamanho da tabela, [8..] as estruturas.

        static byte[] Table(uint provider, uint id)
        {
            // The first call returns the required size. A size of 0 (no table) or over 16 MiB
            // yields null, and so does a second call that copies a different number of bytes.
            uint size = GetSystemFirmwareTable(provider, id, null, 0);
            if (size == 0 || size > 16 * 1024 * 1024) return null;
            var buf = new byte[size];
            if (GetSystemFirmwareTable(provider, id, buf, size) != size) return null;
            return buf;
        }

        /// <summary>
        /// Walks the SMBIOS structures after the 8-byte header. Each structure has a formatted part
        /// of len bytes followed by its string set, which ends with two zero bytes.
        /// </summary>
        static void Smbios(FirmwareInfo f)
        {
            byte[] b = Table(RSMB, 0);
            if (b == null || b.Length < 8) return;
            // The walk is bounded by both the buffer and the table length declared at offset 4,
            // whichever is smaller.
            int max = Math.Min(b.Length, 8 + (int)BitConverter.ToUInt32(b, 4));

            int p = 8;
            while (p + 4 <= max)
            {
                int type = b[p], len = b[p + 1];
                // A formatted part shorter than its own 4-byte header would make the walk loop or
                // go backwards, so parsing stops there. A structure running past max ends parsing
                // altogether.
                if (len < 4) break;
                if (p + len > max) return;          // tabela cortada

                int q = p + len;
                var strings = new List<string>();
                int s = q;
                // Collects the strings between single zero bytes until the double zero. For
                // example, "ASUS\0X\0\0" gives ["ASUS", "X"]. A structure with no strings starts
                // on the double zero and gets an empty list.
                while (q + 1 < max && !(b[q] == 0 && b[q + 1] == 0))
                {
                    if (b[q] == 0) { strings.Add(Encoding.ASCII.GetString(b, s, q - s).Trim()); s = q + 1; }
                    q++;
                }
                if (q > s) strings.Add(Encoding.ASCII.GetString(b, s, q - s).Trim());
                // This skips the terminating double zero, which leaves p at the next structure's
                // header.
                int p2 = q + 2;

                Struct(f, b, p, len, type, strings);
                p = p2;
                // Type 127 is the SMBIOS end-of-table marker. It is still passed to Struct, which
                // ignores it.
                if (type == 127) break;
            }
        }

        static void Struct(FirmwareInfo f, byte[] b, int p, int len, int type, List<string> st)
        {
            // String da tabela pelo índice do campo (1-based); 0 é vazio.
            Func<int, string> S = off =>
            {
                // String fields hold a 1-based index into this structure's string list. An offset
                // beyond the formatted length, an index of 0, or an index past the list all give
                // an empty string. U16 and U32 likewise return 0 for fields the structure is too
                // short to hold.
                if (off >= len) return "";
                int i = b[p + off];
                return i > 0 && i <= st.Count ? st[i - 1] : "";
            };
            Func<int, int> U16 = off => off + 1 < len ? BitConverter.ToUInt16(b, p + off) : 0;
            Func<int, long> U32 = off => off + 3 < len ? BitConverter.ToUInt32(b, p + off) : 0;

            switch (type)
            {
                // Type 0 is the BIOS information structure. The release date is only set when it
                // parses as MM/dd/yyyy or MM/dd/yy; otherwise BiosDate keeps its default, which
                // Report prints as "?".
                case 0:
                    f.BiosVendor = S(0x04);
                    f.BiosVersion = S(0x05);
                    if (DateTime.TryParseExact(S(0x08),
                            new[] { "MM/dd/yyyy", "MM/dd/yy" }, CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out var d))
                        f.BiosDate = d;
                    break;

                case 2: // placa-mãe
                    f.BoardMaker = S(0x04);
                    f.BoardProduct = S(0x05);
                    break;

                // Type 1 is the system information structure. Its manufacturer fills BoardMaker
                // only while that is still empty. Type 2 assigns unconditionally, so it wins when
                // it comes later in the table.
                case 1:
                    if (f.BoardMaker.Length == 0) f.BoardMaker = S(0x04);
                    break;

                case 16: // conjunto de memória física
                    // Offset 5 is the array's use and offset 0x0D is its number of device slots.
                    // Slots adds up every system-memory array, ignoring counts of 0 or of 64 and
                    // above.
                    if (len > 14 && b[p + 5] == 3)          // 3 = memória do sistema
                    {
                        int n = U16(0x0d);
                        if (n > 0 && n < 64) f.Slots += n;
                    }
                    break;

                case 17: // pente de memória
                {
                    // The size field is in MB unless bit 15 is set, in which case it is in KB (so
                    // 0x8000|524288 KB gives 512 MB). The value 0x7FFF means the real size is in
                    // MB in the 32-bit extended field at 0x1C. The values 0 and 0xFFFF skip the
                    // stick entirely.
                    int size = U16(0x0c);
                    long mb = size == 0x7FFF ? U32(0x1c)
                            : (size & 0x8000) != 0 ? (size & 0x7FFF) / 1024
                            : size;
                    if (size == 0) break;                  // slot vazio
                    if (size == 0xFFFF) break;             // ligado, tamanho desconhecido
                    int speed = U16(0x15);
                    int conf = U16(0x20);
                    // A speed of 0xFFFF means the real value sits in the 32-bit extended speed
                    // fields near the end of newer structures. A structure too short for them
                    // yields 0, which keeps the stick out of the checks in Checks.
                    if (speed == 0xFFFF) speed = (int)U32(0x54);
                    if (conf == 0xFFFF) conf = (int)U32(0x58);
                    // The memory type byte maps only 0x22, 0x1A and 0x18 to a name. Any other
                    // value gives an empty Kind, which LikelyJedec never treats as JEDEC.
                    int memType = len > 0x12 ? b[p + 0x12] : 0;
                    string bank = S(0x11), loc = S(0x10);
                    f.Sticks.Add(new FwStick
                    {
                        Locator = loc, Bank = bank, Channel = ChannelOf(bank, loc), SizeMb = mb,
                        Kind = memType == 0x22 ? "DDR5" : memType == 0x1A ? "DDR4" : memType == 0x18 ? "DDR3" : "",
                        Speed = speed, Configured = conf, MilliVolts = U16(0x26), Part = S(0x1A)
                    });
                    break;
                }

                case 43: // TPM
                    if (len >= 0x12)
                    {
                        // The vendor ID is the raw 4 ASCII bytes at offset 4, with trailing zeros
                        // and spaces removed.
                        f.TpmVendor = Encoding.ASCII.GetString(b, p + 4, 4).TrimEnd('\0', ' ');
                        // A major spec version of 2 means a TPM 2.0 device. The two 32-bit
                        // firmware version fields are split into high and low halves to give four
                        // parts, so 0x0003005A followed by 0x00000005 gives 3.90.0.5.
                        if (b[p + 8] == 2)
                        {
                            uint v1 = (uint)U32(0x0a), v2 = (uint)U32(0x0e);
                            f.TpmFw = new[] { (int)(v1 >> 16), (int)(v1 & 0xFFFF),
                                              (int)(v2 >> 16), (int)(v2 & 0xFFFF) };
                        }
                    }
                    break;
            }
        }

        // O canal sai do nome do banco ("P0 CHANNEL A") e do localizador ("DIMM_A1").
        public static string ChannelOf(string bank, string loc)
        {
            // Tried in order: "CHANNEL x" in the bank name, the same in the locator, then a letter
            // plus digit in the locator, either after DIMM or at its start. "P0 CHANNEL A" gives
            // A, "DIMM_B1" gives B, and "A2" gives A. No match returns empty, which disables the
            // dual-channel check.
            var m = Regex.Match(bank, @"CHANNEL\s*([A-H])\b", RegexOptions.IgnoreCase);
            if (!m.Success) m = Regex.Match(loc, @"CHANNEL\s*([A-H])", RegexOptions.IgnoreCase);
            if (!m.Success) m = Regex.Match(loc, @"(?:DIMM[_\s]?|^)([A-H])\d\b", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.ToUpperInvariant() : "";
        }

        // ---------------- ACPI / OEM ----------------

        // Tabela ACPI como texto: as placas escrevem o nome da fábrica no cabeçalho mesmo
        // quando o fabricante anunciado é outro.
        static string AcpiText(string sig)
        {
            try
            {
                // The four signature letters are read as a little-endian uint to form the table
                // id.
                uint id = BitConverter.ToUInt32(Encoding.ASCII.GetBytes(sig), 0);
                byte[] b = Table(ACPI, id);
                // Only the bytes after the 36-byte ACPI table header are kept. Non-printable bytes
                // turn into spaces, and whitespace runs collapse into one space, so embedded names
                // come out as readable words. A missing or header-only table gives "".
                if (b == null || b.Length <= 36) return "";
                var sb = new StringBuilder();
                for (int i = 36; i < b.Length; i++)
                    sb.Append(b[i] >= 32 && b[i] < 127 ? (char)b[i] : ' ');
                return Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
            }
            catch { return ""; }
        }

        /// <summary>
        /// Matches the uppercase maker and product text against brands, and the first hit wins. MSI
        /// and HP must appear as whole words, so that longer words that merely contain those
        /// letters do not match.
        /// </summary>
        static void Brand(FirmwareInfo f)
        {
            string who = (f.BoardMaker + " " + f.BoardProduct).ToUpperInvariant();
            string b =
                who.Contains("ASUS") ? "asus" :
                who.Contains("MICRO-STAR") || Regex.IsMatch(who, @"\bMSI\b") ? "msi" :
                who.Contains("GIGABYTE") ? "gigabyte" :
                who.Contains("ASROCK") ? "asrock" :
                who.Contains("BIOSTAR") ? "biostar" :
                who.Contains("DELL") ? "dell" :
                who.Contains("HEWLETT") || Regex.IsMatch(who, @"\bHP\b") ? "hp" :
                who.Contains("LENOVO") ? "lenovo" :
                who.Contains("ACER") ? "acer" : "generic";

            // Placa rebatizada: o fabricante anunciado não diz nada, mas a tabela ACPI ainda
            // traz BIOSTAR. Manda a mesma família de telas.
            if (b == "generic" && f.OemTag.IndexOf("BIOSTAR", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                b = "biostar";
                f.Rebranded = true;
            }
            f.Brand = b;
        }

        // Versão do fTPM fora do SMBIOS, pelo registro.
        static void TpmFromRegistry(FirmwareInfo f)
        {
            try
            {
                using (var k = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\TPM\WMI"))
                {
                    string v = k == null ? null : k.GetValue("TaskFirmwareVersion") as string;
                    if (v == null) return;
                    string[] p = v.Split('.');
                    if (p.Length != 4) return;
                    var n = new int[4];
                    for (int i = 0; i < 4; i++) if (!int.TryParse(p[i], out n[i])) return;
                    f.TpmFw = n;
                }
            }
            catch {}
        }

        // ---------------- virtualização ----------------

        static void Virtualization(FirmwareInfo f)
        {
            // Kernel32 conhece o estado da virtualização de processador sem gritar com o driver.
            try { f.VirtOn = IsProcessorFeaturePresent(21); f.VirtKnown = true; }
            catch {}
            // If WMI reports several computer system objects, the last one decides Hypervisor. A
            // failed query leaves it at its default.
            try
            {
                using (var s = new ManagementObjectSearcher(@"root\cimv2",
                    "SELECT HypervisorPresent FROM Win32_ComputerSystem"))
                    foreach (ManagementObject o in s.Get())
                    {
                        var v = o["HypervisorPresent"];
                        f.Hypervisor = v is bool && (bool)v;
                    }
            }
            catch {}
            // A running hypervisor forces VirtOn to true, whatever the processor feature query
            // returned.
            if (f.Hypervisor) f.VirtOn = true;
        }

        // ---------------- Resizable BAR: a janela da VRAM sai do Device Manager ----------------

        static void Rebar(FirmwareInfo f)
        {
            // Hardware.Get supplies the GPU name and its VRAM in bytes, and the shift by 20 turns
            // that into MB. Capability comes only from the name pattern in RebarGpu.
            var hw = Hardware.Get();
            f.Gpu = hw.Gpu;
            f.VramMb = (long)hw.Vram >> 20;
            f.RebarCapable = RebarGpu(hw.Gpu);

            string pnp = "";
            // The WMI controller is matched to that GPU by display name. If several controllers
            // share the name, the last PNP id wins. Only PCI devices go on to the Configuration
            // Manager lookup.
            using (var s = new ManagementObjectSearcher(@"root\cimv2",
                "SELECT Name, PNPDeviceID FROM Win32_VideoController"))
                foreach (ManagementObject o in s.Get())
                    if (string.Equals((o["Name"] ?? "").ToString(), hw.Gpu, StringComparison.OrdinalIgnoreCase))
                        pnp = (o["PNPDeviceID"] ?? "").ToString();
            if (pnp.Length == 0 || !pnp.StartsWith(@"PCI\", StringComparison.OrdinalIgnoreCase)) return;

            if (CM_Locate_DevNodeW(out uint dev, pnp, 0) != 0) return;
            if (CM_Get_First_Log_Conf(out IntPtr lc, dev, 2) != 0) return;     // config. alocada (ALLOC_LOG_CONF)
            try
            {
                // A janela da VRAM é o maior intervalo de memória (MEM / MEM64) alocado ao aparelho.
                long best = 0;
                // The log conf handle lc is only the starting point. Each descriptor handle is
                // freed on the following step, cur is updated before any continue, and the last
                // one is freed after the loop. lc itself is released in the finally block.
                IntPtr cur = lc, next;
                bool firstPass = true;
                while (CM_Get_Next_Res_Des(out next, cur, 0, out uint rt, 0) == 0)
                {
                    if (!firstPass) CM_Free_Res_Des_Handle(cur);
                    firstPass = false;
                    cur = next;
                    if (rt != 1 && rt != 7) continue;                          // MEM / MEM64
                    if (CM_Get_Res_Des_Data_Size(out uint sz, next, 0) != 0 || sz < 24) continue;
                    var buf = new byte[sz];
                    if (CM_Get_Res_Des_Data(next, buf, sz, 0) != 0) continue;
                    // In the memory descriptor data, the allocated start and end addresses are
                    // 64-bit values at offsets 8 and 16. The end is inclusive, so a range from
                    // 0xE0000000 to 0xEFFFFFFF measures 256 MB.
                    ulong start = BitConverter.ToUInt64(buf, 8), end = BitConverter.ToUInt64(buf, 16);
                    if (end <= start) continue;
                    best = Math.Max(best, (long)(end - start + 1) >> 20);
                }
                if (!firstPass) CM_Free_Res_Des_Handle(cur);
                if (best > 0)
                {
                    f.BarMb = best;
                    // A window is recorded even when VRAM is 256 MB or less, but it only counts as
                    // known above that size. Checks and Report both depend on BarKnown.
                    f.BarKnown = f.VramMb > 256;            // 256 MB é a BAR do aparelho antigo: leitura falha
                }
            }
            finally { CM_Free_Log_Conf_Handle(lc); }
        }

        /// <summary>
        /// A name-only list of cards treated as Resizable BAR capable. For example, "Radeon RX 6700
        /// XT", "GeForce RTX 3060" and "Arc A770" match, while "RTX 2080" does not.
        /// </summary>
        public static bool RebarGpu(string gpu)
        {
            return Regex.IsMatch(gpu ?? "", @"RX\s*[679]\d{3}|RTX\s*(30|40|50)\d0|RTX\s*A\d|\bArc\b",
                RegexOptions.IgnoreCase);
        }

        // ---------------- máquinas fingidas ----------------
        //
        // FOLGA_FAKE_FIRMWARE: perfis separados por vírgula, espaço ou ponto e vírgula.
        // O que listar vale; o resto nasce da máquina real.
        static void Apply(FirmwareInfo f, string spec)
        {
            // Any non-empty spec marks the info as fake, even when none of its tokens is known,
            // and that alone turns RebootToFirmware into test mode. Tokens are applied left to
            // right, so "ok,rebar-off" ends with the BAR off. Unknown or empty tokens are ignored.
            if (spec.Length == 0) return;
            f.Fake = true;
            foreach (string raw in spec.Split(',', ' ', ';'))
            {
                string v = raw.Trim().ToLowerInvariant();
                switch (v)
                {
                    case "ok":
                        // The "ok" profile builds a machine with no issues: dual-channel memory at
                        // its rated speed, BAR on, virtualization, UEFI with Secure Boot, and an
                        // AMD fTPM version FtpmOld accepts.
                        Sticks(f, 2, 3200, 3200, 1350, false); Bar(f, true);
                        f.VirtOn = true; f.VirtKnown = true; f.Uefi = true; f.SecureBoot = 1;
                        f.TpmVendor = "AMD"; f.TpmFw = new[] { 3, 91, 0, 5 };
                        break;
                    case "xmp-off":
                        Sticks(f, 2, 3200, 2133, 1200, false); break;
                    case "jedec":
                        Sticks(f, 2, 2400, 2400, 1200, false); break;
                    case "same-channel":
                        Sticks(f, 2, 3200, 3200, 1350, true); f.Slots = 4; break;
                    case "single":
                        Sticks(f, 1, 3200, 3200, 1350, false); f.Slots = 2; break;
                    case "rebar-off":
                        Bar(f, false); break;
                    case "rebar-on":
                        Bar(f, true); break;
                    case "ftpm-old":
                        f.TpmVendor = "AMD"; f.TpmFw = new[] { 3, 42, 0, 5 };
                        f.BiosDate = new DateTime(2021, 3, 10); f.BiosVersion = "1.20"; break;
                    case "virt-off":
                        f.VirtOn = false; f.Hypervisor = false; f.VirtKnown = true; break;
                    case "legacy":
                        f.Uefi = false; f.SecureBoot = -1; break;
                    case "secure-off":
                        f.SecureBoot = 0; break;
                    case "intel":
                        f.CpuAmd = false; f.TpmVendor = "INTC"; break;
                    case "asus":
                        Board(f, "asus", "ASUSTeK COMPUTER INC.", "TUF GAMING B550M-PLUS"); break;
                    case "msi":
                        Board(f, "msi", "Micro-Star International Co., Ltd.", "MAG B550M MORTAR (MS-7C94)"); break;
                    case "gigabyte":
                        Board(f, "gigabyte", "Gigabyte Technology Co., Ltd.", "B550M AORUS ELITE"); break;
                    case "asrock":
                        Board(f, "asrock", "ASRock", "B550M Steel Legend"); break;
                    case "biostar":
                        Board(f, "biostar", "BIOSTAR Group", "B550MH"); break;
                    case "dell":
                        Board(f, "dell", "Dell Inc.", "0K3CM7"); break;
                    case "generic":
                        Board(f, "generic", "To Be Filled By O.E.M.", "Default string"); break;
                }
            }
        }

        // Pentes de 8 GB. `sameChannel` pendura os dois no mesmo canal pra testar o aviso.
        static void Sticks(FirmwareInfo f, int n, int speed, int conf, int mv, bool sameChannel)
        {
            // This replaces all real sticks. The first stick goes on channel A and the rest on B,
            // unless sameChannel puts them all on A, which is what triggers the channel warning in
            // Checks.
            f.Sticks.Clear();
            for (int i = 0; i < n; i++)
            {
                string ch = sameChannel || i == 0 ? "A" : "B";
                f.Sticks.Add(new FwStick
                {
                    Bank = "P0 CHANNEL " + ch, Locator = "DIMM " + (sameChannel ? i : 0),
                    Channel = ch, SizeMb = 8192, Kind = "DDR4",
                    Speed = speed, Configured = conf, MilliVolts = mv
                });
            }
            // Slots is only raised, never lowered: it becomes at least max(2, n), so one stick
            // still shows two slots.
            if (f.Slots < n) f.Slots = Math.Max(2, n);
        }

        /// <summary>
        /// Makes the fake BAR reading pass the conditions in Checks: VRAM above 256 MB, a name
        /// RebarGpu accepts, and BarKnown set. "Off" is a 256 MB window, and "on" is a window as
        /// large as the VRAM.
        /// </summary>
        static void Bar(FirmwareInfo f, bool on)
        {
            if (f.VramMb <= 256) f.VramMb = 8192;
            if (!RebarGpu(f.Gpu)) f.Gpu = "AMD Radeon RX 7600";
            f.RebarCapable = true;
            f.BarKnown = true;
            f.BarMb = on ? f.VramMb : 256;
        }

        // Fingir a placa de uma marca troca só a placa; o resto continua desta máquina.
        static void Board(FirmwareInfo f, string brand, string maker, string product)
        {
            // Rebranded is cleared so a real rebadged detection does not mix with the fake brand.
            // Slots, sticks and everything else stay as read.
            f.Brand = brand; f.BoardMaker = maker; f.BoardProduct = product; f.Rebranded = false;
        }

        // O texto do --firmware-read.
        public static string Report(FirmwareInfo f)
        {
            // Only reads f; it recomputes Checks, Key and FtpmOld. Unknown values print as "?",
            // and a BiosDate left at DateTime.MinValue means the date never parsed.
            var x = new StringBuilder();
            x.AppendLine("folga 1.1.4 --firmware-read" + (f.Fake ? " (simulado: " + FakeSpec + ")" : ""));
            x.AppendLine("BIOS: " + f.BiosVendor + " " + f.BiosVersion + " de " +
                (f.BiosDate > DateTime.MinValue ? f.BiosDate.ToString("yyyy-MM-dd") : "?") +
                (f.Uefi ? " · UEFI" : " · legado"));
            x.AppendLine("Placa: " + f.BoardMaker + " " + f.BoardProduct +
                " · marca para o guia: " + f.Brand + (f.Rebranded ? " (rebatizada)" : "") + " · tecla: " + Key(f));
            if (f.OemTag.Length > 0) x.AppendLine("ACPI BHMB: " + f.OemTag);
            x.AppendLine("Processador: " + (f.CpuAmd ? "AMD" : "Intel"));
            x.AppendLine("Slots de memória (SMBIOS 16): " + f.Slots);
            foreach (FwStick m in f.Sticks)
                x.AppendLine("  pente " + m.Bank + " / " + m.Locator + ": " +
                    m.SizeMb + " MB " + m.Kind + " suporta " + m.Speed + " configurado " +
                    m.Configured + " a " + m.MilliVolts + " mV · canal " +
                    (m.Channel.Length > 0 ? m.Channel : "?") + (m.Part.Length > 0 ? " · " + m.Part : ""));
            x.AppendLine("GPU: " + f.Gpu + " · VRAM " + f.VramMb + " MB · maior janela " +
                f.BarMb + " MB" + (f.BarKnown ? (f.RebarOn ? " · Resizable BAR LIGADO" : " · Resizable BAR DESLIGADO")
                    : " · não deu pra medir") + (f.RebarCapable ? "" : " · placa sem suporte oficial"));
            x.AppendLine("Virtualização: " + (f.VirtKnown ? (f.VirtOn ? "ligada" : "desligada") : "?") +
                (f.Hypervisor ? " · hipervisor rodando" : ""));
            x.AppendLine("Secure Boot: " + (f.SecureBoot == 1 ? "ligado" : f.SecureBoot == 0 ? "desligado" : "não disponível"));
            x.AppendLine("TPM: " + (f.TpmVendor.Length > 0 ? f.TpmVendor : "?") +
                " firmware " + (f.TpmFwText.Length > 0 ? f.TpmFwText : "?") + (FtpmOld(f) ? " · ANTIGO (stutter do fTPM)" : ""));
            x.AppendLine("Reiniciar direto na BIOS: " + (CanRebootToFirmware(f) ? "disponível" : "não (sem UEFI)"));
            x.AppendLine("Checks:");
            foreach (FwCheck c in Checks(f))
                x.AppendLine("  [" + (c.Issue ? "ver" : "ok") + "] " + c.Topic + ": " + c.Title + " · " + c.Detail);
            return x.ToString();
        }

        /// <summary>
        /// The display name for each brand code that Brand or Board set. The generic code and
        /// anything else give an empty string.
        /// </summary>
        public static string BrandName(FirmwareInfo f)
        {
            switch (f.Brand)
            {
                case "asus": return "ASUS";
                case "msi": return "MSI";
                case "gigabyte": return "Gigabyte";
                case "asrock": return "ASRock";
                case "biostar": return "Biostar";
                case "dell": return "Dell";
                case "hp": return "HP";
                case "lenovo": return "Lenovo";
                case "acer": return "Acer";
                default: return "";
            }
        }

        // Tecla de entrar na BIOS de cada marca.
        public static string Key(FirmwareInfo f)
        {
            // The generic brand and any unknown code fall back to suggesting both Del and F2.
            switch (f.Brand)
            {
                case "asus": case "msi": case "gigabyte": case "biostar": return "Del";
                case "asrock": return "F2 " + L.T("ou") + " Del";
                case "dell": case "acer": return "F2";
                case "hp": return "F10";
                case "lenovo": return "F1 " + L.T("ou") + " F2";
                default: return "Del " + L.T("ou") + " F2";
            }
        }

        // Onde cada opção fica na BIOS de cada marca: caminho, opção e valor.
        // Dell, HP, Lenovo e Acer entram juntas como 'oem'.
        public static string[][] Where(FirmwareInfo f, string topic)
        {
            // Each row is {menu path, option, value}, and rebar returns several rows to follow in
            // order. The xmp and virt text depends on CpuAmd. An unknown topic gives an empty
            // array rather than null.
            string b = f.Brand;
            if (b == "dell" || b == "hp" || b == "lenovo" || b == "acer") b = "oem";
            switch (topic)
            {
                case "xmp":
                    switch (b)
                    {
                        case "asus": return new[] { new[] { "Ai Tweaker", "Ai Overclock Tuner", f.CpuAmd ? "D.O.C.P. / EXPO" : "XMP I" } };
                        case "msi": return new[] { new[] { "OC", f.CpuAmd ? "A-XMP / EXPO" : "Extreme Memory Profile (X.M.P.)", L.T("Perfil 1") } };
                        case "gigabyte": return new[] { new[] { "Tweaker", "Extreme Memory Profile (X.M.P.)", L.T("Perfil 1") } };
                        case "asrock": return new[] { new[] { "OC Tweaker > DRAM Configuration", "DRAM Profile / Load XMP Setting", "XMP 2.0 Profile 1" } };
                        case "biostar": return new[] { new[] { "O.N.E. (Overclocking)", "Memory Profile / XMP", L.T("Perfil 1") } };
                        case "oem": return new[] { new[] { L.T("Notebooks e PCs de marca"), L.T("quase nunca têm essa opção"), "" } };
                        default: return new[] { new[] { L.T("aba de Overclocking (ou Advanced > AMD Overclocking)"), "Memory Profile / XMP / DOCP", L.T("Perfil 1") } };
                    }
                case "rebar":
                    string bar = "Above 4G Decoding", rz = "Re-Size BAR Support";
                    string[] csm = { "Boot", "CSM Support", "Disabled" };
                    switch (b)
                    {
                        case "asus": return new[] { new[] { "Advanced > PCI Subsystem Settings", bar, "Enabled" }, new[] { "Advanced > PCI Subsystem Settings", rz, "Auto / Enabled" }, csm };
                        case "msi": return new[] { new[] { "Settings > Advanced > PCI Subsystem Settings", "Above 4G memory / Crypto Currency mining", "Enabled" }, new[] { "Settings > Advanced > PCI Subsystem Settings", rz, "Enabled" }, csm };
                        case "gigabyte": return new[] { new[] { "Settings > IO Ports", bar, "Enabled" }, new[] { "Settings > IO Ports", rz, "Auto / Enabled" }, new[] { "Boot", "CSM Support", "Disabled" } };
                        case "asrock": return new[] { new[] { "Advanced > PCI Configuration", bar, "Enabled" }, new[] { "Advanced > PCI Configuration", rz + " / C.A.M.", "Enabled" }, new[] { "Boot > CSM", "CSM", "Disabled" } };
                        case "oem": return new[] { new[] { L.T("Notebooks e PCs de marca"), L.T("às vezes ligam sozinhos numa BIOS nova"), "" } };
                        default: return new[] { new[] { "Advanced > PCI Subsystem Settings", bar, "Enabled" }, new[] { "Advanced > PCI Subsystem Settings", rz, "Enabled" }, csm };
                    }
                case "virt":
                    string amd = f.CpuAmd ? "SVM Mode" : "Intel Virtualization Technology";
                    switch (b)
                    {
                        case "msi": return new[] { new[] { "OC > Advanced CPU Configuration", amd, "Enabled" } };
                        case "gigabyte": return new[] { new[] { "Tweaker > Advanced CPU Settings", amd, "Enabled" } };
                        case "oem": return new[] { new[] { "Advanced / Configuration", "Virtualization Technology", "Enabled" } };
                        default: return new[] { new[] { "Advanced > CPU Configuration", amd, "Enabled" } };
                    }
                case "secureboot":
                    switch (b)
                    {
                        case "asus": return new[] { new[] { "Boot > Secure Boot", "OS Type", "Windows UEFI mode" } };
                        case "msi": return new[] { new[] { "Settings > Security > Secure Boot", "Secure Boot", "Enabled" } };
                        case "asrock": return new[] { new[] { "Security", "Secure Boot", "Enabled" } };
                        case "gigabyte": return new[] { new[] { "Boot", "Secure Boot", "Enabled" } };
                        default: return new[] { new[] { "Security > Secure Boot", "Secure Boot", "Enabled" } };
                    }
                case "ftpm":
                    switch (b)
                    {
                        case "asus": return new[] { new[] { "Tool", "ASUS EZ Flash 3", "" } };
                        case "msi": return new[] { new[] { L.T("botão no topo"), "M-Flash", "" } };
                        case "gigabyte": return new[] { new[] { L.T("tecla F8 ou botão no topo"), "Q-Flash", "" } };
                        case "asrock": return new[] { new[] { "Tool", "Instant Flash", "" } };
                        case "biostar": return new[] { new[] { "Tool / Smart", "BIO-Flasher", "" } };
                        case "oem": return new[] { new[] { L.T("app de suporte da marca"), L.T("atualização de BIOS"), "" } };
                        default: return new[] { new[] { "Tool", L.T("ferramenta de atualização (Flash)"), "" } };
                    }
            }
            return new string[0][];
        }
    }
}
