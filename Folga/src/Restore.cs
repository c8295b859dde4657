/*
 * Decides whether to take a Windows restore point before the program changes the system, creates
 * it through the WMI SystemRestore class, and reports the outcome to the UI. Then checks Wanted,
 * which combines the registry probe in Probe with the user's Config choice. It then runs Create on
 * a background worker with a two-minute cap and hands a Result back through host.Ui. Create skips
 * the call when a point already exists within the Windows creation frequency, and it confirms
 * success by comparing the highest sequence number before and after. While Shot is set, Probe and
 * Create answer from canned values and never touch the registry or WMI.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using Microsoft.Win32;

namespace Folga {

    /// <summary>Guarda antes do que mexe no sistema: ponto de restauração do Windows.</summary>
    internal static class Restore {

        /// <summary>Modo de teste: nenhuma chamada real toca no sistema.</summary>
        public static bool Shot;

        private static string FakeMode {
            get {
                // Only "on" or null comes out here, so in test mode Probe reports protection on
                // and Create takes the simulated-success branch of Fake.
                return Shot ? "on" : null;
            }
        }

        /// <summary>A Proteção do Sistema está ligada na unidade do Windows? Desligada pela política de grupo ou sem a
        /// unidade entre os clientes da proteção: false. null: a consulta falhou.</summary>
        public static bool? Protected {
            get {
                return Probe();
            }
        }

        private static bool? Probe() {
            string fake = FakeMode;
            if (fake != null) {
                return fake != "off";
            }
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)) {
                    using (RegistryKey policy = baseKey.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows NT\SystemRestore")) {
                        // A DisableSR of exactly 1 returns false before the client list is even
                        // read.
                        if (policy != null && Convert.ToInt32(policy.GetValue("DisableSR", 0)) == 1) {
                            return false;
                        }
                    }
                    using (RegistryKey clients = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SPP\Clients")) {
                        if (clients == null) {
                            return false;
                        }
                        // A missing value and a value that is not a multi-string array both mean
                        // no protection for any drive.
                        string[] devices = clients.GetValue("{09F7EDC5-294E-4180-AF6A-FB0E6A0E9513}") as string[];
                        if (devices == null) {
                            return false;
                        }
                        // Entries carry the drive with its colon percent-encoded, so SystemDrive
                        // "C" becomes the search text "(C%3A)", matched case-insensitively
                        // anywhere in an entry.
                        string mark = "(" + SystemDrive + "%3A)";
                        return devices.Any(d => d != null && d.IndexOf(mark, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                }
            } catch {
                // Any registry failure gives null, which Wanted and Create treat as unknown rather
                // than off.
                return null;
            }
        }

        /// <summary>A unidade do Windows, pra trocar o C: do texto da proteção. Nunca sai vazia.</summary>
        public static string SystemDrive {
            get {
                string d = Environment.GetEnvironmentVariable("SystemDrive");
                // Takes only the first character, so "c:" yields "C"; an unset or empty variable
                // falls back to "C".
                return string.IsNullOrEmpty(d) ? "C" : d.Substring(0, 1).ToUpperInvariant();
            }
        }

        /// <summary>Se a ordem vai criar ponto antes: nunca com a Proteção do Sistema desligada; sem escolha do
        /// usuário, só quando a proteção está ligada de certeza.</summary>
        public static bool Wanted {
            get {
                bool? p = Protected;
                if (p == false) {
                    return false;
                }
                // An explicit Config choice overrides everything except a confirmed-off probe;
                // with no choice, an unknown (null) probe means no point.
                return Config.RestoreBefore.HasValue ? Config.RestoreBefore.Value : p == true;
            }
        }

        /// <summary>Cria o ponto, se a opção pedir, e entrega o resultado no thread da tela. Num thread à parte com
        /// limite de 2 minutos: nem o serviço parado deixa a ordem esperando em silêncio.</summary>
        /// <param name="needed">false: não cria ponto nenhum e entrega null.</param>
        public static void Then(MainForm host, string what, System.Action<Result> apply, bool needed = true) {
            // In this case apply runs synchronously on the caller's thread with null, and no
            // thread is started.
            if (!needed || !Wanted) {
                apply(null);
                return;
            }
            new Thread(delegate () {
                Result made = null;
                // The worker writes made, and the outer thread reads it only after Join returns
                // true. A result from a worker that outlives the two minutes is dropped, and that
                // worker keeps running in the background.
                Thread worker = new Thread(delegate () { made = Create(what); }) { IsBackground = true };
                worker.Start();
                Result r = worker.Join(TimeSpan.FromMinutes(2)) ? made
                    : new Result { TimedOut = true, Text = L.T("O ponto de restauração não ficou pronto a tempo") };
                // Guards against a worker that finished without assigning a result.
                if (r == null) {
                    r = new Result { Text = L.T("Não deu pra criar o ponto de restauração") };
                }
                host.Ui(delegate () {
                    // A timed-out attempt is not written to History, but apply still receives the
                    // Result with TimedOut set.
                    if (!r.TimedOut) {
                        History.Add(r.Text);
                    }
                    apply(r);
                });
            }) { IsBackground = true }.Start();
        }

        private static Result Create(string what) {
            string fake = FakeMode;
            if (fake != null) {
                return Fake(fake);
            }
            bool? p = Protected;
            // Only a confirmed off stops here; null from a failed probe still goes on to the WMI
            // call.
            if (p == false) {
                return new Result { Text = L.F("Sem ponto de restauração: a Proteção do Sistema está desligada no {0}:", SystemDrive) };
            }
            try {
                DateTime last;
                uint before = LastPoint(out last);
                int freq = Frequency();
                // Skips the call when a point exists and the newest one is younger than the
                // frequency. With the default 1440 minutes and a point from 3 hours ago, 3 h < 24
                // h, so no call is made. A frequency of 0 disables this check.
                if (before > 0 && freq > 0 && DateTime.Now - last < TimeSpan.FromMinutes(freq)) {
                    return new Result { Text = L.F("Sem ponto novo: o Windows cria um por dia e já tem um de {0}", When(last)) };
                }

                using (ManagementClass sr = new ManagementClass(@"\\.\root\default", "SystemRestore", null)) {
                    ManagementBaseObject input = sr.GetMethodParameters("CreateRestorePoint");
                    input["Description"] = "folga: " + what;
                    input["RestorePointType"] = 12; // MODIFY_SETTINGS (um aplicativo alterou alguma configuração).
                    input["EventType"] = 100;       // BEGIN_SYSTEM_CHANGE (uma operação de sistema começou).
                    ManagementBaseObject output = sr.InvokeMethod("CreateRestorePoint", input, null);
                    uint ret = Convert.ToUInt32(output["ReturnValue"]);
                    if (ret == 1058) { // ERROR_SERVICE_DISABLED: a Proteção do Sistema está desligada.
                        return new Result { Text = L.F("Sem ponto de restauração: a Proteção do Sistema está desligada no {0}:", SystemDrive) };
                    }
                    if (ret != 0) {
                        return new Result { Text = L.F("O Windows não criou o ponto de restauração (erro {0})", ret) };
                    }
                }
                DateTime after;
                // A zero return value is not enough on its own: success also requires the highest
                // sequence number to have grown past the one read before the call.
                if (LastPoint(out after) > before) {
                    return new Result { Created = true, Text = L.T("Ponto de restauração criado antes das mudanças") };
                }
                return new Result { Text = L.T("O Windows aceitou o pedido mas não criou o ponto de restauração") };
            } catch {
                // WMI, query and conversion exceptions all collapse into one generic failure text.
                return new Result { Text = L.T("Não deu pra criar o ponto de restauração") };
            }
        }

        /// <summary>Ensaio do modo teste: espera um pouco, como a ida e volta do WMI. Nada toca no sistema.</summary>
        private static Result Fake(string mode) {
            System.Threading.Thread.Sleep(600);
            if (mode == "off") {
                return new Result { Text = L.F("Sem ponto de restauração: a Proteção do Sistema está desligada no {0}:", SystemDrive) };
            }
            if (mode == "recent") {
                return new Result { Text = L.F("Sem ponto novo: o Windows cria um por dia e já tem um de {0}", When(DateTime.Now.AddHours(-3))) };
            }
            if (mode == "fail") {
                return new Result { Text = L.F("O Windows não criou o ponto de restauração (erro {0})", 1) };
            }
            // Any mode other than the three named ones ends as a simulated success with Created
            // set.
            return new Result { Created = true, Text = L.T("Ponto de restauração simulado (modo de teste, nada foi criado)") };
        }

        /// <summary>O maior SequenceNumber da tabela SystemRestore, e a hora dele (MinValue: nenhum ponto).</summary>
        private static uint LastPoint(out DateTime when) {
            when = DateTime.MinValue;
            // comp holds the highest sequence number seen, and it stays 0 when the query returns
            // no rows.
            uint comp = 0;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\\.\root\default", "SELECT SequenceNumber, CreationTime FROM SystemRestore")) {
                foreach (ManagementObject o in searcher.Get()) {
                    using (o) {
                        uint n = Convert.ToUInt32(o["SequenceNumber"]);
                        // Rows come in whatever order WMI returns them, so only a strictly higher
                        // number replaces the current best.
                        if (n <= comp) {
                            continue;
                        }
                        comp = n;
                        // If CreationTime can't be parsed, when keeps its previous value, which
                        // may belong to a lower-numbered point or still be MinValue.
                        try {
                            when = ManagementDateTimeConverter.ToDateTime((string)o["CreationTime"]);
                        } catch {
                        }
                    }
                }
            }
            return comp;
        }

        private static int Frequency() {
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey k = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SystemRestore")) {
                    // Only a DWORD value, boxed as int, counts. A missing key, another type or an
                    // error falls back to 1440 minutes, that is 24 hours.
                    object v = k == null ? null : k.GetValue("SystemRestorePointCreationFrequency");
                    if (v is int) {
                        return (int)v;
                    }
                }
            } catch {
            }
            return 1440;
        }

        private static string When(DateTime t) {
            // Today and yesterday get relative wording. Older dates print day and month in the
            // order of the active language, with no year.
            if (t.Date == DateTime.Today) {
                return L.F("hoje às {0}", t.ToString("HH:mm"));
            }
            if (t.Date == DateTime.Today.AddDays(-1)) {
                return L.F("ontem às {0}", t.ToString("HH:mm"));
            }
            return t.ToString(L.En ? "MM/dd HH:mm" : "dd/MM HH:mm");
        }

        /// <summary>Abre a Restauração do Sistema.</summary>
        public static bool OpenRestore() {
            try {
                // Returns false when the launch throws, so the caller learns that the tool did not
                // open.
                Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rstrui.exe"));
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// Launches SystemPropertiesProtection.exe from the system folder; any launch failure is
        /// swallowed and nothing is reported.
        /// </summary>
        public static void OpenProtection() {
            try {
                Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "SystemPropertiesProtection.exe"));
            } catch {
            }
        }

        /// <summary>
        /// Outcome handed to apply. Created is set on confirmed or simulated success, and TimedOut
        /// only by the two-minute cap in Then. Text is the localized message, which is added to
        /// History unless TimedOut is set.
        /// </summary>
        public sealed class Result {
            public bool Created;
            public bool TimedOut;
            public string Text;
        }
    }
}
