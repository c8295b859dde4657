/*
 * Scans a drive for removable junk categories on a background thread, shows them as a two-line
 * sentence and a three-segment drive bar, lets the user mark categories and confirm, deletes them
 * on another thread, and then shows how much space came back. A string state ("scan", "choose",
 * "clean", "done") decides which buttons and pickers respond. Go sets that state, and each screen
 * method then stores itself in `again` so Open can rebuild the screen when the theme background
 * has changed. Worker threads post every screen change through Ui, and a scan whose drive was
 * switched meanwhile is thrown away.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga
{
    /// <summary>Escolha, apaga e agradece. A tela principal do folga.</summary>
    internal sealed class CleanPage : Page
    {
        public override string Tab { get { return L.T("Limpeza"); } }
        /// <summary>
        /// Only cleaning counts as busy; a scan in progress does not.
        /// </summary>
        public override bool Busy { get { return state == "clean"; } }

        private readonly DriveBar bar = new DriveBar();

        /// <summary>
        /// After a scan, this holds only categories with bytes to free. The Picker toggles their
        /// Selected flags, and every total on screen is computed from those flags.
        /// </summary>
        private List<Category> cats = new List<Category>();
        // scan, choose, clean, done
        private string state = "";
        /// <summary>
        /// The first Open starts a scan; later opens reuse whatever screen is already built.
        /// </summary>
        private bool started;
        // repinta o estado atual quando a aba volta a abrir
        private Action again;
        /// <summary>
        /// Theme.Bg as it was when Go last ran; Open compares it with the current value to tell
        /// whether the colors on screen are stale.
        /// </summary>
        private Color painted;
        /// <summary>
        /// Root path of the drive being shown; Letter strips its trailing backslash for display.
        /// </summary>
        private string drive = Cleaner.SystemDrive;
        /// <summary>
        /// Set from the scan; only when it is true does DiskRun make the disk name clickable, so
        /// picker index 0 means the disk.
        /// </summary>
        private bool multiDisk;
        private bool autoOn;
        private DateTime? autoLast;
        /// <summary>
        /// Count-up animation timer; CountUp disposes any previous one before it creates another.
        /// </summary>
        private System.Windows.Forms.Timer countUp;

        public CleanPage(MainForm host) : base(host)
        {
            Controls.Add(bar);
            // With several disks, picker 0 is the disk and any other index is the category picker;
            // with one disk, every picker opens the categories, and OpenPicker ignores clicks
            // outside the choose state.
            sentence.PickerClickedAt += delegate(int i, Rectangle at) { if (i == 0 && multiDisk) OpenDrives(at); else OpenPicker(at); };
            // In the choose state the primary button asks for confirmation; on any other screen it
            // rescans.
            primary.Click += delegate { if (state == "choose") AskConfirm(); else StartScan(); };
            secondary.Click += delegate { StartScan(); };
        }

        protected override void LayoutBody()
        {
            bar.Bounds = new Rectangle(Left0, Theme.S(252), ContentWidth, bar.Height);
        }

        public override void Open()
        {
            // The first visit starts a scan and paints nothing else.
            if (!started) { started = true; StartScan(); return; }
            // If the theme background changed since the last paint, the stored screen method
            // rebuilds everything with the new colors. Otherwise only the bar animation replays.
            if (again != null && painted != Theme.Bg) { again(); return; }
            Cascade(bar);
        }

        private string Letter() { return drive.TrimEnd('\\'); }

        /// <summary>Tamanho do disco escolhido. Volta pro disco do sistema se o escolhido sumiu.</summary>
        private bool Sizes(out long total, out long free)
        {
            // If the drive cannot be read, the sizes come back as zero. For the system drive it
            // still returns true, so callers do not loop on rescans. For any other drive it
            // announces the loss, switches back to the system drive and returns false, which
            // ShowChoose and ShowDone answer with a new scan.
            try
            {
                var di = new System.IO.DriveInfo(drive);
                total = di.TotalSize;
                free = di.TotalFreeSpace;
                return true;
            }
            catch
            {
                total = free = 0;
                if (string.Equals(drive, Cleaner.SystemDrive, StringComparison.OrdinalIgnoreCase)) return true;
                Host.Say(L.F("O disco {0} foi desconectado", Letter()));
                drive = Cleaner.SystemDrive;
                return false;
            }
        }

        private string DriveTitle(long total)
        {
            var label = "";
            // A label that cannot be read is left out, and the title shows only the letter and the
            // size.
            try { label = new System.IO.DriveInfo(drive).VolumeLabel; } catch { }
            return L.T("Disco ") + Letter() + (string.IsNullOrEmpty(label) ? "" : " · " + label) + " · " + Format.Size(total);
        }

        /// <summary>O destaque da troca de disco; só vira escolha com mais de um.</summary>
        private Run DiskRun()
        {
            return multiDisk ? Run.Picker(L.T("disco ") + Letter()) : Run.Black(L.T("disco ") + Letter());
        }

        /// <summary>A data da última visita automática, ou só que a opção existe.</summary>
        private string AutoFooter()
        {
            // Null lets callers fall back to their own footer text through ??.
            if (!autoOn) return null;
            return autoLast == null ? L.T("Limpeza automática: toda semana")
                : L.F("Limpeza automática: toda semana · a última foi {0}", Stats.Ago(autoLast.Value));
        }

        private long SelectedBytes() { return cats.Where(c => c.Selected).Sum(c => c.Bytes); }

        private void Go(string next)
        {
            // Clearing `again` here means every screen method must set it after calling Go, never
            // before.
            again = null;
            painted = Theme.Bg;
            var changed = state != next;
            state = next;
            // só anima a barra quando o estado muda
            if (changed) Cascade(bar);
        }

        // ---- procurar
        private void StartScan()
        {
            long total, free;
            // Called only for its side effect: if the chosen drive is gone, `drive` falls back to
            // the system drive before `target` is captured.
            Sizes(out total, out free);
            var target = drive;
            // Shows the scanning screen right away with an empty legend, before the first category
            // is looked at.
            ShowScanning(0, 1, "");
            var th = new System.Threading.Thread(delegate ()
            {
                // The drive count and auto-clean settings are read off the UI thread, and they are
                // applied only together with the scan results.
                var multi = ChoiceMenu.Drives().Count > 1;
                var auto = AutoClean.IsOn();
                var last = auto ? AutoClean.Last() : null;
                var list = Cleaner.Build(target);
                for (var i = 0; i < list.Count; i++)
                {
                    // `i` is shared by every iteration of the for loop, so each posted update
                    // needs its own copy of the index.
                    var n = i;
                    // Progress text is skipped if the user switched drives while this scan was
                    // running.
                    Ui(delegate { if (target == drive) ShowScanning(n, list.Count, list[n].Name); });
                    Cleaner.Scan(list[i]);
                }
                Ui(delegate
                {
                    // A stale scan for a drive that is no longer selected is dropped entirely.
                    if (target != drive) return;
                    multiDisk = multi;
                    autoOn = auto; autoLast = last;
                    // Empty categories are removed, so an empty list makes ShowChoose show the
                    // all-clean screen.
                    cats = list.Where(c => c.Bytes > 0).ToList();
                    ShowChoose();
                });
            });
            th.IsBackground = true;
            th.Start();
        }

        private void ShowScanning(int i, int total, string name)
        {
            // The full screen is built only when the scan state is entered; later calls just
            // update the legend.
            var first = state != "scan";
            Go("scan");
            if (first)
            {
                // a barra aparece logo, com o que já se sabe do disco
                long size, free;
                Sizes(out size, out free);
                sentence.Set(
                    new[] { Run.Gray(L.T("Procurando o que dá pra")) },
                    new[] { Run.Gray(L.T("apagar no ")), Run.Black(L.T("disco ") + Letter()) });
                lead.Set("", Theme.Secondary, 15);
                bar.Header = DriveTitle(size);
                bar.Hint = "";
                bar.ProgressSeg = -1;
                // The "Sai" segment starts at zero so the bar already has the same three segments
                // as the choose screen.
                bar.SetSegs(new List<Seg>
                {
                    Seg.Make(size - free, Theme.DriveUsed, Theme.Ink, Theme.DriveUsedText, L.T("Em uso"), Format.Size(size - free)),
                    Seg.Make(0, Theme.Brand, Color.White, Color.White, L.T("Sai"), ""),
                    Seg.Make(free, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Livre"), Format.Size(free)),
                });
                bar.Busy = true;
                footer.Set(L.T("Leva alguns segundos."), Theme.Tertiary, 15);
                Buttons(null, null);
            }
            // For example, i = 0 with total = 5 reads "Olhando 1 de 5: <name>"; the empty name
            // from StartScan leaves the legend blank.
            bar.Legend = name == "" ? "" : L.F("Olhando {0} de {1}: {2}", i + 1, total, name);
            bar.LegendSwatch = Color.Empty;
            bar.Invalidate();
        }

        private void ShowChoose()
        {
            bar.Busy = false;
            if (cats.Count == 0) { ShowNothing(); return; }
            long total, free;
            // The drive disappeared; Sizes has already switched to the system drive, so the scan
            // restarts there.
            if (!Sizes(out total, out free)) { StartScan(); return; }
            Go("choose");
            again = ShowChoose;
            var sel = SelectedBytes();
            var used = total - free;
            var n = cats.Count(c => c.Selected);
            // Picks the singular or plural form by the selected count.
            var dest = L.P(n, "{0} tipo de lixo", "{0} tipos de lixo");
            if (n == 0)
            {
                sentence.Set(
                    new[] { Run.Gray(L.T("Escolha o que apagar no ")), DiskRun() },
                    new[] { Run.Picker(L.T("nada marcado")) });
            }
            else
            {
                sentence.Set(
                    new[] { Run.Gray(L.T("Liberar ")), Run.Black(Format.Size(sel)), Run.Gray(L.T(" no ")), DiskRun() },
                    new[] { Run.Gray(L.T("apagando ")), Run.Picker(dest) });
            }
            var bin = cats.FirstOrDefault(c => c.RecycleBin && c.Selected);
            // 1L << 30 is 1,073,741,824 bytes, so the Recycle Bin warning appears only when at
            // least 1 GiB of it is marked.
            if (bin != null && bin.Bytes >= 1L << 30)
                lead.Set(L.F("Inclui {0} da Lixeira. Confira se não tem nada que você queira de volta.", Format.Size(bin.Bytes)), Theme.DriveUsedText, 15);
            else
                lead.Set(L.T("Só temporários e caches."), Theme.Secondary, 15);
            bar.Header = DriveTitle(total);
            bar.Hint = L.T("Clique no sublinhado pra escolher");
            bar.ProgressSeg = -1;
            bar.SetSegs(new List<Seg>
            {
                Seg.Make(used - sel, Theme.DriveUsed, Theme.Ink, Theme.DriveUsedText, L.T("Em uso"), Format.Size(used - sel)),
                Seg.Make(sel, Theme.Brand, Color.White, Color.FromArgb(225, 255, 255, 255), L.T("Sai"), Format.Size(sel)),
                Seg.Make(free, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Livre"), Format.Size(free)),
            });
            // Predicts free space after cleaning as current free plus the selection.
            bar.Legend = n == 0 ? L.T("Nada marcado ainda") : L.F("Depois da limpeza: {0} livres", Format.Size(free + sel));
            bar.LegendSwatch = n == 0 ? Color.Empty : Theme.Brand;
            bar.Invalidate();
            // The auto-clean line wins; otherwise the lifetime stats appear, or nothing if no
            // cleaning was ever recorded.
            footer.Set(AutoFooter()
                ?? (Stats.Last == null ? "" : L.F("Última limpeza {0} · {1} liberados no total", Stats.Ago(Stats.Last.Value), Format.Size(Stats.Total))),
                Theme.Tertiary, 15);
            Buttons(L.T("Liberar"), null);
            primary.Enabled = n > 0;
        }

        private void ShowNothing()
        {
            Go("done");
            again = ShowNothing;
            sentence.Set(
                new[] { Run.Black(L.T("Tudo limpo")) },
                new[] { Run.Gray(L.T("no ")), DiskRun(), Run.Gray(".") });
            lead.Set(L.F("O disco {0} já está sem temporários nem caches sobrando.", Letter()), Theme.Secondary, 15);
            bar.Legend = "";
            bar.Invalidate();
            footer.Set(AutoFooter() ?? L.T("Dá pra rodar de novo quando quiser."), Theme.Tertiary, 15);
            Buttons(null, L.T("Procurar de novo"));
        }

        private void OpenDrives(Rectangle at)
        {
            // The drive menu is ignored while a scan or cleaning is running.
            if (state == "clean" || state == "scan") return;
            var items = ChoiceMenu.Drives();
            var menu = new ChoiceMenu(items, items.FindIndex(x => string.Equals((string)x.Tag, drive, StringComparison.OrdinalIgnoreCase)));
            menu.Chosen += delegate(ChoiceMenu.Item it)
            {
                // Choosing a drive always rescans, and the running scan result is discarded by the
                // target check in StartScan.
                drive = (string)it.Tag;
                state = "";
                StartScan();
            };
            menu.ShowBelow(Host, at);
        }

        private void OpenPicker(Rectangle at)
        {
            if (state != "choose") return;
            var pop = new Picker(cats);
            // a altura se ajusta ao lado com mais espaço na tela
            var wa = Screen.FromRectangle(at).WorkingArea;
            // Space left below and above the clicked text, each minus an 8-unit gap. For example,
            // a work area from 0 to 1040 with the text at 680–700 gives below = 332 and above =
            // 672, and the popup height is fitted to 672.
            var below = wa.Bottom - at.Bottom - Theme.S(8);
            var above = at.Top - Theme.S(8) - wa.Top;
            pop.FitHeight(Math.Max(below, above));
            // Kept from running past the right edge here and past the left edge when Location is
            // set.
            var x = Math.Min(at.Left - Theme.S(8), wa.Right - pop.Width);
            var y = at.Bottom + Theme.S(8);
            // Continuing the example, a 600-high popup at y = 708 would end at 1308 past 1040, so
            // it moves above to 680 − 600 − 8 = 72.
            if (y + pop.Height > wa.Bottom) y = at.Top - pop.Height - Theme.S(8); // vira pra cima
            y = Math.Max(wa.Top, y);
            pop.Location = new Point(Math.Max(wa.Left, x), y);
            // os números no destaque mudam enquanto olha
            pop.Changed += delegate { ShowChoose(); };
            pop.Show(Host);
        }

        // ---- apagar
        public void AskConfirm()
        {
            var chosen = cats.Where(c => c.Selected).ToList();
            // Does nothing unless a choice screen is showing with at least one category marked.
            if (state != "choose" || chosen.Count == 0) return;
            var rows = chosen.Select(c => new KeyValuePair<string, string>(c.Name, Format.Size(c.Bytes))).ToList();
            var bin = chosen.FirstOrDefault(c => c.RecycleBin);
            string extra = bin != null ? L.F("A Lixeira ({0}) vai ser esvaziada de vez.", Format.Size(bin.Bytes)) : null;
            Host.AskConfirm(L.F("Apagar {0}?", Format.Size(SelectedBytes())),
                L.T("Somem de vez, sem passar pela Lixeira."), rows, extra, L.T("Apagar"), StartClean, true);
        }

        private void StartClean()
        {
            // The list is taken again at the moment cleaning starts; chosen[0] below relies on
            // AskConfirm having required a marked category.
            var chosen = cats.Where(c => c.Selected).ToList();
            var total = chosen.Sum(c => c.Bytes);
            var p = new Progress();
            var lastTick = 0;
            // a barra avança à medida que apaga, no máximo a cada 60 ms
            p.Tick = delegate
            {
                // Ticks closer than 60 ms to the previous one are dropped, so the UI queue is not
                // flooded.
                if (Environment.TickCount - lastTick < 60) return;
                lastTick = Environment.TickCount;
                // Freed is read on the worker thread and the snapshot is posted, not the live
                // counter.
                var freed = p.Freed;
                // A zero total counts as complete instead of dividing by zero. For example, 300 MB
                // freed of 1200 MB gives 0.25.
                Ui(delegate { bar.Progress = total == 0 ? 1 : (float)freed / total; });
            };
            ShowCleaning(total, chosen[0].Name);
            var th = new System.Threading.Thread(delegate ()
            {
                foreach (var c in chosen)
                {
                    var cat = c;
                    Ui(delegate { bar.Legend = L.F("Apagando: {0}", cat.Name); bar.Invalidate(); });
                    Cleaner.Clean(c, p);
                }
                // Runs once every category is done: the bar is forced full, and the stats and
                // history get the bytes actually freed.
                Ui(delegate
                {
                    bar.Progress = 1;
                    Stats.Add(p.Freed);
                    History.Add(L.F("Limpeza liberou {0}", Format.Size(p.Freed)));
                    ShowDone(p.Freed, p.Skipped);
                });
            });
            th.IsBackground = true;
            th.Start();
        }

        private void ShowCleaning(long total, string first)
        {
            Go("clean");
            long tot, free;
            Sizes(out tot, out free);
            // "em uso" nunca fica menor que o que vai sair
            var used = Math.Max(total, tot - free);
            sentence.Set(
                new[] { Run.Gray(L.T("Liberando ")), Run.Black(Format.Size(total)) },
                new[] { Run.Gray(L.T("no disco ") + Letter()) });
            lead.Set(L.T("Arquivos que estão abertos agora são pulados, sem problema."), Theme.Secondary, 15);
            bar.Hint = "";
            bar.SetSegs(new List<Seg>
            {
                Seg.Make(used - total, Theme.DriveUsed, Theme.Ink, Theme.DriveUsedText, L.T("Em uso"), Format.Size(used - total)),
                Seg.Make(total, Theme.BrandSoft, Theme.Ink, Theme.DriveUsedText, L.T("Saindo"), Format.Size(total)),
                Seg.Make(free, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Livre"), Format.Size(free)),
            });
            // Points the progress at index 1, the "Saindo" segment.
            bar.ProgressSeg = 1;
            bar.Progress = 0;
            bar.Legend = L.F("Apagando: {0}", first);
            bar.LegendSwatch = Theme.Brand;
            bar.Invalidate();
            footer.Set(L.T("Pode deixar rodando."), Theme.Tertiary, 15);
            Buttons(null, null);
        }

        private void ShowDone(long freed, int skipped)
        {
            long total, free;
            // The drive vanished while cleaning; rescan on the system drive instead of drawing
            // zeros.
            if (!Sizes(out total, out free)) { StartScan(); return; }
            Go("done");
            // The closure keeps the freed and skipped counts, so a later repaint shows the same
            // result.
            again = delegate { ShowDone(freed, skipped); };
            var used = total - free;
            // o que de fato voltou pro "livre"
            var saved = Math.Min(freed, free);
            if (freed == 0)
            {
                // Stops a running count-up so it cannot overwrite this sentence.
                if (countUp != null) countUp.Stop();
                sentence.Set(new[] { Run.Black(L.T("Nada saiu agora")) });
                lead.Set(L.T("O que sobrou estava em uso por programas abertos. Feche-os e procure de novo."), Theme.Secondary, 15);
            }
            else
            {
                var fin = freed;
                CountUp(fin, delegate(long v)
                {
                    sentence.Set(
                        new[] { Run.Black(L.T("Pronto.")) },
                        new[] { Run.Gray(L.T("Você ganhou ")), Run.Black(Format.Size(v)) });
                });
                lead.Set(skipped > 0 ? L.P(skipped, "{0} arquivo estava em uso e ficou pra próxima.", "{0} arquivos estavam em uso e ficaram pra próxima.") : L.T("Tudo apagado, nada ficou pra trás."), Theme.Secondary, 15);
            }
            bar.Header = DriveTitle(total);
            bar.Hint = L.F("Agora: {0} livres", Format.Size(free));
            bar.ProgressSeg = -1;
            bar.SetSegs(new List<Seg>
            {
                Seg.Make(used, Theme.DriveUsed, Theme.Ink, Theme.DriveUsedText, L.T("Em uso"), Format.Size(used)),
                Seg.Make(saved, Theme.BrandSoft, Theme.Ink, Theme.DriveUsedText, L.T("Liberado agora"), Format.Size(saved)),
                Seg.Make(free - saved, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Livre"), Format.Size(free - saved)),
            });
            bar.Legend = L.F("Liberado agora · {0}", Format.Size(saved));
            bar.LegendSwatch = Theme.BrandSoft;
            bar.Invalidate();
            footer.Set(AutoFooter()
                ?? (Stats.Total <= 0 ? L.T("Dá pra rodar de novo quando quiser.") : L.F("No total, o folga já liberou {0}.", Format.Size(Stats.Total))),
                Theme.Tertiary, 15);
            Buttons(null, L.T("Procurar de novo"));
            // Asks only once, and only after freeing at least 5L << 30 = 5,368,709,120 bytes. The
            // flag is saved before the delayed prompt, so it is not repeated even if the prompt
            // never appears.
            if (freed >= 5L << 30 && !State.AskedRating)
            {
                State.AskedRating = true; State.Save();
                // When Feed.Current.Discord is set, the prompt's button opens that link; otherwise
                // it copies a link.
                var discord = Feed.Current.Discord != null;
                Host.Later(2600, delegate
                {
                    Host.Say(L.T("Gostou? Conta pra um amigo sobre o folga."), discord ? "Discord" : L.T("Copiar link"),
                        delegate
                        {
                            if (discord) Host.OpenLink("folga:discord");
                            else
                            {
                                // A clipboard failure is silently ignored, and no confirmation is
                                // shown.
                                try { Clipboard.SetText("https://cleaner.example"); Host.Say(L.T("Link copiado: cleaner.example")); } catch { }
                            }
                        });
                });
            }
        }

        /// <summary>O número sobe aos poucos, ou aparece direto se a animação estiver desligada.</summary>
        private void CountUp(long to, Action<long> render)
        {
            // Any earlier animation is stopped and disposed, so two timers never render at once.
            if (countUp != null) { countUp.Stop(); countUp.Dispose(); countUp = null; }
            // With motion off or nothing to count, the final value is drawn at once.
            if (!Theme.Motion || to <= 0) { render(to); return; }
            var start = Environment.TickCount;
            render(0);
            countUp = new System.Windows.Forms.Timer { Interval = 30 };
            countUp.Tick += delegate
            {
                // k runs from 0 to 1 over 1100 ms, checked every 30 ms. At 550 ms, k = 0.5 and the
                // value shown is to × Ease(0.5).
                var k = (Environment.TickCount - start) / 1100f;
                render(k >= 1 ? to : (long)(to * Theme.Ease(k)));
                // The last tick renders exactly `to` and then stops the timer.
                if (k >= 1) countUp.Stop();
            };
            countUp.Start();
        }
    }
}
