/*
 * Shows a details screen with four tabs: processor, graphics card, memory and motherboard. Open
 * loads hardware, detail, driver and firmware data once on a background thread, caches it in
 * fields, and renders the selected tab through Render, which picks one of four builder methods.
 * StartLive runs a one-second worker that feeds per-core load, the current clock and, on the
 * graphics tab only, driver sensor readings back to the UI thread. Each tick calls Render(false),
 * which patches values in rows that already exist instead of rebuilding the list. A generation
 * counter shared by StartLive and Close stops an older worker once the page closes or reopens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga;

// Detalhes de cada peça: processador e placa de vídeo com leituras ao vivo, memória com alertas
// de velocidade e placa-mãe com BIOS, modo de boot e TPM.
internal sealed class DetailsPage : Page
{
    public override string Tab { get { return L.T("Detalhes"); } }
    public override bool InTabs { get { return false; } }

    /// <summary>
    /// The segment index doubles as the section number that Render switches on: 0 processor, 1
    /// graphics card, 2 memory, 3 motherboard.
    /// </summary>
    private readonly Segments seg = new Segments(new[] { L.T("Processador"), L.T("Placa de vídeo"), L.T("Memória"), L.T("Placa-mãe") });
    private readonly CoreBars cores = new CoreBars();
    private readonly RowList list = new RowList();
    private HwInfo hw;
    private DetailInfo info;
    private DriverStatus driver;
    private FirmwareInfo fw;
    /// <summary>
    /// Bumped by StartLive and Close; the worker thread keeps its own copy and exits once the two
    /// differ, so volatile makes sure it sees the change.
    /// </summary>
    private volatile int liveGen;
    private int section;
    /// <summary>
    /// Written only inside the Ui callback of the live loop; 0 until the first tick, which Cpu
    /// shows as a dash.
    /// </summary>
    private float cpuGhz;
    /// <summary>
    /// Stays null until the first sensor read on the graphics tab; Gpu uses null to tell "still
    /// reading" apart from "no sensors".
    /// </summary>
    private GpuReading gpu;
    private static CultureInfo pt { get { return L.Culture; } }

    public DetailsPage(MainForm host) : base(host)
    {
        Controls.Add(seg); Controls.Add(cores); Controls.Add(list);
        // Switching tabs always does a full render, because each section builds a different row
        // list.
        seg.Changed += delegate(int i) { section = i; Render(true); };
        secondary.Click += delegate { Host.Show(typeof(HardwarePage)); };
    }

    /// <summary>
    /// Updates both the field and the segment control, then lays out again so the core bars and
    /// list position match the chosen section.
    /// </summary>
    public int Section { set { section = value; seg.Selected = value; LayoutBody(); } }

    protected override void LayoutBody()
    {
        seg.Bounds = new Rectangle(Left0, Theme.S(200), ContentWidth, seg.Height);
        // as barras de núcleo só aparecem na aba do processador; o resto tem o texto mais pra cima
        bool cpu = section == 0;
        cores.Visible = cpu;
        cores.Bounds = new Rectangle(Left0, Theme.S(250), ContentWidth, cores.Height);
        // With the core bars hidden, the list moves up into the space they would have used, from
        // 326 to 250 scaled units.
        list.Bounds = ListArea(Theme.S(cpu ? 326 : 250));
    }

    public override void Open()
    {
        Buttons(null, L.T("Voltar"));
        footer.Set("", Theme.Tertiary, 15f);
        // Detail data is loaded only the first time; later openings re-render from the cached
        // fields.
        if (info == null)
        {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Lendo os detalhes")) }, new[] { Run.Gray(L.T("de cada peça…")) } });
            lead.Set("", Theme.Secondary, 15f);
            list.SetRows(new List<Row>());
            new Thread(delegate()
            {
                var h = Hardware.Get();
                var d = Details.Load(h);
                var dr = Drivers.Check(h);
                FirmwareInfo f = null;
                // A firmware query failure leaves fw null, and Board then skips the extra firmware
                // rows.
                try { f = Firmware.Get(); } catch { }
                // All four fields are assigned together on the UI thread, so Render never sees
                // only part of the loaded data.
                Ui(delegate { hw = h; info = d; driver = dr; fw = f; Render(true); });
            }) { IsBackground = true }.Start();
        }
        else Render(true);
        Cascade(seg, cores, list);
        StartLive();
    }

    /// <summary>
    /// Incrementing the generation makes the running live loop fail its check and exit within about
    /// a second.
    /// </summary>
    public override void Close() { liveGen++; }

    // full redesenha o cartão; sem ele (tick ao vivo da GPU) só os números chegam ali.
    private void Render(bool full)
    {
        // Ticks that arrive before the background load finishes are ignored here.
        if (hw == null || info == null) return;
        // Layout is redone on every render because the core-bar visibility and list top depend on
        // the current section.
        LayoutBody();
        switch (section)
        {
            case 0: Cpu(full); break;
            case 1: Gpu(full); break;
            case 2: Ram(full); break;
            default: Board(full); break;
        }
    }

    private static Row R(string title, string right) { return new Row { Title = title, Right = right ?? "" }; }
    private static Row D(string title, string detail) { return new Row { Title = title, Detail = detail ?? "" }; }

    private void Cpu(bool full)
    {
        // Example: 3.96 GHz prints as "4.0 GHz" in the UI culture; 0.2 or less, including the
        // initial 0, prints as a dash.
        string ghz = cpuGhz > 0.2f ? cpuGhz.ToString("0.0", pt) + " GHz" : "–";
        sentence.Set(new[] { new[] { Run.Black(hw.CpuShort) }, new[] { Run.Gray(L.T("a ")), Run.Black(ghz), Run.Gray(L.T(" agora")) } });
        // The partial path patches index 4, the "Clock agora" row below, so reordering that list
        // would write the clock into the wrong row.
        if (!full)
        {
            // tick de um segundo: só o número de agora, sem remontar 11 linhas
            if (list.Rows.Count > 4) { list.Rows[4].Right = ghz; list.Invalidate(); }
            return;
        }
        lead.Set(L.F("{0} núcleos e {1} threads", hw.Cores, hw.Threads) + (hw.Socket.Length > 0 ? L.F(" no soquete {0}", hw.Socket) : ""), Theme.Secondary, 15f);
        list.SetRows(new List<Row>
        {
            D(L.T("Nome"), hw.Cpu),
            D(L.T("Arquitetura"), info.CpuIdentifier),
            R(L.T("Núcleos e threads"), hw.Cores + " / " + hw.Threads),
            R(L.T("Clock base"), Hardware.Ghz(hw.MaxMhz)),
            R(L.T("Clock agora"), ghz),
            R("Cache L1", info.L1 > 0 ? Details.Kb(info.L1) : "–"),
            R("Cache L2", info.L2 > 0 ? Details.Kb(info.L2) : "–"),
            R("Cache L3", info.L3 > 0 ? Details.Kb(info.L3) : "–"),
            D(L.T("Instruções"), hw.Features),
            R(L.T("Microcódigo"), info.Microcode.Length > 0 ? info.Microcode : "–"),
            R(L.T("Soquete"), hw.Socket.Length > 0 ? hw.Socket : "–"),
        });
    }

    private void Gpu(bool full)
    {
        // An empty GpuReading stands in until sensors arrive, so the formatting below runs with
        // its default values.
        var g = gpu ?? new GpuReading();
        string temp = g.Temp > 0 ? g.Temp + " °C" : "–";
        // A fan speed of zero means stopped, a positive value is RPM, and anything below zero
        // falls back to the percentage, or to nothing if that is also negative.
        string fan = g.FanRpm == 0 ? L.T("fan parada") : g.FanRpm > 0 ? g.FanRpm.ToString("N0", pt) + " RPM" : g.FanPercent >= 0 ? L.F("fan a {0}%", g.FanPercent) : "";
        // With a temperature the headline shows temperature and fan; without one it falls back to
        // the VRAM size.
        sentence.Set(g.Temp > 0
            ? new[] { new[] { Run.Black(hw.GpuShort) }, new[] { Run.Gray(L.T("a ")), Run.Black(temp) }.Concat(fan.Length > 0 ? new[] { Run.Gray(", "), Run.Black(fan) } : new Run[0]).ToArray() }
            : new[] { new[] { Run.Black(hw.GpuShort) }, new[] { Run.Gray(L.T("com ")), Run.Black(Format.Size(hw.Vram)), Run.Gray(L.T(" de VRAM")) } });
        var rows = new List<Row>
        {
            R(L.T("Temperatura"), temp),
            R("Hotspot", g.Hotspot > 0 ? g.Hotspot + " °C" : "–"),
            R(L.T("Temperatura da memória"), g.MemTemp > 0 ? g.MemTemp + " °C" : "–"),
            R(L.T("Fan"), g.FanRpm == 0 ? L.T("parada (modo silencioso)") : g.FanRpm > 0 ? g.FanRpm.ToString("N0", pt) + " RPM" + (g.FanPercent > 0 ? " · " + g.FanPercent + "%" : "") : g.FanPercent >= 0 ? g.FanPercent + "%" : "–"),
            R(L.T("Clock do chip"), g.CoreMhz > 0 ? g.CoreMhz.ToString("N0", pt) + " MHz" : "–"),
            R(L.T("Clock da memória"), g.MemMhz > 0 ? g.MemMhz.ToString("N0", pt) + " MHz" : "–"),
            R(L.T("Uso"), g.Load >= 0 ? g.Load + "%" : "–"),
            R(L.T("Consumo"), g.PowerW > 0 ? g.PowerW + " W" : "–"),
            R(L.T("Tensão"), g.MilliVolts > 0 ? (g.MilliVolts / 1000.0).ToString("0.000", pt) + " V" : "–"),
        };
        // qualquer temperatura a partir de 90 °C pinta de vermelho
        foreach (var row in rows)
        {
            // Only rows ending in °C qualify; the text before the first space is parsed, so "92
            // °C" gives 92 and turns red, while a dash row is skipped.
            if (row.Right.EndsWith("°C") && int.Parse(row.Right.Split(' ')[0]) >= 90) row.RightColor = Theme.Danger;
        }
        // A positive temperature is taken as proof that the driver is reporting sensors.
        bool vendor = g.Temp > 0;
        string basis = vendor
            ? (hw.Gpu.Contains("NVIDIA") ? L.T("Sensores ao vivo pelo driver da NVIDIA, atualizando a cada segundo.") : L.T("Sensores ao vivo pelo driver da AMD, atualizando a cada segundo."))
            : (gpu == null ? L.T("Lendo os sensores do driver…") : L.T("Esta placa não informa sensores pelo driver."));
        lead.Set(basis, Theme.Secondary, 15f);
        // no tick de um segundo não remonta a lista; atualiza os números in place
        if (!full && list.Rows.Count >= rows.Count)
        {
            // The first nine rows are always the sensor rows in this same order, so copying by
            // index updates them without rebuilding the list.
            for (int i = 0; i < rows.Count; i++) { list.Rows[i].Right = rows[i].Right; list.Rows[i].RightColor = rows[i].RightColor; }
            list.Invalidate();
            return;
        }
        // Static rows are appended only on a full render, which keeps the nine sensor rows at the
        // top for the in-place path.
        rows.AddRange(new[]
        {
            D(L.T("Nome"), hw.Gpu),
            R(L.T("Fabricante da placa"), info.GpuMaker.Length > 0 ? info.GpuMaker : "–"),
            D(L.T("Identificação"), info.GpuIds),
            R(L.T("Memória de vídeo"), hw.Vram > 0 ? Format.Size(hw.Vram) : "–"),
            D(L.T("Barramento"), hw.Pcie),
            D("Driver", hw.GpuDetail + (driver != null && driver.Current.Length > 0 ? L.F(" · versão {0}", driver.Current) : "")),
            D(L.T("BIOS da placa"), info.GpuBios.Length > 0 ? info.GpuBios : L.T("não informado")),
            R(L.T("Tela"), hw.Display),
        });
        // driver desatualizado entra logo abaixo da linha do driver
        if (driver != null && driver.Old)
        {
            var d = driver;
            // The last two rows are the card BIOS and the display, so inserting at Count − 2 puts
            // the warning just below the driver row.
            rows.Insert(rows.Count - 2, new Row
            {
                Title = d.Newer ? L.T("Tem driver mais novo") : L.T("Driver antigo"),
                Detail = d.Advice,
                Kind = d.Url.Length > 0 ? RowKind.Action : default(RowKind),
                ActionText = L.T("Site oficial"),
                Clicked = delegate { Host.OpenLink(d.Url); },
            });
        }
        list.SetRows(rows);
    }

    private void Ram(bool full)
    {
        // Memory data never changes while the page is open, so one-second ticks leave this tab
        // alone.
        if (!full) return; // os números e as velocidades não mudam com o tempo
        var sticks = info.Sticks;
        string kind = sticks.Count > 0 ? sticks[0].Kind : "";
        // One stick or none always reads as single channel, whatever Channels says; only two or
        // more sticks can read as dual.
        bool dual = info.Channels >= 2;
        sentence.Set(new[] { new[] { Run.Black(Format.Size(hw.RamTotal) + (kind.Length > 0 ? " " + kind : "")) }, new[] { Run.Gray(L.T("em ")), Run.Black(sticks.Count <= 1 ? "single channel" : dual ? "dual channel" : L.T("um canal só")) } });
        // a crítica que todo especialista faz: pente rodando abaixo do XMP/EXPO
        var slow = sticks.FirstOrDefault(s => s.RatedMhz > 0 && s.RunningMhz > 0 && s.RunningMhz < s.RatedMhz - 50);
        // Example: a stick rated 3600 running 2666 is under 3550 and gets the XMP/EXPO advice; one
        // running at 3566 is within the 50 MHz margin and is not flagged.
        if (slow != null)
        {
            lead.Set(L.F("Sua RAM roda a {0} de {1} MHz. Ligue o XMP/EXPO na BIOS pra usar tudo.", slow.RunningMhz, slow.RatedMhz),
                Theme.DriveUsedText, 15f);
        }
        else if (sticks.Count == 1)
        {
            lead.Set(L.T("Um segundo pente igual liga o dual channel, que dá mais banda pra memória e costuma render FPS em jogos que pesam no processador."),
                Theme.DriveUsedText, 15f);
        }
        else
        {
            lead.Set(dual ? L.T("Memória rodando na velocidade certa e em dual channel.") : L.T("Memória rodando na velocidade certa."), Theme.Secondary, 15f);
        }
        var rows = new List<Row>
        {
            R("Total", Format.Size(hw.RamTotal) + (kind.Length > 0 ? " " + kind : "")),
            R(L.T("Canais"), sticks.Count <= 1 ? "single channel" : dual ? "dual channel" : L.T("um canal só")),
            R("Slots", hw.RamSlots > 0 ? L.F("{0} de {1} ocupados", sticks.Count, hw.RamSlots) : L.P(sticks.Count, "{0} pente", "{0} pentes")),
        };
        // cada pente, com a velocidade que trabalha e a que poderia: o 2666 quando o kit é 3600 muda a leitura inteira.
        for (int i = 0; i < sticks.Count; i++)
        {
            var s = sticks[i];
            bool low = s.RatedMhz > 0 && s.RunningMhz > 0 && s.RunningMhz < s.RatedMhz - 50;
            // A flagged stick shows "running of rated" in red; otherwise it shows the running
            // speed, or the rated one when the running speed is unknown.
            rows.Add(new Row
            {
                Title = L.F("Pente {0}", i + 1) + (s.Where.Length > 0 ? " · " + s.Where : ""),
                Detail = Format.Size(s.Capacity) + " " + s.Kind + " · " + (s.Maker.Length > 0 ? s.Maker : L.T("fabricante não informado")) + (s.MilliVolts > 0 ? " · " + (s.MilliVolts / 1000.0).ToString("0.00", pt) + " V" : ""),
                Right = low ? L.F("{0} de {1} MHz", s.RunningMhz, s.RatedMhz) : (s.RunningMhz > 0 ? s.RunningMhz : s.RatedMhz) + " MHz",
                RightColor = low ? Theme.Danger : System.Drawing.Color.Empty,
            });
        }
        list.SetRows(rows);
    }

    private void Board(bool full)
    {
        // Board data is static as well, so only full renders rebuild it.
        if (!full) return;
        sentence.Set(new[] { new[] { Run.Black(hw.Board.Length > 0 ? Shorten(hw.Board) : L.T("Placa-mãe")) }, new[] { Run.Gray(L.T("com ")), Run.Black(hw.Bios) } });
        // UEFI com Secure Boot disponível e TPM 2 conta como pronta; Secure Boot desligado não é defeito
        bool good = info.Firmware == "UEFI" && info.SecureBoot != "não disponível" && info.Tpm.StartsWith("TPM 2");
        // Secure Boot that is switched off still counts as ready; only "não disponível", a
        // non-UEFI boot or a TPM that is not version 2 leads to the detailed summary.
        string findings = good
            ? (info.SecureBoot == "ligado" ? L.T("UEFI, Secure Boot ligado e TPM 2.0: pronta pro Windows 11.") : L.T("Compatível com o Windows 11 (UEFI e TPM 2.0). O Secure Boot está desligado na BIOS."))
            : L.F("Boot em {0}", L.T(info.Firmware)) + (info.SecureBoot.Length > 0 ? L.F(", Secure Boot {0}", L.T(info.SecureBoot)) : "") + (info.Tpm.Length > 0 ? ", " + info.Tpm : L.T(", sem TPM")) + ".";
        lead.Set(findings, Theme.Secondary, 15f);
        var rows = new List<Row>
        {
            D(L.T("Placa-mãe"), hw.Board),
            R(L.T("Versão"), info.BoardVersion.Length > 0 ? info.BoardVersion : "–"),
            D("BIOS", (info.BiosVendor + " " + hw.Bios.Replace("BIOS ", "")).Trim() + (info.BiosDate.Length > 0 ? L.F(" · de {0}", info.BiosDate) : "")),
            R(L.T("Modo de boot"), info.Firmware.Length > 0 ? L.T(info.Firmware) : "–"),
            R("Secure Boot", info.SecureBoot.Length > 0 ? L.T(info.SecureBoot) : "–"),
            R("TPM", info.Tpm.Length > 0 ? info.Tpm.Replace("TPM ", "") : L.T("não encontrado")),
        };
        // AddFirmware writes to rows 0, 4 and 5 by index, so the order of the list above must stay
        // as it is.
        if (fw != null) AddFirmware(rows);
        list.SetRows(rows);
    }

    private void AddFirmware(List<Row> rows)
    {
        var f = fw;
        // Row 0 is the motherboard row, row 4 is Secure Boot and row 5 is TPM.
        if (f.Rebranded) rows[0].Detail = hw.Board + " · " + L.F("feita pela {0}", Firmware.BrandName(f));
        // versão do firmware do TPM ao lado do tipo
        if (f.TpmFw != null) rows[5].Right = (info.Tpm.Length > 0 ? info.Tpm.Replace("TPM ", "") + " · " : "") + L.F("firmware {0}", f.TpmFwText);
        // Secure Boot desligado numa máquina UEFI ganha o guia pra ligar
        if (f.Uefi && f.SecureBoot == 0) Guide(rows[4], L.T("Como ligar"), "secureboot");
        // An old firmware TPM adds a guide action to the TPM row.
        if (Firmware.FtpmOld(f)) Guide(rows[5], L.T("Como resolver"), "ftpm");
        // Resizable BAR: estado e tamanho da janela
        if (f.BarKnown)
        {
            // The Resizable BAR and virtualization rows are appended only when the firmware
            // reports those states as known.
            var r = R("Resizable BAR", f.RebarOn ? L.F("ligado · {0}", Firmware.Mb(f.BarMb)) : L.F("desligado · {0}", Firmware.Mb(f.BarMb)));
            if (!f.RebarOn && f.RebarCapable) Guide(r, L.T("Como ligar"), "rebar");
            rows.Add(r);
        }
        if (f.VirtKnown)
        {
            var r = R(L.T("Virtualização"), f.VirtOn ? (f.Hypervisor ? L.T("ligada · Hyper-V rodando") : L.T("ligada")) : L.T("desligada"));
            if (!f.VirtOn) Guide(r, L.T("Como ligar"), "virt");
            rows.Add(r);
        }
    }

    /// <summary>
    /// Turns an existing row into an action whose click opens the BIOS guide for the given topic
    /// key.
    /// </summary>
    private void Guide(Row r, string text, string topic)
    {
        r.Kind = RowKind.Action;
        r.ActionText = text;
        r.Clicked = delegate { Host.ShowBiosGuide(topic); };
    }

    // fica só com as três últimas palavras do nome da placa
    private static string Shorten(string board)
    {
        // Example: a five-word board name "A B C D E" becomes "C D E"; names of three words or
        // fewer stay unchanged.
        var words = board.Split(' ');
        return words.Length <= 3 ? board : string.Join(" ", words.Skip(words.Length - 3).ToArray());
    }

    // um worker só, enquanto a página estiver aberta; ao trocar de aba o gen invalida o laço
    private void StartLive()
    {
        // Taking a fresh generation number here invalidates any worker started by an earlier Open.
        int my = liveGen = liveGen + 1;
        new Thread(delegate()
        {
            var counters = new List<PerformanceCounter>();
            PerformanceCounter speed = null;
            try
            {
                // Instance names look like "group,index"; sorting by group × 1000 + index puts
                // "0,3" (3) before "1,0" (1000), and names containing "_Total" are dropped.
                var names = new PerformanceCounterCategory("Processor Information").GetInstanceNames()
                    .Where(n => !n.Contains("_Total")).OrderBy(n => int.Parse(n.Split(',')[0]) * 1000 + int.Parse(n.Split(',')[1])).ToList();
                foreach (string n in names)
                {
                    var c = new PerformanceCounter("Processor Information", "% Processor Utility", n);
                    // The first NextValue of a rate counter only sets the baseline and reads 0, so
                    // each counter is primed before the loop.
                    c.NextValue();
                    counters.Add(c);
                }
                speed = new PerformanceCounter("Processor Information", "% Processor Performance", "_Total");
                // An exception anywhere in setup is swallowed and leaves whatever counters were
                // made by then; with none, the loop sends empty core values and a 0 GHz clock.
                speed.NextValue();
            }
            catch { }
            while (my == liveGen && !Host.IsDisposed)
            {
                Thread.Sleep(1000);
                if (my != liveGen) break;
                // Each core value is capped at 100 and scaled to 0–1 for the bars; a counter that
                // throws reports 0 for that core.
                var values = counters.Select(c => { try { return Math.Min(100f, c.NextValue()) / 100f; } catch { return 0f; } }).ToArray();
                float ghz = 0f;
                try
                {
                    var h = Hardware.Get();
                    // Example: MaxMhz 3600 at 110% performance gives 3600 × 110 / 100 / 1000 =
                    // 3.96 GHz.
                    if (speed != null) ghz = h.MaxMhz * speed.NextValue() / 100f / 1000f;
                }
                catch { }
                // os sensores da placa de vídeo só são lidos com a aba dela aberta
                GpuReading reading = hw != null && section == 1 ? GpuSensors.Read(hw.Gpu) : null;
                // Sensor and counter reads happen on the worker thread; only the results cross
                // over to the UI thread.
                Ui(delegate
                {
                    // A tick queued before Close or a reopen is dropped here, so a stale worker
                    // cannot overwrite newer state.
                    if (my != liveGen) return;
                    cores.Set(values);
                    cpuGhz = ghz;
                    if (reading != null) gpu = reading;
                    // The graphics tab gets a full render only while it has fewer than nine rows,
                    // which happens on the first sensor tick; the processor tab is always patched
                    // in place.
                    if (section == 0 || section == 1) Render(section == 1 && list.Rows.Count < 9);
                });
            }
            // Counters are disposed only after the loop ends, once the generation changes or the
            // host is disposed.
            foreach (var c in counters) c.Dispose();
            if (speed != null) speed.Dispose();
        }) { IsBackground = true }.Start();
    }
}
