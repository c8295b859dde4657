/*
 * Shows a step-by-step BIOS guide for one topic. The first Open reads the firmware on a background
 * thread, then returns to the UI thread, where it stores the result and picks a topic. Render then
 * builds the headline, the measured lead, the step rows and the footer buttons, all from that one
 * reading. The footer offers a reboot straight into firmware setup only when Reboots holds;
 * AskReboot asks for confirmation before it calls Firmware.RebootToFirmware.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga {
	/* O passo a passo de um item da BIOS: o que foi medido na máquina, o
	   caminho nos menus da placa e os avisos antes de mexer. A BIOS é lida
	   uma vez, numa thread à parte; quando a placa permite, o botão do rodapé
	   reinicia direto na configuração do firmware. */
	sealed class BiosGuidePage : Page {
		/// <summary>
		/// These are the only topic keys the Topic setter accepts. Render and Measured fall through
		/// to the Secure Boot text for "secureboot", because it is the one key without its own
		/// case.
		/// </summary>
		public static readonly string[] Topics = {"xmp", "rebar", "ftpm", "channel", "virt", "secureboot"};

		/// <summary>
		/// Stays null until the background read finishes. Open uses it as the "already read" flag,
		/// so each page instance reads the firmware only once.
		/// </summary>
		FirmwareInfo fw;
		/// <summary>
		/// Set only by the Topic setter. It stops the background result from replacing a topic the
		/// caller picked explicitly.
		/// </summary>
		bool chosen;

		public BiosGuidePage(MainForm host) : base(host) {
			Controls.Add(list);
			secondary.Click += (sender, e) => Back();
			primary.Click += (sender, e) => AskReboot();
		}

		public override string Tab { get { return L.T("Como fazer na BIOS"); } }
		public override bool InTabs { get { return false; } }

		readonly RowList list = new RowList();
		/// <summary>
		/// Used as is when no topic was chosen and no check reports an issue.
		/// </summary>
		string topic = "rebar";
		/// <summary>
		/// The BackTo setter ignores null and this page's own type, so Back can never re-show this
		/// page.
		/// </summary>
		Type back = typeof(SummaryPage);

		// Antes de entrar na aba: de qual cartão (ou tela) se veio.
		public Type BackTo { get { return back; } set { if (value != null && value != typeof(BiosGuidePage)) back = value; } }
		// Uma sugestão escolhida antes de a BIOS chegar. Sem isso, o tópico ia
		// para o primeiro problema da lista.
		public string Topic { set { if (Array.IndexOf(Topics, value) >= 0) { topic = value; chosen = true; } } }

		public override bool Back() { Host.Show(back); return true; }

		protected override void LayoutBody() {
			list.Bounds = ListArea(Theme.S(204));
		}

		/// <summary>
		/// The Cascade call runs on both paths: the first open, which shows a placeholder, and
		/// later opens, which render the stored reading.
		/// </summary>
		public override void Open() {
			if (fw == null) {
				sentence.Set(new[]{new[]{Run.Gray(L.T("Lendo a BIOS"))}, new[]{Run.Gray(L.T("da placa-mãe…"))}});
				lead.Set("", Theme.Secondary, 15);
				list.SetRows(new List<Row>());
				Buttons(null, L.T("Voltar"));
				// The thread is a background thread, so it does not keep the process alive if the
				// app closes during a slow firmware read.
				new Thread(() => {
					var info = Firmware.Get();
					var first = Firmware.Checks(info).FirstOrDefault(c => c.Issue);
					// fw and topic are assigned inside Ui, so they change on the UI thread. Render
					// runs only after fw is set, because Measured and Steps dereference it.
					Ui(() => { fw = info; if (!chosen && first != null) topic = first.Topic; Render(); });
				}) {IsBackground = true}.Start();
			} else {
				Render();
			}
			Cascade(list);
		}

		/// <summary>
		/// The channel topic is excluded because its fix is physical (moving a memory stick), with
		/// no firmware setting to reach.
		/// </summary>
		bool Reboots { get { return Firmware.CanRebootToFirmware(fw) && topic != "channel"; } }

		void Render() {
			string brand = Firmware.BrandName(fw);
			// With a brand name, e.g. "ASUS", the xmp headline reads "Como ligar o / XMP na sua
			// ASUS". Without one, it ends in " na BIOS".
			Run[] onGuide = brand.Length > 0 ? new[]{Run.Gray(L.T(" na sua ")), Run.Black(brand)} : new[]{Run.Gray(L.T(" na BIOS"))};
			switch (topic) {
				case "xmp":     sentence.Set(new[]{new[]{Run.Gray(L.T("Como ligar o"))}, new[]{Run.Black("XMP")}.Concat(onGuide).ToArray()}); break;
				case "rebar":   sentence.Set(new[]{new[]{Run.Gray(L.T("Como ligar o"))}, new[]{Run.Black("Resizable BAR")}.Concat(onGuide).ToArray()}); break;
				case "ftpm":    sentence.Set(new[]{new[]{Run.Gray(L.T("Como atualizar"))}, new[]{Run.Black(L.T("a BIOS")), Run.Gray(brand.Length > 0 ? L.T(" da sua ") : ""), Run.Black(brand)}}); break;
				case "channel": sentence.Set(new[]{new[]{Run.Gray(L.T("Como deixar a memória"))}, new[]{Run.Black(L.T("em canal duplo"))}}); break;
				case "virt":    sentence.Set(new[]{new[]{Run.Gray(L.T("Como ligar a"))}, new[]{Run.Black(L.T("virtualização"))}.Concat(onGuide).ToArray()}); break;
				default:        sentence.Set(new[]{new[]{Run.Gray(L.T("Como ligar o"))}, new[]{Run.Black("Secure Boot")}.Concat(onGuide).ToArray()}); break;
			}
			lead.Set(Measured(), Theme.Secondary, 15);
			list.SetRows(Steps());
			footer.Set(L.T("O folga mostra o caminho e confere depois."), Theme.Tertiary, 15);
			Buttons(Reboots ? L.T("Reiniciar direto na BIOS") : null, L.T("Voltar"));
		}

		// O lead: o que foi medido nesta máquina.
		string Measured() {
			// Keeps only sticks that report both a rated and a configured speed. With sticks
			// running at 2133 and rated 3200, the xmp lead shows the lowest configured speed
			// (2133) and the highest rated one (3200). An empty list gives an empty lead.
			var configured = fw.Sticks.Where(s => s.Speed > 0 && s.Configured > 0).ToList();
			switch (topic) {
				case "xmp":
					return configured.Count > 0
						? L.F("Medido agora: rodando a {0} MHz, os pentes informam {1} MHz.", configured.Min(s => s.Configured), configured.Max(s => s.Speed))
						: "";
				case "rebar":
					return fw.BarKnown
						? L.F("Medido agora: a placa de vídeo enxerga {0} de uma vez. Com ele ligado, seriam os {1}.", Firmware.Mb(fw.BarMb), Firmware.Mb(fw.VramMb))
						: "";
				// DateTime.MinValue marks an unknown BIOS date, and the " de month year" part is
				// then left out.
				case "ftpm": return L.F("Medido agora: fTPM {0}, numa BIOS {1}{2}.", fw.TpmFwText, fw.BiosVersion, fw.BiosDate > DateTime.MinValue ? L.F(" de {0}", fw.BiosDate.ToString("MMMM yyyy", L.Culture)) : "");
				case "virt": return L.T("Medido agora: a virtualização está desligada na BIOS.");
				case "channel":
					var width = fw.Sticks.Where(s => s.SizeMb > 0).ToList();
					// Counts the sticks with a nonzero size and names the channel of the first of
					// them.
					return width.Count > 0 ? L.F("Medido agora: {0} pentes, todos no canal {1}.", width.Count, width[0].Channel) : "";
			}
			// Only the Secure Boot topic gets here; it tells a legacy-mode boot apart from a UEFI
			// boot.
			if (!fw.Uefi) return L.T("Medido agora: o PC inicia no modo legado, sem Secure Boot.");
			return L.T("Medido agora: Secure Boot desligado, com o PC já iniciando em UEFI.");
		}

		/// <summary>
		/// When n &gt; 0 the title gets a number prefix, e.g. "3.  Abra …". n = 0 gives an
		/// unnumbered row. Opening a row shows the unnumbered title with its full detail.
		/// </summary>
		Row Step(int n, string title, string detail) { return new Row {Title = n > 0 ? n + ".  " + title : title, Detail = detail, Opened = r => Host.ShowText(title, detail)}; }

		/// <summary>
		/// Row 0 is always the board header. Warning rows are inserted at index 1 after the steps
		/// are built, so they sit between the header and step 1. Each step takes n++, except the
		/// last, which uses n as it stands.
		/// </summary>
		List<Row> Steps() {
			var rows = new List<Row>();
			// Trim keeps a missing maker or product from leaving a stray space. If both are empty,
			// the generic "Placa-mãe" label is used.
			string board = (fw.BoardMaker + " " + fw.BoardProduct).Trim();
			string bios = "BIOS " + fw.BiosVersion + (fw.BiosDate > DateTime.MinValue ? L.F(" de {0}", fw.BiosDate.ToString("d", L.Culture)) : "");
			rows.Add(new Row {
				Title = board.Length > 0 ? board : L.T("Placa-mãe"),
				Detail = fw.Rebranded ? L.F("Feita pela {0}: os menus seguem os dela · {1}", Firmware.BrandName(fw), bios) : bios,
				Right = fw.Brand == "biostar" || fw.Brand == "generic" ? L.T("nomes podem variar") : Firmware.BrandName(fw),
				RightColor = Theme.Tertiary
			});
			int n = 1;
			// The channel guide has only physical steps and returns before any BIOS-entry step is
			// added.
			if (topic == "channel") {
				rows.Add(Step(n++, L.T("Desligue o PC e tire da tomada"), L.T("Toque numa parte de metal do gabinete antes, pra descarregar a estática.")));
				rows.Add(Step(n++, L.T("Mude um dos pentes de slot"), fw.Slots >= 4 ? L.T("Com 4 slots, o certo costuma ser o 2º e o 4º a partir do processador (A2 e B2). Confira no manual da placa.") : L.T("Coloque cada pente num slot de canal diferente. O manual da placa mostra quais.")));
				rows.Add(Step(n++, L.T("Encaixe até as duas travas fecharem"), L.T("Faz um clique. Pente meio encaixado não liga ou some da contagem.")));
				rows.Add(Step(n, L.T("Ligue e abra o folga"), L.T("A linha da memória tem que mostrar canal duplo.")));
				rows.Insert(1, Risk(L.T("Se o PC não ligar, desligue da tomada e confira o encaixe.")));
				return rows;
			}
			string key = Firmware.Key(fw);
			rows.Add(Step(n++, L.F("Entre na BIOS com a tecla {0}", key), Firmware.CanRebootToFirmware(fw) ? L.T("Aperte várias vezes assim que a tela apagar. Ou use o botão Reiniciar direto na BIOS, aqui embaixo.") : L.T("Aperte várias vezes assim que a tela apagar, antes do logo do Windows.")));
			// Only these brands get an "advanced mode" step. For others the step is skipped, and
			// the numbering continues without a gap.
			string adv = fw.Brand == "asus" || fw.Brand == "msi" ? "F7" : fw.Brand == "gigabyte" ? "F2" : null;
			if (adv != null) rows.Add(Step(n++, L.F("Aperte {0} pro modo avançado", adv), L.T("A BIOS abre numa tela simplificada; as opções abaixo ficam no modo avançado.")));

			if (topic == "ftpm") {
				string model = fw.BoardProduct.Length > 0 ? fw.BoardProduct : L.T("o modelo da placa");
				// This unnumbered row is inserted at 1. The Risk row inserted at 1 later pushes it
				// to index 2, so the order is header, warning, "Antes", then the numbered steps.
				rows.Insert(1, Step(0, L.T("Antes: baixe a BIOS mais nova"), L.F("Na página de suporte da {0}, procure {1}. Copie o arquivo pra um pendrive em FAT32.", Firmware.BrandName(fw).Length > 0 ? Firmware.BrandName(fw) : L.T("placa"), model)));
				// Takes only the first entry for ftpm, with w[0] as the location and w[1] as the
				// item to open. This index needs Where to return at least one entry.
				var w = Firmware.Where(fw, "ftpm")[0];
				rows.Add(Step(n++, L.F("Abra {0}", w[1]), L.F("Fica em {0}.", w[0])));
				rows.Add(Step(n++, L.T("Escolha o arquivo e espere terminar"), L.T("Leva uns minutos. Não desligue nem tire da tomada no meio.")));
				rows.Add(Step(n, L.T("Depois, ligue o XMP de novo"), L.T("Atualizar a BIOS volta as opções ao padrão.")));
				rows.Insert(1, Risk(L.T("É o passo mais arriscado deste guia: faltar luz no meio pode estragar a placa. Se não quiser arriscar, deixe como está; as travadinhas incomodam, mas não estragam nada.")));
				return rows;
			}

			// O CSM só entra no guia do Resizable BAR; num Windows em modo legado
			// ele vira um aviso em vez de um passo.
			Row csm = null;
			// Each entry is read as [0] menu, [1] option, [2] target value. An empty [2] makes a
			// plain step that uses [0] as its title and [1] as its detail.
			foreach (string[] item in Firmware.Where(fw, topic)) {
				if (item[2].Length == 0) { rows.Add(Step(n++, item[0], item[1])); continue; }
				bool isCsm = item[1].StartsWith("CSM");
				// CSM entries matter only for Resizable BAR. On a legacy-boot system the entry
				// becomes a warning row instead of a step, so n is not advanced.
				if (isCsm && topic != "rebar") continue;
				if (isCsm && !fw.Uefi) {
					csm = Risk(L.T("O seu Windows inicia no modo legado: sem o CSM ele não liga, e com o CSM o Resizable BAR não funciona. Antes, o disco teria que ser convertido pra UEFI (MBR2GPT), um passo à parte."), L.F("Não mexa em {0}", item[1]));
				} else {
					string change = L.F("Mude {0} para {1}.", item[1], item[2]);
					if (isCsm) change += " " + L.T("O seu Windows já inicia em UEFI.");
					rows.Add(Step(n++, L.F("Abra {0}", item[0]), change));
				}
			}

			var check = topic == "rebar" && fw.CpuAmd ? L.T("A linha tem que ficar Ok. No AMD Software ele aparece como Smart Access Memory.") : L.T("A linha tem que ficar Ok.");
			rows.Add(Step(n++, L.T("Salve com F10 e confirme"), topic == "xmp" ? L.T("O PC reinicia sozinho. Na primeira vez pode demorar mais: ele está testando a memória.") : L.T("O PC reinicia sozinho.")));
			rows.Add(Step(n, L.T("Abra o folga de novo"), check));
			if (topic == "xmp") rows.Insert(1, Risk(L.T("Se travar ou der tela azul, volte e desligue o perfil: nem todo processador segura a velocidade toda. Se não ligar, espere: a placa volta sozinha ao padrão depois de algumas tentativas."), null));
			else if (topic == "rebar") rows.Insert(1, Risk(L.T("Ganho de 0 a uns 10%, depende do jogo; em poucos cai um pouco. Se a tela ficar preta, ligue o monitor na placa de vídeo. Em último caso, o Clear CMOS volta tudo ao padrão."), null));
			else if (topic == "virt") rows.Insert(1, Risk(L.T("Só faz falta pra WSL2, máquinas virtuais e emuladores de Android. Em jogo não muda nada."), L.T("Vale a pena?")));
			else rows.Insert(1, Risk(L.T("Só alguns anti-cheats pedem (Valorant, FACEIT). Em desempenho não muda nada. Se a BIOS reclamar das chaves, use Restore Factory Keys."), L.T("Vale a pena?")));
			// The CSM warning is inserted last, so it lands above the topic's own warning.
			if (csm != null) rows.Insert(1, csm);
			return rows;
		}

		Row Risk(string text, string title = null) {
			title = title ?? L.T("Se der errado");
			int cut = text.IndexOfAny(new[]{':', '.', ';'});
			string head = cut > 0 ? text.Substring(0, cut) : text;
			return new Row {Title = title, Detail = head, Right = L.T("Leia antes"), RightColor = Theme.Danger, Opened = r => Host.ShowText(title, text)};
		}

		public void AskReboot() {
			// Returns without action if the firmware has not been read yet, or if the reboot is
			// not offered for this topic.
			if (fw == null || !Reboots) return;
			string[] first = Firmware.Where(fw, topic).FirstOrDefault();
			var facts = new List<KeyValuePair<string, string>>();
			// Only an entry with a target value names an option to look for; a plain-step entry
			// adds no fact.
			if (first != null && first[2].Length > 0) facts.Add(new KeyValuePair<string, string>(L.T("Lá dentro, procure"), first[1]));
			facts.Add(new KeyValuePair<string, string>(L.T("Pra salvar e sair"), "F10"));
			facts.Add(new KeyValuePair<string, string>(L.T("Pra sair sem mudar nada"), L.T("Esc e Discard Changes")));
			Host.AskConfirm(L.T("Reiniciar direto na BIOS?"), L.T("O PC reinicia agora e já abre a configuração da placa-mãe."), facts, L.T("Salve o que estiver aberto: os programas fecham."), L.T("Reiniciar agora"), () => {
				// The second argument is whether Host.ShotPath is set. A non-null return is shown
				// to the user as a message.
				string warning = Firmware.RebootToFirmware(fw, Host.ShotPath != null);
				if (warning != null) Host.Say(warning, null);
			}, true);
		}
	}
}
