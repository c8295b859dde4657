/*
 * Builds the upgrade advice page. Open shows a placeholder heading, then a background thread reads
 * hardware info and committed memory. Ideas turns these into scored suggestions, and Render fills
 * the row list and replaces the heading with the top suggestion's area and reason. Memory,
 * HDD-only storage and a nearly full system drive are checked on every machine, battery and
 * cooling only on laptops, and CPU and GPU swaps only on desktops, using the UpgradeData tables.
 * Parts the tables don't know are collected separately and shown as extra rows. Open and Render
 * share the sentence, lead and footer fields inherited from Page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
    // Em vez de mandar desmontar pra abrir, diz o que mais pesa e, pra cada
    // coisa, o que uma troca mudaria.
    internal sealed class UpgradePage : Page {
        public override string Tab { get { return L.T("Upgrade"); } }
        /// <summary>
        /// Created once and added in the constructor; each Render replaces its rows.
        /// </summary>
        private readonly RowList list = new RowList();

        public UpgradePage(MainForm host)
            : base(host) {
            Controls.Add(list);
        }

        protected override void LayoutBody() {
            list.Bounds = ListArea(Theme.S(204));
        }

        /// <summary>
        /// The footer is reset on every open because Render only overwrites it for laptops, so a
        /// laptop footer from an earlier visit would otherwise remain.
        /// </summary>
        public override void Open() {
            sentence.Set(new[] { new[] { Run.Gray(L.T("Vendo o que mais")) },
                                 new[] { Run.Gray(L.T("limita o seu PC…")) } });
            lead.Set("", Theme.Secondary, 15);
            footer.Set(L.T("Estimativas aproximadas em 1080p. O ganho real muda de jogo pra jogo."), Theme.Tertiary, 15);
            Buttons(null, null);
            Cascade(list);
            // Hardware reading runs on a background thread that cannot keep the process alive. Its
            // results reach the controls only through the Render call at the end.
            new Thread(() => {
                HwInfo hi = Hardware.Get();
                long commit = Hardware.CommitUsed();
                var unknown = new List<string>();
                List<Idea> ideas = Ideas(hi, commit, unknown);
                Ui(() => Render(ideas, unknown, hi.Laptop));
            }) { IsBackground = true }.Start();
        }

        private static List<Idea> Ideas(HwInfo h, long commit, List<string> unknown) {
            var ideas = new List<Idea>();
            // Sizes are in GiB (2^30 bytes), and load is committed memory over installed RAM, so
            // it can exceed 1. For example, 8 GiB installed with 10 GiB committed gives 1.25. With
            // no total, load stays 0.
            double total = h.RamTotal / 1073741824.0, used = commit / 1073741824.0;
            double load = total > 0 ? used / total : 0;

            // Pente unico: canal duplo vale mais que soldar 4 GB. Tambem cobre
            // notebook com um SO-DIMM so (vendido como 8 GB, boa parte o quebra).
            bool single = h.RamSticks == 1 && h.RamSlots >= 2;
            if (single && total > 0 && total < 64) {
                // Counts as integrated graphics when no VRAM is reported, the vendor is Intel, or
                // the name is a generic Radeon integrated one. That raises impact to 3, as does
                // having under 15 GiB.
                bool igpu = h.Vram <= 0 || h.GpuVendor == "intel" ||
                    h.Gpu.IndexOf("Radeon(TM) Graphics", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    h.Gpu.IndexOf("Radeon Graphics", StringComparison.OrdinalIgnoreCase) >= 0;
                ideas.Add(new Idea { Area = L.T("a memória em canal único"),
                    Title = L.F("Segundo pente de {0}", Format.Size(h.RamStick)),
                    Detail = L.T("igual ao de hoje") + (h.RamKind.Length > 0 ? " · " + h.RamKind : "") +
                        (h.Laptop ? " SO-DIMM" : "") + (h.RamMhz > 0 ? L.F(" · {0} MHz ou mais", h.RamMhz) : "") +
                        L.T(" · liga o canal duplo"),
                    Why = igpu ? L.T("Com um pente só, a memória roda na metade da velocidade, e o vídeo integrado depende dela.") : L.T("Com um pente só, a memória trabalha com metade da velocidade."),
                    Impact = igpu || total < 15 ? 3 : 2 });
            } else if (total > 0 && total < 64 && (total < 15 || load > 0.8)) {
                // Next size up: 7.8 GiB gives 16, 15.9 gives 32, and 31.9 gives 64. Total is below
                // 64 here, so want never passes 64.
                int want = total < 15 ? 16 : total < 31 ? 32 : 64;
                // Under 15 GiB is always 3; otherwise impact follows load. For example, 16 GiB
                // with 20 GiB committed is a load of 1.25, giving 2.
                int impact = total < 15 ? 3 : load > 1.3 ? 3 : load > 0.9 ? 2 : 1;
                string kind = h.RamKind.Length > 0 ? h.RamKind : "";
                // If slots are free and doubling the current sticks lands within 1 GiB of the
                // target, matching sticks are suggested: 2 × 8 GiB in four slots with want 32
                // gives "add 2 × 8 GB". Otherwise the plan is a two-stick kit of want/2 each.
                string plan = h.RamSlots > h.RamSticks && h.RamSticks > 0 &&
                    Math.Abs(h.RamStick * h.RamSticks * 2L / 1073741824.0 - want) < 1
                    ? L.F("adicionar {0} × {1} iguais aos de hoje", h.RamSticks, Format.Size(h.RamStick))
                    : "2 × " + want / 2 + " GB" + (kind.Length > 0 ? " " + kind : "") + (h.Laptop ? " SO-DIMM" : "");
                // A laptop whose detected sticks fill every known slot gets a soldered-memory
                // warning appended.
                if (h.Laptop && h.RamSlots > 0 && h.RamSlots <= h.RamSticks) plan += L.T(" · confira se a memória do seu modelo não é soldada");
                // The reason text depends on the commit: above installed RAM picks the swapping
                // message, otherwise the headroom message.
                ideas.Add(new Idea { Area = L.T("a memória"),
                    Title = L.F("Memória: {0} GB", want),
                    Detail = plan + (h.RamMhz > 0 ? L.F(" · {0} MHz ou mais", h.RamMhz) : ""),
                    Why = used > total ? L.F("Você usa até {0} com {1} de RAM. O que sobra vai pro disco e trava tudo.", Format.Size(commit), Format.Size(h.RamTotal))
                                       : L.F("Hoje você usa {0} de {1}. Mais memória dá folga pra jogo e navegador juntos.", Format.Size(commit), Format.Size(h.RamTotal)),
                    Impact = impact });
            }

            // Fires only with a mechanical drive and no SSD. The free-space check below excludes
            // exactly this case, so the two never both fire.
            if (h.HasHdd && !h.HasSsd) {
                ideas.Add(new Idea { Area = L.T("o HD mecânico"),
                    Title = h.Laptop ? L.T("SSD no lugar do HD") : L.T("SSD pro Windows"),
                    Detail = h.Laptop ? L.T("SATA de 2,5\" ou NVMe, se o notebook tiver slot M.2 · 500 GB ou mais")
                                     : L.T("NVMe de 1 TB · o HD fica pra arquivos"),
                    Why = L.T("O Windows no HD demora pra ligar, abrir programas e carregar jogos. Com SSD tudo fica várias vezes mais rápido."),
                    Impact = 3 });
            }

            // Any failure reading the system drive is swallowed, and the free-space idea is simply
            // left out.
            try {
                var d = new DriveInfo(Cleaner.SystemDrive);
                double full = 1 - (double)d.TotalFreeSpace / d.TotalSize;
                if (full > 0.7 && (!h.HasHdd || h.HasSsd)) {
                    // The target is 1 TiB for drives under 900 GiB, else 2 TiB; shifting right by
                    // 40 turns that into 1 or 2 for the title.
                    long want = d.TotalSize < 900L * 1024 * 1024 * 1024 ? 1024L << 30 : 2048L << 30;
                    // Over 90% full gives impact 3, over 80% gives 2, otherwise 1; for example,
                    // 85% gives 2.
                    ideas.Add(new Idea { Area = L.T("o espaço em disco"),
                        Title = L.F("SSD NVMe de {0} TB", want >> 40),
                        Detail = L.F("O disco {0} está {1}% cheio · jogos novos pedem 100 GB ou mais", Cleaner.SystemDrive.TrimEnd('\\'), (int)(full * 100)),
                        Why = L.T("Com o disco quase cheio, o Windows fica sem espaço pra memória virtual e atualizações."),
                        Impact = full > 0.9 ? 3 : full > 0.8 ? 2 : 1 });
                }
            } catch { }

            // Laptops return inside this block, so the CPU and GPU lookups never run and unknown
            // stays empty for them.
            if (h.Laptop) {
                // Sem CPU nem GPU trocaveis, a bateria desgastada e a pasta
                // termica sao quase tudo que sobra pra melhorar.
                if (h.BatteryHealth >= 0 && h.BatteryHealth < 75) {
                    // Health below 75% adds a battery idea, with impact 3 when under 55%. A
                    // negative health value never passes the check.
                    ideas.Add(new Idea { Area = L.T("a bateria"),
                        Title = L.T("Bateria nova"),
                        Detail = h.Battery + L.T(" · procure pelo modelo do notebook"),
                        Why = L.F("A bateria segura {0}% do que segurava nova, então dura bem menos longe da tomada.", h.BatteryHealth),
                        Impact = h.BatteryHealth < 55 ? 3 : 2 });
                }
                // The cooling idea is added for every laptop, always at impact 1.
                ideas.Add(new Idea { Area = L.T("a refrigeração"),
                    Title = L.T("Limpeza interna e pasta térmica nova"),
                    Detail = L.T("ventoinhas sem poeira e pasta trocada · vale a cada 1 ou 2 anos"),
                    Why = L.T("Notebook quente baixa o clock sozinho pra não esquentar mais. Com a refrigeração limpa, ele segura o desempenho por mais tempo."),
                    Impact = 1 });
                // OrderByDescending is stable, so ideas with equal impact keep the order they were
                // added in. Render takes the first one as the headline.
                return ideas.OrderByDescending(i => i.Impact).ToList();
            }

            UpgradeData.Part cpu = UpgradeData.Find(UpgradeData.Cpus, h.Cpu);
            // A non-empty CPU name with no match is reported rather than dropped, using the short
            // name when there is one.
            if (cpu == null && h.Cpu.Length > 0) unknown.Add(L.F("Ainda não conheço o {0}", h.CpuShort.Length > 0 ? h.CpuShort : h.Cpu));
            if (cpu != null) {
                string step;
                // The target is the socket's listed step. If the socket has none, or the step name
                // is not in the table, the strongest CPU of the same socket is used instead. First
                // cannot fail because the matched CPU is itself in that socket.
                UpgradeData.Part next = UpgradeData.CpuSteps.TryGetValue(cpu.Socket, out step)
                    ? UpgradeData.Find(UpgradeData.Cpus, step) : null;
                // Socket sem passo conhecido: vai pro CPU mais forte do mesmo soquete.
                if (next == null) next = UpgradeData.Cpus.Where(p => p.Socket == cpu.Socket).OrderByDescending(p => p.Score).First();
                // Rounded percent gain: Ryzen 5 3600 (76) to Ryzen 7 5700X3D (116) gives 53,
                // impact 2. A gain under 15 adds no idea, as when the CPU already is the step or
                // is stronger.
                int gain = (int)Math.Round((next.Score / (double)cpu.Score - 1) * 100);
                if (gain >= 15) ideas.Add(new Idea { Area = L.T("o processador"),
                    Title = next.Name,
                    Detail = L.F("≈ +{0}% de FPS em jogos que pesam no processador · mesmo soquete {1}, atualize a BIOS antes", gain, cpu.Socket),
                    Why = L.F("O {0} segura o FPS em jogos competitivos e de mundo aberto. O {1} encaixa na mesma placa-mãe.", cpu.Name, next.Name),
                    Impact = gain >= 35 ? 2 : 1 });
            }

            UpgradeData.Part gpu = UpgradeData.Find(UpgradeData.Gpus, h.Gpu);
            if (gpu == null && h.Gpu.Length > 0) unknown.Add(L.F("Ainda não conheço a {0}", h.GpuShort.Length > 0 ? h.GpuShort : h.Gpu));
            // GpuSteps is in rising score order, so the first qualifying step is the cheapest. GTX
            // 1060 (42) needs 61 and gets RX 7600 (88). RTX 4070 (128) needs 186 and gets RTX 5080
            // (195). At RTX 4080 or above, nothing qualifies.
            if (gpu != null) {
                // O proximo passo e o degrau mais leve que rende pelo menos 45% a mais.
                UpgradeData.Part higher = UpgradeData.GpuSteps.Select(n => UpgradeData.Find(UpgradeData.Gpus, n))
                    .FirstOrDefault(p => p != null && p.Score >= gpu.Score * 1.45);
                if (higher != null) {
                    // From those examples, 88/42 gives 110% and 195/128 gives 52%.
                    int gain = (int)Math.Round((higher.Score / (double)gpu.Score - 1) * 100);
                    // A CPU scoring under 100 paired with a target above 120 marks the gain as
                    // partly held back by the CPU, which caps impact at 1. An unknown CPU never
                    // sets this.
                    bool cpuLimited = cpu != null && cpu.Score < 100 && higher.Score > 120;
                    // Any of these chipset names anywhere in the board string adds a PCIe 3.0
                    // note.
                    bool pcie3 = h.Board.IndexOf("A520", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        h.Board.IndexOf("B450", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        h.Board.IndexOf("A320", StringComparison.OrdinalIgnoreCase) >= 0;
                    // GPU ideas reach at most impact 2, and only for a gain of 60% or more with no
                    // CPU limit.
                    ideas.Add(new Idea { Area = L.T("a placa de vídeo"),
                        Title = higher.Name,
                        Detail = L.F("≈ +{0}% de FPS", gain) + (cpuLimited ? L.T(", mas o processador segura parte disso") : "") +
                            (pcie3 ? L.T(" · sua placa é PCIe 3.0") : "") + L.T(" · confira a fonte"),
                        Why = L.F("A {0} é o limite em jogos pesados no gráfico. A {1} roda os mesmos jogos com bem mais FPS.", gpu.Name, higher.Name),
                        Impact = cpuLimited ? 1 : gain >= 60 ? 2 : 1 });
                }
            }
            // Desktop ideas are sorted the same stable way as the laptop return above.
            return ideas.OrderByDescending(i => i.Impact).ToList();
        }

        /// <summary>
        /// Impacts 3 and 2 get their own label and color, and any other value shows as low gain.
        /// </summary>
        private void Render(List<Idea> ideas, List<string> unknown, bool laptop) {
            List<Row> rows = ideas.Select(i => new Row {
                Title = i.Title, Detail = i.Detail,
                Right = i.Impact == 3 ? L.T("Ganho alto") : i.Impact == 2 ? L.T("Ganho médio") : L.T("Ganho baixo"),
                RightColor = i.Impact == 3 ? Theme.Brand : i.Impact == 2 ? Theme.Ink : Theme.Tertiary }).ToList();
            // Rows for unknown parts follow every idea and have no right-hand label.
            foreach (string u in unknown) rows.Add(new Row { Title = u, Detail = L.T("Ainda não tenho dados dessa peça, então ela fica fora da comparação.") });
            // Laptops get a fixed row explaining that CPU and GPU can't be swapped, and the footer
            // set in Open is replaced.
            if (laptop) {
                rows.Add(new Row { Title = L.T("Processador e placa de vídeo"), Detail = L.T("No notebook eles vêm soldados na placa. O que dá pra trocar é memória, SSD e bateria."), Right = L.T("Não trocam"), RightColor = Theme.Tertiary });
                footer.Set(L.T("Antes de comprar, confira no manual do seu modelo quantos slots de memória e M.2 ele tem."), Theme.Tertiary, 15);
            }
            list.SetRows(rows);
            // With no ideas, the heading depends on whether a part was unknown, so a machine with
            // unmatched parts is not called balanced.
            if (ideas.Count == 0) {
                if (unknown.Count > 0) {
                    sentence.Set(new[] { new[] { Run.Gray(L.T("Não deu pra")) }, new[] { Run.Black(L.T("comparar tudo.")) } });
                    lead.Set(L.T("No que eu conheço, não achei nenhuma troca que valha muito a pena agora."), Theme.Secondary, 15);
                    return;
                }
                sentence.Set(new[] { new[] { Run.Gray(L.T("Seu PC está")) }, new[] { Run.Black(L.T("bem equilibrado.")) } });
                lead.Set(L.T("Não achei nenhuma troca que valha muito a pena agora."), Theme.Secondary, 15);
                return;
            }
            // ideas is already sorted, so the first entry has the highest impact; its area and
            // reason become the heading and the lead.
            Idea first = ideas[0];
            sentence.Set(new[] { new[] { Run.Gray(L.T("O que mais limita")) }, new[] { Run.Gray(laptop ? L.T("seu notebook é ") : L.T("seu PC é ")), Run.Black(first.Area) } });
            lead.Set(first.Why, Theme.Secondary, 15);
        }
        /// <summary>
        /// Ideas sets Impact to 1, 2 or 3. Area completes the headline sentence, and Why becomes
        /// the lead text.
        /// </summary>
        private sealed class Idea { public string Area, Title, Detail, Why; public int Impact; }
    }
}
