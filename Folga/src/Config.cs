/*
 * Holds the app's settings as static fields with defaults, loads them from config.json in
 * Json.Dir, and writes them back as hand-built JSON through Json.Write. Load also migrates the
 * older key=value config.txt: it converts the file into JSON and deletes it. Values with an
 * unknown shape or out of range are skipped, so the field keeps its default or its previous value.
 * Every exception in Load or Save is swallowed, so a failed read leaves the defaults in place and
 * a failed write leaves the old file on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace Folga
{
	internal static class Config
	{
		/// <summary>
		/// Every path is recomputed from Json.Dir on each access, and Folder exposes that same
		/// directory to callers.
		/// </summary>
		static string Dir { get { return Json.Dir; } }
		static string Store { get { return Path.Combine(Dir, "config.json"); } }
		static string Legacy { get { return Path.Combine(Dir, "config.txt"); } }

		public static string Folder { get { return Dir; } }

		public static string ThemeMode = "system";
		public static bool Animations = true;
		public static bool AutoUpdate = true;
		public static bool Anonymous = true;
		public static bool Diagnostics = true;
		public static bool GameSession;
		public static bool Tray = true;
		public static bool StartWithWindows;
		public static bool Alerts = true;
		/// <summary>
		/// Save writes restoreBefore only when it has a value, so an unanswered question is still
		/// null after a reload.
		/// </summary>
		public static bool? RestoreBefore; // null = não perguntado
		public static bool CpuGameProfile; // mexer na CPU quando abrir/fechar um jogo
		public static string Language = "system"; // "system" ou um código de L.Codes
		// Ranking; "sent" guarda o último envio, pra não mandar duas vezes.
		public static bool? RankingShare;
		public static string RankingNick = "";
		public static string RankingCode = "";
		public static string RankingSent = "";

		/// <summary>
		/// Load only appends to this list, skipping duplicates, and each entry is a code that
		/// RankingApi.CleanCode has accepted.
		/// </summary>
		public static readonly List<string> RankingFriends = new List<string>();

		public static void Load()
		{
			try
			{
				// Um processo antigo pode ter gravado o config.txt depois do
				// config.json desta execução; sem isto, ele ganhava para sempre.
				if (File.Exists(Store) && File.Exists(Legacy)
					&& File.GetLastWriteTimeUtc(Legacy) <= File.GetLastWriteTimeUtc(Store))
					File.Delete(Legacy);

				// Both files exist here only when config.txt is newer than config.json; in that
				// case the legacy branch runs and its values overwrite the JSON.
				if (File.Exists(Store) && !File.Exists(Legacy))
				{
					// Deserialize runs before any field is assigned, so malformed JSON throws into
					// the catch and no setting changes.
					Dictionary<string, object> data =
						new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(Store));
					object v;
					// Only the three known theme names are accepted; any other string or type
					// leaves ThemeMode unchanged.
					if (data.TryGetValue("theme", out v) && ((v as string) == "system" || (v as string) == "light" || (v as string) == "dark"))
						ThemeMode = (string)v;
					// JavaScriptSerializer returns JSON true/false as bool, so a quoted "true"
					// fails the type test and is ignored.
					if (data.TryGetValue("animations", out v) && v is bool) Animations = (bool)v;
					if (data.TryGetValue("autoUpdate", out v) && v is bool) AutoUpdate = (bool)v;
					if (data.TryGetValue("anonymousAnswers", out v) && v is bool) Anonymous = (bool)v;
					if (data.TryGetValue("diagnostics", out v) && v is bool) Diagnostics = (bool)v;
					if (data.TryGetValue("gameSession", out v) && v is bool) GameSession = (bool)v;
					if (data.TryGetValue("tray", out v) && v is bool) Tray = (bool)v;
					if (data.TryGetValue("startWithWindows", out v) && v is bool) StartWithWindows = (bool)v;
					if (data.TryGetValue("alerts", out v) && v is bool) Alerts = (bool)v;
					if (data.TryGetValue("restoreBefore", out v) && v is bool) RestoreBefore = (bool)v;
					if (data.TryGetValue("cpuGameProfile", out v) && v is bool) CpuGameProfile = (bool)v;
					if (data.TryGetValue("language", out v))
					{
						string s = v as string;
						// Accepted values are "system" and codes listed in L.Codes; anything else
						// keeps the current Language.
						if (s == "system" || (s != null && Array.IndexOf(L.Codes, s) >= 0)) Language = s;
					}
					if (data.TryGetValue("rankingShare", out v) && v is bool) RankingShare = (bool)v;
					if (data.TryGetValue("rankingNick", out v) && v is string) RankingNick = (string)v;
					if (data.TryGetValue("rankingCode", out v) && v is string) RankingCode = (string)v;
					if (data.TryGetValue("rankingSent", out v) && v is string) RankingSent = (string)v;
					// A string is also IEnumerable, so it is excluded here; otherwise a bare
					// string would be walked character by character.
					if (data.TryGetValue("rankingFriends", out v) && v is IEnumerable && !(v is string))
						foreach (object f in (IEnumerable)v)
						{
							// A non-string element reaches CleanCode as null through the "as"
							// cast; every null result is dropped.
							string c = RankingApi.CleanCode(f as string);
							if (c != null && !RankingFriends.Contains(c)) RankingFriends.Add(c);
						}
				}
				else if (File.Exists(Legacy))
				{
					// Migra o formato antigo.
					foreach (string line in File.ReadAllLines(Legacy))
					{
						// A value that contains '=' splits into more than two parts, and that line
						// is skipped.
						string[] kv = line.Split('=');
						if (kv.Length != 2) continue;
						if (kv[0] == "theme" && (kv[1] == "system" || kv[1] == "light" || kv[1] == "dark")) ThemeMode = kv[1];
						else if (kv[0] == "animations") Animations = kv[1] != "0";
						else if (kv[0] == "autoupdate") AutoUpdate = kv[1] != "0";
					}
					// Save runs before Delete, so the next Load finds only config.json and takes
					// the JSON branch.
					Save();
					File.Delete(Legacy);
				}
			}
			catch { }
		}

		public static void Save()
		{
			try
			{
				// Every entry ends with a comma except "language", which is always written last;
				// optional entries (nullable flags, empty strings, an empty friends list) are left
				// out entirely, so any new entry must go before "language".
				string json =
					"{\n" +
					"  \"theme\": \"" + ThemeMode + "\",\n" +
					"  \"animations\": " + (Animations ? "true" : "false") + ",\n" +
					"  \"autoUpdate\": " + (AutoUpdate ? "true" : "false") + ",\n" +
					"  \"anonymousAnswers\": " + (Anonymous ? "true" : "false") + ",\n" +
					"  \"diagnostics\": " + (Diagnostics ? "true" : "false") + ",\n" +
					"  \"gameSession\": " + (GameSession ? "true" : "false") + ",\n" +
					"  \"tray\": " + (Tray ? "true" : "false") + ",\n" +
					"  \"startWithWindows\": " + (StartWithWindows ? "true" : "false") + ",\n" +
					"  \"alerts\": " + (Alerts ? "true" : "false") + ",\n" +
					(RestoreBefore.HasValue ? "  \"restoreBefore\": " + (RestoreBefore.Value ? "true" : "false") + ",\n" : "") +
					"  \"cpuGameProfile\": " + (CpuGameProfile ? "true" : "false") + ",\n" +
					(RankingShare.HasValue ? "  \"rankingShare\": " + (RankingShare.Value ? "true" : "false") + ",\n" : "") +
					(RankingNick.Length > 0 ? "  \"rankingNick\": " + Json.Q(RankingNick) + ",\n" : "") +
					(RankingCode.Length > 0 ? "  \"rankingCode\": " + Json.Q(RankingCode) + ",\n" : "") +
					(RankingSent.Length > 0 ? "  \"rankingSent\": " + Json.Q(RankingSent) + ",\n" : "") +
					(RankingFriends.Count > 0 ? "  \"rankingFriends\": [" + string.Join(", ",
						RankingFriends.ConvertAll(delegate (string f) { return Json.Q(f); }).ToArray()) + "],\n" : "") +
					"  \"language\": " + Json.Q(Language) + "\n" +
					"}\n";
				Json.Write(Store, json);
			}
			catch { }
		}

		/// <summary>
		/// "dark" gives true and "light" gives false; only "system" asks Theme.SystemDark.
		/// </summary>
		public static bool WantsDark { get { return ThemeMode == "dark" || (ThemeMode == "system" && Theme.SystemDark()); } }
	}
}
