/*
 * Builds the summary tab: a list of checks on disk space, startup programs, game tweaks, memory,
 * disk health, uptime, video driver, junk, RAM channels and firmware, with rows that open the page
 * that handles each one. Scan runs two passes on a background thread: the quick checks are
 * rendered first with a pending placeholder, then the slower junk, memory-stick and firmware
 * checks are appended, sorted and rendered again. The full result is kept in static fields shared
 * by every instance, so Open can reuse it while Fresh accepts it. FillBanner and LayoutBody place
 * an optional banner under the list whenever the feed changes or a render finishes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // Tudo o que importa de uma vez. Cada item leva pra aba que resolve.
    // O lixo, os pentes de RAM e o firmware ficam fora da primeira leitura:
    // entram numa segunda passada, depois que o resto já está na tela.
    sealed class SummaryPage : Page {
        /// <summary>
        /// Last full result from both passes, issues first; null until the first scan completes.
        /// </summary>
        static List<Check> cache;
        /// <summary>
        /// Time the scan started, not when it finished, so a history entry written during the scan
        /// makes the cache stale.
        /// </summary>
        static DateTime cachedAt;

        public override string Tab { get { return L.T("Resumo"); } }

        readonly RowList list = new RowList();
        readonly BannerCard banner = new BannerCard();
        /// <summary>
        /// True from the start of Scan until the second pass is rendered; it blocks overlapping
        /// scans from the secondary button.
        /// </summary>
        bool loading;

        public SummaryPage(MainForm host) : base(host) {
            Controls.Add(list);
            Controls.Add(banner); banner.Visible = false;
            // The feed can change while another tab is shown; the banner is only refilled when
            // this page is visible.
            Feed.Changed += delegate { Ui(delegate { if (Visible) { FillBanner(); LayoutBody(); } }); };
            secondary.Click += delegate { Scan(); };
            // The footer is a link only after a final render; during a scan clicks on it do
            // nothing.
            footer.Click += delegate { if (footer.Link) Host.ShowHistory(); };
        }

        protected override void LayoutBody() {
            Rectangle r = ListArea(Theme.S(204));
            int bottom = r.Bottom;
            // The banner takes its height plus a gap from the bottom of the list area.
            if (banner.Visible) r.Height -= banner.Height + Theme.S(14);
            list.Bounds = r;
            if (banner.Visible)
                banner.Bounds = new Rectangle(r.X, bottom - banner.Height,
                    r.Width - (list.Scrollable ? Theme.S(14) : 0), banner.Height);
        }

        void FillBanner() {
            Question q = Feed.Current.Question;
            Banner b = Feed.Current.Banner;
            // A pending question wins over a feed banner. It is offered only when Config.Anonymous
            // is set and it was neither answered nor dismissed; its dismissal key carries a "q:"
            // prefix so it cannot collide with a banner id.
            if (q != null && Config.Anonymous && !State.Answered.Contains(q.Id) && !State.Dismissed.Contains("q:" + q.Id)) {
                banner.Title = q.Text;
                banner.Text = L.T("Responda com um clique. Vai sem nome.");
                banner.ActionText = L.T("Responder");
                banner.OnAction = delegate { Host.ShowInbox(2); };
                banner.OnClose = delegate { State.Dismissed.Add("q:" + q.Id); State.Save(); HideBanner(); };
                banner.Visible = true;
            } else if (b != null && b.Id.Length > 0 && !State.Dismissed.Contains(b.Id)) {
                banner.Title = b.Title; banner.Text = b.Text;
                // Falls back to a generic action label when the feed gives none.
                banner.ActionText = string.IsNullOrEmpty(b.Action) ? L.T("Ver") : b.Action;
                banner.OnAction = delegate { Host.OpenLink(b.Url); };
                banner.OnClose = delegate { State.Dismissed.Add(b.Id); State.Save(); HideBanner(); };
                banner.Visible = true;
            } else banner.Visible = false;
            banner.Invalidate();
        }

        /// <summary>
        /// The list is laid out again so it regains the space the banner used.
        /// </summary>
        void HideBanner() { banner.Visible = false; LayoutBody(); }

        public override void Open() {
            Cascade(list);
            // A fresh cache renders straight away as final; otherwise a full two-pass scan starts.
            if (Fresh()) Render(cache, false); else Scan();
        }

        // Reabrir a aba não rescana tudo: o resultado vale por dois minutos, desde que
        // nenhuma operação tenha sido registrada no histórico depois dele.
        static bool Fresh() {
            if (cache == null || DateTime.Now - cachedAt > TimeSpan.FromMinutes(2)) return false;
            List<KeyValuePair<DateTime, string>> h = History.Recent(1);
            // cachedAt is rounded down to the whole second before comparing, so a history entry
            // stamped in the same second as the scan start counts as newer. Example: scan at
            // 10:00:05.700 is compared as 10:00:05.000, and an entry at 10:00:05 makes the cache
            // stale.
            return h.Count == 0 || h[0].Key < cachedAt.AddTicks(-(cachedAt.Ticks % TimeSpan.TicksPerSecond));
        }

        void Scan() {
            if (loading) return;
            loading = true;
            // Clears the headline, footer, buttons and rows so the previous result is not shown
            // while scanning.
            sentence.Set(new[] { Run.Gray(L.T("Olhando o seu PC")) }, new[] { Run.Gray(L.T("de cima a baixo…")) });
            lead.Set(L.T("Disco, inicialização, jogos e memória. Leva alguns segundos."), Theme.Secondary, 15);
            footer.Link = false; footer.Set("", Theme.Tertiary, 15);
            Buttons(null, null);
            list.SetRows(new List<Row>());
            new Thread(delegate() {
                DateTime started = DateTime.Now;
                // First pass: disk, startup, game tweaks, memory, disks, uptime and driver.
                List<Check> quick = Gather(false);
                Ui(delegate { Render(quick, true); });
                // Second pass adds junk, memory sticks and firmware; the stable sort puts issues
                // first and keeps order within each group.
                List<Check> all = quick.Concat(Gather(true)).OrderByDescending(c => c.Issue).ToList();
                Ui(delegate {
                    // loading, cache and cachedAt are only changed inside this callback, after the
                    // second pass.
                    loading = false;
                    cache = all;
                    cachedAt = started;
                    Render(all, false);
                });
            }) { IsBackground = true }.Start();
        }

        static List<Check> Gather(bool junkOnly) {
            List<Check> checks = new List<Check>();
            // Second pass only: these three are skipped by the first pass and gathered here.
            if (junkOnly) { Junk(checks); Memory(checks); Bios(checks); return checks; }

            try {
                DriveInfo d = new DriveInfo(Cleaner.SystemDrive);
                // Fraction of the system drive in use. Example: 50 GB free of 500 GB gives 0.9,
                // shown as 90% and flagged because it is above 0.85.
                double used = 1 - (double)d.TotalFreeSpace / d.TotalSize;
                checks.Add(new Check {
                    Title = L.F("Disco {0} {1}% cheio", Cleaner.SystemDrive.TrimEnd('\\'), (int)Math.Round(used * 100)),
                    Detail = L.F("{0} livres de {1}", Format.Size(d.TotalFreeSpace), Format.Size(d.TotalSize)),
                    Issue = used > 0.85,
                    Action = L.T("Ver o que ocupa"), Goes = typeof(SpacePage)
                });
            } catch { }

            Rest(checks);
            return checks.OrderByDescending(c => c.Issue).ToList();
        }

        // A varredura de lixo: roda na segunda passada, depois do número na tela.
        static void Junk(List<Check> checks) {
            try {
                List<Category> cats = Cleaner.Build();
                // Each category is scanned so its Bytes are filled before the sums.
                foreach (Category c in cats) Cleaner.Scan(c);
                // Only selected categories outside the Recycle Bin count as junk to clear; the bin
                // is reported apart in the detail.
                long auto = cats.Where(c => c.Selected && !c.RecycleBin).Sum(c => c.Bytes);
                long bin  = cats.Where(c => c.RecycleBin).Sum(c => c.Bytes);
                checks.Add(new Check {
                    Title = auto >= 100L << 20 ? L.F("{0} de lixo pra apagar", Format.Size(auto)) : L.T("Quase nada de lixo"),
                    Detail = bin >= 100L << 20 ? L.F("Temporários e caches · mais {0} na Lixeira", Format.Size(bin)) : L.T("Temporários e caches"),
                    Issue = auto >= 1L << 30,
                    Action = L.T("Limpar"), Goes = typeof(CleanPage)
                });
            } catch { }
        }

        static List<Check> Rest(List<Check> checks) {
            try {
                // Only enabled startup entries are counted; more than 8 is an issue.
                int n = Startup.Load().Count(i => i.Enabled);
                checks.Add(new Check {
                    Title = L.P(n, "{0} programa abre com o Windows", "{0} programas abrem com o Windows"),
                    Detail = n > 8 ? L.T("Cada um deixa o PC mais lento pra ligar") : L.T("Número tranquilo"),
                    Issue = n > 8,
                    Action = L.T("Revisar"), Goes = typeof(StartupPage)
                });
            } catch { }

            try {
                int n = 0;
                foreach (Tweak t in Tweaks.All())
                    if ((t.Present == null || t.Present()) && Tweaks.IsIssue(t, t.Read != null && t.Read())) n++;
                checks.Add(new Check {
                    Title = n == 0 ? L.T("Jogos sem nada pesando") : L.P(n, "{0} coisa pesando nos jogos", "{0} coisas pesando nos jogos"),
                    Detail = L.T("Gravadores, plano de energia e ajustes do Windows"),
                    Issue = n > 0,
                    Action = L.T("Otimizar"), Goes = typeof(GamesPage)
                });
            } catch { }

            // Memória, discos e tempo ligado.
            try {
                HwInfo hw = Hardware.Get();
                long u = Hardware.CommitUsed();
                // Tight when committed memory is above 110% of installed RAM. Example: 16 GB of
                // RAM and 18 GB committed is above 17.6 GB, so tight. An unknown RAM size of 0 is
                // never tight.
                bool tight = hw.RamTotal > 0 && u > hw.RamTotal * 1.10;
                checks.Add(new Check {
                    Title = tight ? L.T("A memória está no limite") : L.T("Memória com folga"),
                    Detail = L.F("Você usa até {0} com {1} de RAM", Format.Size(u), Format.Size(hw.RamTotal)),
                    Issue = tight, Action = L.T("Ver upgrade"), Goes = typeof(UpgradePage)
                });

                // A disk is sick at 70 or above or when reported unhealthy; only the first sick
                // disk is named in the row.
                List<DiskInfo> sick = hw.Disks.Where(x => x.Temperature >= 70 || !x.Healthy).ToList();
                checks.Add(new Check {
                    Title = sick.Count == 0 ? L.T("Discos saudáveis") : L.F("{0} precisa de atenção", sick[0].Name),
                    Detail = sick.Count == 0 ? L.P(hw.Disks.Count, "{0} disco sem aviso de saúde ou calor", "{0} discos sem aviso de saúde ou calor") : sick[0].Detail,
                    Issue = sick.Count > 0,
                    Action = L.T("Ver"), Goes = typeof(HardwarePage)
                });
                TimeSpan up = DateTime.Now - hw.Boot;
                // Uptime of 7 days or more adds an issue with no target page, so its row shows as
                // a tip and does not link.
                if (up.TotalDays >= 7) checks.Add(new Check {
                    Title = L.F("Ligado há {0} dias", (int)up.TotalDays),
                    Detail = L.T("Use Reiniciar, não Desligar: o Desligar do Windows não zera isso"),
                    Issue = true
                });
            } catch { }
            Perf.Mark("resumo: memória e discos");

            try {
                HwInfo hw = Hardware.Get();
                DriverStatus ds = Drivers.Check(hw);
                bool gpu = hw.GpuDriverDate > DateTime.MinValue;
                // Reported when a newer driver exists, or when the driver is old, its date is
                // known and it is more than 365 days old.
                if (ds.Newer || (ds.Old && gpu && (DateTime.Now - hw.GpuDriverDate).TotalDays > 365))
                    checks.Add(new Check {
                        Title = gpu ? L.F("Driver de vídeo de {0}", hw.GpuDriverDate.ToString("MMMM yyyy", L.Culture)) : L.T("Driver de vídeo"),
                        Detail = ds.Advice.TrimEnd('.'),
                        Issue = true, Action = L.T("Ver"), Goes = typeof(HardwarePage)
                    });
            } catch { }
            return checks;
        }

        // A leitura dos pentes de memória pode ser lenta: sai do caminho do número na tela.
        static void Memory(List<Check> checks) {
            try {
                HwInfo hw = Hardware.Get();
                DetailInfo di = Details.Load(hw);
                // Flags one stick in single channel only when the board has at least two slots, so
                // a second stick can be added.
                if (di.Channels == 1 && hw.RamSticks == 1 && hw.RamSlots >= 2)
                    checks.Add(new Check {
                        Title = L.T("Memória em canal único"),
                        Detail = L.T("Com um pente só, a memória usa metade da banda. Um segundo igual dobra isso"),
                        Issue = true, Action = L.T("Ver upgrade"), Goes = typeof(UpgradePage)
                    });
            } catch { }
            Perf.Mark("resumo: Details.Load (pentes)");
        }

        // Checagens do firmware: também fora do caminho do número na tela. Cada uma
        // leva ao guia da BIOS do seu tema.
        static void Bios(List<Check> checks) {
            try {
                FirmwareInfo fw = Firmware.Get();
                foreach (FwCheck c in Firmware.Checks(fw))
                    if (c.Issue || c.Topic == "xmp")
                        checks.Add(new Check {
                            Title = c.Title, Detail = c.Detail, Issue = c.Issue,
                            Action = L.T("Como fazer"), Goes = typeof(BiosGuidePage), Topic = c.Topic
                        });
            } catch { }
            Perf.Mark("resumo: firmware (BIOS)");
        }

        void Render(List<Check> checks, bool pending) {
            // The issue count drives the headline: none gives the all-clear text, otherwise the
            // count is shown.
            int issues = checks.Count(c => c.Issue);
            if (pending) sentence.Set(new[] { Run.Gray(L.T("Olhando o seu PC")) }, new[] { Run.Gray(L.T("de cima a baixo…")) });
            else if (issues == 0) sentence.Set(new[] { Run.Black(L.T("Tudo certo")) }, new[] { Run.Gray(L.T("com o seu PC.")) });
            else sentence.Set(new[] { Run.Gray(L.T("Seu PC está com")) }, new[] { Run.Black(L.P(issues, "{0} coisa pra resolver", "{0} coisas pra resolver")) });

            lead.Set(issues == 0 ? L.T("Nada pedindo atenção agora.") : L.T("Cada linha leva pra aba que resolve."), Theme.Secondary, 15);

            List<Row> rows = checks.Select(c => new Row {
                Kind = c.Issue && c.Goes != null ? RowKind.Link : RowKind.Static,
                Title = c.Title, Detail = c.Detail, ActionText = c.Action,
                Right = c.Issue ? (c.Goes == null ? L.T("Dica") : "") : L.T("Ok"),
                RightColor = c.Issue ? Theme.Tertiary : Theme.Brand,
                Tag = c,
                Clicked = delegate(Row r) { Check ch = (Check)r.Tag; if (ch.Topic != null) Host.ShowBiosGuide(ch.Topic); else if (ch.Goes != null) Host.Show(ch.Goes); }
            }).ToList();
            // The benchmark invitation is added only in the final render and only while no saved
            // benchmark file exists.
            if (!pending && !File.Exists(Bench.Store))
                rows.Add(new Row {
                    Kind = RowKind.Action, Title = L.T("Teste o seu PC e veja onde ele fica no ranking"),
                    Detail = L.T("Processador, memória, disco e placa de vídeo, numa nota só"),
                    ActionText = L.T("Testar"),
                    Clicked = delegate { BenchPage.From = typeof(SummaryPage); Host.Show(typeof(BenchPage)); }
                });
            if (pending) {
                // During the first pass a placeholder for the junk scan goes at the top, and the
                // lead text is replaced to say the rest is ready.
                rows.Insert(0, new Row {
                    Title = L.T("Procurando lixo pra apagar…"),
                    Detail = L.T("Temporários e caches"), Right = "…", RightColor = Theme.Tertiary
                });
                lead.Set(L.T("Ainda olhando o lixo. O resto já está aqui."), Theme.Secondary, 15);
            }
            list.SetRows(rows);
            // The first-pass render stops here; footer, buttons and banner wait for the final
            // result.
            if (pending) return;

            footer.Link = true;
            footer.Set(L.T("Ver o histórico de mudanças"), Theme.Secondary, 15);
            Buttons(null, L.T("Verificar de novo"));
            FillBanner();
            LayoutBody();
            // The banner is revealed only after layout has placed it.
            if (banner.Visible) banner.Reveal(200);
        }

        /// <summary>
        /// One summary item. Goes is the page to open and Topic the BIOS guide topic; both may be
        /// null.
        /// </summary>
        sealed class Check {
            public string Title, Detail, Action;
            public Type Goes;
            public string Topic;
            public bool Issue;
        }
    }
}
