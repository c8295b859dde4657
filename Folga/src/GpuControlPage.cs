/*
 * Shows one GPU's tuning screen with two views: a list of preset profiles and an advanced panel of
 * sliders and fan choices. Reading the card, applying, reverting and factory reset each run on a
 * background thread that re-reads the card and hands the result back through Ui. There state is
 * replaced, LoadDraft refills the controls and Render redraws. The busy flag blocks new actions
 * while one runs, and asking and dropAsk track the 15-second keep-or-revert prompt shown after a
 * successful apply. A separate sensor loop refreshes the lead line every second and stops when
 * liveGen is bumped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    /// <summary>
    /// Uma tela só pras placas de vídeo.
    /// </summary>
    sealed class GpuControlPage : Page {
        public override string Tab { get { return L.T("Placa de vídeo"); } }
        public override bool InTabs { get { return false; } }
        /// <summary>
        /// Reports the busy flag to the host; Back also refuses to navigate while it is set.
        /// </summary>
        public override bool Busy { get { return busy; } }

        /// <summary>
        /// Last card state read from GpuControl; it is null until the first Reload finishes, and
        /// every control and row is rebuilt from it.
        /// </summary>
        GpuState state;
        /// <summary>
        /// Newest sensor snapshot from the live loop; while it is null, ShowLive shows a waiting
        /// text instead.
        /// </summary>
        GpuReading live;
        int section;                       // 0 Perfis · 1 Avançado
        /// <summary>
        /// busy is set while an apply, revert or reset thread runs; loading keeps Reload from
        /// starting a second read; shotDone makes the keep-variant auto-apply happen at most once.
        /// </summary>
        bool busy, loading, shotDone;
        /// <summary>
        /// True from the moment AskKeep opens its prompt until its close action runs; Apply refuses
        /// to start while it is set.
        /// </summary>
        bool asking;
        Action dropAsk;                    // manda um Aplicar pendente sumir
        /// <summary>
        /// Generation counter for the sensor loop: each StartLive takes a new value and Close bumps
        /// it, so an older loop sees a mismatch and exits. It is volatile because the loop thread
        /// reads it while the UI thread writes it.
        /// </summary>
        volatile int liveGen;

        readonly Segments view = new Segments(new[] { L.T("Perfis"), L.T("Avançado") });
        readonly RowList list = new RowList();

        readonly Slider power = new Slider { Title = L.T("Limite de energia") };
        readonly Slider clock = new Slider { Title = L.T("Clock máximo (só dá pra baixar)") };
        readonly Slider volt = new Slider { Title = L.T("Tensão máxima (undervolt)") };
        readonly Slider offset = new Slider { Title = L.T("Clock do processador gráfico (só dá pra baixar)") };
        readonly Slider fanPct = new Slider { Title = L.T("Velocidade da ventoinha") };
        readonly TextLine fanLabel = new TextLine(), zeroLabel = new TextLine(), modeLabel = new TextLine();
        readonly Segments fan = new Segments(new[] { L.T("De fábrica"), L.T("Mais silenciosa"), L.T("Mais fria") });
        readonly Segments fanMode = new Segments(new[] { L.T("Automática"), L.T("Fixa") });
        readonly Segments zero = new Segments(new[] { L.T("Para no frio"), L.T("Sempre girando") });
        readonly Btn factory = new Btn(L.T("Voltar ao padrão de fábrica"), false);

        public GpuControlPage(MainForm host) : base(host) {
            Controls.AddRange(new Control[] { view, list, power, clock, volt, offset,
                fanLabel, fan, modeLabel, fanMode, fanPct, zeroLabel, zero, factory });
            fanLabel.Set(L.T("Ventoinha"), Theme.Tertiary, 13);
            modeLabel.Set(L.T("Ventoinha"), Theme.Tertiary, 13);
            zeroLabel.Set(L.T("Com a placa fria"), Theme.Tertiary, 13);
            // Arrow-key steps per slider in the slider's own units; for example, the clock slider
            // moves 25 per key press.
            power.KeyStep = 1; clock.KeyStep = 25; volt.KeyStep = 5;
            offset.KeyStep = 15; fanPct.KeyStep = 5;
            // The power label falls back to a plain percentage until state exists, then lets
            // GpuControl.PowerText phrase the value for that card.
            power.Format = v => state == null ? v + "%" : GpuControl.PowerText(state, v);
            clock.Format = GpuControl.Mhz;
            volt.Format = GpuControl.Mv;
            offset.Format = GpuControl.Offset;
            fanPct.Format = v => v + "%";
            // Every slider or segment change re-runs Drafted, so the Apply button appears only
            // when the draft differs from the card.
            foreach (var x in new[] { power, clock, volt, offset, fanPct }) x.Changed += Drafted;
            fan.Changed += i => Drafted();
            zero.Changed += i => Drafted();
            // Switching fan mode also re-renders, because the percentage slider is shown only in
            // mode 1.
            fanMode.Changed += i => { Drafted(); Render(); };
            // The handler goes through Ui before touching the host or the page; a visible page
            // then reloads the card state.
            GpuControl.Safety += text => Ui(() => {
                Host.Notify(text);
                if (Visible) Reload();
            });
            view.Changed += i => { section = i; Render(); };
            secondary.Click += (s, e) => Back();
            // The primary button applies the whole advanced draft; Apply itself stops early when
            // nothing would change.
            primary.Click += (s, e) => { if (state != null) Apply(Draft(), L.T("ajustes do avançado")); };
            factory.Click += (s, e) => Factory();
        }

        /// <summary>
        /// Backing out is ignored while busy so the page isn't left mid-change; otherwise it
        /// returns to the hardware page. Both paths report the back as handled.
        /// </summary>
        public override bool Back() {
            if (busy) return true;
            Host.Show(typeof(HardwarePage));
            return true;
        }

        /// <summary>
        /// Stacks the view switch, list and sliders from top to bottom; every slider gets bounds,
        /// but only shown ones advance y, so hidden rows leave no gap.
        /// </summary>
        protected override void LayoutBody() {
            var viewTop = Theme.S(204) - Lift;
            view.Bounds = new Rectangle(Left0, viewTop, view.NaturalWidth, view.Height);
            var y = view.Bottom + Theme.S(14);
            list.Bounds = ListArea(y, false);
            var n = state;
            // amd is true whenever state is null or its vendor differs from the one string
            // compared by name; it picks the preset fan-curve layout, while the other branch uses
            // the auto/fixed mode with a percentage slider.
            bool amd = n == null || n.Vendor != "nvidia";
            foreach (var x in new[] { power, clock, volt, offset }) {
                x.Bounds = new Rectangle(Left0, y, ContentWidth, x.Height);
                if (Shown(x)) y = x.Bottom + Theme.S(6);
            }
            y += Theme.S(8);
            // lw is the width of the label column; the segments start to its right.
            int lw = Theme.S(170);
            if (amd) {
                fanLabel.Bounds = new Rectangle(Left0, y + Theme.S(6), lw, Theme.S(24));
                fan.Bounds = new Rectangle(Left0 + lw, y, fan.NaturalWidth, fan.Height);
                y = fan.Bottom + Theme.S(10);
                zeroLabel.Bounds = new Rectangle(Left0, y + Theme.S(6), lw, Theme.S(24));
                zero.Bounds = new Rectangle(Left0 + lw, y, zero.NaturalWidth, zero.Height);
            } else {
                modeLabel.Bounds = new Rectangle(Left0, y + Theme.S(6), lw, Theme.S(24));
                fanMode.Bounds = new Rectangle(Left0 + lw, y, fanMode.NaturalWidth, fanMode.Height);
                y = fanMode.Bottom + Theme.S(10);
                fanPct.Bounds = new Rectangle(Left0, y, ContentWidth, fanPct.Height);
            }
            PlaceFactory();
        }

        /// <summary>
        /// Pins the factory button to the left of the leftmost visible footer button, or near the
        /// right edge when neither is visible, on the same row. It then narrows the footer text to
        /// end 16 scaled units before the button, never below zero width.
        /// </summary>
        void PlaceFactory() {
            int right = secondary.Visible ? secondary.Left : primary.Visible ? primary.Left
                : Width - Theme.S(56) + 1;
            factory.Location = new Point(right - Theme.S(10) - factory.Width, secondary.Top);
            footer.Width = Math.Max(0, factory.Left - Theme.S(16) - Left0);
        }

        /// <summary>
        /// Every button change re-places the factory button, because its spot depends on which
        /// footer buttons are visible.
        /// </summary>
        void SetButtons(string primaryText) {
            Buttons(primaryText, L.T("Voltar"));
            PlaceFactory();
        }

        // Slider do console do fabricante: só aparece quando o driver expõe o
        // limite DESSA placa. Sem suporte, a linha some (não aparece "indisponível").
        bool Shown(Slider x) {
            var n = state;
            if (n == null || !n.Ok) return false;
            if (x == power) return n.Power.Supported;
            if (x == clock) return n.MaxClock.Supported;
            if (x == volt) return n.Voltage.Supported;
            if (x == offset) return n.ClockOffset.Supported;
            // The fan slider also needs fixed mode selected; any other slider gets false.
            return x == fanPct && n.FanFixed.Supported && fanMode.Selected == 1;
        }

        /// <summary>
        /// Only the vendor compared by name gets the note that settings last until a restart; a
        /// missing or unreadable card gives an empty footer.
        /// </summary>
        string FooterText() {
            var n = state;
            if (n == null || !n.Ok) return "";
            if (n.Vendor != "nvidia") return "";
            return L.T("Vale até reiniciar o PC.");
        }

        /// <summary>
        /// Shows a placeholder before the first read, lays out and animates the controls, then
        /// starts the card read and the sensor loop. Each Open restarts the loop under a new
        /// generation.
        /// </summary>
        public override void Open() {
            // The advanced shot variant opens straight on the Avançado section.
            if (Host.ShotVariant == "advanced") { section = 1; view.Selected = 1; }
            footer.Set(FooterText(), Theme.Tertiary, 15);
            SetButtons(null);
            if (state == null) {
                sentence.Set(new[] { new[] { Run.Gray(L.T("Lendo a placa")) },
                    new[] { Run.Gray(L.T("de vídeo…")) } });
                lead.Set("", Theme.Secondary, 15);
            }
            Render();
            Cascade(view, list, power, clock, volt, offset, fanLabel, fan,
                modeLabel, fanMode, fanPct, zeroLabel, zero, factory);
            Reload();
            StartLive();
        }

        /// <summary>
        /// Bumping liveGen ends the running sensor loop at its next check and makes its pending Ui
        /// callbacks drop their reading.
        /// </summary>
        public override void Close() { liveGen++; }

        /// <summary>
        /// Reads the card on a background thread and applies the result on the UI thread; the
        /// loading flag makes a call made during a read do nothing.
        /// </summary>
        void Reload() {
            if (loading) return;
            loading = true;
            var t = new Thread(() => {
                var s = GpuControl.Read();
                Ui(() => {
                    loading = false;
                    state = s;
                    LoadDraft();
                    Render();
                    // In the keep shot variant, the first successful read applies the quiet
                    // profile once, so the keep prompt appears without user input.
                    if (Host.ShotVariant == "keep" && !shotDone && s.Ok) {
                        shotDone = true;
                        var quiet = GpuControl.Profiles(s).FirstOrDefault(p => p.Id == "quiet");
                        if (quiet != null) Apply(GpuControl.Target(s, quiet), quiet.Title);
                    }
                });
            }) { IsBackground = true };
            t.Start();
        }

        /// <summary>
        /// Recomputes visibility, enabled state and text from state, section and busy in one pass,
        /// so it can be called after any change. With no state it only empties the list; with an
        /// unreadable card it explains why and offers no Apply.
        /// </summary>
        void Render() {
            LayoutBody();
            var n = state;
            bool explains = n != null && n.Ok;
            bool tuning = explains && section == 1;
            view.Visible = explains;
            // tuning shows the advanced controls; otherwise the list shows, including before the
            // first read.
            list.Visible = !tuning;
            // All tuning controls are hidden first and the supported ones shown again, so a
            // section switch never leaves stale controls visible.
            foreach (var x in new Control[] { power, clock, volt, offset, fanLabel, fan,
                modeLabel, fanMode, fanPct, zeroLabel, zero })
                x.Visible = tuning;
            if (tuning) {
                foreach (var x in new[] { power, clock, volt, offset, fanPct })
                    x.Visible = Shown(x);
                fanLabel.Visible = fan.Visible = n.FanSupported;
                modeLabel.Visible = fanMode.Visible = n.FanFixed.Supported;
                zeroLabel.Visible = zero.Visible = n.ZeroRpmSupported;
            }
            // The factory button stays available for a simulated card even when Ok is false.
            factory.Visible = n != null && (n.Ok || n.Fake);
            factory.Enabled = !busy;
            if (explains) footer.Set(FooterText(), Theme.Tertiary, 15);
            foreach (var x in new Control[] { power, clock, volt, offset, fanPct, fan, fanMode, zero, view })
                x.Enabled = !busy;

            if (n == null) { list.SetRows(new List<Row>()); return; }
            if (!n.Ok) {
                sentence.Set(new[] { new[] { Run.Black(L.T("Essa placa de vídeo")) },
                    new[] { Run.Gray(L.T("não deixa ajustar por aqui")) } });
                lead.Set(n.Why, Theme.Secondary, 15);
                list.SetRows(new List<Row>());
                SetButtons(null);
                return;
            }
            // cur is the profile that matches the card right now, or null when the settings match
            // none, which is phrased as custom settings.
            var cur = GpuControl.Current(n);
            string title = L.F("Sua {0}", n.Short);
            if (n.Vendor == "nvidia") title += " " + L.T("(beta)");
            if (busy)
                sentence.Set(new[] { new[] { Run.Black(title) },
                    new[] { Run.Gray(L.T("está recebendo o ajuste…")) } });
            else if (cur != null)
                sentence.Set(new[] { new[] { Run.Black(title) },
                    new[] { Run.Gray(L.T("está ")), Run.Black(cur.Phrase) } });
            else
                sentence.Set(new[] { new[] { Run.Black(title) },
                    new[] { Run.Gray(L.T("está com ")), Run.Black(L.T("ajustes próprios")) } });
            ShowLive();
            if (!tuning) list.SetRows(Rows(n, cur));
            // Apply is offered only on the advanced section, when idle, and when the clamped draft
            // actually changes something.
            SetButtons(tuning && !busy && !GpuControl.Changes(n, GpuControl.Clamp(n, Draft())).Empty
                ? L.T("Aplicar") : null);
        }

        /// <summary>
        /// Builds the profile rows, then read-only info rows: memory clock and timing, the
        /// resizable-BAR state, one row per entry in Missing, and a simulated-mode marker.
        /// </summary>
        List<Row> Rows(GpuState s, GpuProfile cur) {
            var r = new List<Row>();
            foreach (var p in GpuControl.Profiles(s)) {
                var prof = p;
                bool on = cur != null && cur.Id == p.Id;
                r.Add(new Row {
                    Title = p.Title, Detail = p.Detail, ActionText = L.T("Aplicar"),
                    Kind = on || busy ? RowKind.Static : RowKind.Action,
                    Right = on ? L.T("Em uso") : "", RightColor = Theme.Brand,
                    Clicked = _ => {
                        // A profile without Settings stands for the factory defaults and goes
                        // through the reset path instead of Apply.
                        if (prof.Settings == null) { Factory(); return; }
                        Apply(GpuControl.Target(state, prof), prof.Title);
                    }
                });
            }
            if (s.VramMax.Supported)
                r.Add(new Row {
                    Title = L.T("Memória de vídeo"),
                    Detail = L.T("Clock e timing de agora."),
                    Right = GpuControl.Mhz(s.VramMax.Value)
                        + (s.MemTiming.Length > 0 ? " · " + (s.MemTiming == "DEFAULT"
                            ? L.T("timing padrão") : L.T("timing rápido")) : "")
                });
            if (s.SamSupported)
                r.Add(new Row {
                    Title = "Smart Access Memory",
                    Detail = s.Sam
                        ? L.T("A placa acessa toda a VRAM de uma vez. Ajuda em vários jogos.")
                        : L.T("Liga na BIOS: Above 4G Decoding e Re-Size BAR (precisa de boot UEFI, com o CSM desligado)."),
                    Right = s.Sam ? L.T("Ligado") : L.T("Desligado"),
                    RightColor = s.Sam ? Theme.Brand : Theme.Tertiary
                });
            foreach (var m in s.Missing)
                r.Add(new Row { Title = m.Key, Detail = m.Value, Right = L.T("Indisponível"), RightColor = Theme.Tertiary });
            if (s.Fake) r.Add(new Row { Title = L.T("Modo simulado"), Detail = L.T("Placa de exemplo, pra teste.") });
            return r;
        }

        /// <summary>
        /// Joins only the positive sensor values, so -1 readings are left out, and reports a fan at
        /// exactly 0 RPM as stopped. With Temp 72, PowerW 180 and FanRpm 0, and the rest -1, the
        /// line is the live prefix followed by 72 °C, 180 W and the stopped-fan text. A hotspot of
        /// 100 or more, or a temperature of 90 or more, turns the line to the danger colour.
        /// </summary>
        void ShowLive() {
            var n = state;
            if (n == null || !n.Ok) return;
            var g = live;
            if (g == null) { lead.Set(L.T("Lendo os sensores…"), Theme.Secondary, 15); return; }
            var parts = new List<string>();
            if (g.Temp > 0) parts.Add(g.Temp + " °C");
            if (g.Hotspot > 0) parts.Add(L.F("hotspot {0} °C", g.Hotspot));
            if (g.PowerW > 0) parts.Add(g.PowerW + " W");
            if (g.CoreMhz > 0) parts.Add(GpuControl.Mhz(g.CoreMhz));
            if (g.FanRpm == 0) parts.Add(L.T("ventoinha parada"));
            else if (g.FanRpm > 0) parts.Add(L.F("ventoinha a {0} RPM", g.FanRpm.ToString("N0", L.Culture)));
            if (parts.Count == 0) { lead.Set(L.T("Essa placa não informa sensores pelo driver."), Theme.Secondary, 15); return; }
            lead.Set((n.Fake ? L.T("Simulado: ") : L.T("Agora: ")) + string.Join(" · ", parts.ToArray()),
                g.Hotspot >= 100 || g.Temp >= 90 ? Theme.Danger : Theme.Secondary, 15);
        }

        // Os sensores são lidos fora da UI, a cada segundo, enquanto a página
        // estiver aberta.
        void StartLive() {
            // my is this loop's generation; the loop runs while it still matches liveGen and the
            // host form is not disposed.
            int my = liveGen = liveGen + 1;
            new Thread(() => {
                try { var gpu = Hardware.Get().Gpu; } catch { }
                while (my == liveGen && !Host.IsDisposed) {
                    var r = GpuControl.Sensors();
                    // The generation is checked again on the UI thread, because a reading can
                    // arrive after Close or after a newer StartLive.
                    Ui(() => { if (my != liveGen) return; live = r; ShowLive(); });
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Resets every control to the card's current values within its safe range, discarding any
        /// draft that was not applied; it runs after each read that replaces state.
        /// </summary>
        void LoadDraft() {
            var n = state;
            if (n == null || !n.Ok) return;
            power.Set(n.Power.SafeMin, n.Power.SafeMax, n.Power.Step, n.Power.Value, n.Power.Default);
            clock.Set(n.MaxClock.SafeMin, n.MaxClock.SafeMax, n.MaxClock.Step, n.MaxClock.Value, n.MaxClock.Default);
            volt.Set(n.Voltage.SafeMin, n.Voltage.SafeMax, n.Voltage.Step, n.Voltage.Value, n.Voltage.Default);
            offset.Set(n.ClockOffset.SafeMin, n.ClockOffset.SafeMax, n.ClockOffset.Step, n.ClockOffset.Value, n.ClockOffset.Default);
            if (n.FanFixed.Supported) {
                // A negative FanFixed value means automatic; the slider then starts at 50 or at
                // SafeMin if that is higher, so SafeMin 30 gives 50 and SafeMin 60 gives 60.
                fanMode.Selected = n.FanFixed.Value < 0 ? 0 : 1;
                fanPct.NoDefault = true;
                fanPct.Set(n.FanFixed.SafeMin, n.FanFixed.SafeMax, n.FanFixed.Step,
                    n.FanFixed.Value < 0 ? Math.Max(n.FanFixed.SafeMin, 50) : n.FanFixed.Value,
                    n.FanFixed.SafeMin);
            }
            if (n.FanSupported) {
                int kind = GpuControl.FanKind(n, n.FanTemps, n.FanSpeeds);
                // A negative FanKind means the card's curve matches no preset; the segment then
                // shows the first choice.
                fan.Selected = Math.Max(0, kind);
            }
            // Selection 0 means the fan stops when the card is cold, and 1 means it is always
            // spinning.
            zero.Selected = n.ZeroRpm ? 0 : 1;
        }

        /// <summary>
        /// Turns the controls into a GpuSettings, filling only the fields the card supports so the
        /// others keep their defaults; it needs a non-null state.
        /// </summary>
        GpuSettings Draft() {
            var f = state;
            var c = new GpuSettings();
            if (f.Power.Supported) c.Power = power.Value;
            if (f.MaxClock.Supported) c.MaxMhz = clock.Value;
            if (f.Voltage.Supported) c.MilliVolts = volt.Value;
            if (f.ClockOffset.Supported) c.ClockOffset = offset.Value;
            if (f.FanSupported) {
                int kind = GpuControl.FanKind(f, f.FanTemps, f.FanSpeeds);
                // When the card has a custom curve and the first segment is still chosen, the
                // existing curve is passed through unchanged instead of being replaced by a
                // preset.
                if (kind < 0 && fan.Selected == 0) {
                    c.FanTemps = f.FanTemps;
                    c.FanSpeeds = f.FanSpeeds;
                } else {
                    int[] t, s;
                    GpuControl.FanCurve(f, fan.Selected, out t, out s);
                    c.FanTemps = t;
                    c.FanSpeeds = s;
                }
            }
            if (f.ZeroRpmSupported) c.ZeroRpm = zero.Selected == 0;
            // -1 stands for automatic fan control, the same meaning LoadDraft reads from FanFixed.
            if (f.FanFixed.Supported) c.FanFixed = fanMode.Selected == 0 ? -1 : fanPct.Value;
            return c;
        }

        /// <summary>
        /// Recomputes the Apply button after a control change; it does nothing before the first
        /// read or while busy.
        /// </summary>
        void Drafted() {
            if (state == null || busy) return;
            SetButtons(!GpuControl.Changes(state, GpuControl.Clamp(state, Draft())).Empty
                ? L.T("Aplicar") : null);
        }

        /// <summary>
        /// Clamps target against the current state and stops early if nothing would change.
        /// Otherwise it marks busy, writes and re-reads the card off the UI thread, then either
        /// reverts with the error or reloads the controls and opens the keep prompt. before is kept
        /// so either path can restore it.
        /// </summary>
        void Apply(GpuSettings target, string what) {
            if (busy || asking || state == null || !state.Ok) return;
            var before = state;
            var changes = GpuControl.Changes(before, GpuControl.Clamp(before, target));
            if (changes.Empty) { Host.Say(L.T("A placa já está assim")); return; }
            // The rows are described before the write, so the prompt lists changes against the
            // state being replaced.
            var rows = GpuControl.Describe(before, changes);
            busy = true;
            Render();
            new Thread(() => {
                string err = GpuControl.Apply(before, target);
                var now = GpuControl.Read();
                Ui(() => {
                    state = now;
                    // busy is left set on error, because RevertTo sets it again and clears it only
                    // when the revert finishes.
                    if (err != null) { RevertTo(before, err); return; }
                    busy = false;
                    LoadDraft();
                    Render();
                    AskKeep(before, rows, what);
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Shows the keep prompt with a 15-second timer; decided lets only the first of Keep,
        /// dismiss, timeout or dropAsk take effect. close stops the timer and clears asking and
        /// dropAsk, and revert also restores before.
        /// </summary>
        void AskKeep(GpuState before, List<KeyValuePair<string, string>> rows, string what) {
            bool decided = false;
            Confirm ask = null;
            // The interval is in milliseconds: 15000 gives the 15 seconds promised in the prompt
            // text.
            var wait = new System.Windows.Forms.Timer { Interval = 15000 };
            asking = true;
            Action close = () => {
                wait.Stop();
                wait.Dispose();
                asking = false;
                dropAsk = null;
                if (ask == null) return;
                Host.CloseConfirm(ask);
                ask = null;
            };
            Action revert = () => {
                if (decided) return;
                decided = true;
                close();
                RevertTo(before, null);
            };
            ask = Host.AskConfirm(L.T("Manter estes ajustes?"),
                L.T("Jogue um pouco pra testar. Se você não confirmar, a placa volta como estava em 15 segundos."),
                rows, (string)null, L.T("Manter"), () => {
                if (decided) return;
                decided = true;
                // ask is cleared first, so close doesn't try to close a prompt that was already
                // answered.
                ask = null;
                close();
                // Marking the settings stable runs off the UI thread.
                new Thread(GpuControl.MarkStable) { IsBackground = true }.Start();
                Host.Notify(L.F("Placa de vídeo: {0}", what), () => {
                    // The notification's action can undo the change later, but only while nothing
                    // else is running or asking.
                    if (!busy && !asking) RevertTo(before, null);
                });
            }, () => { ask = null; revert(); });
            // If no prompt could be shown, the change is reverted at once instead of being kept
            // unconfirmed.
            if (ask == null) { revert(); return; }
            // dropAsk closes the prompt without reverting; Factory calls it before resetting.
            dropAsk = () => {
                if (decided) return;
                decided = true;
                close();
            };
            wait.Tick += (s, e) => revert();
            wait.Start();
        }

        /// <summary>
        /// Writes back the saved state on a background thread and re-reads the card. It then
        /// reports the revert error if there is one, else the reason passed from Apply, else a
        /// plain message that the card was reverted.
        /// </summary>
        void RevertTo(GpuState before, string why) {
            busy = true;
            Render();
            new Thread(() => {
                string err = GpuControl.Revert(before);
                var now = GpuControl.Read();
                Ui(() => {
                    busy = false;
                    state = now;
                    LoadDraft();
                    Render();
                    if (err != null) Host.Notify(L.F("Não deu pra voltar a placa: {0}", err));
                    else if (why != null) Host.Notify(why + " " + L.T("A placa voltou como estava."));
                    else Host.Notify(L.T("Placa de vídeo voltou como estava"));
                });
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Resets the card to factory settings and re-reads it; dropping a pending prompt first
        /// keeps its timer from reverting over the reset.
        /// </summary>
        void Factory() {
            if (busy) return;
            if (dropAsk != null) dropAsk();    // não deixa confirmação pendente pra trás
            busy = true;
            Render();
            new Thread(() => {
                string err = GpuControl.ResetFactory();
                var now = GpuControl.Read();
                Ui(() => {
                    busy = false;
                    state = now;
                    LoadDraft();
                    Render();
                    // When the reset returns an error, that text replaces the success message.
                    Host.Notify(err ?? L.T("Placa de vídeo de volta ao padrão de fábrica"));
                });
            }) { IsBackground = true }.Start();
        }
    }
}
