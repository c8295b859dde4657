/*
 * Loads program and file icons for display, and shows a page with the PC's hardware summary plus
 * live CPU, GPU and RAM meters. Icons turns Windows icon strings or file paths into bitmaps
 * through shell32. It matches program names against the registry uninstall entries, and caches
 * every lookup result, including null, behind one lock. When opened the first time, HardwarePage
 * reads hardware, driver and firmware data on a background thread and then renders on the UI
 * thread. A second thread samples counters every second until Close raises the generation number.
 * SpecRows builds the row list both for the page, with clickable actions, and for the plain-text
 * Report.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga {
    // Ícones dos programas. Extrair um ícone do arquivo a cada célula
    // redesenharia o mesmo ícone dezenas de vezes; o resultado, inclusive
    // o vazio, vai para um cache.
    static class Icons {
        /// <summary>
        /// Keys are compared case-insensitively, and a null value means a lookup that already
        /// failed, so it is not tried again. FromSpec stores the raw spec string here, while
        /// ForPath stores "path:" keys in the same dictionary.
        /// </summary>
        static readonly Dictionary<string, Image> cache =
            new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards both cache and byName; FromSpec, ForPath and Map each take it for the whole
        /// lookup.
        /// </summary>
        static readonly object gate = new object();
        /// <summary>
        /// Stays null until the first Map call, is then filled once and is never reloaded while the
        /// process runs.
        /// </summary>
        static Dictionary<string, string> byName;

        // Especificação no formato do Windows: "c:\arquivo.exe,0" ou "c:\ícone.ico".
        public static Image FromSpec(string spec) {
            // Empty input returns null without creating a cache entry.
            if (string.IsNullOrEmpty(spec)) return null;
            lock (gate) {
                Image cached;
                if (cache.TryGetValue(spec, out cached)) return cached;
                Image img = null;
                try {
                    // Environment variables are expanded first, so "%SystemRoot%\app.exe,2"
                    // becomes a real path before it is split.
                    string s = Environment.ExpandEnvironmentVariables(spec.Trim());
                    int index = 0, comma = s.LastIndexOf(',');
                    // A trailing ",N" becomes the icon index only if the comma is not the first
                    // character and N parses as an integer. "C:\app.exe,-3" gives path
                    // "C:\app.exe" and index -3, while "C:\a,b.exe" is kept whole with index 0.
                    if (comma > 0 && int.TryParse(s.Substring(comma + 1).Trim(), out index)) s = s.Substring(0, comma);
                    // Quotes come off after the index is split, so "\"C:\app.exe\",0" still yields
                    // C:\app.exe.
                    s = s.Trim().Trim('"');
                    if (System.IO.File.Exists(s)) {
                        if (s.EndsWith(".ico", StringComparison.OrdinalIgnoreCase)) {
                            // .ico files are loaded at 32×32 and need no handle cleanup because
                            // the Icon is disposed.
                            using (Icon ic = new Icon(s, 32, 32)) img = ic.ToBitmap();
                        } else {
                            IntPtr[] big = new IntPtr[1];
                            // Only one large icon is requested; a zero count or zero handle leaves
                            // img null.
                            if (ExtractIconEx(s, index, big, null, 1) > 0 && big[0] != IntPtr.Zero) {
                                using (Icon ic = Icon.FromHandle(big[0]))
                                    img = new Bitmap(ic.ToBitmap());
                                // Icon.FromHandle does not own the handle, so the one
                                // ExtractIconEx allocated is released here.
                                DestroyIcon(big[0]);
                            }
                        }
                    }
                } catch { img = null; }
                cache[spec] = img;
                return img;
            }
        }

        // O ícone do próprio arquivo.
        public static Image ForPath(string path) {
            if (string.IsNullOrEmpty(path)) return null;
            lock (gate) {
                // The prefix keeps path entries apart from spec entries, so the same string passed
                // to both methods gets two separate cache entries.
                string key = "path:" + path;
                Image cached;
                if (cache.TryGetValue(key, out cached)) return cached;
                Image img = null;
                try {
                    SHFILEINFO info = new SHFILEINFO();
                    // On success the shell fills info.hIcon, which is copied into a bitmap and
                    // then destroyed below.
                    if (SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), 0x100) != IntPtr.Zero
                            && info.hIcon != IntPtr.Zero) {
                        using (Icon ic = Icon.FromHandle(info.hIcon))
                            img = new Bitmap(ic.ToBitmap());
                        DestroyIcon(info.hIcon);
                    }
                } catch { img = null; }
                cache[key] = img;
                return img;
            }
        }

        // O ícone do programa pelo endereço da tabela de desinstalação.
        // Nome igual, prefixo (a linha tem "…") ou a tabela contida no nome.
        public static Image ForApp(string name) {
            // No lock here; Map and FromSpec each lock on their own.
            if (string.IsNullOrEmpty(name)) return null;
            var map = Map();
            string spec;
            // Tries an exact, case-insensitive match first.
            if (map.TryGetValue(name, out spec)) return FromSpec(spec);
            // Shortened names lose their trailing ellipsis, dots and spaces, so "Visual Studio
            // Code…" is matched as "Visual Studio Code".
            string prefix = name.TrimEnd('…', '.', ' ');
            string hit = null;
            // The first uninstall name that starts with the shortened name wins, taken in
            // dictionary enumeration order.
            foreach (string k in map.Keys)
                if (k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { hit = k; break; }
            // Fallback: an uninstall name that the given name starts with, e.g. key "Steam" for
            // "Steam Client". Keys shorter than 4 characters are ignored so that very short names
            // do not match.
            if (hit == null) foreach (string k in map.Keys)
                if (prefix.StartsWith(k, StringComparison.OrdinalIgnoreCase) && k.Length >= 4) { hit = k; break; }
            return hit == null ? null : FromSpec(map[hit]);
        }

        /// <summary>
        /// Reads the uninstall tables once and maps DisplayName to DisplayIcon.
        /// </summary>
        static Dictionary<string, string> Map() {
            lock (gate) {
                if (byName != null) return byName;
                byName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Machine-wide entries, the 32-bit registry view on 64-bit Windows, and entries
                // for the current user only.
                Tuple<RegistryKey, string>[] roots = {
                    Tuple.Create(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"),
                    Tuple.Create(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"),
                    Tuple.Create(Registry.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall")
                };
                foreach (var r in roots) {
                    // Each root has its own try, so an unreadable or failing root does not stop
                    // the others.
                    try {
                        using (RegistryKey parent = r.Item1.OpenSubKey(r.Item2)) {
                            if (parent == null) continue;
                            foreach (string sub in parent.GetSubKeyNames()) {
                                using (RegistryKey k = parent.OpenSubKey(sub)) {
                                    if (k == null) continue;
                                    string n = (k.GetValue("DisplayName") as string ?? "").Trim();
                                    string ic = (k.GetValue("DisplayIcon") as string ?? "").Trim();
                                    // Entries without a name or an icon are skipped, and for
                                    // duplicate names the first one read is kept, so earlier roots
                                    // take precedence.
                                    if (n.Length > 0 && ic.Length > 0 && !byName.ContainsKey(n)) byName[n] = ic;
                                }
                            }
                        }
                    } catch { }
                }
                return byName;
            }
        }

        /// <summary>
        /// Sequential Unicode layout with fixed 260- and 80-character strings, so Marshal.SizeOf
        /// matches what SHGetFileInfo expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO {
            public IntPtr hIcon; public int iIcon; public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfo(string path, uint attributes, ref SHFILEINFO info, uint size, uint flags);
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int ExtractIconEx(string file, int index, IntPtr[] large, IntPtr[] small, int count);
        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr handle);
    }

    internal sealed class HardwarePage : Page {
        /// <summary>
        /// Extra section codes sent through the same open callback as the detail sections 0–3, kept
        /// outside that range so Render's handler can route them to their own pages.
        /// </summary>
        const int CpuControl = 10, RankingRow = 11;
        static EventHandler rt;

        public override string Tab { get { return L.T("Hardware"); } }
        readonly Meters meters = new Meters();
        readonly RowList specs = new RowList();
        readonly Btn bench = new Btn(L.T("Testar desempenho"), false);
        HwInfo info;
        DriverStatus driver;
        FirmwareInfo fw;
        /// <summary>
        /// Written on the UI thread and read by the live thread. Each StartLive takes a new number,
        /// and a loop stops as soon as its number is no longer current.
        /// </summary>
        volatile int liveGen;

        public HardwarePage(MainForm host) : base(host) {
            Controls.Add(meters);
            Controls.Add(specs);
            Controls.Add(bench);
            // Records the origin page before switching to the benchmark page.
            bench.Click += delegate { BenchPage.From = typeof(HardwarePage); Host.Show(typeof(BenchPage)); };
            secondary.Click += delegate { Tweaks.OpenGpuTool(); };
            primary.Click += delegate {
                if (info == null) return;
                // If the clipboard fails, the handler returns quietly and shows no confirmation.
                try { Clipboard.SetText(Report(info)); } catch { return; }
                footer.Set(L.T("Copiado. É só colar onde quiser."), Theme.Brand, 15f);
                // After 2.5 s the footer goes back to its normal text and color.
                Host.Later(2500, () => footer.Set(FooterText(), Theme.Tertiary, 15f));
            };
        }
        /// <summary>
        /// Moves the footer's left edge to 16 scaled units right of the bench button and keeps its
        /// right edge; the width never goes below zero.
        /// </summary>
        void FooterBesideBench() {
            int x = bench.Right + Theme.S(16f);
            footer.Bounds = new Rectangle(x, footer.Top, Math.Max(0, footer.Right - x), footer.Height);
        }
        static string FooterText() {
            return "";
        }

        // O mesmo resumo que a aba traz, em texto corrido, para colar num suporte.
        public static string Report(HwInfo h) {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(L.F("Specs do PC (folga {0})", "1.1.4"));
            FirmwareInfo fw = null;
            try { fw = Firmware.Get(); } catch { }
            // Each line reads "- Title: Detail · Right", with empty parts left out.
            foreach (Row r in SpecRows(h, null, Drivers.Check(h), fw, null))
                sb.AppendLine("- " + r.Title + (r.Detail.Length > 0 ? ": " + r.Detail : "")
                    + (r.Right.Length > 0 ? " · " + r.Right : ""));
            return sb.ToString();
        }

        protected override void LayoutBody() {
            // Meters switch to their compact form when the page is shorter than 560 scaled units.
            meters.Compact = Height < Theme.S(560f);
            meters.Bounds = new Rectangle(Left0, Theme.S(204f), ContentWidth, meters.Height);
            specs.Bounds = ListArea(meters.Bottom + Theme.S(18f));
            // Centers the bench button vertically 48 scaled units above the bottom edge.
            bench.Location = new Point(Left0, Height - Theme.S(48f) - bench.Height / 2);
            FooterBesideBench();
        }

        public override void Open() {
            // Hardware is read only once; after that, Open re-renders the stored info straight
            // away.
            if (info == null) {
                sentence.Set(new[] {
                    new[] { Run.Gray(L.T("Lendo o hardware")) },
                    new[] { Run.Gray(L.T("do seu PC…")) }
                });
                lead.Set("", Theme.Secondary, 15f);
                new System.Threading.Thread(delegate() {
                    HwInfo h = Hardware.Get();
                    DriverStatus drv = Drivers.Check(h);
                    FirmwareInfo f = null;
                    try { f = Firmware.Get(); } catch { }
                    // All three fields are set together on the UI thread before Render, so Render
                    // never sees a partial result.
                    Ui(delegate { info = h; driver = drv; fw = f; Render(); });
                }) { IsBackground = true }.Start();
            } else {
                Render();
            }
            var gpu = Tweaks.GpuTool();
            footer.Set(FooterText(), Theme.Tertiary, 15f);
            // The second button gets a label only when a GPU tool was found.
            Buttons(L.T("Copiar specs"), gpu == null ? null : L.F("Abrir {0}", L.T(gpu.Value.Key)));
            FooterBesideBench();
            Cascade(meters, specs, bench);
            // Starts even while info is still loading; Show and the live loop handle a null info.
            StartLive();
        }

        /// <summary>
        /// The live thread can still sleep for up to a second before it sees this and exits.
        /// </summary>
        public override void Close() { liveGen++; }

        void Render() {
            HwInfo h = info;
            // Bytes are converted to GiB and rounded: 17,034,000,000 bytes is about 15.86, shown
            // as "16 GB".
            long ram = (long)Math.Round(h.RamTotal / (1024.0 * 1024 * 1024));
            sentence.Set(new[] {
                new[] { Run.Black(h.CpuShort), Run.Gray(L.T(" com")) },
                new[] { Run.Black(h.GpuShort), Run.Gray(L.T(" e ")), Run.Black(ram + " GB") }
            });
            lead.Set(h.Os + L.F(" · ligado há {0}", Uptime(DateTime.Now - h.Boot)), Theme.Secondary, 15f);
            // Routes row clicks: CpuControl and RankingRow open their own pages, and any other
            // code (0–3) opens that details section.
            specs.SetRows(SpecRows(h, delegate(int s) {
                if (s == CpuControl) { Host.Show(typeof(CpuPowerPage)); return; }
                if (s == RankingRow) { Host.ShowRanking(); return; }
                Host.ShowDetails(s);
            }, driver, fw, Host.ShowBiosGuide, delegate { Host.Show(typeof(GpuControlPage)); }));
            footer.Set(FooterText(), Theme.Tertiary, 15f);
            // Meter slots are fixed: 0 CPU, 1 GPU, 2 RAM.
            meters.Details[0] = L.P(h.Cores, "{0} núcleo", "{0} núcleos");
            meters.Details[1] = h.Vram > 0 ? L.F("{0} de VRAM", Format.Size(h.Vram)) : "";
            meters.Invalidate();
        }

        void StartLive() {
            // Starting a new loop makes any older one stop.
            int my = ++liveGen;
            new System.Threading.Thread(delegate() {
                // Calls Hardware.Get() itself instead of using info, which may still be null on
                // the first open.
                using (LiveCounters c = new LiveCounters(Hardware.Get().Gpu)) {
                    while (my == liveGen && !Host.IsDisposed) {
                        // Uma leitura por segundo, em thread de fundo.
                        System.Threading.Thread.Sleep(1000);
                        // Checks again after sleeping so that a closed page takes no further
                        // sample.
                        if (my != liveGen) break;
                        HwInfo hi = info;
                        // Passes 0 as the maximum clock until info has loaded.
                        Sample s = c.Take(hi != null ? hi.MaxMhz : 0);
                        // Checked once more on the UI thread, because Close may run while this
                        // call is queued.
                        Ui(delegate { if (my == liveGen) Show(s); });
                    }
                }
            }) { IsBackground = true }.Start();
        }

        void Show(Sample s) {
            HwInfo h = info;
            // 37.6% CPU shows as "38%" with a fill fraction of 0.376.
            meters.Values[0] = (int)Math.Round(s.Cpu) + "%";
            meters.Fracs[0] = s.Cpu / 100f;
            if (h != null)
                meters.Details[0] = L.P(h.Cores, "{0} núcleo", "{0} núcleos")
                    + (s.CpuGhz > 0.2f ? " · " + Hardware.Ghz(s.CpuGhz * 1000) : "");
            meters.Values[1] = (int)Math.Round(s.Gpu) + "%";
            meters.Fracs[1] = s.Gpu / 100f;
            if (h != null && h.Vram > 0) meters.Details[1] = L.F("{0} de {1} de VRAM", Format.Size(s.VramUsed), Format.Size(h.Vram));
            meters.Values[2] = (int)Math.Round(s.Ram) + "%";
            meters.Fracs[2] = s.Ram / 100f;
            meters.Details[2] = L.F("{0} de {1} em uso", Format.Size(s.RamUsed), Format.Size(s.RamTotal));
            meters.Glide();
        }

        /// <summary>
        /// With a null open (the Report path) the row stays plain; otherwise it gets a "Detalhes"
        /// action that opens the given section.
        /// </summary>
        static Row More(Row r, int section, Action<int> open) {
            if (open == null) return r;
            r.Kind = RowKind.Action;
            r.ActionText = L.T("Detalhes");
            r.Clicked = x => open(section);
            return r;
        }

        // Soma o botão da aba GPU à linha, sem mudar mais nada dela.
        static Row GpuRow(Row r, HwInfo h, Action<int> open, Action control) {
            // Adds the second action only when both callbacks exist and GpuControl reports the GPU
            // as available.
            if (open == null || control == null || !GpuControl.Available(h.Gpu)) return r;
            r.Action2Text = L.T("Ajustar");
            r.Clicked2 = x => control();
            return r;
        }

        static List<Row> SpecRows(HwInfo h, Action<int> open, DriverStatus driver, FirmwareInfo fw, Action<string> guide, Action control = null) {
            bool newer = driver != null && driver.Newer;
            var rows = new List<Row> {
                More(new Row { Title = h.Cpu, Detail = h.CpuDetail }, 0, open),
                new Row { Title = L.T("Cache e instruções"), Detail = h.Cache + (h.Features.Length > 0 ? " · " + h.Features : "") },
                GpuRow(More(new Row { Title = h.Gpu, Detail = h.GpuDetail,
                    Right = newer ? L.T("Tem driver mais novo") : "",
                    RightColor = newer ? Theme.Brand : Color.Empty }, 1, open), h, open, control),
                new Row { Title = L.T("Tela principal"), Detail = h.Display }
            };
            // With open set, the list becomes CPU, CPU control, ranking, cache, GPU, display.
            // Without it, the list is CPU, cache, GPU, display.
            if (open != null)
                rows.Insert(1, new Row { Kind = RowKind.Action, Title = L.T("Controle do processador"),
                    ActionText = L.T("Abrir"),
                    Detail = L.T("Perfis pra jogo e pra silêncio, medidos antes e depois"),
                    Clicked = x => open(CpuControl) });
            if (open != null) {
                // Null before any benchmark has been run, which switches the detail to an
                // explanatory sentence.
                BenchLocal run = BenchLocal.Load();
                rows.Insert(2, new Row {
                    Kind = RowKind.Action, Title = L.T("Ranking do folga"), ActionText = L.T("Ver"),
                    Detail = run != null ? L.F("Nota {0} · sua posição entre PCs iguais ao seu",
                        run.Total.ToString("N0", L.Culture))
                        : L.T("Sua nota contra PCs iguais ao seu, depois do teste de desempenho"),
                    Clicked = x => open(RankingRow) });
            }
            // Index 5 or 3 puts the PCIe row right after the GPU row in both layouts, so changing
            // the inserts above means changing these numbers too.
            if (h.Pcie.Length > 0)
                rows.Insert(open != null ? 5 : 3, new Row { Title = L.T("Barramento da placa de vídeo"), Detail = h.Pcie });
            rows.AddRange(new[] {
                More(new Row {
                    Title = L.F("Memória {0}", h.RamTitle),
                    Detail = h.RamDetail + (h.RamSlots > 0 ? L.F(" · {0} de {1} slots ocupados", h.RamSticks, h.RamSlots) : "")
                }, 2, open)
            });
            // Each stick array holds the title at [0] and the detail at [1].
            foreach (string[] st in h.Sticks)
                rows.Add(new Row { Title = st[0], Detail = st[1] });
            rows.Add(More(new Row {
                Title = h.Board.Length > 0 ? h.Board : L.T("Placa-mãe"),
                Detail = h.Bios
            }, 3, open));
            if (fw != null)
                foreach (FwCheck c in Firmware.Checks(fw)) {
                    // Only problems are listed, plus the xmp check, which is also shown when fine
                    // and marked "Ok".
                    if (!c.Issue && c.Topic != "xmp") continue;
                    string topic = c.Topic;
                    Row r = new Row { Title = c.Title, Detail = c.Detail,
                        Right = c.Issue ? "" : L.T("Ok"),
                        RightColor = c.Issue ? Color.Empty : Theme.Brand };
                    // Only rows with a problem get a "Como fazer" action, and only when a guide
                    // callback was given; the report gets plain rows.
                    if (c.Issue && guide != null) {
                        r.Kind = RowKind.Action;
                        r.ActionText = L.T("Como fazer");
                        r.Clicked = x => guide(topic);
                    }
                    rows.Add(r);
                }
            foreach (DiskInfo d in h.Disks)
                rows.Add(new Row { Title = d.Name, Detail = d.Detail,
                    Right = d.Temperature > 0 ? d.Temperature + " °C" : "",
                    RightColor = d.Temperature >= 70 ? Theme.Danger : Color.Empty });
            if (h.Battery.Length > 0)
                rows.Add(new Row { Title = L.T("Bateria"), Detail = h.Battery });
            rows.Add(new Row { Title = h.Os, Detail = h.OsDetail });
            return rows;
        }

        /// <summary>
        /// One day or more gives days plus whole hours, e.g. "1 dia e 3 h". Under a day gives "2 h
        /// 5 min", and under an hour shows minutes, never less than 1, so 20 seconds reads "1 min".
        /// </summary>
        static string Uptime(TimeSpan t) {
            if (t.TotalDays >= 1)
                return L.P((int)t.TotalDays, "{0} dia", "{0} dias") + (t.Hours > 0 ? L.F(" e {0} h", t.Hours) : "");
            if (t.TotalHours >= 1) return (int)t.TotalHours + " h " + t.Minutes + " min";
            return Math.Max(1, t.Minutes) + " min";
        }
    }
}
