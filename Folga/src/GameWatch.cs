using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Folga
{
    // Modo Jogo: basta abrir o jogo e o PC se prepara sozinho e volta sozinho.
    //
    // O detector é conservador: só conta como jogo um processo com janela que esteja dentro de
    // uma pasta de biblioteca conhecida (steamapps\common, Epic, Ubisoft...) e fora da lista de
    // coisas que se parecem com jogo mas não são (Overwolf, Discord, CEF, anticheat).
    //
    // Regra de ouro: tudo que afrouxa tem volta. Em duas amostras seguidas sem jogo a gente
    // restaura os apps e a energia, e o que estava no plano de alto desempenho antes ainda
    // continua em alto desempenho. O registro fica em disco até a sessão terminar.
    internal static class GameWatch
    {
        /// <summary>
        /// Every path that reads or changes the session state takes this lock: the timer tick, Stop
        /// and RecoverPending. Begin, Finish and Restore expect it to be held already.
        /// </summary>
        static readonly object gate = new object();
        public static event Action<string, string> Started;
        public static event Action<string> Ended;
        public static string Current;
        static Timer timer;
        static int misses;
        static string previousScheme;

        static readonly List<string> closed = new List<string>();

        // Pastas de biblioteca de jogo. Com barra dos dois lados, para não bater no meio de
        // outro caminho por acaso.
        internal static readonly string[] Roots =
        {
            @"\steamapps\common\", @"\epic games\", @"\riot games\", @"\xboxgames\", @"\gog games\",
            @"\gog galaxy\games\", @"\ea games\", @"\electronic arts\", @"\ubisoft game launcher\games\",
            @"\rockstar games\"
        };
        // Processos que caem em pastas de jogo mas não contam: crash handler, instalador,
        // anticheat, serviço do launcher, SDK.
        static readonly string[] NotGames =
        {
            "crash", "report", "launcher", "setup", "redist", "unins", "easyanticheat",
            "battleye", "helper", "updater", "vc_redist", "dxsetup", "cefsharp", "webhelper",
            "battle.net", "eadesktop", "eabackgroundservice", "riotclient", "steamwebhelper",
            "ui32", "wallpaper"
        };
        // Pastas que batem com a raiz mas não são jogo: o próprio Wallpaper Engine mora em
        // «steamapps\common» e o corte por processo às vezes escapa do nome.
        static readonly string[] NotGameFolders =
        {
            @"\steamapps\common\wallpaper_engine\", @"\steamapps\common\steamworks shared\"
        };
        // O que a Sessão de Arquivos fecha sozinha ao abrir e reabre quando fecha:
        //
        //   Medal        — grava o jogo; em cena repetitiva vira overlay instável.
        //   MedalEncoder — idem, e entra na primeira tentativa em vez de ser caçado depois.
        //   wallpaper32/64 — o Wallpaper Engine renderiza na GPU e, em jogo de tela cheia exclusiva,
        //                    o desktop para de compor e o jogo perde FPS. Voltar é sempre: reabre,
        //                    que é o jeito de ele retomar a renderização.
        static readonly string[] Heavy = { "Medal", "MedalEncoder", "wallpaper32", "wallpaper64" };

        /// <summary>
        /// Scanning starts 3 s after being enabled and repeats every 5 s. Calling this again while
        /// it is already enabled does nothing.
        /// </summary>
        public static void Apply()
        {
            if (Config.GameSession && timer == null)
            {
                lock (gate)
                    timer = new Timer(_ => Tick(), null, 3000, 5000);
            }
            else if (!Config.GameSession && timer != null)
                Stop();
        }

        // Desligar a opção com um jogo em foco e ainda com os apps fechados: devolve tudo antes
        // de parar de olhar. O contrário — jogo abrindo com a opção desligada — continua não
        // mexendo em nada.
        public static void Stop()
        {
            lock (gate)
            {
                if (timer != null) { timer.Dispose(); timer = null; }
                // Finish runs while the lock is still held. A tick that fires now fails TryEnter,
                // and any later tick sees timer == null.
                if (Current != null) Finish();
            }
        }

        // Se o Folga fechou no meio de uma sessão, o registro do que foi mexido ficou em disco:
        // na próxima vez que o Folga sobe, se o jogo ainda roda, continua gerenciado; se não,
        // devolve tudo. force = devolve mesmo com o jogo aberto.
        public static void RecoverPending(bool force = false)
        {
            lock (gate)
            {
                // A session already in progress stays in control, so an old file on disk never
                // overwrites live state.
                if (Current != null) return;
                if (!File.Exists(Pending)) return;
                try
                {
                    Dictionary<string, object> d = Json.Read(Pending) as Dictionary<string, object>;
                    object o;
                    if (d != null && d.TryGetValue("previousScheme", out o)) previousScheme = o as string;
                    // Entries from the file replace whatever was in memory. If the file cannot be
                    // parsed, the next step still runs Restore with what was loaded.
                    closed.Clear();
                    if (d != null && d.TryGetValue("closed", out o) && o is object[])
                        foreach (object x in (object[])o) { string p = x as string; if (!string.IsNullOrEmpty(p)) closed.Add(p); }
                }
                catch { }
                string live = null;
                try { if (!force && Config.GameSession) live = FindGame(); } catch { }
                // A game that is still running is adopted quietly, with no Begin, history entry or
                // Started event. The file stays on disk until the real Finish deletes it.
                if (live != null)
                {
                    Current = live;
                    misses = 0;
                    SessionLog.Begin(live);
                    return;
                }
                Restore();
                History.Add(L.T("Sessão de jogo anterior desfeita: apps e plano de energia de volta"));
            }
        }

        static void Tick()
        {
            // If the lock is busy, this tick is skipped rather than making timer threads wait in
            // line behind Stop or a recovery.
            if (!Monitor.TryEnter(gate)) return;
            try
            {
                try
                {
                    if (timer == null) return; // desligado enquanto esperava o lock

                    string found = FindGame();
                    if (found != null)
                    {
                        misses = 0;
                        if (Current == null) Begin(found);
                        return;
                    }
                    if (Current == null) return;
                    // Two empty scans in a row, about 10 s at the 5 s period, are needed to end a
                    // session. One scan where the window is briefly missing does not end it.
                    if (++misses >= 2) Finish();
                }
                catch { }
            }
            finally { Monitor.Exit(gate); }
        }

        // Janela visível + pasta de biblioteca + fora dos pontuais = nome do jogo. A partir da
        // primeira pasta conhecida, o primeiro nível vira o nome exibido: «Batman Arkham»,
        // «Cyberpunk 2077».
        public static string FindGame()
        {
            // The first matching process wins. If two games are running, the one listed first by
            // the system is reported.
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    if (p.MainWindowHandle == IntPtr.Zero) continue; // processo filho e servidor não têm janela
                    string[] ignore = Heavy;
                    if (Array.Exists(ignore, h => string.Equals(h, p.ProcessName, StringComparison.OrdinalIgnoreCase))) continue; // o Medal e o Wallpaper Engine não contam como jogo
                    string path = PathOf(p);
                    if (path == null) continue;
                    string lower = path.ToLowerInvariant();
                    if (Array.Exists(NotGameFolders, f => lower.Contains(f))) continue;
                    // Excluded folders are checked first, because they also contain a root.
                    string root = Array.Find(Roots, r => lower.Contains(r));
                    if (root == null) continue;
                    string exe = Path.GetFileNameWithoutExtension(lower);
                    if (Array.Exists(NotGames, n => exe.Contains(n))) continue;

                    // ToLowerInvariant keeps the length, so the index found in the lowercase copy
                    // is also valid in the original, whose case is kept. Example:
                    // "...\steamapps\common\Cyberpunk 2077\bin\x64\Game.exe" gives rest "Cyberpunk
                    // 2077\bin\...", so the name is "Cyberpunk 2077".
                    string rest = path.Substring(lower.IndexOf(root) + root.Length);
                    int cut = rest.IndexOf('\\');
                    // When the executable sits directly in the root folder, there is no subfolder,
                    // and the name falls back to the file name without its extension.
                    return cut > 0 ? rest.Substring(0, cut) : Path.GetFileNameWithoutExtension(path);
                }
                catch { }
                finally { p.Dispose(); }
            }
            return null;
        }

        // Fecha o que pesa, liga o alto desempenho e registra a sessão deste jogo.
        static void Begin(string game)
        {
            // Current is set before anything is closed, so a crash from here on still leaves a
            // session for Finish to end.
            Current = game;
            List<string> killed = new List<string>();
            closed.Clear();
            previousScheme = null;

            // O que está tomando CPU e memória não é jogo. Automático: o usuário abriu o Medal
            // para gravar, o Wallpaper Engine já tinha animado e esquentado o PC.
            foreach (string h in Heavy)
                foreach (Process p in Process.GetProcessesByName(h))
                {
                    try
                    {
                        try
                        {
                            string path = PathOf(p);
                            // Isto reabre depois, quando o jogo fecha. O MedalEncoder não entra
                            // na lista: ele volta junto com o Medal.
                            if (path != null && !h.EndsWith("Encoder") && !closed.Contains(path)) closed.Add(path);
                            // The path is stored before Kill. If Kill fails, Restore finds the
                            // process still running and does not launch a second copy.
                            p.Kill();
                            string label = h.StartsWith("wallpaper") ? "Wallpaper Engine" : "Medal";
                            if (!killed.Contains(label)) killed.Add(label);
                        }
                        catch { }
                    }
                    finally { p.Dispose(); }
                }

            bool boosted = false;
            var bootup = Tweaks.ActiveScheme();
            bool onAir = !Tweaks.Laptop || System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online;
            // The previous plan is recorded only when it is known, is not already high
            // performance, and the machine is on mains power or is not a laptop. Only a recorded
            // plan gets switched and restored later.
            if (bootup.Key.Length > 0 && !Tweaks.IsHighPerformance(bootup.Key))
            {
                // Só na tomada: no notebook na bateria o plano fica como está.
                if (onAir) previousScheme = bootup.Key;
            }
            bool cpuOn = false;
            if (Config.CpuGameProfile)
            {
                // Com o perfil de jogo do processador, o plano de energia fica como está.
                previousScheme = null;
                if (onAir)
                    try { cpuOn = CpuPower.SessionBegin(); } catch { }
            }
            // The file is written only when there is something to undo. A session that changed
            // nothing leaves nothing to recover.
            if (previousScheme != null || closed.Count > 0 || cpuOn)
                SavePending(); // antes de mexer na energia, para um desligamento no meio não deixar o PC no alto para sempre
            if (previousScheme != null)
                try { Tweaks.SetHighPerformancePublic(true); boosted = true; } catch { }
            boosted |= cpuOn;

            // There are at most two labels. One label appears as is; two become "A e B" through
            // the Join of all but the last.
            string what = killed.Count == 0 ? "" : killed.Count == 1 ? killed[0] : string.Join(", ", killed.ToArray(), 0, killed.Count - 1) + L.T(" e ") + killed[killed.Count - 1];
            string msg = killed.Count > 0 && boosted ? L.F(cpuOn ? "fechei {0} e liguei o perfil de jogo do processador" : "fechei {0} e liguei o Alto desempenho", what)
                      : killed.Count > 0 ? L.F("fechei {0}", what)
                      : boosted ? L.T(cpuOn ? "liguei o perfil de jogo do processador" : "liguei o Alto desempenho")
                      : L.T("nada pesando em segundo plano");

            History.Add(L.F("Sessão de jogo: {0} · {1}", game, msg));

            SessionLog.Begin(game);

            // This runs on the timer's thread-pool thread with the lock held. Handlers that touch
            // the UI have to marshal to it.
            if (Started != null) Started(game, msg);
        }

        static void Finish()
        {
            string game = Current;
            // Current is cleared first, so a failure inside Restore cannot leave the session
            // marked as active.
            Current = null;
            misses = 0;
            SessionLog.End();
            Restore();
            History.Add(L.F("Sessão de jogo terminou: {0} · tudo de volta", game));
            if (Ended != null) Ended(game);
        }

        // Devolve o que o Begin tirou de cena. Chamado no fim normal e na recuperação depois de
        // um crash — se ficasse parado, o PC continuava no alto desempenho para sempre.
        static void Restore()
        {
            foreach (string path in closed)
            {
                try
                {
                    if (!File.Exists(path)) continue;
                    if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path)).Length > 0) continue; // sobreviveu filho ou o usuário já abriu
                    // The path is quoted so that folders containing spaces stay a single argument.
                    Process.Start("explorer.exe", "\"" + path + "\"");
                }
                catch { }
            }
            // The list is cleared even when a launch failed. A failed launch is not retried.
            closed.Clear();
            // só mexe no plano que o Modo Jogo pôs — se o usuário já trocou, deixa quieto
            if (!String.IsNullOrEmpty(previousScheme))
                try { if (Tweaks.IsHighPerformance(Tweaks.ActiveScheme().Key)) Tweaks.SetScheme(previousScheme); }
                catch { }
            previousScheme = null;
            // o perfil de jogo do processador também sai de cena na hora do fechar
            try { CpuPower.SessionEnd(); } catch { }
            // The record is deleted last. A crash partway through the restore then leaves it on
            // disk for the next start.
            try { File.Delete(Pending); } catch { }
        }

        static string Pending { get { return Path.Combine(Json.Dir, "sessao-jogo.json"); } }

        static void SavePending()
        {
            try
            {
                // The key names must match the ones RecoverPending reads back: "previousScheme"
                // and "closed".
                Json.Write(Pending,
                    "{\n  \"game\": " + Json.Q(Current) + ",\n  \"previousScheme\": " +
                    (previousScheme == null ? "null" : Json.Q(previousScheme)) + ",\n  \"closed\": [" +
                    string.Join(", ", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(closed, Json.Q))) + "]\n}\n");
            }
            catch { }
        }

        // Caminho do executável de um processo já existente, só com permissão limitada de consulta.
        [DllImport("kernel32.dll")]
        static extern IntPtr OpenProcess(int access, bool inherit, int pid);
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr h);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool QueryFullProcessImageName(IntPtr h, int flags, StringBuilder name, ref int size);

        static string PathOf(Process p)
        {
            IntPtr h;
            h = OpenProcess(0x1000, false, p.Id); // PROCESS_QUERY_LIMITED_INFORMATION
            // Processes that cannot be opened even with limited access give null and are skipped
            // by the caller.
            if (h == IntPtr.Zero) return null;
            try
            {
                // The buffer holds 1024 characters, and size is both input and output. A longer
                // path makes the query fail and return null.
                StringBuilder b = new StringBuilder(1024);
                int size = b.Capacity;
                return QueryFullProcessImageName(h, 0, b, ref size) ? b.ToString() : null;
            }
            finally { CloseHandle(h); }
        }
    }
}
