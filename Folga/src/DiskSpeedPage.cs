/*
 * Shows how fast one drive is and runs the speed test for it. Open loads past results from
 * DiskSpeed.Past and starts a background lookup of the disk kind, and Render draws the page from
 * the fields last, past and kind. The primary button leads through Ask and a confirm to Start,
 * which runs DiskSpeed.Run on a worker thread. The worker sends progress and the final result back
 * through Ui, to Progress and then Done. While running is set, Back and FindKind leave the page as
 * it is, so the test display is not replaced.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Folga {

// Says how fast a drive is: the last result for it as a bar of read and write speed, compared
// with what is normal for its kind of disk, and the earlier results below. The test is a file,
// so only a drive with a letter can be tested here.
internal sealed class DiskSpeedPage : Page {
    /// <summary>
    /// Static, so every instance shares the drive the page shows. Render puts it back to the system
    /// drive when the drive goes away.
    /// </summary>
    public static string Drive = Cleaner.SystemDrive;
    /// <summary>
    /// When set, Open and Free use fixed made-up numbers and never touch the disk or the stored
    /// results.
    /// </summary>
    public bool Fake;

    public override string Tab { get { return L.T("Velocidade do disco"); } }
    public override bool InTabs { get { return false; } }
    public override bool Busy { get { return running; } }

    readonly DriveBar bar = new DriveBar();
    readonly RowList list = new RowList();
    /// <summary>
    /// Set on the UI thread and read by the worker through the stop callback passed to
    /// DiskSpeed.Run, so it is volatile.
    /// </summary>
    volatile bool stopping;
    bool running;
    /// <summary>
    /// kindFor and shownFor record which drive kind and last were worked out for. Each is
    /// recomputed only when Drive has changed since then.
    /// </summary>
    string kind, kindFor, shownFor;
    DiskSpeed.Result last;
    List<DiskSpeed.Result> past = new List<DiskSpeed.Result>();

    public DiskSpeedPage(MainForm host) : base(host) {
        Controls.Add(bar);
        Controls.Add(list);
        // During a test the same button becomes Stop. It only raises the flag, and it is disabled
        // so the flag is not raised twice while the worker finishes its current block.
        primary.Click   += (sender, e) => { if (running) { stopping = true; primary.Enabled = false; } else Ask(); };
        secondary.Click += (sender, e) => Back();
    }

    /// <summary>
    /// Always reports the back action as handled, but does not leave the page while a test runs.
    /// </summary>
    public override bool Back() { if (!running) Host.Show(typeof(SpacePage)); return true; }

    protected override void LayoutBody() {
        bar.Bounds = new Rectangle(Left0, Theme.S(214), ContentWidth, bar.Height);
        list.Bounds = ListArea(Theme.S(214) + bar.Height + Theme.S(18));
    }

    string Letter { get { return Drive.TrimEnd('\\'); } }

    public override void Open() {
        if (running) return;

        if (Fake) {
            kind = "NVMe";
            last = new DiskSpeed.Result { Drive = Letter, Kind = kind, Read = 3412, Write = 2876, Bytes = 1L << 30, When = DateTime.Now };
            past = new List<DiskSpeed.Result> { last, new DiskSpeed.Result { Drive = Letter, Kind = kind, Read = 3390, Write = 2801, Bytes = 1L << 30, When = DateTime.Now.AddDays(-23) } };
        } else {
            past = DiskSpeed.Past();
            // last is picked again only when the drive changed. When reopening the same drive, the
            // result already shown is kept.
            if (shownFor != Drive) { shownFor = Drive;
                last = past.FirstOrDefault(r => string.Equals(r.Drive, Letter, StringComparison.OrdinalIgnoreCase)); }
            if (kindFor != Drive) FindKind();
        }
        Render();
        Cascade(bar, list);
    }

    // The WMI walk takes seconds, so it runs in the background when the page opens, not when
    // the test starts.
    void FindKind() {
        string drive = Drive;
        kindFor = drive; kind = null;
        new Thread(() => {
            string k = DiskSpeed.Kind(drive);
            // Drops the answer if the user switched drives while WMI ran. It does not redraw
            // during a test, because Render would wipe the progress display.
            Ui(delegate { if (drive != Drive) return; kind = k; if (!running) Render(); });
        }) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
    }

    bool Free(out long total, out long free) {
        total = free = 0;
        if (Fake) { total = 1000L << 30; free = 412L << 30; return true; }
        // A drive that is not ready counts as absent, just like one that throws.
        try { var i = new System.IO.DriveInfo(Drive); if (i.IsReady) { total = i.TotalSize; free = i.TotalFreeSpace; return true; } }
        catch {}
        return false;
    }

    void Render() {
        long total, free;
        // Free fails when the drive letter is gone. Every caller of Render therefore leaves the
        // page in that case instead of drawing stale data.
        if (!Free(out total, out free)) {
            // Unplugged, or ejected, while this was open.
            Host.Say(L.F("O disco {0} foi desconectado", Letter), null, null);
            Drive = Cleaner.SystemDrive; Host.Show(typeof(SpacePage));
            return;
        }
        long size = DiskSpeed.SizeFor(free);

        bar.Header = L.T("Disco ") + Letter + (kind != null ? " · " + KindName(kind) : "") + " · " + Format.Size(total);
        bar.Busy = false;
        bar.Selected = -1;
        bar.Legend = "";
        bar.LegendSwatch = Color.Empty;

        if (last != null) ShowResult();
        else {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Quão rápido é o")) }, new[] { Run.Black(L.T("disco ") + Letter), Run.Gray("?") } });
            double exp = DiskSpeed.Expected(kind);
            lead.Set(exp > 0 ? L.F("{0} · o normal é ler uns {1}", KindName(kind), Mbs(exp)) : "", Theme.Secondary, 15);
            bar.Hint = "";
            bar.ProgressSeg = -1;
            bar.SetSegs(new List<Seg> { Seg.Make(1, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Leitura e gravação"), L.T("ainda não medidas")) });
        }
        ShowPast();
        footer.Set(size > 0 ? L.F("Grava e lê {0} num arquivo temporário, que é apagado no fim.", Format.Size(size))
                            : L.F("Precisa de {0} livres no disco pra testar.", Format.Size(2L << 30)),
                   Theme.Tertiary, 15);
        // With no test size, meaning under the free-space minimum, the primary button is hidden,
        // so a test can only start from a drive with room.
        Buttons(size > 0 ? (last != null ? L.T("Testar de novo") : L.T("Testar")) : null, L.T("Voltar"));
    }

    void ShowResult() {
        // An older stored result may have no kind, so the kind found for the drive now stands in.
        string k = last.Kind ?? kind;
        sentence.Set(new[] { new[] { Run.Gray(L.F("Seu {0} lê a", Noun(k))) }, new[] { Run.Black(Mbs(last.Read)), Run.Gray(L.F(" e grava a {0}", Mbs(last.Write))) } });
        double exp = DiskSpeed.Expected(k);
        string line = "";
        if (exp > 0) {
            // Compares against the typical read speed for the kind. For an SSD at 380, a read of
            // 300 gives 0.79, which is normal, and 200 gives 0.53, which is below normal.
            double ratio = last.Read / exp;
            line = ratio >= 1.5 ? L.F("Acima do normal pra um {0}, que costuma ler uns {1}.", KindName(k), Mbs(exp))
                 : ratio >= .7  ? L.F("Normal pra um {0}, que costuma ler uns {1}.", KindName(k), Mbs(exp))
                                : L.F("Abaixo do normal pra um {0} (uns {1}). Disco quase cheio, cabo ou porta lenta pesam.", KindName(k), Mbs(exp));
        }
        lead.Set(line, Theme.Secondary, 15);
        bar.Hint = L.F("Último teste: {0}", Stats.Ago(last.When.ToUniversalTime()));
        bar.ProgressSeg = -1;
        // Write is a tint of the brand colour, so the two bars read apart instead of as one colour.
        Color w = Theme.Tint(Theme.Brand, .55f);
        // Ink on the tint when it is light, white when it is still dark, so the text stays readable.
        Color wText = Lum(w) > .55 ? Theme.Ink : Color.White;
        bar.SetSegs(new List<Seg> {
            Seg.Make(last.Read,  Theme.Brand, Color.White,                    Color.FromArgb(225, 255, 255, 255), L.T("Leitura"),   Mbs(last.Read)),
            Seg.Make(last.Write, w,           wText,                          Color.FromArgb(210, wText),         L.T("Gravação"),  Mbs(last.Write))
        });
    }

    void ShowPast() {
        // Leaves out the shown result by reference, so it only drops when last is the same object
        // taken from past.
        list.SetRows(past.Where(r => r != last).Take(6).Select(r => {
            var row = new Row();
            row.Title = L.F("Disco {0}", r.Drive) + (r.Kind != null ? " · " + KindName(r.Kind) : "");
            row.Detail = L.F("Teste de {0}", r.When.ToString(L.En ? "MM/dd/yyyy HH:mm" : "dd/MM/yyyy HH:mm", L.Culture));
            row.Right = L.F("lê {0} · grava {1}", Mbs(r.Read), Mbs(r.Write));
            row.RightColor = Theme.Secondary;
            row.Kind = RowKind.Info;
            return row;
        }).ToList());
    }

    void Ask() {
        // Said before the confirm: with the game in the way, the question itself is one more
        // thing opening over it.
        if (DiskSpeed.FullscreenBusy()) { Host.Say(L.T("Tem um jogo em tela cheia aberto. Feche ele antes de testar."), null, null); return; }

        long total, free;
        // If the drive vanished, Render leaves the page. If it is too full, Render redraws with
        // the Test button gone.
        if (!Free(out total, out free)) { Render(); return; }
        long size = DiskSpeed.SizeFor(free);
        if (size == 0) { Render(); return; }            // under 2 GB: there is nothing safe to test with
        var rows = new List<KeyValuePair<string, string>> {
            new KeyValuePair<string, string>(L.T("Disco"), Letter + (kind != null ? " · " + KindName(kind) : "")),
            new KeyValuePair<string, string>(L.T("Tamanho do teste"), Format.Size(size)),
            new KeyValuePair<string, string>(L.T("Leva uns"), L.F("{0} s", Seconds(size))),
            new KeyValuePair<string, string>(L.T("O arquivo"), L.T("é apagado no fim"))
        };
        Host.AskConfirm(L.F("Testar o disco {0}?", Letter),
            L.F("Grava e lê {0} num arquivo temporário.", Format.Size(size)), rows, null, L.T("Testar"),
            () => Start(size), true);
    }

    int Seconds(long size) {
        // Estimates both phases at the typical read speed of the kind, using 80 when the kind is
        // unknown. For 1 GiB on an HD, 2·1073.7/80 is 26.8, plus 2 is 28.8, which rounds up to a
        // multiple of five: 30. On NVMe it gives 3.4, which the floor raises to 5.
        double exp = DiskSpeed.Expected(kind); if (exp <= 0) exp = 80;
        double s = Math.Min(60, 2L * size / 1e6 / exp) + 2;
        return Math.Max(5, (int)Math.Ceiling(s / 5) * 5);
    }

    /// <summary>
    /// Runs as the confirm's callback.
    /// </summary>
    void Start(long size) {
        // Double-check here: a game can have started while the confirm was up.
        if (DiskSpeed.FullscreenBusy()) { Host.Say(L.T("Tem um jogo em tela cheia aberto. Feche ele antes de testar."), null, null); return; }
        running = true; stopping = false;
        sentence.Set(new[] { new[] { Run.Gray(L.T("Testando o")) }, new[] { Run.Black(L.T("disco ") + Letter), Run.Gray("…") } });
        lead.Set(L.T("Evite copiar arquivos enquanto isso, pra medida sair certa."), Theme.Secondary, 15);
        bar.Hint = "";
        bar.SetSegs(new List<Seg> { Seg.Make(1, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, "", "") });
        bar.ProgressSeg = 0; bar.Progress = 0; bar.Legend = L.T("Gravando…");
        footer.Set(L.T("Dá pra parar quando quiser. O arquivo some do mesmo jeito."), Theme.Tertiary, 15);
        Buttons(L.T("Parar"), null);

        // Copied so the worker keeps testing this drive even if the static Drive changes while it
        // runs.
        string drive = Drive;
        new Thread(() => {
            // Each progress report is sent to the UI thread, because the bar is a control and the
            // callback arrives on the worker.
            var r = DiskSpeed.Run(drive, size, (phase, frac, mbs) => Ui(delegate { Progress(phase, frac, mbs); }), () => stopping);
            Ui(delegate { Done(r); });
        }) { IsBackground = true }.Start();
    }

    void Progress(int phase, float frac, double mbs) {
        // Reports still queued after Done has cleared running are ignored, so they cannot
        // overwrite the final view.
        if (!running) return;
        bar.Progress = frac;
        bar.Legend = phase == 0 ? L.F("Gravando · {0}", Mbs(mbs)) : L.F("Lendo · {0}", Mbs(mbs));
        bar.Invalidate();
    }

    void Done(DiskSpeed.Result r) {
        running = false;
        // A null result means the user stopped the test.
        if (r == null) { Host.Say(L.T("Teste parado. O arquivo temporário já foi apagado."), null, null); }
        else if (r.Error != null || r.Read <= 0)
            Host.Say(L.F("Não deu pra testar o disco {0}: {1}", Letter, r.Error ?? "?"), null, null);
        else {
            if (r.Kind != null) kind = r.Kind;
            DiskSpeed.Save(r);
            History.Add(L.F("Velocidade do disco {0}: lê a {1} e grava a {2}", r.Drive, Mbs(r.Read), Mbs(r.Write)));
            past = DiskSpeed.Past();
            // Reloads from the store so the list and last agree. The result itself stands in when
            // the stored copy cannot be found, for example when Save failed silently.
            last = past.FirstOrDefault(x => string.Equals(x.Drive, r.Drive, StringComparison.OrdinalIgnoreCase)) ?? r;
        }
        Render();
        Cascade(bar, list);
    }

    static string Mbs(double v) { return v.ToString("N0", L.Culture) + " MB/s"; }
    static string KindName(string k) {
        switch (k) { case "NVMe": return L.T("SSD NVMe"); case "SSD": return L.T("SSD SATA");
                     case "HD": return L.T("HD"); case "USB": return L.T("disco USB"); default: return L.T("disco"); }
    }
    /// <summary>
    /// SATA and NVMe both read as SSD in the sentence. KindName keeps the two apart.
    /// </summary>
    static string Noun(string k) { return k == "NVMe" || k == "SSD" ? "SSD" : k == "HD" ? L.T("HD") : k == "USB" ? L.T("disco USB") : L.T("disco"); }
    // Rec 709 luminance as the fraction of a full-scale channel (255 mapped to 1).
    static double Lum(Color c) { return (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255.0; }
}

}
