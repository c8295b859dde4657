/*
 * Holds two separate pieces. Stats keeps the total of freed bytes and the time of the last cleanup
 * in stats.json, and moves an old stats.txt into it once. NetCheck measures the connection for
 * gaming. Run picks the main adapter and its IPv4 gateway, pings the router and two internet
 * targets on parallel threads, and takes the better internet target; Judge then sets a grade and a
 * cause. Verdict, Numbers, Summary, Blame, Hint and Link only turn a Result already filled by Run
 * into localized text through L.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;

namespace Folga
{
    // Estatisticas persistentes: total de espaco liberado e data da ultima limpeza.
    // Vai em JSON (stats.json).
    static class Stats
    {
        /// <summary>
        /// Bytes freed across all cleanups. Add reloads this value from disk before adding, so the
        /// stored value is the base for each sum.
        /// </summary>
        public static long Total;
        /// <summary>
        /// UTC time of the last cleanup; null until a cleanup is recorded or loaded.
        /// </summary>
        public static DateTime? Last;

        /// <summary>
        /// Both files sit in Json.Dir. The JSON file takes priority, and the text file is read only
        /// when the JSON file is absent.
        /// </summary>
        static string Store { get { return Path.Combine(Json.Dir, "stats.json"); } }

        // <summary>formatos para ler: stats.json atual, e stats.txt (formato antigo chave=valor, um por linha)</summary>
        static string Legacy { get { return Path.Combine(Json.Dir, "stats.txt"); } }

        /// <summary>
        /// Every read or parse error is swallowed, so Load never throws and Total and Last keep
        /// whatever they held before the error.
        /// </summary>
        public static void Load()
        {
            try
            {
                if (File.Exists(Store))
                {
                    var d = Json.Read(Store) as Dictionary<string, object>;
                    object o;
                    if (d != null && d.TryGetValue("freedBytes", out o)) Total = Convert.ToInt64(o);
                    DateTime dt;
                    // lastClean is kept only when Json.TryDate accepts it, and the result is then
                    // marked as UTC.
                    if (d != null && d.TryGetValue("lastClean", out o) && Json.TryDate(o, true, out dt))
                        Last = DateTime.SpecifyKind(dt, DateTimeKind.Utc);
                }
                else if (File.Exists(Legacy)) // migra o stats.txt antigo na primeira execucao
                {
                    foreach (string line in File.ReadAllLines(Legacy))
                    {
                        // A line such as total=1048576 splits into two parts. Lines without
                        // exactly one '=' or with a non-numeric value are ignored, and the last
                        // value is read as DateTime ticks.
                        var kv = line.Split('=');
                        long v;
                        if (kv.Length == 2 && long.TryParse(kv[1], out v))
                        {
                            if (kv[0] == "total") Total = v;
                            else if (kv[0] == "last") Last = new DateTime(v, DateTimeKind.Utc);
                        }
                    }
                    // Save runs before Delete. If writing the JSON throws, the catch below keeps
                    // stats.txt, and the migration is tried again on the next Load.
                    Save();
                    File.Delete(Legacy); // migracao unica: depois disso so o .json existe
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the JSON by hand. freed is only a readable copy of freedBytes that Load never
        /// reads back, and any exception goes to the caller.
        /// </summary>
        static void Save()
        {
            Json.Write(Store,
                "{\n" +
                "  \"freedBytes\": " + Total + ",\n" +
                "  \"freed\": " + Json.Q(Format.Size(Total)) + ",\n" + // formatado, para conferir sem calcular
                "  \"lastClean\": " + (Last.HasValue ? Json.Utc(Last.Value) : "null") + "\n" +
                "}\n");
        }

        /// <summary>
        /// Loads first so the sum starts from the value on disk, then stamps the current UTC time.
        /// A failed save is ignored, and the in-memory values still change.
        /// </summary>
        public static void Add(long bytes)
        {
            Load();
            Total += bytes;
            Last = DateTime.UtcNow;
            try { Save(); }
            catch { }
        }

        /// <summary>
        /// Puts the elapsed time in buckets: under one hour, whole hours below 24, then whole days.
        /// For example, 30 hours gives 1 day and the yesterday text, and 50 hours gives 2 days. A
        /// time in the future has negative hours and falls into the first bucket.
        /// </summary>
        public static string Ago(DateTime utc)
        {
            var d = DateTime.UtcNow - utc;
            if (d.TotalHours < 1) return L.T("agora há pouco");
            if (d.TotalHours < 24) { int h = (int)d.TotalHours; return L.P(h, "há {0} hora", "há {0} horas"); }
            int n = (int)d.TotalDays;
            return n == 1 ? L.T("ontem") : L.F("há {0} dias", n);
        }
    }

    internal static class NetCheck
    {
        /// <summary>
        /// Each target gets Packets pings, each waiting up to Timeout ms with Gap ms between them,
        /// so one target takes at most about 20 x 1000 + 19 x 200 = 23.8 seconds. Targets run in
        /// parallel, so Run lasts about as long as the slowest one.
        /// </summary>
        public const int Packets = 20;
        const int Timeout = 1000;
        const int Gap = 200;

        /// <summary>Uma rodada de envios contra um destino.</summary>
        public sealed class Target
        {
            public string Name;
            public string Address;
            public int Sent, Lost;
            public double Avg, Jitter;
            /// <summary>Pelo menos uma resposta entrou.</summary>
            public bool Answered { get { return Lost < Sent; } }
            /// <summary>
            /// With nothing sent, loss counts as 100%, and Answered is false because 0 &lt; 0
            /// fails.
            /// </summary>
            public double LossPct { get { return Sent == 0 ? 100.0 : 100.0 * Lost / Sent; } }
        }

        /// <summary>O que cada medicao te traz.</summary>
        public enum Grade { Good, Shaky, Bad, Offline }

        /// <summary>
        /// Filled by Run: Measure fills the targets, ordering picks Best, and Judge sets Grade and
        /// Cause. Router stays null when no gateway was found.
        /// </summary>
        public sealed class Result
        {
            public Target Router;
            public List<Target> Internet = new List<Target>();
            /// <summary>A melhor medida da internet.</summary>
            public Target Best;
            public bool WiFi, Wired;
            public Grade Grade;
            public Cause Cause;
        }

        /// <summary>De onde vem a piora.</summary>
        public enum Cause
        {
            None,      // tudo limpo, nao ha onde mexer
            WiFi,      // o seu caminho ate o roteador oscila
            Router,    // o proprio roteador ou o cabo ate ele
            Internet,  // o roteador responde, quem nao chega e la fora
        }

        /// <summary>Roda tudo e devolve o resultado pronto.</summary>
        public static Result Run()
        {
            var r = new Result();
            System.Net.IPAddress gw;
            var main = MainAdapter(out gw);
            if (main != null)
            {
                r.WiFi = main.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211;
                r.Wired = main.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet
                       || main.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.GigabitEthernet;
            }

            // FOLGA_NET_TARGETS="roteador,alvo1,alvo2" troca os tres destinos por enderecos desta
            // maquina (testes); sem ela, vale o que esta escrito.
            string[] alt = (Environment.GetEnvironmentVariable("FOLGA_NET_TARGETS") ?? "").Split(',');
            // Only an exact three-part list takes effect; an unset variable splits into one empty
            // part and changes nothing. IPAddress.Parse throws on a malformed first part, and Run
            // does not catch it.
            if (alt.Length == 3) gw = System.Net.IPAddress.Parse(alt[0]);

            var targets = new List<Target>();
            // Without a gateway there is no router target, and Judge then blames the router when
            // the internet is offline.
            if (gw != null)
            {
                r.Router = new Target { Name = L.T("Roteador"), Address = gw.ToString() };
                targets.Add(r.Router);
            }
            r.Internet.Add(new Target { Name = "Cloudflare", Address = alt.Length == 3 ? alt[1] : "1.1.1.1" });
            r.Internet.Add(new Target { Name = "Google", Address = alt.Length == 3 ? alt[2] : "8.8.8.8" });
            targets.AddRange(r.Internet);

            // Os alvos sao independentes, um nao espera o outro.
            var threads = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(targets, t =>
            {
                // Each thread writes only its own Target, and Run reads the targets only after
                // every Join returns.
                return new Thread(() =>
                {
                    Measure(t);
                })
                { IsBackground = true };
            }));
            foreach (var th in threads) th.Start();
            foreach (var th in threads) th.Join();

            // The best internet target has the lowest loss, with the lower average as tiebreak:
            // Cloudflare at 0% and 20 ms against Google at 0% and 15 ms gives Google. A target
            // with no reply has Avg 0 but 100% loss, so it sorts last. Internet always holds two
            // entries, so First never throws.
            r.Best = System.Linq.Enumerable.First(System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.OrderBy(r.Internet, t =>
            {
                return t.LossPct;
            }), t =>
            {
                return t.Avg;
            }));
            Judge(r);
            return r;
        }

        /// <summary>
        /// Sent and Lost count every attempt, and a Ping exception counts as a loss. Avg and Jitter
        /// come only from successful round trips and stay 0 when none succeeded.
        /// </summary>
        static void Measure(Target t)
        {
            var times = new List<long>();
            System.Net.IPAddress ip;
            // An address that is not an IP, such as a host name given in FOLGA_NET_TARGETS, is
            // marked as every packet lost without sending anything.
            if (!System.Net.IPAddress.TryParse(t.Address, out ip))
            {
                t.Sent = t.Lost = Packets;
                return;
            }

            // Um ping por vez, com a pausa.
            using (var ping = new System.Net.NetworkInformation.Ping())
            {
                // Zero-filled 32-byte payload reused for every echo request.
                var buff = new byte[32];
                for (int i = 0; i < Packets; i++)
                {
                    t.Sent++;
                    try
                    {
                        var reply = ping.Send(ip, Timeout, buff);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                            times.Add(reply.RoundtripTime);
                        else
                            t.Lost++;
                    }
                    catch { t.Lost++; }
                    if (i < Packets - 1) Thread.Sleep(Gap);
                }
            }

            if (times.Count == 0) return;
            t.Avg = times.Average();
            double j = 0;
            // Jitter is the mean absolute change between consecutive successful round trips. Times
            // 10, 14 and 12 give differences 4 and 2, so Jitter is 6 / 2 = 3 ms and Avg is 12 ms.
            // Lost pings are not in the list, so neighbours are compared across them.
            for (int i = 1; i < times.Count; i++) j += Math.Abs(times[i] - times[i - 1]);
            t.Jitter = times.Count > 1 ? j / (times.Count - 1) : 0;
        }

        /// <summary>
        /// Checks run from worst to best, and the first match wins. With 20 packets a single loss
        /// is 1/20 = 5%, which already reaches Bad. Otherwise, jitter of 30 ms or more or an
        /// average of 150 ms or more is Bad, and 10 ms or 80 ms is Shaky.
        /// </summary>
        static Grade GradeOf(Target t)
        {
            if (!t.Answered) return Grade.Offline;
            if (t.LossPct >= 5 || t.Jitter >= 30 || t.Avg >= 150) return Grade.Bad;
            if (t.Lost > 0 || t.Jitter >= 10 || t.Avg >= 80) return Grade.Shaky;
            return Grade.Good;
        }

        // O roteador e o lado da sua casa.
        public static bool RouterBad(Result r)
        {
            var rt = r.Router;
            // Stricter than GradeOf: any loss, jitter of 5 ms or more, or an average of 15 ms or
            // more. A missing or silent router returns false here; Judge covers that case through
            // the offline grade.
            return rt != null && rt.Answered && (rt.Lost > 0 || rt.Jitter >= 5 || rt.Avg >= 15);
        }

        /// <summary>
        /// Grade comes only from Best. When offline, the internet is blamed if the router answered,
        /// and the router otherwise, including when there is none. A good grade blames Wi-Fi only
        /// for a bad router over Wi-Fi, so a bad router on cable is ignored. A shaky or bad grade
        /// blames Wi-Fi or the router when the router is bad, and the internet otherwise.
        /// </summary>
        static void Judge(Result r)
        {
            r.Grade = GradeOf(r.Best);
            bool routerBad = RouterBad(r);

            if (r.Grade == Grade.Offline)
                // Se o roteador ao menos respondeu, o aviso de "sem internet" esta apontando para o alvo certo.
                r.Cause = r.Router != null && r.Router.Answered ? Cause.Internet : Cause.Router;
            else if (r.Grade == Grade.Good)
                r.Cause = routerBad && r.WiFi ? Cause.WiFi : Cause.None;
            else r.Cause = routerBad ? (r.WiFi ? Cause.WiFi : Cause.Router) : Cause.Internet;
        }

        /// <summary>
        /// Scores each adapter that is up and has an IPv4 gateway other than 0.0.0.0. It gets 2
        /// points when its name contains none of the skip hints, plus 1 for Ethernet or Wi-Fi, so a
        /// plain wired adapter scores 3 and a VPN-named Ethernet one scores 1. Only a strictly
        /// higher score replaces the choice, so the first adapter wins ties. Returns null with a
        /// null gateway when listing fails or nothing qualifies.
        /// </summary>
        static System.Net.NetworkInformation.NetworkInterface MainAdapter(out System.Net.IPAddress gateway)
        {
            gateway = null;
            System.Net.NetworkInformation.NetworkInterface best = null;
            int bestScore = -1;
            System.Net.NetworkInformation.NetworkInterface[] all;
            try { all = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces(); }
            catch { return null; }

            // Pistas no nome de adaptadores virtuais e de VPN.
            var skip = new[] { "virtual", "vpn", "hyper-v", "vmware", "virtualbox",
                               "tap-", "wireguard", "tailscale", "zerotier", "hamachi", "radmin" };

            foreach (var ni in all)
            {
                try
                {
                    if (ni.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up) continue;
                    if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback) continue;
                    if (ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Tunnel) continue; // IPv6-em-IPv4, nao e o seu cabo
                    var gw = System.Linq.Enumerable.Select(ni.GetIPProperties().GatewayAddresses, g => g.Address)
                        .FirstOrDefault(a => a != null && a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                            && !a.Equals(System.Net.IPAddress.Any));
                    if (gw == null) continue; // sem porta de enlace nao e a rede de casa

                    // Description and name are lowercased together so the lowercase hints match
                    // regardless of case. An adapter that throws while being read is skipped by
                    // the catch.
                    var name = (ni.Description + " " + ni.Name).ToLowerInvariant();
                    var real = !System.Linq.Enumerable.Any(skip, name.Contains);
                    var proper = ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet
                        || ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.GigabitEthernet
                        || ni.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211;
                    int score = (real ? 2 : 0) + (proper ? 1 : 0);
                    if (score > bestScore) { bestScore = score; best = ni; gateway = gw; }
                }
                catch { }
            }
            return best;
        }

        public static string Verdict(Result r)
        {
            switch (r.Grade)
            {
                case Grade.Good:    return L.T("Conexão boa pra jogar");
                case Grade.Shaky:   return L.T("Dá pra jogar, mas a conexão oscila");
                case Grade.Bad:     return L.T("Conexão ruim pra jogar");
                default:            return L.T("A internet não respondeu");
            }
        }

        /// <summary>Os numeros em uma linha so.</summary>
        public static string Numbers(Target t)
        {
            if (!t.Answered) return L.T("Não respondeu");
            // Loss is rounded to a whole percent: 2 lost of 20 shows 10%. Avg 23.4 with Jitter 0.4
            // comes out as 23 ms and a variation of <1 ms.
            string loss = t.Lost == 0 ? L.T("sem perda") : L.F("{0}% de perda", Math.Round(t.LossPct));
            return L.F("{0} ms, {1} · variação {2} ms", Ms(t.Avg), loss, Ms(t.Jitter));
        }

        /// <summary>
        /// Values under 1 ms show as &lt;1; others are rounded to whole milliseconds using
        /// L.Culture.
        /// </summary>
        static string Ms(double v) { return v < 1 ? "<1" : Math.Round(v).ToString(L.Culture); }

        /// <summary>O culpado em uma frase, para entrar numa linha com os outros numeros.</summary>
        public static string Blame(Result r)
        {
            switch (r.Cause)
            {
                case Cause.WiFi:     return L.T("o Wi-Fi está oscilando, um cabo resolve");
                case Cause.Router:   return L.T("o problema está no roteador ou no cabo até ele");
                // The same cause has two wordings: when offline it says the router answers, and
                // otherwise it points away from the PC.
                case Cause.Internet: return r.Grade == Grade.Offline
                    ? L.T("o roteador responde, mas a internet não chega")
                    : L.T("o problema vem da internet, não do seu PC");
                // Cause.None gives an empty string, which Summary uses to drop the separator.
                default:             return "";
            }
        }

        /// <summary>Diagnostico e culpado juntos, prontos para aparecer no resultado.</summary>
        public static string Summary(Result r)
        {
            // Offline splits three ways: no gateway found, a router that never answered, or a
            // router that answered. In the last case Judge set Cause.Internet, and the blame
            // sentence is shown with its first letter capitalized.
            if (r.Grade == Grade.Offline)
            {
                if (r.Router == null) return L.T("Nenhuma rede com internet encontrada");
                if (!r.Router.Answered) return L.T("Nem o roteador respondeu · confira o cabo ou o Wi-Fi");
                return Capital(Blame(r));
            }
            var blame = Blame(r);
            // Outside offline, the line is the numbers of Best, followed by the blame only when
            // there is one.
            return blame.Length == 0 ? Numbers(r.Best) : L.F("{0} · {1}", Numbers(r.Best), blame);
        }

        /// <summary>Uma frase prática, escrita para quem não entende de rede.</summary>
        public static string Hint(Result r)
        {
            if (r.Cause == Cause.WiFi) return L.T("No Wi-Fi o sinal varia com paredes e outros aparelhos. Com cabo, o jogo fica mais estável.");
            if (r.Cause == Cause.Router) return L.T("Tente reiniciar o roteador e conferir o cabo de rede.");
            if (r.Cause == Cause.Internet) return L.T("Se continuar assim, vale falar com o provedor de internet.");
            // Reached only for Cause.None, the one cause left after the three checks.
            return L.T("Tudo certo. O folga só mediu, sem mexer na rede.");
        }

        /// <summary>Por onde a maquina esta conectada.</summary>
        public static string Link(Result r)
        {
            // Wi-Fi is checked first. An adapter that is neither Wi-Fi nor Ethernet, or no adapter
            // at all, gives an empty string.
            if (r.WiFi) return L.T("Wi-Fi");
            return r.Wired ? L.T("Cabo") : "";
        }

        /// <summary>
        /// Upper-cases only the first character, using L.Culture, and returns empty input
        /// unchanged.
        /// </summary>
        static string Capital(string s) { return s.Length == 0 ? s : char.ToUpper(s[0], L.Culture) + s.Substring(1); }
    }
}
