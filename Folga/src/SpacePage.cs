/*
 * Measures how a drive's space splits into categories and lists the biggest items found on it,
 * keeping each drive's scan so that switching drives does not lose it. StartScan registers a new
 * SpaceResult in results and hands it to a background thread running SpaceScan.Run. Meanwhile a
 * 300 ms UI timer redraws the bar from the live counters until the result reports Done. Finish
 * then freezes the category totals, and a second thread gathers the biggest items into found.
 * Render combines those totals with the segment filter and the kind and order toggles into the
 * headline sentence and the row list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Folga
{
    sealed class SpacePage : Page
    {
        public override string Tab { get { return L.T("Espaço"); } }
        string drive = Cleaner.SystemDrive;
        /// <summary>
        /// Scans keyed by drive root, ignoring case, so returning to a drive that is still scanning
        /// resumes polling the same SpaceResult instead of starting over.
        /// </summary>
        readonly Dictionary<string, SpaceResult> results =
            new Dictionary<string, SpaceResult>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Biggest-item lists per drive root, stored by Finish's thread even after the page has
        /// moved to another drive, so Switch can show them without recomputing.
        /// </summary>
        readonly Dictionary<string, List<SpaceItem>> found =
            new Dictionary<string, List<SpaceItem>>(StringComparer.OrdinalIgnoreCase);
        readonly DriveBar bar = new DriveBar();
        readonly TextLine speedLink = new TextLine();
        readonly RowList list = new RowList();
        readonly System.Windows.Forms.Timer poll = new System.Windows.Forms.Timer { Interval = 300 };
        /// <summary>
        /// Runs parallel to the bar's segments: a category index, -1 for the "measuring"
        /// placeholder or -2 for free space, so a segment click maps back to a category.
        /// </summary>
        readonly List<int> segCats = new List<int>();
        List<SpaceItem> items = new List<SpaceItem>();
        SpaceResult result;
        /// <summary>
        /// A copy of the category totals taken once the scan is done; null while it runs, so Cats
        /// reads the live counters instead.
        /// </summary>
        long[] finalCats;
        bool multiDisk;
        /// <summary>
        /// -1 means no category filter; otherwise a category index compared with
        /// SpaceItem.Category.
        /// </summary>
        int filter = -1;
        /// <summary>
        /// 0 shows everything, 1 only apps, 2 only folders, in the order of the kinds segments.
        /// </summary>
        int kind;
        bool byName;
        readonly Segments kinds = new Segments(new[] { L.T("Tudo"), L.T("Apps"), L.T("Pastas") });
        readonly Segments order = new Segments(new[] { L.T("Maior primeiro"), L.T("A–Z") });

        /// <summary>
        /// One colour per category index, rebuilt on every read so the current theme applies;
        /// UpdateBar indexes it by category, so it needs an entry for every one of SpaceScan.Names.
        /// </summary>
        static Color[] Fills
        {
            get
            {
                return new[]
                {
                    Theme.Brand,
                    Theme.Mix(Theme.Brand, Theme.Dark ? Color.Black : Theme.Ink, 0.45f),
                    Theme.Tint(Theme.Brand, 0.55f),
                    Theme.Tint(Theme.Brand, 0.35f),
                    Theme.Tint(Theme.Brand, 0.18f),
                    Theme.DriveUsed,
                    Theme.Other,
                };
            }
        }

        public SpacePage(MainForm host) : base(host)
        {
            Controls.Add(bar);
            Controls.Add(list);
            Controls.Add(kinds);
            Controls.Add(order);
            kinds.Changed += i => { kind = i; Render(); };
            order.Changed += i => { byName = i == 1; Render(); };
            lead.Visible = false;

            poll.Tick += delegate {
                // Stops only after a successful redraw of a finished scan; when UpdateBar fails
                // because the drive is gone, Lost has already stopped the timer.
                if (UpdateBar() && result.Done) { poll.Stop(); Finish(); }
            };

            speedLink.Link = true;
            Controls.Add(speedLink);
            speedLink.Click += delegate
            {
                DiskSpeedPage.Drive = drive;
                Host.Show(typeof(DiskSpeedPage));
            };

            bar.SegmentClicked += delegate(int i)
            {
                // Clicks are ignored until the scan is done, and the measuring and free segments
                // (-1, -2) carry no category; clicking the filtered category again clears the
                // filter.
                if (result == null || !result.Done || i >= segCats.Count) return;
                if (segCats[i] < 0) return;
                filter = filter == segCats[i] ? -1 : segCats[i];
                Render();
            };

            secondary.Click += delegate
            {
                // Dropping the cache and nulling result is what lets StartScan pass its guard and
                // scan this drive afresh.
                results.Remove(drive);
                found.Remove(drive);
                result = null;
                StartScan();
            };
            sentence.PickerClicked += OpenDrives;
        }

        void OpenDrives(Rectangle at)
        {
            var items = ChoiceMenu.Drives();
            // Preselects the drive currently shown; FindIndex yields -1 when it is no longer
            // listed.
            var m = new ChoiceMenu(items, items.FindIndex(x => string.Equals((string)x.Tag, drive, StringComparison.OrdinalIgnoreCase)));
            m.Chosen += delegate(ChoiceMenu.Item it) { Switch((string)it.Tag); };
            m.ShowBelow(Host, at);
        }

        void Switch(string to)
        {
            drive = to;
            filter = -1;
            SpaceResult r;
            // Three cases: no scan yet starts one; a running scan shows the measuring view and
            // resumes polling; a finished scan renders its cached items, or reruns Finish if the
            // item thread had not stored them yet.
            if (!results.TryGetValue(drive, out r)) { result = null; StartScan(); return; }
            result = r;
            finalCats = r.Done ? r.Cat.ToArray() : null;
            if (!r.Done) { ShowMeasuring(); poll.Start(); }
            else { List<SpaceItem> kept;
                if (found.TryGetValue(drive, out kept)) { items = kept; bar.Busy = false; Render(); }
                else Finish(); }
        }

        protected override void LayoutBody()
        {
            bar.Bounds = new Rectangle(Left0, Theme.S(176), ContentWidth, bar.Height);
            int y = Theme.S(176) + bar.Height + Theme.S(12);
            kinds.Bounds = new Rectangle(Left0, y, kinds.NaturalWidth, kinds.Height);
            order.Bounds = new Rectangle(Left0 + ContentWidth - order.NaturalWidth, y, order.NaturalWidth, order.Height);
            list.Bounds = ListArea(y + kinds.Height + Theme.S(10));
            // The link's width comes from its text measured at UI size 13 plus 2 scaled pixels. It
            // sits 20 scaled pixels left of the order toggle, vertically centred on the kinds row.
            int w = (int)Math.Ceiling(Theme.Measure(L.F("Testar velocidade do disco {0}", Letter), Theme.UI(13))) + Theme.S(2);
            speedLink.Bounds = new Rectangle(order.Left - Theme.S(20) - w, y + (kinds.Height - speedLink.Height) / 2, w, speedLink.Height);
        }

        string Root { get { return drive; } }
        string Letter { get { return Root.TrimEnd('\\'); } }

        // Home's rhythm: word + drive reads as a sentence.
        Run DriveRun()
        {
            string text = L.T("disco ") + Letter;
            // The picker form appears only when the scan thread found more than one drive.
            return multiDisk ? Run.Picker(text) : Run.Black(text);
        }

        bool Measure(out long total, out long free)
        {
            total = free = 0;
            // An exception or a drive that is not ready both count as lost; since Lost may switch
            // drives, callers must stop after a false return.
            try { var d = new DriveInfo(Root); if (d.IsReady) { total = d.TotalSize; free = d.TotalFreeSpace; return true; } }
            catch { }
            Lost();
            return false;
        }

        // No such drive exists any more. Forgets its scan too, or returning
        // to the same letter would restore the old total under a drive that
        // is no longer there.
        void Lost()
        {
            poll.Stop();
            string letter = Letter;
            results.Remove(drive);
            found.Remove(drive);
            // The system drive has nowhere to fall back to, so only its result is cleared; any
            // other drive tells the user and switches to the system drive, which restores or
            // starts that scan.
            if (String.Equals(drive, Cleaner.SystemDrive, StringComparison.OrdinalIgnoreCase)) { result = null; return; }
            Host.Say(L.F("O disco {0} foi desconectado", letter), null);
            Switch(Cleaner.SystemDrive);
        }

        public override void Open()
        {
            lead.Set("", Theme.Secondary);
            // With a scan already present the panels animate in only if the drive still measures;
            // a failed Measure has already run Lost.
            if (result == null) StartScan();
            else if (Measure(out var total, out var free)) Cascade(bar, list);
        }

        void StartScan()
        {
            // A scan runs in the background even while this page is hidden
            // - leaving mid-scan and coming back must resume it, not look
            // like it restarted from zero and not invite a second thread
            // beside the first.
            if (result != null && !result.Done) return;
            // Registered before the thread starts, so a Switch back to this drive finds the
            // running scan.
            result = new SpaceResult();
            results[drive] = result;
            finalCats = null;
            filter = -1;
            items = new List<SpaceItem>();
            ShowMeasuring();
            Cascade(bar, list);

            // A snapshot, not a live reference: switching drives must not
            // show one the scan no longer writes.
            var my = result;
            string root = Root;
            new Thread(() =>
            {
                // Before measuring, so the sentence shows the drive picker
                // from the start instead of folding into it later.
                bool multi = ChoiceMenu.Drives().Count > 1;
                Host.Ui(delegate
                {
                    if (multi == multiDisk) return;
                    multiDisk = multi;
                    // Rewrites the sentence only if this scan is still on screen and still
                    // running; otherwise Render or a newer scan owns the sentence.
                    if (result == my && !my.Done) MeasuringSentence();
                });
                // A scan that throws is still marked Done, so polling stops and Finish runs on
                // whatever counts were gathered.
                try { SpaceScan.Run(root, my); } catch { my.Done = true; }
            }) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
            // Draws the bar at once instead of waiting for the first timer tick.
            UpdateBar();
            poll.Start();
        }

        // One subject to the verb instead of naming the disk twice.
        void MeasuringSentence()
        {
            sentence.Set(new[]
            {
                new[] { Run.Gray(L.T("Medindo o que")) },
                new[] { Run.Gray(L.T("ocupa o ")), DriveRun(), Run.Gray("…") },
            });
        }

        void ShowMeasuring()
        {
            MeasuringSentence();
            speedLink.Visible = false;
            footer.Set(L.T("Leva de alguns segundos a um minuto, depende do disco."), Theme.Tertiary);
            Buttons(null, null);
            list.SetRows(new List<Row>());
            bar.Busy = true;
            bar.Selected = -1;
        }

        long[] Cats()
        {
            if (finalCats != null) return finalCats;
            // While scanning, each call builds a fresh array from the shared counters that the
            // scan thread keeps writing.
            return result.Cat.Select(c => Interlocked.Read(ref c)).ToArray();
        }

        bool UpdateBar()
        {
            long total, free;
            if (result == null || !Measure(out total, out free)) return false;
            long used = total - free;
            long[] cats = Cats();
            long mine = cats.Sum();
            var segs = new List<Seg>();
            segCats.Clear();
            // Shown scanned, not claimed: the drive says how much is
            // really there.
            double scale = mine > used ? (double)used / mine : 1;
            for (int i = 0; i < cats.Length; i++)
            {
                double b = cats[i] * scale;
                // Once done, the gap between used and scanned bytes goes to category 5, so the
                // segments add up to the drive's total: 100 GB used with 90 GB scanned adds 10 GB
                // there.
                if (result.Done && i == 5 && mine < used) b += used - mine;
                // Labels are dark on fills whose weighted luminance is above 0.55, and white
                // otherwise.
                Color c = Fills[i], label = Lum(c) > 0.55 ? Theme.Ink : Color.White;
                segs.Add(Seg.Make(b, c, label, Color.FromArgb(210, label), L.T(SpaceScan.Names[i]), Format.Size((long)b)));
                segCats.Add(i);
            }
            // While scanning, the unscanned part of used space is drawn as a grey "measuring"
            // segment with no category.
            if (!result.Done && mine < used)
            {
                segs.Add(Seg.Make(used - mine, Theme.Measuring, Theme.Tertiary, Theme.Tertiary, L.T("Medindo…"), ""));
                segCats.Add(-1);
            }
            segs.Add(Seg.Make(free, Theme.DriveFree, Theme.Ink, Theme.DriveUsedText, L.T("Livre"), Format.Size(free)));
            segCats.Add(-2);

            bar.Header = L.T("Disco ") + Letter + " · " + Format.Size(total);
            bar.Hint = !result.Done ? "" : filter >= 0
                ? L.F("Mostrando só {0} · clique de novo pra ver tudo", L.T(SpaceScan.Names[filter]))
                : L.T("Clique numa parte pra filtrar");
            bar.Legend = result.Done ? "" : L.F("{0} arquivos medidos", Interlocked.Read(ref result.Files).ToString("N0", L.Culture));
            bar.LegendSwatch = Color.Empty;
            // Maps the filtered category to its segment position via segCats, or -1 when there is
            // no filter.
            bar.Selected = filter < 0 ? -1 : segCats.IndexOf(filter);
            bar.SetSegs(segs);
            return true;
        }

        /// <summary>
        /// Weighted luminance of the 0–255 channels using the 0.2126/0.7152/0.0722 weights, giving
        /// a value from 0 to 1.
        /// </summary>
        static double Lum(Color c) { return (0.2126 * c.R + 0.7152 * c.G + 0.0722 * c.B) / 255; }

        void Finish()
        {
            bar.Busy = false;
            // Frozen before the redraw, so the bar and every later Render use the same final
            // totals.
            finalCats = result.Cat.ToArray();
            if (!UpdateBar()) return;
            var my = result;
            string root = Root;
            new Thread(() =>
            {
                var best = SpaceScan.Biggest(my, root);
                Ui(delegate
                {
                    found[root] = best; // If this window has moved to
                    if (!String.Equals(root, Root, StringComparison.OrdinalIgnoreCase)) return; // another drive by now.
                    items = best;
                    Render();
                });
            }) { IsBackground = true }.Start();
        }

        void Render()
        {
            long[] cats = Cats();
            // Without a filter the headline names the largest category other than 5 and 6; with
            // totals {10, 40, 5, …} it picks category 1.
            int show = filter >= 0 ? filter :
                Enumerable.Range(0, cats.Length).Where(i => i != 5 && i != 6).OrderByDescending(i => cats[i]).First();
            // Measured again, not read from the bar: the drive may have
            // gone away since.
            long total, free;
            if (!Measure(out total, out free)) return;
            long used = total - free, mine = cats.Sum();
            // Uses the same scaling as the bar, so the headline figure matches the segment.
            long bytes = (long)(cats[show] * (mine > used ? (double)used / mine : 1));
            sentence.Set(new[]
            {
                new[] { Run.Black(L.T(SpaceScan.Names[show])), Run.Gray(L.T(" ocupam")) },
                new[] { Run.Black(Format.Size(bytes)), Run.Gray(L.T(" do ")), DriveRun() },
            });
            if (!UpdateBar()) return;
            speedLink.Set(L.F("Testar velocidade do disco {0}", Letter), Theme.Secondary, 13);
            speedLink.Visible = true;
            // Laid out again because the speed link's text, and so its width, has just been set.
            LayoutBody();
            // The category filter and the kind toggle must both match.
            IEnumerable<SpaceItem> view = items.Where(i =>
                (filter < 0 || i.Category == filter) &&
                (kind == 0 || (kind == 1 && i.IsApp) || (kind == 2 && !i.IsApp)));
            var shown = (byName ? view.OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase)
                                : view.OrderByDescending(i => i.Bytes)).ToList();
            list.SetRows(shown.Select(MakeRow).ToList());
            footer.Set(shown.Count == 0 ? (kind == 1 ? L.T("Nenhum app grande aqui.") : kind == 2 ? L.T("Nenhuma pasta grande aqui.") : L.T("Nada grande nessa parte."))
                : L.T("Pastas abrem no Explorer. Desinstalar abre o desinstalador do próprio app."), Theme.Tertiary);
            Buttons(null, L.T("Medir de novo"));
        }

        Row MakeRow(SpaceItem it)
        {
            string place = it.IsApp
                ? (it.Detail.Length > 0 ? it.Detail : L.T("app instalado"))
                : Short(it.Path);
            return new Row
            {
                Icon = it.Icon ?? (it.Path != null ? Icons.ForPath(it.Path) : null),
                Title = it.Name,
                Detail = L.T(SpaceScan.Names[it.Category]) + " · " + place,
                Right = Format.Size(it.Bytes),
                Kind = it.IsSystem ? RowKind.Protect : RowKind.Neutral,
                ActionText = it.IsApp ? L.T("Desinstalar") : L.T("Abrir"),
                Action2Text = it.IsApp && it.Path != null ? L.T("Abrir pasta") : "",
                Tag = it,
                Clicked = row => Act((SpaceItem)row.Tag),
                Clicked2 = row => OpenFolder(((SpaceItem)row.Tag).Path),
            };
        }

        static string Short(string path)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // A path under the user profile is shortened to "~" followed by the rest, so that
            // folder's Videos subfolder reads ~\Videos.
            return path.StartsWith(home, StringComparison.OrdinalIgnoreCase) ? "~" + path.Substring(home.Length) : path;
        }

        static void OpenFolder(string path)
        {
            // The path is quoted so Explorer receives one argument even with spaces; any failure
            // to start is ignored.
            try { if (path != null && Directory.Exists(path)) Process.Start("explorer.exe", "\"" + path + "\""); }
            catch { }
        }

        void Act(SpaceItem it)
        {
            // Folders have no uninstall step; the action simply opens them.
            if (!it.IsApp) { OpenFolder(it.Path); return; }
            string exe = SpaceScan.UninstallerPath(it);
            // A null path means the uninstaller could not be found, so the confirmation is skipped
            // and the user is told instead.
            if (exe == null) { Host.Say(L.F("O desinstalador do {0} não existe mais no disco", it.Name), null); return; }
            Host.AskConfirm(
                L.F("Desinstalar {0}?", it.Name),
                L.T("Abre o desinstalador do próprio app. Siga os passos nele."),
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(L.T("Tamanho"), Format.Size(it.Bytes)),
                    new KeyValuePair<string, string>(L.T("Pasta"), it.Path != null ? Compact(it.Path) : "–"),
                    new KeyValuePair<string, string>(it.PerUser ? L.T("Vai rodar, sem admin") : L.T("Vai rodar"), Compact(exe)),
                },
                null, L.T("Desinstalar"),
                delegate
                {
                    // Runs only if the user confirms; the message reports whether the uninstaller
                    // started.
                    if (SpaceScan.StartUninstall(it)) Host.Say(L.F("Desinstalador do {0} aberto", it.Name), null);
                    else Host.Say(L.F("Não deu pra abrir o desinstalador do {0}", it.Name), null);
                });
        }

        // The whole choice and both outcomes on screen.
        static string Compact(string path)
        {
            string p = Short(path);
            if (p.Length <= 38) return p;
            string[] parts = p.Split('\\');
            string file = parts[parts.Length - 1];
            string head = parts[0] + "\\…\\";
            if (parts.Length > 2)
            {
                string mid = parts[parts.Length - 2] + "\\";
                if (head.Length + mid.Length + file.Length <= 38) return head + mid + file;
            }
            if (head.Length + file.Length <= 38) return head + file;
            // The last resort keeps only the file name, cut to 37 characters plus an ellipsis so
            // it still fits in 38.
            return file.Length <= 38 ? file : file.Substring(0, 37) + "…";
        }
    }

    /// <summary>
    /// One row of the biggest-items list: an installed app or a folder, with its size and the
    /// category index used for filtering and labels.
    /// </summary>
    sealed class SpaceItem
    {
        public string Name, Path, Detail, Uninstall;
        public Image Icon;
        public long Bytes;
        public int Category;
        public bool IsApp, IsSystem, PerUser;
    }

    // One scan's numbers, shared with the drive switcher so measuring
    // two drives one after the other doesn't cost the first its count.
    sealed class SpaceResult
    {
        /// <summary>
        /// Counters written by the scan thread and read through Interlocked on the UI side; Done is
        /// volatile so the timer sees the scan finish.
        /// </summary>
        public long Files, Folders;
        public volatile bool Done;
        /// <summary>
        /// One byte counter per category name, so category indices line up with SpaceScan.Names and
        /// Fills.
        /// </summary>
        public readonly long[] Cat = new long[SpaceScan.Names.Length];
        public readonly Dictionary<string, long> Dirs = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
    }
}
