/*
 * Shows the recorded game sessions, the tuning-change events and the before/after comparisons per
 * game. Open puts a "reading" sentence on screen, empties the list and starts a background thread
 * that reads SessionLog. The results come back through Ui, which runs Render on the UI thread.
 * Render lists the comparison rows first, then a newest-first timeline of sessions and events. It
 * also writes the headline, lead and footer from the first comparison. Opening a row shows a
 * detail dialog through Host.AskConfirm, and the static formatters are public so other pages can
 * reuse them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Folga
{
	internal sealed class SessionsPage : Page
	{
		public override string Tab { get { return L.T("Suas sessões"); } }
		public override bool InTabs { get { return false; } }

		readonly RowList list = new RowList();

		// Lidas do disco em segundo plano. Um ficheiro pode ter milhares de
		// linhas, e lê-lo no ecrã congelava a janela.
		List<GameSession> sessions = new List<GameSession>();
		/// <summary>
		/// Each event pairs a time with a profile name; a null name is rendered as a return to
		/// factory defaults.
		/// </summary>
		List<KeyValuePair<DateTime, string>> events = new List<KeyValuePair<DateTime, string>>();

		public SessionsPage(MainForm host) : base(host)
		{
			Controls.Add(list);
			// The secondary button is the "Voltar" button set in Open, and it goes back to
			// GamesPage.
			secondary.Click += delegate { Back(); };
		}

		public override bool Back() { Host.Show(typeof(GamesPage)); return true; }

		protected override void LayoutBody()
		{
			list.Bounds = ListArea(Theme.S(204));
		}

		public override void Open()
		{
			sentence.Set(
				new[] { Run.Gray(L.T("Lendo as")) },
				new[] { Run.Gray(L.T("suas sessões…")) });
			lead.Set("", Theme.Secondary, 15);
			footer.Set("", Theme.Tertiary, 15);
			Buttons(null, L.T("Voltar"));

			// Clearing the rows first keeps the previous rows off screen while the thread reads.
			list.SetRows(new List<Row>());
			Cascade(list);

			// A background thread does not keep the process alive on exit. If Open is called again
			// before a read finishes, each thread calls Render in turn and the last one to finish
			// wins.
			new Thread(delegate ()
			{
				List<GameSession> s = SessionLog.All();
				List<KeyValuePair<DateTime, string>> e = SessionLog.Events();
				// Both fields are replaced and Render runs inside the Ui callback, so the worker
				// thread never touches page state.
				Ui(delegate { sessions = s; events = e; Render(); });
			}) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
		}

		void Render()
		{
			// Distinct keeps first-appearance order, so the comparisons follow the order in which
			// each game first shows up in sessions. Games for which CompareFor returns null get no
			// comparison row.
			List<string> games = sessions.Select(s => s.Game).Distinct().ToList();
			List<SessionLog.Compare> compares = games.Select(g => SessionLog.CompareFor(g, sessions))
				.Where(c => c != null).ToList();

			List<Row> rows = new List<Row>();
			foreach (SessionLog.Compare c in compares)
				rows.Add(new Row
				{
					Kind = RowKind.Info,
					Title = L.F("{0} · {1} x {2}", c.Game, Label(c.After), Label(c.Before)),
					Detail = Changes(c),
					Right = Headline(c),
					RightColor = Tone(c),
					Opened = r => ShowCompare(c),
					Tag = c
				});

			// Sessões e trocas de ajuste, do mais recente pro mais antigo.
			List<KeyValuePair<DateTime, object>> timeline = sessions.Select(s => new KeyValuePair<DateTime, object>(s.Start, s))
				.Concat(events.Select(e => new KeyValuePair<DateTime, object>(e.Key, e))).OrderByDescending(p => p.Key).ToList();
			// Each timeline value is either a GameSession or a boxed event pair; the "as" test
			// tells them apart, and the else branch unboxes the pair.
			foreach (KeyValuePair<DateTime, object> item in timeline)
			{
				GameSession s = item.Value as GameSession;
				if (s != null)
				{
					GameSession st = s;
					List<string> bits = new List<string> { When(s.Start), Duration(s.Seconds), Label(s.Profile) };
					if (s.Mixed) bits.Add(L.T("ajuste trocado no meio"));
					if (s.Partial) bits.Add(L.T("incompleta"));
					rows.Add(new Row
					{
						Kind = RowKind.Info,
						Title = s.Game,
						Detail = string.Join(" · ", bits.ToArray()),
						Right = Short(s),
						RightColor = Theme.Secondary,
						Opened = r => ShowSession(st)
					});
				}
				else
				{
					KeyValuePair<DateTime, string> e = (KeyValuePair<DateTime, string>)item.Value;
					rows.Add(new Row
					{
						Kind = RowKind.Info,
						Title = e.Value != null ? L.F("Ajuste aplicado: {0}", e.Value)
							: L.T("Voltou ao padrão de fábrica"),
						Detail = When(e.Key),
						Right = L.T("marco"),
						RightColor = Theme.Tertiary
					});
				}
			}
			list.SetRows(rows);

			// A conclusão sobre o que mudou. Com mais de um contraste, o da medição
			// mais recente responde o "existe algo pra ver?".
			if (compares.Count > 0)
			{
				// Example: a hotspot delta of −3.4 passes the 1 °C threshold and reads "−3 °C no
				// hotspot."; −0.6 reads "mesma temperatura".
				SessionLog.Compare c = compares[0];
				double hp = HeatDelta(c);
				string onward = c.After != null ? L.F("Com {0},", Label(c.After)) : L.T("No padrão de fábrica,");
				if (!double.IsNaN(hp) && Math.Abs(hp) >= 1)
					sentence.Set(
						new[] { Run.Gray(onward) },
						new[] { Run.Black(Signed(hp) + " °C"), Run.Gray(HasHotspot(c) ? L.T(" no hotspot.") : L.T(" na GPU.")) });
				else
					sentence.Set(
						new[] { Run.Gray(onward) },
						new[] { Run.Black(L.T("mesma temperatura")), Run.Gray(".") });
			}
			else if (sessions.Count > 0)
				sentence.Set(
					new[] { Run.Gray(L.T("Você jogou")) },
					new[] { Run.Black(L.P(sessions.Count, "{0} sessão", "{0} sessões")), Run.Gray(L.T(" medidas.")) });
			else
				sentence.Set(
					new[] { Run.Gray(L.T("Nenhuma sessão")) },
					new[] { Run.Black(L.T("medida ainda.")) });

			// The lead falls back in steps: the first comparison's summary, then a hint to apply a
			// tuning, then a hint that depends on whether automatic game sessions are on.
			lead.Set(compares.Count > 0 ? L.F("{0} · {1} · {2} contra {3}", compares[0].Game,
					Summary(compares[0]), L.P(compares[0].AfterCount, "{0} sessão", "{0} sessões"),
					L.F("{0} antes", compares[0].BeforeCount))
				: sessions.Count > 0 ? L.T("Aplique um ajuste e jogue o mesmo jogo de novo pra ver o antes e depois.")
				: (Config.GameSession
					? L.T("É só jogar: o folga mede sozinho enquanto o jogo está aberto.")
					: L.T("Ligue a sessão de jogo automática na aba Jogos pra começar a medir.")),
				Theme.Secondary, 15);
			footer.Set(L.T("Mede a cada 2 s com o jogo aberto. Compare o mesmo jogo pra conta ser justa."), Theme.Tertiary, 15);
		}

		static string Label(string profile)
		{
			if (profile == null) return L.T("sem ajuste");
			// A profile can combine parts joined by " + ". Parts prefixed "gpu:" or "cpu:" get
			// their titles from GpuControl or CpuPower, and the raw part is kept when no title
			// comes back.
			return string.Join(" + ", profile.Split(new[] { " + " }, StringSplitOptions.None)
				.Select(p => p.StartsWith("gpu:") ? (GpuControl.ProfileTitle(p.Substring(4)) ?? p)
					: p.StartsWith("cpu:") ? (CpuPower.ProfileTitle(p.Substring(4)) ?? p) : p).ToArray());
		}

		static bool HasHotspot(SessionLog.Compare c) { return !double.IsNaN(c.Delta("hotspot")); }
		/// <summary>
		/// Hotspot is preferred; the GPU temperature is the fallback, and the result is NaN when
		/// neither side has either metric.
		/// </summary>
		static double HeatDelta(SessionLog.Compare c)
		{
			double h = c.Delta("hotspot");
			return !double.IsNaN(h) ? h : c.Delta("temp");
		}

		/// <summary>
		/// Math.Round uses banker's rounding, so 2.5 becomes 2; zero gets no sign, and negatives
		/// use the Unicode minus.
		/// </summary>
		static string Signed(double v) { long n = (long)Math.Round(v); return (n > 0 ? "+" : n < 0 ? "−" : "") + Math.Abs(n).ToString("N0", L.Culture); }
		/// <summary>
		/// Small changes read as "the same": heat under 1 °C, power under 2 W, and clock under
		/// max(15 MHz, 1.5% of the before average). Example: a before clock of 1900 MHz gives a
		/// 28.5 MHz threshold. RPM changes under 100 are left out.
		/// </summary>
		public static string Summary(SessionLog.Compare c)
		{
			List<string> parts = new List<string>();
			double h = HeatDelta(c);
			if (!double.IsNaN(h)) parts.Add(Math.Abs(h) < 1 ? L.T("mesma temperatura") : HasHotspot(c) ? L.F("{0} °C no hotspot", Signed(h)) : L.F("{0} °C na GPU", Signed(h)));
			double p = c.Delta("power");
			if (!double.IsNaN(p)) parts.Add(Math.Abs(p) < 2 ? L.T("mesmo consumo") : L.F("{0} W", Signed(p)));
			double q = c.Delta("clock");
			if (!double.IsNaN(q)) { double a = c.BeforeAvg.Get("clock").Avg; parts.Add(Math.Abs(q) < Math.Max(15, a * 0.015) ? L.T("mesmo clock") : L.F("{0} MHz de clock", Signed(q))); }
			double r = c.Delta("rpm");
			if (!double.IsNaN(r) && Math.Abs(r) >= 100) parts.Add(L.F("{0} RPM na ventoinha", Signed(r)));
			return string.Join(", ", parts.ToArray());
		}
		/// <summary>
		/// Unlike Summary, this applies no thresholds; it is empty when both heat and power are
		/// NaN.
		/// </summary>
		static string Headline(SessionLog.Compare c)
		{
			double h = HeatDelta(c), p = c.Delta("power");
			List<string> parts = new List<string>();
			if (!double.IsNaN(h)) parts.Add(Signed(h) + " °C");
			if (!double.IsNaN(p)) parts.Add(Signed(p) + " W");
			return string.Join(" · ", parts.ToArray());
		}
		/// <summary>
		/// Cooler (negative delta) uses the brand color, hotter uses danger, and under 1 °C or
		/// unknown stays neutral.
		/// </summary>
		static Color Tone(SessionLog.Compare c)
		{
			double h = HeatDelta(c);
			if (double.IsNaN(h) || Math.Abs(h) < 1) return Theme.Secondary;
			return h < 0 ? Theme.Brand : Theme.Danger;
		}

		/// <summary>
		/// The result is null unless both sides measured the metric; values read before → after.
		/// </summary>
		static string Arrow(SessionLog.Compare c, string key, string unit, string name)
		{
			SessionStat after = c.AfterAvg.Get(key), before = c.BeforeAvg.Get(key);
			if (!after.Has || !before.Has) return null;
			return name + " " + before.Avg.ToString("N0", L.Culture) + " → " + after.Avg.ToString("N0", L.Culture) + " " + unit;
		}
		static string Changes(SessionLog.Compare c)
		{
			// The GPU temperature arrow appears only when there is no hotspot delta, so the row
			// shows a single temperature.
			string[] all = { Arrow(c, "hotspot", "°C", L.T("Hotspot")), HasHotspot(c) ? null : Arrow(c, "temp", "°C", L.T("GPU")),
				Arrow(c, "power", "W", L.T("Consumo")), Arrow(c, "clock", "MHz", L.T("Clock")), Arrow(c, "rpm", "RPM", L.T("Ventoinha")) };
			return string.Join(" · ", all.Where(p => p != null).ToArray());
		}
		static string Short(GameSession s)
		{
			// Hotspot is preferred over the GPU temperature, matching HeatDelta.
			SessionStat t = s.Get("hotspot").Has ? s.Get("hotspot") : s.Get("temp");
			List<string> bits = new List<string>();
			if (t.Has) bits.Add(t.Avg.ToString("N0", L.Culture) + " °C");
			if (s.Get("power").Has) bits.Add(s.Get("power").Avg.ToString("N0", L.Culture) + " W");
			return string.Join(" · ", bits.ToArray());
		}
		public static string Duration(int seconds)
		{
			// Example: 3725 s rounds to 62 min, giving "1 h 2 min"; 7200 s gives "2 h"; 20 s
			// rounds to 0 and is raised to 1 min.
			int m = Math.Max(1, (int)Math.Round(seconds / 60.0));
			if (m < 60) return L.F("{0} min", m);
			return m % 60 == 0 ? L.F("{0} h", m / 60) : L.F("{0} h {1} min", m / 60, m % 60);
		}
		public static string When(DateTime t)
		{
			// "Today" and "yesterday" are checked against the local date; older dates drop the
			// year and order the day and month by L.En.
			if (t.Date == DateTime.Today) return L.F("hoje {0}", t.ToString("HH:mm"));
			if (t.Date == DateTime.Today.AddDays(-1)) return L.F("ontem {0}", t.ToString("HH:mm"));
			return t.ToString(L.En ? "MM/dd HH:mm" : "dd/MM HH:mm", L.Culture);
		}
		// Uma linha só.
		public static string Line(GameSession s)
		{
			// The stats part is appended only when Short found a temperature or a power value.
			string stats = Short(s);
			return s.Game + " · " + Duration(s.Seconds) + (stats.Length > 0 ? " · " + stats : "");
		}

		// "média 68 °C · pico 88" se a métrica existe; null, se não.
		static string AvgMax(SessionStat st, string unit)
		{
			if (!st.Has) return null;
			return L.F("média {0} · pico {1}", st.Avg.ToString("N0", L.Culture) + " " + unit,
				st.Max.ToString("N0", L.Culture) + " " + unit);
		}

		static void AddStat(List<KeyValuePair<string, string>> rows, string name, SessionStat st, string unit)
		{
			// Metrics the session did not record are skipped, not shown as empty.
			string v = AvgMax(st, unit);
			if (v != null) rows.Add(new KeyValuePair<string, string>(name, v));
		}

		// A sessão inteira, métrica por métrica.
		void ShowSession(GameSession s)
		{
			// Duration and profile rows are always present; the metric rows follow in a fixed
			// order, and only the ones recorded appear.
			List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>(L.T("Duração"), Duration(s.Seconds)),
				new KeyValuePair<string, string>(L.T("Ajuste ativo"), Label(s.Profile) + (s.Mixed ? " · " + L.T("trocado no meio") : ""))
			};
			AddStat(rows, L.T("Temperatura da GPU"), s.Get("temp"), "°C");
			AddStat(rows, L.T("Hotspot"), s.Get("hotspot"), "°C");
			AddStat(rows, L.T("Consumo da placa"), s.Get("power"), "W");
			AddStat(rows, L.T("Clock da GPU"), s.Get("clock"), "MHz");
			AddStat(rows, L.T("Ventoinha"), s.Get("rpm"), "RPM");
			AddStat(rows, L.T("Uso da GPU"), s.Get("gpuLoad"), "%");
			AddStat(rows, L.T("Uso da CPU"), s.Get("cpu"), "%");
			AddStat(rows, L.T("RAM em uso"), s.Get("ram"), "%");
			Host.AskConfirm(s.Game, L.F("{0} · {1}", When(s.Start), L.P(s.Samples, "{0} leitura, a cada 2 s", "{0} leituras, a cada 2 s")),
				rows, s.Partial ? L.T("Incompleta: o folga fechou antes do jogo") : null, L.T("Fechar"), delegate { }, false);
		}

		void ShowCompare(SessionLog.Compare c)
		{
			List<KeyValuePair<string, string>> rows = new List<KeyValuePair<string, string>>();
			// The delta is taken from the unrounded averages, so it can differ from the shown
			// values. Example: 67.6 → 66.4 displays "68 → 66" but the delta is −1.2, shown as
			// (−1).
			Action<string, string, string> add = delegate (string key, string unit, string name)
			{
				SessionStat after = c.AfterAvg.Get(key), before = c.BeforeAvg.Get(key);
				if (!after.Has || !before.Has) return;
				rows.Add(new KeyValuePair<string, string>(name,
					before.Avg.ToString("N0", L.Culture) + " → " + after.Avg.ToString("N0", L.Culture) + " " + unit
					+ " (" + Signed(after.Avg - before.Avg) + ")"));
			};
			add("temp", "°C", L.T("Temperatura da GPU"));
			add("hotspot", "°C", L.T("Hotspot"));
			add("power", "W", L.T("Consumo da placa"));
			add("clock", "MHz", L.T("Clock da GPU"));
			add("rpm", "RPM", L.T("Ventoinha"));
			add("cpu", "%", L.T("Uso da CPU"));
			// Each side shows its session count and the duration from that side's time-weighted
			// average.
			rows.Add(new KeyValuePair<string, string>(L.F("Antes · {0}", Label(c.Before)),
				L.P(c.BeforeCount, "{0} sessão", "{0} sessões") + " · " + Duration(c.BeforeAvg.Seconds)));
			rows.Add(new KeyValuePair<string, string>(L.F("Depois · {0}", Label(c.After)),
				L.P(c.AfterCount, "{0} sessão", "{0} sessões") + " · " + Duration(c.AfterAvg.Seconds)));
			Host.AskConfirm(L.F("{0}: antes e depois", c.Game),
				L.T("Médias de cada lado, ponderadas pelo tempo. Cena, mapa e calor do dia também mexem nos números."),
				rows, null, L.T("Fechar"), delegate { }, false);
		}
	}
}
