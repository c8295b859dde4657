/*
 * Lists the game-related tweaks found on this PC and lets the user toggle or run each one, or fix
 * them all in one batch behind an optional Windows restore point. Reload reads every tweak's
 * state, the active power plan and the latest session on a background thread, then hands the
 * results to the UI thread through Ui, which stores them and calls Render. Render rebuilds every
 * row each time. It puts three fixed rows (automatic game session, connection test, session
 * history) ahead of the tweak rows, then updates the headline, footer and primary button. The
 * flags loaded, busy and netRunning are shared by these paths and decide what Render and the click
 * handlers may do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Folga {
internal sealed class GamesPage : Page {
	public override string Tab { get { return L.T("Jogos"); } }

	private readonly RowList list = new RowList();
	/// <summary>
	/// Replaced as a whole on each Reload. A State captured by an undo callback may be out of date,
	/// but Apply only uses its Tweak.
	/// </summary>
	private List<State> states = new List<State>();
	private string planName = "";
	/// <summary>
	/// Set once any GPU-scheduling tweak is written and never cleared, so the restart hint stays in
	/// the footer from then on.
	/// </summary>
	private bool gpuSchedulingChanged;
	/// <summary>
	/// True only while Optimize waits for a restore point. While it is set, Render leaves the
	/// footer and buttons alone and AskOptimize does nothing.
	/// </summary>
	private bool busy;
	/// <summary>
	/// Footer text left by the last batch outcome; null falls back to the default note.
	/// </summary>
	private string restoreNote;

	public GamesPage(MainForm host) : base(host) {
		Controls.Add(list);
		lead.Set(L.T("Cada ajuste dá pra desfazer aqui mesmo, é só clicar de novo."),
			Theme.Secondary, 15);
		primary.Click += delegate { AskOptimize(); };
		// Both handlers go through Ui, so SessionChanged runs on the UI thread.
		GameWatch.Started += delegate(string game, string what) { Ui(SessionChanged); };
		GameWatch.Ended += delegate(string game) { Ui(SessionChanged); };
	}
	private GameSession lastSession;

	private void SessionChanged() {
		// Skips the work while the page is hidden or before the first Reload has finished. The
		// same check is repeated in the callback because the page can be hidden while the log is
		// being read.
		if (!Visible || !loaded) return;
		new Thread(delegate() {
			// The first entry of the log is used as the latest session; on an empty log this is
			// null, and SessionRow handles that.
			GameSession last = SessionLog.All().FirstOrDefault();
			Ui(delegate() {
				if (!Visible || !loaded) return;
				lastSession = last;
				Render();
			});
		}) { IsBackground = true }.Start();
	}

	protected override void LayoutBody() {
		list.Bounds = ListArea(Theme.S(204));
	}

	public override void Open() {
		sentence.Set(new[] { new[] { Run.Gray(L.T("Vendo o que pesa")) },
			new[] { Run.Gray(L.T("nos seus jogos…")) } });
		footer.Set("", Theme.Tertiary, 15);
		Buttons(null, null);
		Cascade(list);
		Reload();
	}

	/// <summary>Detecta os tweaks de jogo e mostra só os que existem neste PC.</summary>
	private void Reload() {
		new Thread(delegate() {
			// A missing Read counts as off and a missing Present counts as present, so only tweaks
			// whose Present check returns false are dropped.
			var loaded = Tweaks.All().Select(delegate(Tweak t) {
				return new State { Tweak = t, On = t.Read != null && t.Read(),
					Present = t.Present == null || t.Present() };
			}).Where(delegate(State s) { return s.Present; }).ToList();
			// Ler o plano de energia leva segundos (powercfg): lê uma vez só,
			// já com os tweaks, em vez de rodar o comando dentro de cada linha.
			string plan = Tweaks.ActiveScheme().Value;
			GameSession last = SessionLog.All().FirstOrDefault();
			Ui(delegate() {
				states = loaded;
				planName = plan;
				lastSession = last;
				// this. is needed because the local list named loaded hides the field.
				this.loaded = true;
				Render();
			});
		}) { IsBackground = true }.Start();
	}

	private bool IsIssue(State s) { return Tweaks.IsIssue(s.Tweak, s.On); }

	private List<State> Fixable() {
		// Only issues the batch can handle: switches, or actions with a Run. Screen tweaks are
		// left out because RaiseHz needs a per-screen confirmation.
		return states.Where(IsIssue).Where(delegate(State s) {
			return s.Tweak.Screen == null && (s.Tweak.Kind == RowKind.Switch || s.Tweak.Run != null);
		}).ToList();
	}

	private string RightOf(State s) {
		if (s.Tweak.Screen != null) return "";          // o modo leva o próprio "1 coisa"
		if (IsIssue(s)) return L.T("Pesando");
		// A preference that differs from its recommendation gets a tip label. RightColor only
		// checks IsIssue, so tips stay in the tertiary color.
		if (s.Tweak.Preference && s.On != s.Tweak.Recommended) return L.T("Dica");
		return "";
	}

	private void Render() {
		bool laptop = Tweaks.Laptop;
		var rows = states.Select(delegate(State s) {
			return new Row {
				Kind = s.Tweak.Kind,
				Title = s.Tweak.Title,
				Detail = s.Tweak.Power
					? (laptop ? L.T("Num notebook, o Equilibrado já é o ideal")
					          : L.F("Agora: {0} · melhor ligado",
						planName.Length > 0 ? planName : L.T("desconhecido")))
					: s.Tweak.Note,
				On = s.On,
				ActionText = s.Tweak.ActionText,
				Right = RightOf(s),
				RightColor = IsIssue(s) ? Theme.Danger : Theme.Tertiary,
				Tag = s,
				Clicked = Clicked,
			};
		}).ToList();
		// Sessão automática no topo: é o recurso que faz os outros rodarem sozinhos.
		rows.Insert(0, new Row {
			Kind = RowKind.Switch,
			Title = L.T("Sessão de jogo automática"),
			Detail = GameWatch.Current != null
				? L.F("Jogando {0} agora · o resto volta quando o jogo fechar", GameWatch.Current)
				: L.T("Fecha Medal e Wallpaper Engine e liga o Alto desempenho enquanto você joga"),
			On = Config.GameSession,
			Clicked = delegate(Row r) {
				Config.GameSession = !Config.GameSession;
				Config.Save();
				GameWatch.Apply();
				Host.ApplyTray();
				// r.On is set directly because this toggle does not trigger a Reload.
				r.On = Config.GameSession;
				Host.Say(Config.GameSession
					? L.T("Sessão de jogo ligada. Funciona com o folga aberto ou na bandeja.")
					: L.T("Sessão de jogo desligada"));
			},
		});
		// The three fixed rows take indexes 0 to 2, so tweak rows start at index 3.
		rows.Insert(1, NetRow());
		rows.Insert(2, SessionRow());
		list.SetRows(rows);

		// The headline counts every issue, including screen tweaks left out of Fixable. With 3
		// issues, one of them a screen, the headline says 3 while the batch dialog lists 2.
		int issues = states.Count(IsIssue);
		if (issues == 0) sentence.Set(new[] { new[] { Run.Black(L.T("Tudo pronto")) },
			new[] { Run.Gray(L.T("pra jogar.")) } });
		else sentence.Set(new[] { new[] { Run.Gray(L.T("Seus jogos estão com")) },
			new[] { Run.Black(L.P(issues, "{0} coisa pesando", "{0} coisas pesando")) } });

		// While busy, the footer shows restore-point progress and the buttons stay hidden;
		// returning here keeps them that way.
		if (busy) return;
		// Priority order: the GPU restart note, then restoreNote, then the default text.
		footer.Set(gpuSchedulingChanged ? L.T("O agendamento de GPU vale depois de reiniciar o PC.")
			: restoreNote ?? L.T("Os ajustes valem pra todos os jogos."),
			Theme.Tertiary, 15);
		Buttons(Fixable().Count > 0 ? L.T("Otimizar tudo") : null, null);
		// The ShotVariant values open each dialog once, guarded by modesShown and netShot.
		if (Host.ShotVariant == "modes" && !modesShown) {
			modesShown = true;
			ShowModes();
		}
		if ((Host.ShotVariant == "net" || Host.ShotVariant == "netopen") && !netShot) {
			netShot = true;
			StartNet();
		}
	}

	// --- Conexão ----------------------------------------------------------

	private bool loaded;
	private NetCheck.Result net;
	private bool netRunning;
	private bool netShot;

	/// <summary>Onde foi parar um pico de frame: o roteador ou a internet.</summary>
	private Row NetRow() {
		// Three states: a test running, never tested, or the last result with a retest action.
		if (netRunning) return new Row { Kind = RowKind.Info,
			Title = L.T("Testando a conexão…"),
			Detail = L.F("{0} pings pro roteador e pra internet · uns 5 segundos", 20) };
		if (net == null) return new Row { Kind = RowKind.Action, Title = L.T("Testar conexão"),
			Detail = L.T("Ping, variação e perda de pacotes"), ActionText = L.T("Testar"),
			Clicked = delegate(Row r) { StartNet(); } };
		return new Row {
			Kind = RowKind.Action, Title = NetCheck.Verdict(net),
			Detail = NetCheck.Summary(net), Right = NetCheck.Link(net),
			RightColor = Theme.Tertiary, ActionText = L.T("Testar de novo"),
			Clicked = delegate(Row r) { StartNet(); },
			Opened = delegate(Row r) { ShowNet(); },
		};
	}

	private void StartNet() {
		// Stops a second test from starting while one runs; Render then shows the testing row.
		if (netRunning) return;
		netRunning = true;
		if (loaded) Render();
		new Thread(delegate() {
			NetCheck.Result r = null;
			// A failed test leaves r null, so the previous net result is kept and the user gets a
			// message.
			try { r = NetCheck.Run(); } catch { /* ping pode falhar, fica o último resultado */ }
			Ui(delegate() {
				netRunning = false;
				if (r != null) net = r;
				else Host.Say(L.T("Não deu pra testar a conexão agora"));
				if (loaded) Render();
				if (r != null && Host.ShotVariant == "netopen") ShowNet();
			});
		}) { IsBackground = true }.Start();
	}

	private void ShowNet() {
		if (net == null) return;
		var rows = new List<KeyValuePair<string, string>>();
		// The router entry is optional. A router that does not answer ping is shown as harmless
		// instead of showing its numbers.
		if (net.Router != null) rows.Add(new KeyValuePair<string, string>(
			L.F("{0} ({1})", net.Router.Name, net.Router.Address),
			net.Router.Answered ? NetCheck.Numbers(net.Router)
				: L.T("Não responde a ping (comum, não é problema)")));
		foreach (var t in net.Internet) rows.Add(new KeyValuePair<string, string>(
			L.F("{0} ({1})", t.Name, t.Address), NetCheck.Numbers(t)));
		string link = NetCheck.Link(net);
		// The connection type row is added only when Link returns non-empty text.
		if (link.Length > 0) rows.Add(new KeyValuePair<string, string>(
			L.T("Conectado por"), link));
		Host.AskConfirm(NetCheck.Verdict(net), NetCheck.Hint(net), rows, null,
			L.T("Ok"), delegate() { });
	}

	// --- Histórico de sessões --------------------------------------------

	private Row SessionRow() {
		Action<Row> show = delegate(Row r) { Host.Show(typeof(SessionsPage)); };
		// A session being measured right now takes precedence over the last finished one.
		string game = SessionLog.Measuring;
		if (game != null) return new Row { Kind = RowKind.Action,
			Title = L.T("Medindo esta sessão"),
			Detail = L.F("{0} · temperatura e consumo a cada 2 s", game),
			ActionText = L.T("Ver sessões"), Clicked = show, Opened = show };
		// With no session yet, the row is informational, and its text depends on whether automatic
		// sessions are on.
		if (lastSession == null) return new Row { Kind = RowKind.Info,
			Title = L.T("Última sessão"), Opened = show,
			Detail = Config.GameSession
				? L.T("Nenhuma ainda · o folga mede temperatura e consumo enquanto você joga")
				: L.T("Ligue a sessão de jogo automática pra medir cada jogo") };
		return new Row { Kind = RowKind.Action, Title = L.T("Última sessão"),
			Detail = SessionsPage.Line(lastSession),
			Right = SessionsPage.When(lastSession.Start), RightColor = Theme.Tertiary,
			ActionText = L.T("Ver sessões"), Clicked = show, Opened = show };
	}

	// --- Monitores e taxa de atualização ---------------------------------

	private bool modesShown;

	private void ShowModes() {
		var rows = Display.All().Select(delegate(Display.Output o) {
			// Supported rates are joined with slashes, e.g. 60 and 144 give "60/144".
			string rates = string.Join("/", o.Rates.Select(delegate(int r) { return r.ToString(); }).ToArray());
			return new KeyValuePair<string, string>(L.F("{0}×{1} · {2}", o.Width, o.Height, o.Name),
				L.F("{0} Hz agora · {1}", o.Hz, rates));
		}).ToList();
		Host.AskConfirm(L.T("Modos das telas"),
			L.T("Resolução e taxa de cada tela agora."), rows, null, L.T("Ok"), delegate() { });
	}

	private void Clicked(Row row) {
		State s = (State)row.Tag;
		if (s.Tweak.Kind == RowKind.Switch) {
			// Writes the flipped value and offers an undo that writes back the captured before
			// value, not whatever state Reload later finds.
			bool before = s.On;
			Apply(s, !before);
			Reload();
			Host.Notify(L.F(before ? "{0} desligado" : "{0} ligado", s.Tweak.Title), delegate() {
				Apply(s, before); Reload();
			});
			return;
		}
		// Screen tweaks need a confirmed refresh-rate change, not a plain Run.
		if (s.Tweak.Screen != null) { RaiseHz(s.Tweak.Screen); return; }
		s.Tweak.Run();
		// Re-detection is scheduled 700 ms later rather than right after Run.
		Host.Later(700, Reload);
		if (s.Tweak.CountsAsIssue)
			Host.Say(L.F("{0} fechado", s.Tweak.Short ?? s.Tweak.Title));
	}

	/// <summary>Sobe a taxa na hora e pede confirmação; sem resposta volta sozinha.</summary>
	private void RaiseHz(Display.Output o) {
		int before = o.Hz;
		// Always aims for the highest rate the output reports. If Windows rejects it, the user is
		// told and no confirmation is asked.
		int after = o.Max;
		if (!Display.SetHz(o.Device, after)) {
			Host.Say(L.F("O Windows não aceitou {0} Hz nessa tela", after));
			Reload();
			return;
		}
		// Only one of keep, dialog cancel or timer timeout may act; decided makes the later ones
		// return early.
		bool decided = false;
		Confirm ask = null;
		System.Windows.Forms.Timer wait = new System.Windows.Forms.Timer();
		wait.Interval = 15000;
		// Stops and disposes the timer, and closes the dialog only if it is still open. Clearing
		// ask stops it from being closed twice.
		Action close = delegate() {
			wait.Stop(); wait.Dispose();
			if (ask == null) return;
			Host.CloseConfirm(ask);
			ask = null;
		};
		// Restores the previous rate and sends a notice with no undo.
		Action revert = delegate() {
			if (decided) return;
			decided = true;
			close();
			Display.SetHz(o.Device, before);
			Host.Notify(L.F("Monitor voltou pra {0} Hz", before), null);
			Reload();
		};
		ask = Host.AskConfirm(L.T("A imagem está ok?"),
			L.F("Se você não confirmar, a tela volta pra {0} Hz em 15 segundos.", before),
			new List<KeyValuePair<string, string>>(), null,
			L.F("Manter {0} Hz", after),
			delegate() {
				if (decided) return;
				decided = true;
				// Cleared before close so close does not try to close the dialog the user just
				// answered.
				ask = null;
				close();
				// Keeping the rate still offers an undo back to the previous rate.
				Host.Notify(L.F("Monitor ajustado de {0} pra {1} Hz", before, after),
					delegate() { Display.SetHz(o.Device, before); Reload(); });
				Reload();
			}, delegate() { ask = null; revert(); });
		// A null ask means the dialog could not be shown, so the higher rate is reverted at once
		// instead of being left unconfirmed.
		if (ask == null) { revert(); return; }   // não pôde pedir: volta
		// The 15000 ms interval matches the 15 seconds promised in the dialog text; each path that
		// decides also stops the timer.
		wait.Tick += delegate { revert(); };
		wait.Start();
	}

	private void Apply(State s, bool on) {
		// Write errors are ignored; the following Reload shows the real state.
		try { s.Tweak.Write(on); } catch { /* item pode não existir neste PC */ }
		// The restart flag is set even when the write threw.
		if (s.Tweak.GpuScheduling) gpuSchedulingChanged = true;
	}

	/// <summary>Enquanto o ponto de restauração é criado nada pode mexer nos ajustes.</summary>
	public override bool Working { get { return busy || base.Working; } }
	public void AskOptimize() {
		var todo = Fixable();
		// The busy check blocks a second batch while a restore point is being made.
		if (todo.Count == 0 || busy) return;
		var rows = todo.Select(delegate(State s) {
			// Switches are labeled with their title and turn on or off per Recommended; actions
			// use the short name and are labeled as closed.
			return new KeyValuePair<string, string>(s.Tweak.Kind == RowKind.Switch ? s.Tweak.Title
				: (s.Tweak.Short ?? s.Tweak.Title),
				s.Tweak.Kind == RowKind.Switch ? (s.Tweak.Recommended ? L.T("Ligar") : L.T("Desligar")) : L.T("Fechar"));
		}).ToList();
		Host.AskConfirm(L.P(todo.Count, "Otimizar {0} coisa?", "Otimizar {0} coisas?"),
			Restore.Wanted ? L.T("Antes, o folga cria um ponto de restauração do Windows. Cada uma dá pra desfazer aqui depois.")
				: L.T("Cada uma dá pra desfazer aqui depois."),
			rows, null, L.T("Otimizar"), delegate() { Optimize(todo); }, true);
	}

	private void Optimize(List<State> todo) {
		// busy is set only when a restore point is wanted, but the callback clears it in every
		// case.
		if (Restore.Wanted) {
			busy = true;
			footer.Set(L.T("Criando um ponto de restauração antes… pode levar um minuto."), Theme.Tertiary, 15);
			Buttons(null, null);
		}
		Restore.Then(Host, L.T("Otimizar tudo (Jogos)"), delegate(Restore.Result done) {
			busy = false;
			// On a timeout the user decides again. A null result counts as no restore point and
			// goes ahead without a note.
			if (done != null && done.TimedOut) {
				// Pedir confirmação agora evita o ponto de restauração que fica
				// pronto depois e vem de brinde encobrindo as mudanças.
				Host.AskConfirm(L.T("O ponto de restauração não ficou pronto. Otimizar mesmo assim?"),
					L.T("Se o Windows terminar o ponto depois, ele já vai ter as mudanças e não serve pra desfazer. Cada uma dá pra desfazer aqui."),
					new List<KeyValuePair<string, string>>(), null, L.T("Otimizar"),
					delegate() {
						History.Add(L.T("O ponto de restauração não ficou pronto: otimizei sem ele"));
						restoreNote = L.T("Otimizado sem ponto de restauração: ele não ficou pronto a tempo");
						OptimizeNow(todo);
					},
					delegate() {
						History.Add(L.T("O ponto de restauração não ficou pronto: nada foi mudado"));
						restoreNote = L.T("Nada foi mudado: o ponto de restauração não ficou pronto");
						Render();
					});
				return;
			}
			// done.Text becomes the footer note on the next Render.
			if (done != null) restoreNote = done.Text;
			OptimizeNow(todo);
		}, true);
	}

	private void OptimizeNow(List<State> todo) {
		// Records each switch's state before the batch so undo can restore it. Actions run by Run
		// have no undo.
		var switched = todo.Where(delegate(State s) { return s.Tweak.Kind == RowKind.Switch; })
			.Select(delegate(State s) { return new KeyValuePair<State, bool>(s, s.On); }).ToList();
		foreach (State s in todo) {
			if (s.Tweak.Kind == RowKind.Switch) Apply(s, s.Tweak.Recommended);
			else s.Tweak.Run();
		}
		Host.Later(700, Reload);
		// Undo is offered only when the batch changed at least one switch; a batch of actions
		// alone gets a plain notice.
		Host.Notify(L.P(todo.Count, "{0} ajuste aplicado nos jogos", "{0} ajustes aplicados nos jogos"), switched.Count == 0 ? (Action)null : delegate() {
			foreach (var pair in switched) Apply(pair.Key, pair.Value);
			Reload();
		});
	}

	/// <summary>
	/// Pairs a tweak with the on state and presence read during detection; these values do not
	/// change until the next Reload replaces them.
	/// </summary>
	private sealed class State {
		public Tweak Tweak;
		public bool On;
		public bool Present;
	}

}
}
