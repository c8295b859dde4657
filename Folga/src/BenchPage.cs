/*
 * Runs the five-part hardware benchmark on a background thread and shows it on three screens: idle
 * (which parts will run and how long they take), running (live progress per part) and result
 * (points per part plus earlier scores). Open and the two buttons choose the screen from the last
 * saved result and the running and again flags. Start launches a worker that calls Bench.Run; its
 * progress callback is passed through Ui to Progress, and the final result reaches Done, which
 * saves it and redraws. The part, partFrac and partPoints fields are touched only on the UI
 * thread, while the worker polls stopping to cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;

namespace Folga
{
    // Teste dos componentes: roda 5 partes (1 núcleo, todos os núcleos, memória,
    // disco, placa de vídeo) e grava a nota de cada uma.
    internal sealed class BenchPage : Page
    {
        /// <summary>
        /// Used only in fake mode: when true, Open shows a sample result; when false, it shows the
        /// idle screen.
        /// </summary>
        public bool ShotResult;

        public override string Tab { get { return L.T("Teste de desempenho"); } }
        public override bool InTabs { get { return false; } }
        /// <summary>
        /// Exposes the running flag so the host can tell that a test is in progress.
        /// </summary>
        public override bool Busy { get { return running; } }

        private readonly DriveBar bar = new DriveBar();
        private readonly RowList list = new RowList();
        /// <summary>
        /// Volatile because the UI thread sets it when Stop is clicked and the worker reads it
        /// through the stop predicate passed to Bench.Run.
        /// </summary>
        private volatile bool stopping;

        private bool running;
        private int part = -1;                           // parte em curso (0 a 4), -1 fora
        /// <summary>
        /// Indexed by part number, not by run position; -1 marks a part that has not finished yet.
        /// </summary>
        private readonly int[] partPoints = new int[5];  // nota de cada parte na coleção atual
        private float partFrac;                          // 0..0,99 dentro da parte em curso
        private bool again;                              // a tela está esperando 'testar de novo'?
        private BenchResult last;

        public BenchPage(MainForm host) : base(host)
        {
            Controls.Add(bar);
            Controls.Add(list);
            // The primary button's meaning depends on state: while running it requests a stop once
            // and then disables itself; on the result screen it opens the ranking; on the idle
            // screen it starts a run.
            primary.Click += delegate
            {
                if (running) { stopping = true; primary.Enabled = false; return; }
                if (last != null && !again) { Host.ShowRanking(); return; }
                Start();
            };
            secondary.Click += delegate
            {
                if (running) return;
                // On the result screen, 'test again' only switches to the idle screen with again
                // set; it does not start a run.
                if (last != null && !again) { again = true; Render(); Cascade(bar, list); return; }
                // Pressed again on that idle screen, the same button returns to the stored result
                // instead of leaving the page.
                if (again && last != null) { again = false; Render(); Cascade(bar, list); return; }
                Back();
            };
        }

        /// <summary>
        /// Static, so it is shared by every instance; a null value falls back to the hardware page.
        /// </summary>
        public static Type From = typeof(HardwarePage);   // de onde a tela abriu: voltar serve de volta pra lá

        /// <summary>
        /// Always returns true, so the host treats back as handled even when the page stays open.
        /// </summary>
        public override bool Back()
        {
            if (running) return true;                          // testando: o botão é 'Parar'
            if (again && last != null) { again = false; Render(); return true; }   // sai da re-tela de teste, volta pro resultado
            Host.Show(From ?? typeof(HardwarePage));
            return true;
        }

        protected override void LayoutBody()
        {
            // The bar sits at a fixed scaled offset, and the list fills the area from 18 scaled
            // units below the bar down.
            bar.Bounds = new Rectangle(Left0, Theme.S(214), ContentWidth, bar.Height);
            list.Bounds = ListArea(Theme.S(214) + bar.Height + Theme.S(18));
        }

        public override void Open()
        {
            if (running) { RenderRunning(); return; }
            again = false;
            // A captura mostra o resultado que a página teria depois de testar.
            last = Bench.Fake ? (ShotResult ? Bench.Sample(false) : null) : Bench.Last();
            // Render picks the result screen when a result exists and the idle screen otherwise,
            // because again was just cleared.
            Render();
            Cascade(bar, list);
            // Until GPU support is known, a probe runs asynchronously. Its answer redraws the page
            // only if the page is still shown and no run has started, since the part list and
            // total time depend on it.
            if (!BenchGpu.Known.HasValue) BenchGpu.Probe(delegate
            {
                Ui(delegate { if (Host.Current == this && !running) Render(); });
            });
        }

        /// <summary>
        /// Unknown support counts as having a GPU, so before the probe answers the idle screen
        /// lists five parts.
        /// </summary>
        private bool WithGpu { get { return BenchGpu.Known ?? true; } }

        private List<int> PartsToRun()
        {
            // Parts always run in this fixed order, and the GPU part is added last only when
            // supported.
            var p = new List<int> { 0, 1, 2, 3 };
            if (WithGpu) p.Add(4);
            return p;
        }

        private static string Title(int p)
        {
            switch (p)
            {
                case 0: return L.T("Processador, 1 núcleo");
                case 1: return L.T("Processador, todos os núcleos");
                case 2: return L.T("Memória");
                case 3: return L.T("Disco");
                default: return L.T("Placa de vídeo");
            }
        }
        private static string Short(int p)
        {
            switch (p)
            {
                case 0: return L.T("1 núcleo");
                case 1: return L.T("Todos os núcleos");
                case 2: return L.T("Memória");
                case 3: return L.T("Disco");
                default: return L.T("Vídeo");
            }
        }
        private static string Noun(int p)
        {
            switch (p)
            {
                case 0: return L.T("um núcleo");
                case 1: return L.T("todos os núcleos");
                case 2: return L.T("a memória");
                case 3: return L.T("o disco");
                default: return L.T("a placa de vídeo");
            }
        }
        private static string What(int p)
        {
            // Used only for the plural-aware text of the all-cores part.
            int cores = Environment.ProcessorCount;
            switch (p)
            {
                case 0: return L.T("Contas de inteiros, ponto flutuante e compressão numa tarefa só");
                case 1: return L.P(cores, "A mesma carga em {0} tarefa ao mesmo tempo", "A mesma carga em {0} tarefas ao mesmo tempo");
                case 2: return L.T("Grava, lê e copia 128 MB com todos os núcleos");
                case 3: return L.F("Grava e lê um arquivo temporário no disco {0}", Cleaner.SystemDrive.TrimEnd('\\'));
                default: return L.T("Uma carga fixa na placa, com clock, temperatura e consumo");
            }
        }
        /// <summary>
        /// Maps a part number to its score field; any number other than 0 to 3 reads the GPU score.
        /// </summary>
        private int PartPoints(BenchResult r, int p)
        {
            switch (p)
            {
                case 0: return r.Cpu1;
                case 1: return r.CpuN;
                case 2: return r.Ram;
                case 3: return r.Disk;
                default: return r.Gpu;
            }
        }
        private static string Pts(int v)
        {
            return L.F("{0} pontos", v.ToString("N0", L.Culture));
        }
        private static string N(double v)
        {
            return v.ToString("N0", L.Culture);
        }
        private static string Date(DateTime t)
        {
            return t.ToString(L.En ? "MM/dd/yyyy" : "dd/MM/yyyy", L.Culture);
        }
        private string Header()
        {
            var h = Hardware.Cached;
            if (h == null)
            {
                if (last == null) return "";
                return last.Cpu;   // ao voltar pra 'Re-testar' (sem a página de hardware) mostra o teste em questão
            }
            // Bytes to whole GB with rounding; for example, 17179869184 bytes gives 16.
            long gb = (long)Math.Round(h.RamTotal / 1073741824d);
            return h.CpuShort + " · " + h.GpuShort + " · " + gb + " GB";
        }
        private int TotalSeconds()
        {
            // Adds Bench.Seconds for each part that will run, so a page without a GPU test shows a
            // shorter estimate.
            return PartsToRun().Sum(p => Bench.Seconds[p]);
        }
        private string RefLine()
        {
            return L.F("Referência: Ryzen 5 5500 com RX 7600 = {0} pontos.",
                10000.ToString("N0", L.Culture));
        }

        // --- estados da tela ---
        private void Render()
        {
            if (last != null && !again) RenderResult(); else RenderIdle();
        }

        private void RenderIdle()
        {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Testar")), Run.Black(L.T(" meu PC")) } });
            int secs = TotalSeconds();
            // Estimates of 50 s or more read as almost a minute. Shorter ones round up to a
            // multiple of 5; for example, 37 s gives ceil(7.4) = 8, shown as 40.
            lead.Set(secs >= 50
                ? L.T("O PC fica ocupado por quase 1 minuto. Feche os jogos antes.")
                : L.F("O PC fica ocupado por uns {0} segundos. Feche os jogos antes.", (int)Math.Ceiling(secs / 5.0) * 5),
                Theme.Secondary, 15f);
            bar.Header = Header();
            bar.Hint = "";
            bar.Busy = false;
            bar.ProgressSeg = -1;
            bar.Legend = "";
            bar.LegendSwatch = Color.Empty;
            bar.SetSegs(PartsToRun().Select(p => Seg.Make(Bench.Seconds[p], Theme.DriveFree, Theme.Ink, Theme.Secondary,
                Short(p), L.F("{0} s", Bench.Seconds[p]))).ToList());
            var rows = PartsToRun().Select(p => new Row
            {
                Title = Title(p), Detail = What(p),
                Right = L.F("{0} s", Bench.Seconds[p]), RightColor = Theme.Tertiary,
                Kind = RowKind.Info
            }).ToList();
            if (!WithGpu) rows.Add(new Row { Title = L.T("Placa de vídeo"), Detail = L.T("Sem teste pra esta placa. A nota sai das outras quatro partes."), Right = "–", RightColor = Theme.Tertiary });
            list.SetRows(rows);
            footer.Set(RefLine(), Theme.Tertiary, 15f);
            Buttons(L.T("Testar"), L.T("Voltar"));
        }

        private void RenderRunning()
        {
            var parts = PartsToRun();
            // When part is not in the list (such as -1 before the first callback), IndexOf returns
            // -1 and the index is clamped to the first part.
            int i = Math.Max(0, parts.IndexOf(part));
            sentence.Set(new[]
            {
                new[] { Run.Gray(L.T("Testando")) },
                new[] { Run.Black(Noun(parts[i])), Run.Gray("…") }
            });
            int leftSecs = 0;
            // Remaining time is the sum from the current part to the end, minus the elapsed share
            // of the current part. For example, with parts of 10, 6, 12 and 14 s left and the
            // current one half done, 42 − 5 = 37 s.
            for (int k = i; k < parts.Count; k++) leftSecs += Bench.Seconds[parts[k]];
            leftSecs -= (int)(Bench.Seconds[parts[i]] * partFrac);
            lead.Set(L.F("Parte {0} de {1} · faltam uns {2} s", i + 1, parts.Count, Math.Max(1, leftSecs)), Theme.Secondary, 15f);
            bar.Header = Header();
            bar.Hint = "";
            var blue = Theme.Brand;
            var segs = new List<Seg>();
            for (int k = 0; k < parts.Count; k++)
            {
                int p = parts[k];
                if (k < i) segs.Add(Seg.Make(Bench.Seconds[p], blue, Color.White,
                    Color.FromArgb(225, 255, 255, 255), Short(p), N(Math.Max(0, partPoints[p]))));    // passou: mostra a nota
                else segs.Add(Seg.Make(Bench.Seconds[p], Theme.DriveFree, Theme.Ink, Theme.Secondary,
                    Short(p), k == i ? L.T("agora") : L.F("{0} s", Bench.Seconds[p])));               // vai passar
            }
            bar.SetSegs(segs);
            bar.ProgressSeg = i;
            bar.Progress = partFrac;
            bar.Legend = Title(parts[i]);
            bar.LegendSwatch = Theme.Brand;
            var rows = new List<Row>();
            for (int k = 0; k < parts.Count; k++)
            {
                int p = parts[k];
                rows.Add(new Row
                {
                    Title = Title(p), Detail = What(p),
                    Right = k < i ? Pts(Math.Max(0, partPoints[p])) : (k == i ? L.T("testando…") : ""),
                    RightColor = k < i ? Theme.Ink : Theme.Tertiary
                });
            }
            list.SetRows(rows);
            footer.Set(L.T("Mexer no PC agora baixa a nota."), Theme.Tertiary, 15f);
            Buttons(L.T("Parar"), null);
            // Keeps Stop disabled after a stop request, because a part change redraws this screen
            // and Buttons recreates the labels.
            primary.Enabled = !stopping;
        }

        private void RenderResult()
        {
            var r = last;
            sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC fez")) }, new[] { Run.Black(Pts(r.Total)) } });
            lead.Set(Compare(r), Theme.Secondary, 15f);
            bar.Header = Header();
            bar.Hint = L.F("Último teste: {0}", Stats.Ago(r.At.ToUniversalTime()));
            bar.Busy = false;
            bar.ProgressSeg = -1;
            bar.Legend = "";
            bar.LegendSwatch = Color.Empty;
            // O bloco do quadro é a fatia de pontos que cada parte deu na nota.
            var parts = new List<int> { 0, 1, 2, 3 };
            // A negative GPU score means that part was not counted, so the bar and rows use only
            // four parts.
            if (r.Gpu >= 0) parts.Add(4);
            // The shade gets lighter for each later position; there are five values, one for each
            // possible part.
            float[] tint = { 1.0f, 0.78f, 0.6f, 0.45f, 0.32f };
            var segs = new List<Seg>();
            for (int k = 0; k < parts.Count; k++)
            {
                int p = parts[k];
                Color c = Theme.Tint(Theme.Brand, tint[k]);
                // Luminance above 0.55 gets dark text, and darker tints get white text for
                // contrast.
                Color ink = Lum(c) > 0.55 ? Theme.Ink : Color.White;
                // Segment width is the part's points times its weight in the total, so each block
                // shows its share of the score. The Max(1, …) keeps a zero-point part visible as a
                // sliver.
                segs.Add(Seg.Make(Math.Max(1, PartPoints(r, p)) * Bench.Weight(p, r.Gpu >= 0), c, ink,
                    Color.FromArgb(210, ink), Short(p), N(PartPoints(r, p))));
            }
            bar.SetSegs(segs);
            var rows = parts.Select(p => new Row
            {
                Title = Title(p), Detail = Measured(r, p),
                Right = Pts(PartPoints(r, p)), RightColor = Theme.Ink,
                Kind = RowKind.Info
            }).ToList();
            // Explains the missing GPU score, using the recorded error text when the GPU part ran
            // but failed.
            if (r.Gpu < 0) rows.Add(new Row
            {
                Title = L.T("Placa de vídeo"),
                Detail = string.IsNullOrEmpty(r.GpuError)
                    ? L.T("Sem teste pra esta placa. A nota sai das outras quatro partes.")
                    : L.F("Não completou: {0} A nota sai das outras quatro partes.", r.GpuError.TrimEnd('.') + "."),
                Right = "–", RightColor = Theme.Tertiary
            });
            // History[0] is the current test (Compare treats History[1] as the previous one), so
            // this lists up to five earlier tests.
            foreach (var h in r.History.Skip(1).Take(5))
                rows.Add(new Row { Title = L.F("Teste de {0}", Date(h.Key)), Detail = Stats.Ago(h.Key.ToUniversalTime()), Right = Pts(h.Value), RightColor = Theme.Secondary });
            list.SetRows(rows);
            footer.Set(RefLine(), Theme.Tertiary, 15f);
            Buttons(L.T("Ver no ranking"), L.T("Testar de novo"));
        }

        private string Compare(BenchResult r)
        {
            // With fewer than two entries there is no earlier test to compare against, so the line
            // cites the reference score instead.
            if (r.History.Count < 2) return L.F("Primeiro teste deste PC. A referência faz {0}.", 10000.ToString("N0", L.Culture));
            var prev = r.History[1];
            int d = r.Total - prev.Value;
            if (d == 0) return L.F("A mesma nota do teste de {0}.", Date(prev.Key));
            // Percent change from the previous score; for example, 8000 to 8400 gives d = 400 and
            // 5%. Values under 10% keep one decimal, and a previous score of 0 gives 0% rather
            // than dividing by zero.
            double pct = prev.Value > 0 ? Math.Abs(d) * 100.0 / prev.Value : 0;
            string p = pct.ToString(pct < 10 ? "0.#" : "0", L.Culture) + "%";
            return d > 0
                ? L.F("{0} pontos a mais que o teste de {1} (+{2}).", N(d), Date(prev.Key), p)
                : L.F("{0} pontos a menos que o teste de {1} (−{2}).", N(-d), Date(prev.Key), p);
        }
        private static string Ghz(double mhz) { return Hardware.Ghz(mhz); }
        private static string Gbs(double v) { return v.ToString("0.0", L.Culture) + " GB/s"; }
        private static string Mbs(double v) { return v.ToString("N0", L.Culture) + " MB/s"; }
        private static string Measured(BenchResult r, int p)
        {
            switch (p)
            {
                // Each piece appears only when its measurement is positive, so the detail can be
                // empty or show just the clock.
                case 0: return (r.Cpu1Rate > 0 ? L.F("{0} blocos de conta por segundo", N(r.Cpu1Rate)) : "")
                    + (r.CpuMaxMhz > 0 ? L.F(" · até {0}", Ghz(r.CpuMaxMhz)) : "");
                case 1: return (r.CpuNRate > 0 ? L.F("{0} blocos de conta por segundo", N(r.CpuNRate)) : "")
                    + (r.Threads > 0 ? " · " + L.P(r.Threads, "{0} tarefa", "{0} tarefas") : "");
                case 2: return r.RamRead > 0
                    ? L.F("Lê a {0}, grava a {1} e copia a {2}", Gbs(r.RamRead), Gbs(r.RamWrite), Gbs(r.RamCopy)) : "";
                case 3:
                    // A non-positive disk score means the disk part did not produce a measurement
                    // this time.
                    if (r.Disk <= 0) return L.T("Não deu pra testar o disco desta vez");
                    return r.DiskRead > 0 ? L.F("Lê a {0} e grava a {1}", Mbs(r.DiskRead), Mbs(r.DiskWrite)) : "";
                default:
                    // GPU details are joined with separators, and each reading is shown only when
                    // it is positive.
                    var held = new List<string>();
                    if (r.GpuMaxMhz > 0) held.Add(L.F("até {0} MHz", N(r.GpuMaxMhz)));
                    if (r.GpuTempC > 0) held.Add(L.F("{0} °C", N(r.GpuTempC)) + (r.GpuHotspotC > 0 ? L.F(" (junção {0} °C)", N(r.GpuHotspotC)) : ""));
                    if (r.GpuPowerW > 0) held.Add(N(r.GpuPowerW) + " W");
                    return string.Join(" · ", held);
            }
        }

        // --- comando ---
        private void Start()
        {
            // Refuses to start while a fullscreen program is in the foreground; fake mode skips
            // this check.
            if (!Bench.Fake && DiskSpeed.FullscreenBusy())
            {
                Host.Say(L.T("Tem um jogo em tela cheia aberto. Feche ele antes de testar."), null, null);
                return;
            }
            running = true;
            stopping = false;
            part = 0;
            partFrac = 0;
            // Resets every part to the unfinished sentinel so the screen shows no scores from an
            // earlier run.
            for (int i = 0; i < partPoints.Length; i++) partPoints[i] = -1;
            RenderRunning();
            Cascade(bar, list);
            // A background thread does not keep the process alive if the window closes mid-test.
            var th = new Thread(delegate ()
            {
                BenchResult r = null;
                try
                {
                    // The callback runs on the worker thread, so each update goes through Ui to
                    // the UI thread. The stop predicate rereads the volatile flag on every call.
                    r = Bench.Run(delegate(int p, float frac, int pts)
                    {
                        Ui(delegate { Progress(p, frac, pts); });
                    }, () => stopping);
                }
                catch (Exception e) { r = new BenchResult { Error = e.Message }; }
                // Done treats a null result as a user stop and saves nothing.
                Ui(delegate { Done(r); });
            }) { IsBackground = true, Name = "folga-bench" };
            th.Start();
        }

        // p = parte em curso (0 a 4), frac = fração dela (0..0,99), pts = nota da parte (>= 0) ao concluir
        private void Progress(int p, float frac, int pts)
        {
            // Drops callbacks that arrive after Done has already cleared the running state.
            if (!running) return;
            bool partChanged = p != part;
            // A non-negative pts marks the part as finished. The next part in run order becomes
            // current at 0%, and after the last part the fraction stays at 1.
            if (pts >= 0)                          // a parte terminou: guarda a nota, avança pra próxima e redesenha a legenda e a fila
            {
                partPoints[p] = Math.Max(0, pts);
                var done = PartsToRun();
                int i = done.IndexOf(p);
                if (i >= 0 && i + 1 < done.Count) { part = done[i + 1]; partFrac = 0; partChanged = true; }
                else partFrac = 1;
            }
            else
            {
                part = p;
                // The fraction is capped at 0.99 so the bar does not look complete before the part
                // reports its points.
                partFrac = Math.Max(0, Math.Min(0.99f, frac));
            }
            // A part change needs a full redraw of segments, rows and legend. Otherwise only the
            // bar fill and the remaining-time line change.
            if (partChanged) { RenderRunning(); return; }
            bar.Progress = partFrac;
            var parts = PartsToRun();
            int i2 = Math.Max(0, parts.IndexOf(part));
            int leftSecs = 0;
            for (int k = i2; k < parts.Count; k++) leftSecs += Bench.Seconds[parts[k]];
            leftSecs -= (int)(Bench.Seconds[parts[i2]] * partFrac);
            lead.Set(L.F("Parte {0} de {1} · faltam uns {2} s", i2 + 1, parts.Count, Math.Max(1, leftSecs)), Theme.Secondary, 15f);
        }

        private void Done(BenchResult r)
        {
            running = false;
            stopping = false;
            part = -1;
            if (r == null) Host.Say(L.T("Teste parado. A nota não foi gravada."), null, null);
            else if (r.Error != null) Host.Say(ErrorText(r.Error), null, null);
            else
            {
                // The saved result is read back so last carries the stored history that Compare
                // and the history rows use. In fake mode, or if nothing is read, the fresh result
                // is used as is.
                Bench.Save(r);
                var reread = Bench.Fake ? null : Bench.Last();
                last = reread ?? r;
                again = false;
                // A GPU failure does not discard the run; the result is kept, the total comes from
                // the other parts, and the user is told why.
                if (!string.IsNullOrEmpty(r.GpuError))
                    Host.Say(L.F("A placa de vídeo não completou o teste: {0}", r.GpuError), null, null);
            }
            Render();
            Cascade(bar, list);
        }

        private static string ErrorText(string e)
        {
            // Known codes get specific explanations; any other string, such as an exception
            // message, is shown as given.
            switch (e)
            {
                case "cpu1": case "cpuN": return L.T("O processador errou uma conta no teste. Overclock ou undervolt instável costuma dar isso.");
                case "ram": return L.T("A memória devolveu um valor errado no teste. XMP ou EXPO instável costuma dar isso.");
                case "ramfree": return L.T("Faltou memória livre pro teste (256 MB). Feche alguns programas e tente de novo.");
                case "gpu": return L.T("A placa de vídeo errou uma conta no teste. Overclock ou undervolt instável costuma dar isso.");
                default: return L.F("O teste parou no meio: {0}", e);
            }
        }

        private static double Lum(Color c)
        {
            // Rec. 709 luminance weights, scaled to 0..1.
            return (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255.0;
        }
    }
}
