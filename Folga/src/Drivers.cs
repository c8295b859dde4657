using System;
using System.Linq;
using Microsoft.Win32;

namespace Folga
{
    /// <summary>
    /// What the details and summary pages say about the graphics driver. Strings are never null.
    /// </summary>
    internal sealed class DriverStatus
    {
        public bool Newer;
        public bool Old;
        public string Current = "";
        public string Advice = "";
        public string Url = "";
    }

    /// <summary>
    /// The installed graphics driver against the versions in the signed feed.
    /// </summary>
    internal static class Drivers
    {
        public static DriverStatus Check(HwInfo h)
        {
            var s = new DriverStatus();
            try
            {
                if (h == null) return s;
                s.Current = Friendly(h);
                DriverFeed f;
                FeedData feed = Feed.Current;
                if (feed != null && h.GpuVendor.Length > 0 && feed.Drivers.TryGetValue(h.GpuVendor, out f) && f != null)
                {
                    string best = !string.IsNullOrEmpty(f.Recommended) ? f.Recommended : f.Version;
                    s.Newer = s.Current.Length > 0 && Compare(best, s.Current) > 0;
                    s.Url = f.Url ?? "";
                    if (s.Newer)
                        s.Advice = h.Laptop
                            ? L.T("Tem driver de vídeo mais novo. Em notebook, confira primeiro no site do fabricante do notebook.")
                            : L.F("Tem driver de vídeo mais novo: {0} (o seu é {1}).", best, s.Current);
                }
                // Um driver mais novo também é um driver velho: as duas páginas mostram a mesma coisa.
                s.Old = s.Newer || (h.GpuDriverDate > DateTime.MinValue && h.GpuDriverDate < DateTime.Now.AddMonths(-6));
                if (s.Old && !s.Newer)
                    s.Advice = h.Laptop
                        ? L.T("Seu driver de vídeo tem mais de 6 meses. Em notebook, confira primeiro no site do fabricante do notebook.")
                        : L.T("Seu driver de vídeo tem mais de 6 meses. Vale conferir no site oficial.");
            }
            catch { }
            return s;
        }

        // A versão como o fabricante mostra: a NVIDIA usa os 5 últimos dígitos ("32.0.15.6094" é 560.94),
        // a AMD a versão do Adrenalin no registro.
        static string Friendly(HwInfo h)
        {
            string raw = h.GpuDriverRaw ?? "";
            if (h.GpuVendor == "nvidia")
            {
                string digits = new string(raw.Where(char.IsDigit).ToArray());
                if (digits.Length >= 5) { digits = digits.Substring(digits.Length - 5); return digits.Substring(0, 3) + "." + digits.Substring(3); }
            }
            if (h.GpuVendor == "amd")
            {
                try
                {
                    using (var cls = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}"))
                        if (cls != null)
                            foreach (var n in cls.GetSubKeyNames())
                                using (var k = cls.OpenSubKey(n))
                                {
                                    if (k == null || !string.Equals(k.GetValue("DriverDesc") as string, h.Gpu, StringComparison.OrdinalIgnoreCase)) continue;
                                    string v = k.GetValue("RadeonSoftwareVersion") as string;
                                    if (!string.IsNullOrEmpty(v)) return v;
                                }
                }
                catch { }
            }
            return raw;
        }

        // Compares dotted versions number by number; a missing part counts as 0.
        internal static int Compare(string a, string b)
        {
            Func<string, long[]> parts = v => (v ?? "").Split('.', '-', ' ').Select(p => { long n; return long.TryParse(p, out n) ? n : 0; }).ToArray();
            long[] x = parts(a), y = parts(b);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                long p = i < x.Length ? x[i] : 0, q = i < y.Length ? y[i] : 0;
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }
    }
}
