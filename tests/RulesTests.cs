/*
 * Checks game rules end to end against the real game classes. Each test resets static singletons
 * and caches by reflection, points the game's data folder at a fresh temporary directory, and
 * drives time through Engine.Frame and Engine.Run. The nested Equation and Frac classes parse and
 * evaluate question labels exactly, and the result is compared with what the question claims.
 * Server-backed tests start a GameServer and route every host to it through the UNITY_HOST_MAP
 * variable; one test puts a tampering proxy between the game and that server. Requests answer
 * through callbacks, so helpers record each answer in a Reply and run frames until it arrives,
 * failing after a fixed number of frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ElbeTix;
using GameSecurity;
using SimpleJSON;
using StubServer;
using UnityEngine;
using Xunit;
using Big = System.Numerics.BigInteger;

/// <summary>
/// All tests here share static state, such as singletons, PlayerPrefs, the host map variable and
/// the purchase switch, so this collection runs them one at a time. Otherwise one test's reset
/// could wipe another test's data mid-run.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>
/// The rules the screens rest on, in this process: every test starts from a fresh data folder, fresh game
/// singletons and no live objects; server-backed ones run their own server stand-in.
/// </summary>
[Collection("engine")]
public class RulesTests : IDisposable {
	/// <summary>
	/// Reflection flags wide enough to reach the private static and instance fields and methods
	/// that the tests set or call.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
	readonly string dir;
	/// <summary>
	/// Set only by StartServer. It is null when a test never starts a server, or after a test stops
	/// its server itself, and in both cases Dispose skips it.
	/// </summary>
	GameServer server;

	public RulesTests() {
		// The invariant culture keeps the decimal point as '.' wherever numbers are formatted or
		// parsed, such as the 2.5 penalty in the level checks and the snapshot strings.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		// A new folder for every test, so no save from an earlier test or run can be loaded.
		dir = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = dir;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Until a test starts a server, every host is mapped to a loopback address, so no request
		// leaves the machine; StartServer and Proxy replace this mapping.
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=http://127.0.0.1:9/");
		// These statics are private, so reflection clears them; with the lines below, this test
		// sees none of an earlier test's state.
		SetStatic(typeof(PlayerData), "_instance", null);
		SetStatic(typeof(SystemSettings.SettingData), "_instance", null);
		PlayerData.cloudLoading = false;
		LevelDataController.instance = null;
		SetStatic(typeof(PlayerProfile), "_accessToken", null);
		SetStatic(typeof(PlayerProfile), "ExtraLvlCache", new ExtraLevel[0]);
		SetStatic(typeof(PlayerProfile), "mailCache", new Mail[0]);
		SetStatic(typeof(PlayerProfile), "leaderboardCache", null);
		SetStatic(typeof(PlayerProfile), "leaderboardCacheIndex", null);
		PlayerProfile.setGame("mathquiz");
		LevelDataController.RefreshExtraLevel();	// as the start does before anything saves
		// Objects left by an earlier test are destroyed and one frame is run, so the destroys take
		// effect before this test adds its own objects.
		foreach (GameObject g in Engine.Roots())
			UnityEngine.Object.Destroy(g);
		Engine.Frame();
	}

	public void Dispose() {
		// PayPurchases is static and the purchase test turns it on; turning it off here keeps
		// later tests on unpaid purchases.
		AndroidInAppPurchaseManager.PayPurchases = false;
		if (server != null)
			server.Stop();
		// The "-rival" folder is the second player's data folder in the leaderboard test. Deletion
		// errors are ignored, for example when a folder was never created.
		foreach (string d in new[] { dir, dir + "-rival" })
			try { Directory.Delete(d, true); } catch { }
	}

	// ---- 1. every questionType: the label, evaluated with the a and b on screen, agrees with correctEquation ----

	public static IEnumerable<object[]> QuestionTypes() {
		// One theory case per questionType value, so a new enum member is tested without changing
		// this list.
		foreach (questionType t in Enum.GetValues(typeof(questionType)))
			yield return new object[] { t };
	}

	[Theory, MemberData(nameof(QuestionTypes))]
	public void RulesQuestionLabelAgreesWithCorrectEquation(questionType type) {
		// The quiz object stays inactive, and Unity calls no Awake or OnEnable on components of an
		// inactive object. So MainGameController's own start-up never runs, and only the wired
		// label and bar are used.
		GameObject quiz = new GameObject("Quiz");
		quiz.SetActive(false);
		MainGameController game = quiz.AddComponent<MainGameController>();
		game.AlgebraLabel = Add<UILabel>("AlgebraLabel", quiz);
		game.AlgebraBar = new GameObject("AlgebraBar");
		// setup has to find this controller to show a and b, as the checks on AlgebraBar and
		// AlgebraLabel after each setup rely on.
		MainGameController.instance = game;
		quizQuestion q = Add<quizQuestion>("Question");
		q.questionLabel = Add<UILabel>("Label", q.gameObject);
		q.comboLabel = Add<UILabel>("Combo", q.gameObject);
		q.oxSprite = Add<UISprite>("OX", q.gameObject);
		q.crossOut = Add<UILabel>("CrossOut", q.gameObject);
		// A private flag of MainGameController. Clearing it before each question makes the game
		// draw a new a and b, so the 200 runs cover many pairs instead of one.
		FieldInfo abChosen = typeof(MainGameController).GetField("alegebraInit", Any);
		int right = 0, wrong = 0;
		for (int run = 0; run < 200; run++) {
			abChosen.SetValue(game, false);	// a new quiz: a and b are drawn again on first use
			game.AlgebraLabel.text = string.Empty;
			game.AlgebraBar.SetActive(false);
			// The second argument cycles through 1 to 5 across the runs; the other arguments stay
			// fixed.
			q.setup(type, 1 + run % 5, 10, 2f);
			string text = q.questionLabel.text;
			long? a = null, b = null;
			// A label that mentions a or b must come with the a/b bar visible and reading "a = N b
			// = N", and those numbers are the values the equation is checked with. Labels without
			// variables pass null for both.
			if (Regex.IsMatch(text, "[abAB]")) {
				Assert.True(game.AlgebraBar.activeSelf, type + ": \"" + text + "\" uses a or b but the a/b bar is hidden");
				Match m = Regex.Match(game.AlgebraLabel.text, @"^a = (\d+)\s+b = (\d+)$");
				Assert.True(m.Success, type + ": a/b bar shows \"" + game.AlgebraLabel.text + "\"");
				a = long.Parse(m.Groups[1].Value);
				b = long.Parse(m.Groups[2].Value);
			}
			// Parsing throws FormatException on text it cannot read, which fails the test with the
			// label in the message.
			Equation e = new Equation(text, a, b);
			bool holds = e.Holds();
			// e.Hint adds a note when either side's exact value lies beyond int range.
			Assert.True(holds == q.correctEquation, type + ": \"" + text + "\" with a=" + a + " b=" + b + " is " + holds
				+ " but correctEquation is " + q.correctEquation + e.Hint());
			if (holds) right++; else wrong++;
		}
		// Both outcomes must occur over 200 runs. A type that always shows a true equation, or
		// always a false one, fails here even when correctEquation matches every time.
		Assert.True(right > 0 && wrong > 0, type + ": 200 questions gave " + right + " true and " + wrong + " false equations");
	}

	/// <summary>
	/// Exact evaluation of a question label: + - × ÷ * /, brackets, decimals, unary minus, a and b,
	/// "3a" (a coefficient binds to its variable), "x [sup]n[/sup]" (the power binds to the number,
	/// variable, bracket or side-opening negative number before it: the game writes -3² for (-3)² there).
	/// </summary>
	class Equation {
		/// <summary>
		/// s is the label, read left to right with p as the cursor; left, op and right hold the two
		/// parsed sides and the relation between them.
		/// </summary>
		readonly string s;
		readonly long? a, b;
		int p;
		Frac left, right;
		char op;

		/// <summary>
		/// The whole parse happens here: one expression, one of = &lt; &gt;, another expression,
		/// then nothing but trailing spaces. For "2 + 3 = 5", left is 5/1, op is '=' and right is
		/// 5/1.
		/// </summary>
		public Equation(string text, long? a, long? b) {
			s = text;
			this.a = a;
			this.b = b;
			left = Expr();
			Skip();
			if (p >= s.Length || "=<>".IndexOf(s[p]) < 0)
				throw new FormatException("no = < > in \"" + s + "\"");
			op = s[p++];
			right = Expr();
			Skip();
			if (p != s.Length)
				throw new FormatException("unread text at " + p + " in \"" + s + "\"");
		}

		/// <summary>
		/// Compares the two exact fractions; '&gt;' is the remaining case because the constructor
		/// accepts only =, &lt; and &gt;.
		/// </summary>
		public bool Holds() {
			int c = left.CompareTo(right);
			return op == '=' ? c == 0 : op == '<' ? c < 0 : c > 0;
		}

		/// <summary>Points at int overflow, which a wrong answer here may come from.</summary>
		public string Hint() {
			// Only numerators are tested against int range, and Frac keeps values in lowest terms,
			// so the note can also appear for a small value with a large numerator.
			Big max = int.MaxValue;
			return Big.Abs(left.N) > max || Big.Abs(right.N) > max ? " — the true value is beyond int range" : string.Empty;
		}

		/// <summary>
		/// Only spaces are skipped, so any other whitespace makes the next Eat fail.
		/// </summary>
		void Skip() {
			while (p < s.Length && s[p] == ' ') p++;
		}

		/// <summary>
		/// Matches t at the cursor after spaces and advances only on a match. When fewer characters
		/// than t are left, the ordinal comparison never returns zero, so the end of the text
		/// simply returns false.
		/// </summary>
		bool Eat(string t) {
			Skip();
			if (string.CompareOrdinal(s, p, t, 0, t.Length) != 0)
				return false;
			p += t.Length;
			return true;
		}

		/// <summary>
		/// Folds each Term into v in turn, so sums are left-associative: "5 - 2 - 1" gives (5 - 2)
		/// - 1 = 2.
		/// </summary>
		Frac Expr() {
			Frac v = Term();
			while (true) {
				if (Eat("+")) v = v + Term();
				else if (Eat("-")) v = v - Term();
				else return v;
			}
		}

		/// <summary>
		/// Expr calls Term for every operand, so products bind tighter than sums: "2 + 3 × 4" gives
		/// 14. Division is exact, so "7 ÷ 2" is 7/2, not 3.
		/// </summary>
		Frac Term() {
			Frac v = Factor();
			while (true) {
				if (Eat("×") || Eat("*")) v = v * Factor();
				else if (Eat("÷") || Eat("/")) v = v / Factor();
				else return v;
			}
		}

		/// <summary>
		/// A minus that does not open a side becomes 0 minus the following factor, so the power
		/// applies first. In "2 × -3[sup]2[/sup]" the factor is -(9), giving -18. A side-opening
		/// "-3" is left to Primary, where the power takes the negative number.
		/// </summary>
		Frac Factor() {
			Skip();
			return !Signed() && Eat("-") ? new Frac(0, 1) - Factor() : Primary();
		}

		/// <summary>A negative number as the game writes it first on a side, "-3": a power after it takes the whole number; after an operator it is a minus.</summary>
		bool Signed() {
			// Looks back past spaces to the previous character: the start of the text, or =, < or
			// >, means the minus opens a side. A digit must also follow the minus. So "-3" at the
			// start qualifies, while "5 - 3" and "= -a" do not.
			int q = p - 1;
			while (q >= 0 && s[q] == ' ') q--;
			return (q < 0 || "=<>".IndexOf(s[q]) >= 0) && p + 1 < s.Length && s[p] == '-' && char.IsDigit(s[p + 1]);
		}

		Frac Primary() {
			Skip();
			// A bracket is a whole expression, and a power after ")" raises the whole bracket: "(1
			// + 2)[sup]2[/sup]" is 9.
			if (Eat("(")) {
				Frac v = Expr();
				if (!Eat(")"))
					throw new FormatException("no ) in \"" + s + "\"");
				return Power(v);
			}
			// Reads digits and dots, and the sign applies to the whole number. So "-0.5" becomes
			// -(0×10 + 5)/10 = -1/2, and "2.25" becomes (2×100 + 25)/100 = 9/4.
			if (Signed() || (p < s.Length && char.IsDigit(s[p]))) {
				int start = p;
				bool negative = s[p] == '-';
				if (negative) start = ++p;
				while (p < s.Length && (char.IsDigit(s[p]) || s[p] == '.')) p++;
				string[] parts = s.Substring(start, p - start).Split('.');
				Big scale = Big.Pow(10, parts.Length > 1 ? parts[1].Length : 0);
				Frac n = new Frac((negative ? -1 : 1) * (Big.Parse(parts[0]) * scale + (parts.Length > 1 ? Big.Parse(parts[1]) : 0)), scale);
				// A letter straight after a number makes the number a coefficient, and the power
				// goes to the variable alone: with a = 4, "3a" is 12 and "3a[sup]2[/sup]" is 3 ×
				// 16 = 48. Otherwise the power raises the number itself, including a side-opening
				// negative, so "-3[sup]2[/sup]" is 9.
				return p < s.Length && char.IsLetter(s[p]) ? n * Power(Variable()) : Power(n);
			}
			return Power(Variable());
		}

		/// <summary>
		/// Case is ignored, so "A" reads a's value. A variable given as null, or any other
		/// character, throws with its position.
		/// </summary>
		Frac Variable() {
			char c = p < s.Length ? char.ToLowerInvariant(s[p]) : ' ';
			long? v = c == 'a' ? a : c == 'b' ? b : null;
			if (v == null)
				throw new FormatException("unexpected '" + (p < s.Length ? s[p] : ' ') + "' at " + p + " in \"" + s + "\"");
			p++;
			return new Frac(v.Value, 1);
		}

		/// <summary>
		/// The exponent must be plain digits; an empty one makes int.Parse throw. Raising numerator
		/// and denominator separately keeps the result exact, so (1/2) squared is 1/4.
		/// </summary>
		Frac Power(Frac v) {
			if (!Eat("[sup]"))
				return v;
			int start = p;
			while (p < s.Length && char.IsDigit(s[p])) p++;
			int e = int.Parse(s.Substring(start, p - start));
			if (!Eat("[/sup]"))
				throw new FormatException("no [/sup] in \"" + s + "\"");
			return new Frac(Big.Pow(v.N, e), Big.Pow(v.D, e));
		}
	}

	/// <summary>An exact fraction N/D, D &gt; 0, in lowest terms.</summary>
	class Frac {
		public readonly Big N, D;

		/// <summary>
		/// A negative denominator moves its sign to the numerator before reducing: (4, -6) becomes
		/// (-4, 6), then is divided by the gcd 2 to give -2/3. Zero over a positive d reduces to
		/// 0/1, since the gcd of 0 and d is d.
		/// </summary>
		public Frac(Big n, Big d) {
			if (d.Sign < 0) { n = -n; d = -d; }
			Big g = Big.GreatestCommonDivisor(n, d);
			N = g > 1 ? n / g : n;
			D = g > 1 ? d / g : d;
		}

		/// <summary>
		/// Every result goes back through the constructor, so sums, differences, products and
		/// quotients all come out reduced again.
		/// </summary>
		public static Frac operator +(Frac x, Frac y) { return new Frac(x.N * y.D + y.N * x.D, x.D * y.D); }
		public static Frac operator -(Frac x, Frac y) { return new Frac(x.N * y.D - y.N * x.D, x.D * y.D); }
		public static Frac operator *(Frac x, Frac y) { return new Frac(x.N * y.N, x.D * y.D); }
		public static Frac operator /(Frac x, Frac y) { return new Frac(x.N * y.D, x.D * y.N); }
		/// <summary>
		/// Compares by cross-multiplying: 1/3 against 1/2 compares 1×2 with 1×3. This gives the
		/// fractions' true order only because both denominators are positive, which the
		/// constructor's sign move ensures for any nonzero denominator.
		/// </summary>
		public int CompareTo(Frac y) { return (N * y.D).CompareTo(y.N * D); }
	}

	// ---- 2. PlayerData: save and load, the cloud copy by timestamp, the backup ----

	[Fact]
	public void RulesPlayerDataSaveLoadCloudAndBackup() {
		// Cloud saving stays off for the local part; it is turned on only once a server runs
		// below.
		SystemSettings.SettingData.instance.cloudSave = 0;
		PlayerData p = PlayerData.instance;
		p.playerID = "123.456.789"; p.playerName = "Ann"; p.fbID = "fb7"; p.googleID = "g7";
		p.level = 7; p.xp = 400; p.coin = 4321; p.credit = 3; p.gem = 55; p.energyCurrent = 12;
		p.hiScore = 999; p.hiCombo = 17; p.quizPlayed = 9; p.quizWon = 6; p.quizFailed = 3; p.energyTime = 1.5f;
		// Two item slots and one chosen item are set; the slots must survive the reload, and the
		// chosen item must not.
		p.itemCount[4] = 2; p.itemCount[14] = 9;
		p.chosenItems[0] = ItemType.time1;
		p.totalPlayingTime.setTime(2.25f);
		p.energyLastFill = new DateTime(2024, 5, 6, 7, 8, 9);
		// Level progress lives in LevelDataController's JSON, not in PlayerData, yet it
		// round-trips through the same save and load.
		LevelDataController.instance.lvlJSON["L02"]["starEarned"].AsInt = 2;
		LevelDataController.instance.lvlJSON["L02"]["myScore"].AsInt = 777;
		LevelDataController.instance.lvlJSON["L02"]["fullCombo"].AsInt = 1;
		// Taken before saving, so any field that fails to round-trip shows up as a difference in
		// the joined string.
		string saved = Snapshot();
		PlayerData.save();

		PlayerData loaded = Reload();
		Assert.NotSame(p, loaded);
		Assert.Equal(saved, Snapshot());
		// A load never restores chosenItems: every slot comes back empty.
		Assert.All(loaded.chosenItems, i => Assert.Equal(ItemType.none, i));
		// After a load that decrypts, the backup holds exactly the text of the main save.
		Assert.Equal(PlayerPrefs.GetString("data"), PlayerPrefs.GetString("backup"));

		// a main save that does not decrypt: the backup (the last copy that did) is loaded
		loaded.coin = 1;
		// The check below expects the earlier values after this save, so the save wrote only the
		// main copy. The backup still holds the copy taken at the last good load, without the coin
		// change.
		PlayerData.save();
		PlayerPrefs.SetString("data", Tamper(PlayerPrefs.GetString("data")));
		Reload();
		Assert.Equal(saved, Snapshot());

		// the cloud copy: a newer one replaces the player, an older one does not
		StartServer();
		Login();
		SystemSettings.SettingData.instance.cloudSave = 1;
		DateTime local = PlayerData.instance.timestamp;
		// The timestamp comes from the saved data and must be within a few minutes of now.
		Assert.True((DateTime.Now - local).TotalMinutes < 5, "the loaded save keeps the time it was saved");
		// Stamped one hour after the local save, this copy is newer; it replaces coins and
		// timestamp alike.
		CloudLoad(local.AddHours(1), 5555);
		Assert.Equal(5555, (int)PlayerData.instance.coin);
		Assert.Equal(local.AddHours(1), PlayerData.instance.timestamp);
		// This copy carries the old local time, now an hour before the player's timestamp, so the
		// 5555 coins stay.
		CloudLoad(local, 6666);
		Assert.Equal(5555, (int)PlayerData.instance.coin);
	}

	/// <summary>
	/// Joins every checked field into one string, with floats in the round-trip "R" format and the
	/// date in the sortable "s" format, so even a small change alters the string.
	/// </summary>
	static string Snapshot() {
		PlayerData p = PlayerData.instance;
		JSONNode l = LevelDataController.instance.lvlJSON["L02"];
		return string.Join("|", p.playerID, p.playerName, p.fbID, p.googleID, p.level, p.xp, p.coin, p.credit, p.gem,
			p.energyCurrent, p.hiScore, p.hiCombo, p.quizPlayed, p.quizWon, p.quizFailed, p.energyTime,
			string.Join(",", p.itemCount.Select(i => (int)i)), ((float)p.totalPlayingTime).ToString("R"),
			p.energyLastFill.ToString("s"), l["starEarned"].AsInt, l["myScore"].AsInt, l["fullCombo"].AsInt);
	}

	/// <summary>The game started again: fresh singletons, then the local save loaded.</summary>
	static PlayerData Reload() {
		// Rebuilds the level controller before loading extra level stats back into it, the same
		// order as a game start.
		SetStatic(typeof(PlayerData), "_instance", null);
		LevelDataController.instance = null;
		PlayerData.load();
		LevelDataController.RefreshExtraLevel();
		PlayerData.loadExtraLvlStats();
		return PlayerData.instance;
	}

	/// <summary>Uploads the local save changed to the given time and coins, then loads from the cloud.</summary>
	static void CloudLoad(DateTime time, int coin) {
		// Starts from the backup, which after Reload holds the save the player was loaded from,
		// and changes only the timestamp and coins before uploading.
		JSONClass json = (JSONClass)JSONNode.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("backup")));
		json["timestamp"] = time.ToString("MM-dd-yyyy HH:mm:ss");
		json["coin"].AsInt = coin;
		Reply up = new Reply();
		PlayerProfile.uploadSave(json.ToString(), up.On);
		// Each wait allows up to 100 frames; the assert then reports a missing answer instead of
		// hanging.
		for (int i = 0; i < 100 && !up.done; i++) Engine.Frame();
		Assert.True(up.done && up.error == null, "upload: " + up.error);
		PlayerData.CloudLoad();
		// cloudLoading stays true while the cloud load runs, so frames run until it clears before
		// the player is checked.
		for (int i = 0; i < 100 && PlayerData.cloudLoading; i++) Engine.Frame();
		Assert.False(PlayerData.cloudLoading);
	}

	// ---- 3. stored text that StringCipher refuses is dropped ----

	[Fact]
	public void RulesRefusedStoredTextIsDropped() {
		// A cipher text with its last byte changed, which StringCipher refuses.
		string refused = Tamper(StringCipher.Encrypt("old entry"));
		PlayerPrefs.SetString("plog", refused);
		// Reading refused text returns null and removes the key, so nothing refused stays stored.
		Assert.Null(GameLog.GetLog("plog"));
		Assert.False(PlayerPrefs.HasKey("plog"));
		GameLog.AddLog("plog", "a");
		GameLog.AddLog("plog", "b");
		// Entries are joined with '|' in the order they were added.
		Assert.Equal("a|b", GameLog.GetLog("plog"));
		PlayerPrefs.SetString("plog", refused);
		GameLog.AddLog("plog", "c");
		// Refused text found at write time is dropped too, so the new entry starts a fresh log.
		Assert.Equal("c", GameLog.GetLog("plog"));

		// LoginInit.OfflineStart: a refused "core" cache leaves the bundled core levels in use, a good one replaces them
		GameObject root = new GameObject("Login");
		// The root stays inactive, so Unity calls none of LoginInit's own start-up; only the wired
		// alert object is used.
		root.SetActive(false);
		LoginInit login = root.AddComponent<LoginInit>();
		login.offlineAlert = new GameObject("OfflineAlert");
		login.offlineAlert.SetActive(false);
		// OfflineStart is static and reaches this login through the private static field.
		SetStatic(typeof(LoginInit), "instance", login);
		// The bundled level names, kept to show that a refused cache leaves them in place.
		string[] bundled = LevelDataController.instance.lvlList.ToArray();
		string core = "{\"C01\":" + Level("lvlCached", "c1") + "}";
		PlayerPrefs.SetString("core", Tamper(StringCipher.Encrypt(core)));
		LoginInit.OfflineStart();
		Assert.True(login.offlineAlert.activeSelf);
		Assert.Equal(bundled, LevelDataController.instance.lvlList);
		Assert.Equal("lvlAdd", LevelDataController.getLevel("L01").levelName);
		PlayerPrefs.SetString("core", StringCipher.Encrypt(core));
		LoginInit.OfflineStart();
		// A cache that decrypts replaces the whole list with its single level.
		Assert.Equal(new[] { "lvlCached" }, LevelDataController.instance.lvlList);
	}

	// ---- 4. LevelDataController ----

	[Fact]
	public void RulesLevelDataRefreshAndGetLevel() {
		string full = "{\"levelName\":\"lvlA\",\"subLvlName\":\"subA1\",\"energy\":4,\"xp\":45,\"coin\":60,\"score\":120,\"penalty\":2.5,"
			+ "\"timeLimit\":50.5,\"scoringTime\":35,\"star1\":300,\"star2\":600,\"star3\":900,\"starEarned\":3,\"questionCount\":12,\"mode\":2,"
			+ "\"comboTime\":2.5,\"questionType\":[{\"type\":\"AddTen\",\"rate\":60,\"error\":3},{\"type\":\"PowerMultTenNeg\",\"rate\":40,\"error\":2}],"
			+ "\"bonusQuestionCount\":2,\"bonusQuestion\":[{\"type\":\"AlgebraPowerDivAlgebra\",\"rate\":100,\"error\":4}]}";
		// C01 and C03 share "lvlA", so the name list holds each name once, in first-seen order,
		// while lvlJSON keeps all three entries.
		LevelDataController.RefreshCoreLevel("{\"C01\":" + full + ",\"C02\":" + Level("lvlB", "subB1") + ",\"C03\":" + Level("lvlA", "subA2") + "}");
		LevelDataController c = LevelDataController.instance;
		Assert.Equal(new[] { "lvlA", "lvlB" }, c.lvlList);
		Assert.Equal(3, c.lvlJSON.Count);
		LevelData d = LevelDataController.getLevel("C01");
		// starEarned reads 0 although the definition says 3: per the expected string, a level
		// definition does not set the stars earned.
		Assert.Equal("lvlA|subA1|4|45|60|120|2.5|50.5|35|300|600|900|0|12|2|2.5|2", string.Join("|", d.levelName, d.subLvlName, d.energy, d.xp,
			d.coin, d.score, d.penalty, d.timeLimit, d.scoringTime, d.star1, d.star2, d.star3, d.starEarned, d.questionCount, d.mode, d.comboTime, d.bonusQuestionCount));
		// Question and bonus entries keep their JSON order.
		Assert.Equal("AddTen 60 3,PowerMultTenNeg 40 2", string.Join(",", d.questions.Select(x => x.type + " " + x.rate + " " + x.error)));
		Assert.Equal("AlgebraPowerDivAlgebra 100 4", string.Join(",", d.bonusQuestions.Select(x => x.type + " " + x.rate + " " + x.error)));

		// held extra levels over the bundled S01 and S02 (lvlSide, both untimed)
		SetStatic(typeof(PlayerProfile), "ExtraLvlCache", new[] {
			new ExtraLevel { levelID = "S01", levelData = Level("lvlSide", "held1"), remainingSeconds = 700, taken = 0 },
			new ExtraLevel { levelID = "X05", levelData = Level("trial", "trial1"), remainingSeconds = 500, taken = 1 },
			new ExtraLevel { levelID = "X06", levelData = Level("event", "event1"), remainingSeconds = 1000, taken = 0 }
		});
		// The held S01 replaces the bundled S01, X05 is marked taken, and X06 is new. With S02
		// still bundled, that makes four entries: S01, S02, X05 and X06.
		LevelDataController.RefreshExtraLevel();
		Assert.Equal(4, c.extralvlJSON.Count);
		Assert.Equal("held1", LevelDataController.getLevel("S01", true).subLvlName);
		Assert.Equal(700f, c.extralvlJSON["S01"]["remainingSeconds"].AsFloat);
		Assert.Equal("event1", LevelDataController.getLevel("X06", true).subLvlName);
		// The names are distinct and leave out the taken X05: S01 and S02 both give "lvlSide", and
		// X06 gives "event".
		Assert.Equal(new[] { "lvlSide", "event" }, c.extralvlList);
		Assert.Equal(c.extralvlTimeLimit.Length, c.extralvlTimer.Length);
		for (int i = 0; i < c.extralvlTimer.Length; i++) {
			// A level gets a timer only when its limit is above zero, and that timer starts at the
			// limit.
			Assert.Equal(c.extralvlTimeLimit[i] > 0, c.extralvlTimer[i] != null);
			if (c.extralvlTimer[i] != null)
				Assert.Equal(c.extralvlTimeLimit[i], (float)c.extralvlTimer[i]);
		}
		LogTime side = c.extralvlTimer[0];
		Assert.Equal(700f, (float)side);
		// Two seconds of engine time take two seconds off the held level's 700.
		Engine.Run(2f);
		Assert.Equal(698f, (float)side);
		// The arrays are kept to compare against after the cache is emptied.
		string[] names = c.extralvlList;
		float[] limits = c.extralvlTimeLimit;

		// nothing held any more: back to the bundled levels, the old timers stopped
		SetStatic(typeof(PlayerProfile), "ExtraLvlCache", new ExtraLevel[0]);
		LevelDataController.RefreshExtraLevel();
		// Time runs after the refresh to show whether the old timer still counts; it must stay at
		// 698.
		Engine.Run(2f);
		Assert.Equal(new[] { "lvlSide" }, c.extralvlList);
		Assert.Equal("subSide1", LevelDataController.getLevel("S01", true).subLvlName);
		Assert.Equal(698f, (float)side);
		// The bundled S01 is untimed, so its slot has no timer.
		Assert.Null(c.extralvlTimer[0]);

		// the lists MenuLevelPanel indexes by button position line up after a taken level left the name list
		float[] shown = names.Select(n => n == "lvlSide" ? 700f : 1000f).ToArray();
		for (int i = 0; i < names.Length; i++)
			Assert.True(limits[i] == shown[i], "extralvlTimeLimit/extralvlTimer must line up with extralvlList, as MenuLevelPanel "
				+ "indexes all three by button position: button " + i + " (" + names[i] + ") gets limit " + limits[i]
				+ " instead of " + shown[i] + " once a taken level left the list");
	}

	/// <summary>
	/// A minimal level with one question type and fixed numbers; only the level and sub-level names
	/// vary.
	/// </summary>
	static string Level(string name, string sub) {
		return "{\"levelName\":\"" + name + "\",\"subLvlName\":\"" + sub + "\",\"energy\":1,\"xp\":10,\"coin\":10,\"score\":10,\"penalty\":1,"
			+ "\"timeLimit\":30,\"scoringTime\":30,\"star1\":10,\"star2\":20,\"star3\":30,\"questionCount\":5,\"mode\":0,\"comboTime\":3,"
			+ "\"questionType\":[{\"type\":\"AddOne\",\"rate\":100,\"error\":1}],\"bonusQuestionCount\":0,\"bonusQuestion\":[]}";
	}

	// ---- 5. energy refill over time, XP level thresholds ----

	[Fact]
	public void RulesEnergyRefillsOverTime() {
		Application.internetReachability = NetworkReachability.NotReachable;
		GameObject cam = new GameObject("Camera");
		cam.SetActive(false);
		DungeonCamera.instance = cam.AddComponent<DungeonCamera>();
		PlayerData p = PlayerData.instance;
		// A fresh player's maximum energy.
		Assert.Equal(20, p.energyMax);
		p.energyCurrent = 5;
		p.energyLastFill = DateTime.Now.AddSeconds(-759.5);	// two whole 300 s periods, 140.5 s to the next point
		GameObject root = new GameObject("Menu");
		// The root stays inactive while the menu's fields are set; Unity defers Awake and OnEnable
		// until activation, so the menu wakes with every label in place.
		root.SetActive(false);
		MainMenuController menu = root.AddComponent<MainMenuController>();
		menu.nameLabel = Add<UILabel>("Name", root); menu.lvlLabel = Add<UILabel>("Lv", root); menu.xpLabel = Add<UILabel>("Xp", root);
		menu.coinLabel = Add<UILabel>("Coin", root); menu.creditLabel = Add<UILabel>("Credit", root); menu.gemLabel = Add<UILabel>("Gem", root);
		menu.energyLabel = Add<UILabel>("Energy", root); menu.timerLabel = Add<UILabel>("Timer", root);
		menu.xpBar = Add<UIProgressBar>("XpBar", root); menu.energyBar = Add<UIProgressBar>("EnergyBar", root);
		menu.mailAlert = new GameObject("MailAlert"); menu.mailSprite = menu.mailAlert.transform; menu.gemConversion = new GameObject("Gems");
		root.SetActive(true);
		Assert.Equal("7/20", menu.energyLabel.text);
		// The countdown shows whole seconds, so 140.5 s reads 2:20.
		Assert.Equal("2:20", menu.timerLabel.text);
		// After 139.5 s one second remains and energy is still 7. The next second crosses the
		// point, adds the eighth and restarts the countdown at a full 300 s.
		Engine.Run(139.5f);
		Assert.Equal("7/20", menu.energyLabel.text);
		Engine.Run(1f);
		Assert.Equal("8/20", menu.energyLabel.text);
		Assert.Equal("5:00", menu.timerLabel.text);
		Assert.True(menu.timerLabel.enabled);

		// back in the menu after a long time: the refill stops at the maximum, and so does the countdown
		root.SetActive(false);
		p.energyCurrent = 19;
		p.energyLastFill = DateTime.Now.AddHours(-1);
		root.SetActive(true);
		// An hour holds 12 periods, but one point already reaches 20 and the rest are dropped; the
		// countdown label is switched off at full energy.
		Assert.Equal("20/20", menu.energyLabel.text);
		Assert.False(menu.timerLabel.enabled);

		// spending from full starts a full period
		PlayerData.consumeEnergy(3);
		Assert.Equal(17, (int)p.energyCurrent);
		Assert.Equal("5:00", menu.timerLabel.text);
		Engine.Run(300.5f);
		Assert.Equal(18, (int)p.energyCurrent);
	}

	[Fact]
	public void RulesXpTurnsIntoLevels() {
		// a level L costs 4L²+3L+20 xp: 27 reach level 2, 69 level 3, 134 level 4
		Assert.Equal(1, GainXp(1, 0, 26));
		Assert.Equal(2, GainXp(1, 0, 27));
		Assert.Equal(3, GainXp(1, 0, 100));
		Assert.Equal(2, GainXp(2, 30, 38));
		Assert.Equal(3, GainXp(2, 30, 39));
		Assert.Equal(4, GainXp(1, 0, 134));
	}

	/// <summary>The result screen's XP count-up from the level and xp given; returns the level after it, checking the xp total and refill.</summary>
	static int GainXp(int level, int xp, int gain) {
		PlayerData p = PlayerData.instance;
		p.level = level;
		p.xp = xp;
		// Energy starts at 0, so a level-up shows as a refill to energyMax.
		p.energyCurrent = 0;
		GameObject go = new GameObject("Score");
		ScoreScreen s = go.AddComponent<ScoreScreen>();
		s.enabled = false;	// only its XP count-up runs
		s.levelupLabel = Add<UILabel>("LevelUp", go);
		s.xpPercent = Add<UILabel>("XpPercent", go);
		s.xpBar = Add<UIProgressBar>("XpBar", go);
		// The third argument is the xp gained; the rest are zero or null.
		s.setup(0, 0, gain, 0, null, 0, 0, 0, 0, 0);
		// showXP is private, so it is found by reflection and started as a coroutine with 1 second
		// as its argument; 1.5 s of frames let it finish.
		s.StartCoroutine((IEnumerator)typeof(ScoreScreen).GetMethod("showXP", Any).Invoke(s, new object[] { 1f }));
		Engine.Run(1.5f);
		UnityEngine.Object.Destroy(go);
		Assert.Equal(xp + gain, (int)p.xp);
		// A level-up refills energy to the maximum and shows the level-up label; without one,
		// energy stays at 0 and the label stays off.
		Assert.Equal(p.level > level ? p.energyMax : 0, (int)p.energyCurrent);
		Assert.Equal(p.level > level, s.levelupLabel.enabled);
		return p.level;
	}

	// ---- 6. mail updates act locally; the leaderboard index across fetches ----

	[Fact]
	public void RulesMailUpdatesActLocally() {
		StartServer();
		Login();
		// The server's seed mailbox holds three unread mails: one without a reward (rewardType -1)
		// and two with one.
		Assert.Null(Wait(cb => PlayerProfile.getMail(cb)).error);
		Mail[] box = PlayerProfile.Mail;
		Assert.Equal(3, box.Length);
		Assert.All(box, m => Assert.False(m.isRead || m.isCollected));
		// The first and last mails with a reward; the assert below checks that they are different
		// mails.
		Mail plain = box.First(m => m.reward.rewardType == -1);
		Mail gift = box.First(m => m.reward.rewardType >= 0);
		Mail other = box.Last(m => m.reward.rewardType >= 0);
		Assert.NotEqual(gift.mid, other.mid);

		// Opening marks only that mail read in the cache.
		Assert.Null(Wait(cb => PlayerProfile.updateMail(plain.mid, MailAction.Open, cb)).error);
		Assert.True(Find(plain.mid).isRead);
		Assert.False(Find(gift.mid).isRead);

		// Collecting marks only that gift collected. A second collect, or a collect on the mail
		// without a reward, comes back with the server's error text and changes nothing locally.
		Reply r = Wait(cb => PlayerProfile.updateMail(gift.mid, MailAction.CollectAttachment, cb));
		Assert.Null(r.error);
		Assert.True(Find(gift.mid).isCollected);
		Assert.False(Find(other.mid).isCollected);
		r = Wait(cb => PlayerProfile.updateMail(gift.mid, MailAction.CollectAttachment, cb));
		Assert.Equal("already collected", r.error);
		r = Wait(cb => PlayerProfile.updateMail(plain.mid, MailAction.CollectAttachment, cb));
		Assert.Equal("no attachment", r.error);
		Assert.False(Find(plain.mid).isCollected);

		// Deleting removes the mail from the cache.
		Assert.Null(Wait(cb => PlayerProfile.updateMail(other.mid, MailAction.Delete, cb)).error);
		Assert.Equal(2, PlayerProfile.Mail.Length);
		Assert.DoesNotContain(PlayerProfile.Mail, m => m.mid == other.mid);
		// a mail no longer cached: nothing more goes locally, and the server is still asked
		Assert.Equal("no such mail", Wait(cb => PlayerProfile.updateMail(other.mid, MailAction.Delete, cb)).error);
		Assert.Equal(2, PlayerProfile.Mail.Length);

		// what was done locally is what the server holds
		string local = MailState();
		Assert.Null(Wait(cb => PlayerProfile.getMail(cb)).error);
		Assert.Equal(local, MailState());
		Assert.True(Find(plain.mid).isRead);
	}

	/// <summary>
	/// Single throws when the mail is missing or cached twice.
	/// </summary>
	static Mail Find(int mid) {
		return PlayerProfile.Mail.Single(m => m.mid == mid);
	}

	static string MailState() {
		return string.Join(",", PlayerProfile.Mail.OrderBy(m => m.mid).Select(m => m.mid + ":" + m.isCollected));
	}

	[Fact]
	public void RulesLeaderboardIndexAcrossFetches() {
		StartServer();
		((System.Collections.IList)typeof(GameServer).GetField("players", Any).GetValue(server)).Clear(); // two players only, not the seed's
		// The rival logs in with its own data folder, so its save never mixes with the player's.
		Application.persistentDataPath = dir + "-rival";
		Login("Rival");
		// The second submitScore argument lands on the playerLvl board and the third on the coin
		// board, as the later board checks show.
		Assert.Null(Wait(cb => PlayerProfile.submitScore(cb, 3, 300, 0)).error);
		Application.persistentDataPath = dir;
		Login("Me");
		Assert.Null(Wait(cb => PlayerProfile.submitScore(cb, 2, 100, 0)).error);

		Assert.Null(Wait(cb => PlayerProfile.retreiveLeaderboard("coin", cb)).error);
		Assert.Equal(2, PlayerProfile.readMyRank("coin"));
		Assert.Equal(100, PlayerProfile.readMyScore("coin"));
		Assert.Equal("Rival 300,Me 100", Board(PlayerProfile.readLeaderboard("coin")));
		// The playerLvl board is fetched only here; every later read of it comes from the cache.
		Assert.Null(Wait(cb => PlayerProfile.retreiveLeaderboard("playerLvl", cb)).error);

		// A new 500 puts the player first on coin after a refetch, while playerLvl, never
		// refetched, still reads its cached rank of 2.
		Assert.Null(Wait(cb => PlayerProfile.submitScore(cb, 2, 500, 0)).error);
		Assert.Null(Wait(cb => PlayerProfile.retreiveLeaderboard("coin", cb)).error);
		Assert.Equal(1, PlayerProfile.readMyRank("coin"));
		Assert.Equal(500, PlayerProfile.readMyScore("coin"));
		Assert.Equal("Me 500,Rival 300", Board(PlayerProfile.readLeaderboard("coin")));
		Assert.Equal("Rival 3,Me 2", Board(PlayerProfile.readLeaderboard("playerLvl")));
		Assert.Equal(2, PlayerProfile.readMyRank("playerLvl"));

		// The top list is cached apart from the regular list for the same key, and fetching it
		// leaves the player's rank unchanged.
		Assert.Null(Wait(cb => PlayerProfile.retreiveLeaderboardTop("coin", cb)).error);
		Assert.Equal("Me 500,Rival 300", Board(PlayerProfile.readLeaderboardTop("coin")));
		Assert.NotSame(PlayerProfile.readLeaderboard("coin"), PlayerProfile.readLeaderboardTop("coin"));
		Assert.Equal(1, PlayerProfile.readMyRank("coin"));
		// The private index lists each key once, in order of first fetch; refetching coin added no
		// second entry.
		JSONClass index = (JSONClass)typeof(PlayerProfile).GetField("leaderboardCacheIndex", Any).GetValue(null);
		Assert.Equal(new[] { "coin", "playerLvl" }, Enumerable.Range(0, index.Count).Select(index.getKeyAt).ToArray());
	}

	/// <summary>
	/// Sorted by rank, so the expected strings do not depend on the order the server sends.
	/// </summary>
	static string Board(Ranking[] board) {
		return string.Join(",", board.OrderBy(x => x.rank).Select(x => x.nick + " " + x.score));
	}

	// ---- 7. request hashes as the server checks them; errors reach the callback as errors ----

	[Fact]
	public void RulesServerChecksHashesAndErrorsReachCallbacks() {
		StartServer();
		// The host map reads "*=" followed by the server's base URL; Substring(2) keeps only the
		// URL.
		string real = Environment.GetEnvironmentVariable("UNITY_HOST_MAP").Substring(2);
		// The proxy's lambda captures tamper, so each reassignment below changes how later
		// requests are altered, without restarting the proxy.
		Func<string, string> tamper = body => body;
		HttpListener proxy = Proxy(real, body => tamper(body));
		try {
			// The device field is changed after the game hashed the request, so the server refuses
			// the login and no access token is kept.
			tamper = body => Regex.Replace(body, "device=([^&]*)", "device=x$1");
			Reply r = Wait(cb => PlayerProfile.login("Mallory", "en", cb));
			Assert.Equal("hash mismatch", r.error);
			Assert.Null(PlayerProfile.AccessToken);

			tamper = body => body;
			Assert.Null(Wait(cb => PlayerProfile.login("Ann", "en", cb)).error);
			Assert.NotNull(PlayerProfile.AccessToken);
			Assert.Null(Wait(cb => PlayerProfile.getMail(cb)).error);
			int[] mids = PlayerProfile.Mail.Select(m => m.mid).ToArray();

			// Swapping one mail id for another in the body must also break the hash.
			tamper = body => Regex.Replace(body, "mid=" + mids[0], "mid=" + mids[1]);
			Assert.Equal("hash mismatch", Wait(cb => PlayerProfile.updateMail(mids[0], MailAction.Open, cb)).error);
			tamper = body => body.Replace("scoreKey=coin", "scoreKey=trophy");
			Assert.Equal("hash mismatch", Wait(cb => PlayerProfile.retreiveLeaderboard("coin", cb)).error);
			tamper = body => body;
			Assert.Null(Wait(cb => PlayerProfile.getMail(cb)).error);
			// None of the refused requests changed anything on the server.
			Assert.All(PlayerProfile.Mail, m => Assert.False(m.isRead, "a tampered update changed mail " + m.mid));
		} finally {
			proxy.Close();
			// Routing goes straight to the server again for the rest of the test.
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=" + real);
		}

		// a plain-text error answer and a failed connection reach the callback as an error, with no message
		Reply plain = Wait(cb => PlayerProfile.getExtraString(1, "nosuchstring", cb));
		Assert.StartsWith("error", plain.error);
		Assert.Null(plain.message);
		// Stopping the server makes the next request fail to connect, and clearing the field makes
		// Dispose skip the stop.
		server.Stop();
		server = null;
		Reply down = Wait(cb => PlayerProfile.getMail(cb));
		Assert.NotNull(down.error);
		Assert.Null(down.message);
	}

	/// <summary>A man in the middle: forwards each POST to target with its body passed through tamper.</summary>
	static HttpListener Proxy(string target, Func<string, string> tamper) {
		// Port 0 asks the system for a free port; the probe is released at once so HttpListener
		// can bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener l = new HttpListener();
		l.Prefixes.Add(url);
		l.Start();
		HttpClient http = new HttpClient();
		// Serves one request at a time on a background thread, so it never keeps the process
		// alive. GetContext throws once the listener closes, which ends the thread.
		new Thread(() => {
			while (l.IsListening) {
				HttpListenerContext c;
				try { c = l.GetContext(); } catch { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				// Keeps the path and replaces the body with tamper's result; only the status code
				// and body are copied back, not headers.
				HttpResponseMessage res = http.PostAsync(target + c.Request.Url.AbsolutePath.TrimStart('/'),
					new StringContent(tamper(body), Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
				byte[] answer = res.Content.ReadAsByteArrayAsync().Result;
				c.Response.StatusCode = (int)res.StatusCode;
				c.Response.OutputStream.Write(answer, 0, answer.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
		// From here, every game request goes through the proxy.
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=" + url);
		return l;
	}

	// ---- 8. a purchase: unpaid, then paid, verified by the server and adding the gems ----

	[Fact]
	public void RulesPurchaseNeedsPaymentAndServerVerification() {
		StartServer();
		Login();
		SystemSettings.SettingData.instance.cloudSave = 0;
		Reply init = new Reply();
		// Init has already answered when it returns, as the next assert checks without running
		// frames.
		IxnoVex.IapController.instance.Init(init.On, BuyGemController.OnTransactionCompleted);
		Assert.True(init.done && init.error == null, "billing init: " + init.error);
		int gems = PlayerData.instance.gem;

		// With PayPurchases off, the purchase fails and adds no gems.
		Reply unpaid = Buy("currency.gem.60");
		Assert.Equal("Failed to purchase", unpaid.error);
		Assert.Equal(gems, (int)PlayerData.instance.gem);

		AndroidInAppPurchaseManager.PayPurchases = true;
		Reply paid = Buy("currency.gem.60");
		Assert.Null(paid.error);
		Assert.Equal("currency.gem.60", paid.message);
		Assert.Equal(gems + 60, (int)PlayerData.instance.gem);
		// The new gem count is saved at once, as the decrypted main save shows.
		JSONNode saved = JSONNode.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
		Assert.Equal(gems + 60, saved["gem"].AsInt);
	}

	/// <summary>Buys through IapController, the answer going to BuyGemController as in the game, and returns it.</summary>
	static Reply Buy(string sku) {
		Reply r = new Reply();
		// The test's record and the game's handler both see the same answer, the record first.
		IxnoVex.IapController.instance.buy(sku, (e, m) => { r.On(e, m); BuyGemController.OnTransactionCompleted(e, m); });
		for (int i = 0; i < 100 && !r.done; i++) Engine.Frame();
		Assert.True(r.done, "no answer to the purchase of " + sku);
		return r;
	}

	// ---- shared helpers ----

	class Reply {
		/// <summary>
		/// done turns true on the first answer and stays true; error and message hold the last
		/// answer.
		/// </summary>
		public bool done;
		public string error, message;
		public void On(string e, string m) { done = true; error = e; message = m; }
	}

	/// <summary>Makes a request with a callback and runs frames until it answers.</summary>
	static Reply Wait(Action<ZallaDexProfileCallback> request) {
		Reply r = new Reply();
		request(r.On);
		// Allows up to 400 frames, more than the purchase and cloud waits.
		for (int i = 0; i < 400 && !r.done; i++) Engine.Frame();
		Assert.True(r.done, "no answer");
		return r;
	}

	/// <summary>
	/// GameServer.Start returns a base URL, and "*=" maps every host to it. The server is kept in
	/// the field so Dispose stops it.
	/// </summary>
	void StartServer() {
		server = new GameServer(null);
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "*=" + server.Start());
	}

	static void Login(string nick = "Tester") {
		// A failed login fails the test with the error text in the message.
		Reply r = Wait(cb => PlayerProfile.login(nick, "en", cb));
		Assert.True(r.error == null, "login: " + r.error);
	}

	/// <summary>The same text with its last byte changed: still Base64, but no longer what StringCipher made.</summary>
	static string Tamper(string cipher) {
		// Flips the low bit of the last decoded byte. The result still decodes as Base64, so only
		// StringCipher itself can refuse it.
		byte[] b = Convert.FromBase64String(cipher);
		b[b.Length - 1] ^= 1;
		return Convert.ToBase64String(b);
	}

	/// <summary>
	/// Each component gets its own new object, placed under the parent when one is given.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null) where T : Component {
		GameObject g = new GameObject(name);
		if (parent != null)
			g.transform.parent = parent.transform;
		return g.AddComponent<T>();
	}

	static void SetStatic(Type t, string field, object value) {
		// GetField returns null for an unknown name, so SetValue then throws a
		// NullReferenceException and the test fails at once.
		t.GetField(field, Any).SetValue(null, value);
	}
}
