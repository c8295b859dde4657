/*
 * Entry point. Main installs crash handlers and loads config and language, then checks the
 * arguments for headless modes (update, feed, profiling, sensors, firmware, CPU power, GPU, info,
 * auto-clean, uninstall). Each of these writes its result to a file or console and returns before
 * any window opens. Otherwise it sets scale, theme, language and cached data, keeps to one
 * instance through a named mutex and two named events, runs MainForm, and relaunches itself if the
 * form asked. The GPU and CPU power changes wait up to 15 s for a confirmation and revert when
 * none arrives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace Folga {
    internal static class Program {
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SystemParametersInfo(int action, int param, ref bool value, int winIni);

        // Só os comandos --gpu-* sem arquivo de saída anexam no terminal de quem
        // rodou. O folga é subsistema gráfico: não abre terminal nenhum.
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AttachConsole(int pid);

        // Animação da interface só entra se o usuário quer. Usa a preferência do
        // SO por padrão: quem marcou "desativar efeitos de animação" não espera
        // nada girar.
        public static bool SystemAnimations() {
            // Starts at true, so if the system call fails animations count as enabled. On success,
            // the value the call wrote is returned.
            bool on = true;
            if (SystemParametersInfo(0x1042, 0, ref on, 0)) return on;
            return true;
        }

        // Quando bate uma exceção no formulário, mostrar caixa a cada tique
        // acumulava dezenas de janelas na tela. Uma a cada 30 s já prova o defeito.
        static int lastCrashBox;

        // Outro folga, fora este, está vivo? Procura pelo nome do próprio processo
        // e por "folga". Quem volta de um reinício rápido pode ver o outro ainda
        // aparecendo, portanto olhamos por até ~15 s antes de assumir que não há
        // nenhum.
        static bool OtherFolgaAlive() {
            Process me = Process.GetCurrentProcess();
            // Distinct ignoring case avoids querying the same name twice when the executable
            // itself is called folga in any case.
            string[] names = new[] { me.ProcessName, "folga" }.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            for (int i = 0; i < 60; i++) {
                bool live = names.SelectMany(n => Process.GetProcessesByName(n)).Any(p => {
                    // Each process object is disposed in finally, matched or not. A process that
                    // exits or refuses access between listing and checking counts as not alive.
                    try { return p.Id != me.Id && !p.HasExited; } catch { return false; } finally { p.Dispose(); }
                });
                // Returns at the first other instance found, so the full wait of 60 polls of 250
                // ms is spent only when none shows up.
                if (live) return true;
                Thread.Sleep(250);
            }
            return false;
        }

        // Registra o erro em erros.log e avisa numa caixa; um erro não-fatal
        // repetido não abre caixa nova antes de 30 s.
        static void Crashed(Exception ex, bool fatal) {
            try {
                string log = Path.Combine(Json.Dir, "erros.log");
                // The data directory is created first so that appending works on the very first
                // error. The size limit is 512 × 1024 = 524288 bytes.
                Directory.CreateDirectory(Json.Dir);
                // O arquivo só cresce: passou de 512 KB, recomeça.
                if (File.Exists(log) && new FileInfo(log).Length > 512L * 1024) File.Delete(log);
                File.AppendAllText(log,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " folga 1.1.4" + (fatal ? " (fechou)" : "") + "\r\n"
                    + (ex == null ? "?" : ex.ToString()) + "\r\n\r\n", new UTF8Encoding(false));
            } catch { }
            // Telemetry is wrapped too, so reporting an error can never throw from inside the
            // crash handler.
            try { Telemetry.Error(ex, fatal); } catch { }

            // Erro não-fatal repetido espera 30 s pela próxima caixa. Um crash
            // fatal sempre avisa.
            if (!fatal && Environment.TickCount - lastCrashBox < 30000) return;
            // Updated for fatal boxes as well, so a fatal box also starts the 30 s quiet window
            // for non-fatal ones.
            lastCrashBox = Environment.TickCount;
            try { MessageBox.Show(fatal
                ? L.T("O folga deu um erro e precisou fechar. Nada no seu PC foi mudado por causa disso. O detalhe ficou em erros.log, na pasta de dados.")
                : L.T("Algo deu errado aqui dentro, mas o folga continua aberto. O detalhe ficou em erros.log, na pasta de dados."),
                    "folga", MessageBoxButtons.OK, MessageBoxIcon.Warning); } catch { }
        }

        // Comandos --gpu-*: lê, aplica, confirma ou desfaz o ajuste da placa e
        // devolve JSON no arquivo de saída ou no terminal. O retorno é o código
        // de saída: 0 certo, 1 erro, 2 ajuste desfeito por falta de confirmação.
        static int GpuCommand(string[] args) {
            // Main only calls this when args[0] starts with --gpu-, so args[0] always exists.
            string cmd = args[0];
            string outPath = null;
            string result;
            int code = 0;
            try {
                if (cmd == "--gpu-apply") {
                    if (args.Length < 2) throw new ArgumentException("--gpu-apply precisa do arquivo .json com o ajuste");
                    // The output path is the third argument for --gpu-apply and the second for
                    // every other command.
                    if (args.Length > 2) outPath = args[2];
                    GpuSettings wanted = GpuSettings.FromDict(Json.Read(args[1]) as Dictionary<string, object>);
                    GpuState before = GpuControl.Read();
                    if (!before.Ok) throw new InvalidOperationException(before.Why);
                    // changes compares the clamped request with the current state and is only used
                    // for the applied field of the reply. Apply itself receives wanted.
                    GpuSettings changes = GpuControl.Changes(before, GpuControl.Clamp(before, wanted));
                    string error = GpuControl.Apply(before, wanted);
                    if (error != null) {
                        // When applying fails, the previous state is restored. The revert's own
                        // error, or "ok", goes into the reply with exit code 1.
                        string revert = GpuControl.Revert(before);
                        code = 1;
                        result = "{\"ok\":false,\"error\":" + Json.Q(error) + ",\"revert\":" + Json.Q(revert ?? "ok") + "}";
                    } else {
                        // Read right after applying and before the wait, so the reply can show
                        // both the applied state and the final one.
                        string whileApplied = GpuControl.ToJson(GpuControl.Read());
                        // Quem confirma é a interface; sem confirmação em 15 s, volta ao anterior.
                        DateTime until = DateTime.Now.AddSeconds(15);
                        while (DateTime.Now < until && GpuControl.Pending()) Thread.Sleep(250);
                        // Pending is checked again after the loop, so a confirmation that lands at
                        // the deadline still counts as kept. An unconfirmed change reverts and
                        // exits with 2.
                        bool kept = !GpuControl.Pending();
                        string revert = kept ? null : (GpuControl.Revert(before) ?? "ok");
                        if (!kept) code = 2;
                        if (kept) {
                            GpuState now = GpuControl.Read();
                            // Once kept, a fixed fan value (0 or more) is handed back to automatic
                            // control, but only if reading the card still works.
                            if (now.Ok && now.FanFixed.Supported && now.FanFixed.Value >= 0) GpuControl.FanAuto();
                        }
                        // The reply is built by hand: strings go through Json.Q, and the nested
                        // parts are already JSON from ToJson or the serializer.
                        result = "{\"ok\":true,\"kept\":" + (kept ? "true" : "false")
                            + (revert != null ? ",\"revert\":" + Json.Q(revert) : "")
                            + ",\"applied\":" + new JavaScriptSerializer().Serialize(changes.ToDict())
                            + ",\"whileApplied\":" + whileApplied
                            + ",\"after\":" + GpuControl.ToJson(GpuControl.Read()) + "}";
                    }
                } else {
                    if (args.Length > 1) outPath = args[1];
                    if (cmd == "--gpu-recover") {
                        string message = GpuControl.RecoverOnStart();
                        result = "{\"message\":" + Json.Q(message ?? "") + "}";
                    } else {
                        string error = null;
                        // --gpu-read has no action of its own and falls through to the state read.
                        // Any unlisted command throws and ends up as an error with code 1.
                        if (cmd == "--gpu-confirm") GpuControl.MarkStable();
                        else if (cmd == "--gpu-reset") error = GpuControl.ResetFactory();
                        else if (cmd == "--gpu-restore") error = GpuControl.RestoreOriginal();
                        else if (cmd != "--gpu-read") throw new ArgumentException("comando desconhecido: " + cmd);
                        if (error != null) {
                            code = 1;
                            result = "{\"ok\":false,\"error\":" + Json.Q(error) + "}";
                        } else {
                            // Successful commands reply with the card state read after acting.
                            result = GpuControl.ToJson(GpuControl.Read());
                        }
                    }
                }
            } catch (Exception ex) {
                code = 1;
                result = "{\"ok\":false,\"error\":" + Json.Q(ex.Message) + "}";
            }
            if (outPath != null) File.WriteAllText(outPath, result, new UTF8Encoding(false));
            else if (AttachConsole(-1)) Console.WriteLine(result);
            return code;
        }

        [STAThread]
        static void Main(string[] args) {
            // CatchException sends UI-thread exceptions to ThreadException, where the app keeps
            // running. Exceptions on other threads reach UnhandledException and are treated as
            // fatal. This mode has to be set before any control is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => Crashed(e.Exception, false);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Crashed(e.ExceptionObject as Exception, true);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Config and language load before any mode, so the localized L.T message boxes further
            // down use the chosen language.
            Config.Load();
            L.Init(Config.Language);

            // Both update modes need the output file in args[1]. --check-update only describes the
            // release; --apply-update installs it, and Apply's non-null return is taken as the
            // message to write. The progress callback does nothing.
            if (args.Length >= 2 && (args[0] == "--check-update" || args[0] == "--apply-update")) {
                bool refused;
                string why;
                Updater.Release release = Updater.Check(out refused, out why);
                string text;
                if (release == null)
                    text = (refused ? "recusado: " : "nenhuma versão nova: ") + why + " (feed: https://updates.example)";
                else if (args[0] == "--check-update")
                    text = "nova: " + release.Version + " " + release.Url + "\nnotas: " + release.Notes;
                else
                    text = Updater.Apply(release, p => { }, false) ?? "atualizado pra " + release.Version;
                File.WriteAllText(args[1], text, new UTF8Encoding(false));
                return;
            }

            if (args.Length >= 2 && args[0] == "--check-feed") {
                string text;
                try {
                    string why;
                    // Exceptions from the download are written as refusals too, so the output file
                    // is always produced.
                    text = (Feed.Download(out why) ? "aceito: " : "recusado: ") + why;
                } catch (Exception ex) {
                    text = "recusado: " + ex.Message;
                }
                File.WriteAllText(args[1], text, new UTF8Encoding(false));
                return;
            }

            // Mede quanto custa cada parte do arranque e da varredura.
            if (args.Length >= 2 && args[0] == "--profile") {
                // Each Perf.Mark follows the step it labels, and the collected Perf.Log is written
                // to args[1] at the end.
                Perf.On = true;
                Perf.Reset();
                HwInfo hw = Hardware.Load();
                Perf.Mark("== Hardware.Load (acima)");
                Details.Load(hw);
                Perf.Mark("== Details.Load");
                LiveCounters live = new LiveCounters(hw.Gpu);
                Perf.Mark("== LiveCounters (criar)");
                live.Take(hw.MaxMhz);
                Perf.Mark("== LiveCounters.Take");
                for (int i = 0; i < 5; i++) live.Take(hw.MaxMhz);
                Perf.Mark("== LiveCounters.Take x5 (inclui recriar contadores da GPU)");
                GpuSensors.Read(hw.Gpu);
                Perf.Mark("== GpuSensors.Read (1a vez)");
                // The second read is timed apart from the first, which carries the one-time cost.
                GpuSensors.Read(hw.Gpu);
                Perf.Mark("== GpuSensors.Read (2a vez)");
                List<Category> categories = Cleaner.Build();
                foreach (Category c in categories) Cleaner.Scan(c);
                Perf.Mark("== Cleaner (varredura do Resumo)");
                Startup.Load();
                Perf.Mark("== Startup.Load");
                foreach (Tweak t in Tweaks.All()) {
                    if (t.Read != null) t.Read();
                    if (t.Present != null) t.Present();
                }
                Perf.Mark("== Tweaks (ler estado)");
                Hardware.CommitUsed();
                SpaceResult space = new SpaceResult();
                SpaceScan.Run(Cleaner.SystemDrive, space);
                Perf.Mark("== SpaceScan.Run (" + space.Files.ToString("N0") + " arquivos, " + space.Folders.ToString("N0") + " pastas)");
                List<SpaceItem> biggest = SpaceScan.Biggest(space, Cleaner.SystemDrive);
                Perf.Mark("== SpaceScan.Biggest (" + biggest.Count + " itens)");
                // Lists at most 12 of the biggest items, with sizes right-aligned in 9 characters
                // and the category padded to 18, marking applications with [app].
                foreach (SpaceItem item in biggest.Take(12))
                    Perf.Log.Add("        " + Format.Size(item.Bytes).PadLeft(9) + "  " + SpaceScan.Names[item.Category].PadRight(18) + (item.IsApp ? "[app] " : "") + item.Name);
                File.WriteAllLines(args[1], Perf.Log);
                return;
            }

            if (args.Length >= 2 && args[0] == "--sensors") {
                StringBuilder sb = new StringBuilder();
                // Three rounds of raw key=value readings, 700 ms apart and one line per round, so
                // values that change between reads are visible.
                for (int i = 0; i < 3; i++) {
                    foreach (KeyValuePair<int, int> kv in GpuSensors.AdlRaw()) sb.Append(kv.Key + "=" + kv.Value + " ");
                    sb.AppendLine();
                    Thread.Sleep(700);
                }
                File.WriteAllText(args[1], sb.ToString());
                return;
            }

            if (args.Length >= 1 && args[0] == "--firmware-read") {
                string report = Firmware.Report(Firmware.Load());
                if (args.Length >= 2) File.WriteAllText(args[1], report, new UTF8Encoding(false));
                else Console.Out.Write(report);
                return;
            }

            if (args.Length >= 2 && args[0] == "--power-read") {
                File.WriteAllText(args[1], CpuPower.Describe(), new UTF8Encoding(false));
                return;
            }

            if (args.Length >= 2 && (args[0] == "--power-apply" || args[0] == "--power-confirm" || args[0] == "--power-restore" || args[0] == "--power-recover")) {
                string cmd = args[0];
                // The output path is always the last argument, so --power-apply expects the
                // profile first and the path after it.
                string outPath = args[args.Length - 1];
                string text;
                try {
                    if (cmd == "--power-apply") {
                        if (args.Length < 3) throw new ArgumentException("--power-apply quiet|game saída");
                        // Only "quiet" and "game" map to a profile; any other word becomes None
                        // and is rejected.
                        CpuProfile profile = args[1] == "quiet" ? CpuProfile.Quiet : args[1] == "game" ? CpuProfile.Game : CpuProfile.None;
                        if (profile == CpuProfile.None) throw new ArgumentException("perfil desconhecido: " + args[1]);
                        string error = CpuPower.Apply(profile, false);
                        if (error != null) {
                            text = "erro: " + error + "\r\n";
                        } else {
                            string applied = CpuPower.Describe();
                            // Sem confirmação em 15 s, o perfil volta ao anterior.
                            DateTime until = DateTime.Now.AddSeconds(15);
                            // Counts as still applying while the saved record is in state
                            // "aplicando"; a missing record counts as not applying.
                            Func<bool> applying = () => {
                                CpuRecord rec = CpuPower.Record();
                                return rec != null && rec.State == "aplicando";
                            };
                            while (DateTime.Now < until && applying()) Thread.Sleep(250);
                            // Checked once more after the wait, so a confirmation at the deadline
                            // keeps the profile. Otherwise Restore runs and the reply shows both
                            // the applied and the current description.
                            bool kept = !applying();
                            if (!kept) CpuPower.Restore();
                            text = "kept=" + kept + "\r\n--- aplicado ---\r\n" + applied + "\r\n--- agora ---\r\n" + CpuPower.Describe();
                        }
                    } else if (cmd == "--power-confirm") {
                        CpuPower.Confirm();
                        text = CpuPower.Describe();
                    } else if (cmd == "--power-restore") {
                        CpuPower.Restore();
                        text = CpuPower.Describe();
                    } else {
                        // Reports Recover's notice, or an empty value, followed by the current
                        // state.
                        text = "aviso=" + (CpuPower.Recover() ?? "") + "\r\n" + CpuPower.Describe();
                    }
                } catch (Exception ex) {
                    text = "erro: " + ex.Message + "\r\n";
                }
                File.WriteAllText(outPath, text, new UTF8Encoding(false));
                return;
            }

            // Placed after the power modes; any remaining --gpu- argument goes to GpuCommand,
            // whose return becomes the process exit code.
            if (args.Length >= 1 && args[0].StartsWith("--gpu-")) {
                Environment.ExitCode = GpuCommand(args);
                return;
            }

            if (args.Length >= 2 && args[0] == "--info") {
                File.WriteAllText(args[1], HardwarePage.Report(Hardware.Load()), new UTF8Encoding(false));
                return;
            }

            if (args.Length >= 1 && args[0] == "--auto-clean") {
                Stats.Load();
                // Stats are loaded before the cleanup runs, and its result becomes the exit code.
                Environment.ExitCode = AutoClean.Run();
                return;
            }

            if (args.Length >= 1 && args[0] == "--uninstall") {
                if (MessageBox.Show(L.T("Remover o folga deste PC?"), "folga", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    // Asks a running instance to close within 10000 ms. If it does not and the
                    // user declines to interrupt, nothing is removed.
                    if (!Installer.AskToExit(10000)
                        && MessageBox.Show(L.T("O folga aberto ainda está terminando uma atualização ou limpeza. Interromper e remover mesmo assim?"), "folga", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                        return;
                    // Game, CPU power and GPU changes are undone before removal. Each failure is
                    // ignored so the uninstall still proceeds.
                    GameWatch.RecoverPending(true);
                    try { CpuPower.Restore(); } catch { }
                    try {
                        // The GPU is restored only when an original state is saved or a change is
                        // still pending.
                        if (GpuControl.Original() != null || GpuControl.Pending()) GpuControl.RestoreOriginal();
                    } catch { }
                    Installer.Uninstall(0);
                    MessageBox.Show(L.T("O folga foi removido."), "folga", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return;
            }

            bool shot = args.Length >= 2 && args[0] == "--shot";
            // Screenshot mode simulates CPU power control instead of changing the machine.
            if (shot) CpuPower.Simulated = true;
            Updater.CleanupOld();
            // Scale follows the screen DPI against 96: 96 DPI gives 1.0, 144 gives 1.5.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) Theme.Scale = g.DpiX / 96f;

            // FOLGA_SCALE="escala>escala-final": a screenshot pode abrir numa escala e trocar pra outra.
            float scaleTo = 0f;
            if (shot) {
                // For example FOLGA_SCALE="1.5>2" opens at 1.5 and sets the final scale to 2.
                // Unparseable values or values outside 0.5–4 are ignored, and with no '>' the
                // final scale stays 0.
                string[] scales = (Environment.GetEnvironmentVariable("FOLGA_SCALE") ?? "").Split('>');
                float value;
                if (float.TryParse(scales[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0.5f && value <= 4f)
                    Theme.Scale = value;
                if (scales.Length > 1 && float.TryParse(scales[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0.5f && value <= 4f)
                    scaleTo = value;
            }
            // Motion needs both the app setting and the system preference.
            Theme.Motion = Config.Animations && SystemAnimations();
            Theme.Apply(Config.WantsDark);
            string lang = Environment.GetEnvironmentVariable("FOLGA_LANG");
            // Environment overrides run after the config: FOLGA_LANG counts only if it is a known
            // code, and FOLGA_THEME only for "dark" or "light"; anything else keeps the configured
            // value.
            if (Array.IndexOf(L.Codes, lang) >= 0) L.Init(lang);
            string theme = Environment.GetEnvironmentVariable("FOLGA_THEME");
            if (theme == "dark") Theme.Apply(true);
            else if (theme == "light") Theme.Apply(false);
            Theme.LoadFonts();
            Stats.Load();
            State.Load();
            Feed.LoadCached();
            History.Recent(0);

            // Uma instância só: a segunda pede pra primeira aparecer e sai.
            bool single = args.Length == 0 || args[0] == "--tray";
            Mutex only = null;
            EventWaitHandle wake = null;
            EventWaitHandle quit = null;
            if (single) {
                bool created;
                // The mutex is owned by this process only when created is true.
                only = new Mutex(true, "folga-unico", out created);
                wake = new EventWaitHandle(false, EventResetMode.AutoReset, "folga-mostrar");
                // The name already exists: wake signals the existing instance to show itself. If
                // another folga process is really alive, this one exits; otherwise the mutex is
                // taken as left over, and this instance runs without the mutex, the wake listener
                // or the quit event.
                if (!created) {
                    wake.Set();
                    if (OtherFolgaAlive()) return;
                    only.Dispose();
                    only = null;
                    wake.Dispose();
                    wake = null;
                }
                // Only the instance holding the mutex listens for the quit event.
                if (only != null) quit = new EventWaitHandle(false, EventResetMode.AutoReset, "folga-sair");
            }

            MainForm form = new MainForm();
            if (args.Length >= 1 && args[0] == "--tray") {
                // With --tray the window starts hidden when tray use is on, and minimized
                // otherwise.
                if (Config.Tray) form.StartHidden = true;
                else form.WindowState = FormWindowState.Minimized;
            }
            if (wake != null) {
                // Background threads wait on the named events and pass each signal to the UI
                // thread through form.Ui. AutoReset means each Set wakes one wait, and being
                // background threads they do not keep the process alive.
                new Thread(() => {
                    while (wake.WaitOne()) form.Ui(new Action(form.ShowFromTray));
                }) { IsBackground = true }.Start();
            }
            if (quit != null) {
                new Thread(() => {
                    while (quit.WaitOne()) form.Ui(new Action(form.QuitIfIdle));
                }) { IsBackground = true }.Start();
            }
            if (shot) {
                // Screenshot mode uses a fake GPU and a lower priority. A watchdog ends the
                // process with code 3 after 45 s, or 120 s for the space and apps tabs. The tab
                // defaults to "clean".
                GpuControl.ForceFake = true;
                form.ShotPath = args[1];
                try { Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal; } catch { }
                // Uma screenshot travada não pode segurar o processo pra sempre.
                int limit = args.Length > 2 && (args[2] == "space" || args[2] == "apps") ? 120 : 45;
                new Thread(() => {
                    Thread.Sleep(limit * 1000);
                    Environment.Exit(3);
                }) { IsBackground = true }.Start();
                form.ShotTab = args.Length > 2 ? args[2] : "clean";
                form.ShotVariant = args.Length > 3 ? args[3] : null;
                form.ShotScaleTo = scaleTo;
                Restore.Shot = true;
            }
            Telemetry.Start(form, shot);
            Application.Run(form);
            Telemetry.Exit();
            // Keeps the mutex object reachable until the form closes, so collection cannot free it
            // and let a second instance start.
            GC.KeepAlive(only);
            if (form.RestartRequested) {
                if (only != null) {
                    // Released and closed before the relaunch, so the new process creates the
                    // mutex itself instead of seeing itself as a second instance.
                    try { only.ReleaseMutex(); } catch { }
                    only.Dispose();
                }
                Process.Start(Application.ExecutablePath);
            }
        }
    }
}
