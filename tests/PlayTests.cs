using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menu HUD, level select, boost items, the quiz, the result, quick-buy, the item shop, gem conversion and gem purchase.</summary>
public class PlayTests {
	const string Hud = "Menu(Clone)/Hud/", P = "Menu(Clone)/Tabs/Level/Panels/", B = P + "Begin/", Q = "Quiz(Clone)/", Shop = "Menu(Clone)/Tabs/Shop/";
	/// <summary>From the menu to the begin panel of the first stage.</summary>
	const string ToBegin = "press " + P + "List/Level; wait 1; press " + P + "Stages/Stage; wait 1";
	/// <summary>Starts the quiz on the begin panel, waits out the count-down and answers O to all five questions of L01.</summary>
	const string PlayL01 = "press " + B + "Start; wait 4.6; show " + Q + "Questions; " + O + "; " + O + "; " + O + "; " + O + "; " + O;
	const string O = "call Quiz(Clone) answerO";
	/// <summary>Starts the quiz and lets the time run out without an answer.</summary>
	const string TimeOut = "press " + B + "Start; wait 70";

	static string Run(string commands, params string[] options) {
		return Play.Run(Play.NewDevice(), commands, options);
	}

	/// <summary>The start's options for the default server seed with the special bonus's XP share changed (-1: a run gives no XP).</summary>
	static string[] XpBonus(string bonus) {
		string seed = Path.Combine(Play.NewDevice(), "seed.json");
		File.WriteAllText(seed, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")).Replace("\"xpBonus\": 0.5", "\"xpBonus\": " + bonus));
		return new[] {"--seed", seed};
	}

	/// <summary>What the start printed for the n-th command that is exactly cmd (up to the next command).</summary>
	static string Part(string output, string cmd, int n = 1) {
		cmd = cmd.TrimEnd('/');
		string[] parts = output.Replace("\r", "").Split("\n> ");
		return parts.Where(p => p.StartsWith(cmd + "\n") || p == cmd).Skip(n - 1).FirstOrDefault() ?? "";
	}

	/// <summary>The text of the label at path in a show listing, null when not shown.</summary>
	static string Label(string text, string path) {
		Match m = Regex.Match(text, "^" + Regex.Escape(path) + ": (.*)$", RegexOptions.Multiline);
		return m.Success ? m.Groups[1].Value : null;
	}

	static int Int(string text, string path) {
		string s = Label(text, path);
		Assert.True(s != null, path + " not shown in:\n" + text);
		return int.Parse(s);
	}

	/// <summary>Stars by L01's thresholds 300/600/900.</summary>
	static int Stars(int score) {
		return score >= 900 ? 3 : score >= 600 ? 2 : score >= 300 ? 1 : 0;
	}

	/// <summary>Whether the shown equation "a op b = c" holds.</summary>
	static bool Holds(string equation) {
		Match m = Regex.Match(equation, @"^(-?\d+) ([+\-×]) (-?\d+) = (-?\d+)$");
		Assert.True(m.Success, "unexpected equation " + equation);
		long a = long.Parse(m.Groups[1].Value), b = long.Parse(m.Groups[3].Value), c = long.Parse(m.Groups[4].Value);
		return (m.Groups[2].Value == "+" ? a + b : m.Groups[2].Value == "-" ? a - b : a * b) == c;
	}

	static void AssertStars(string text, string prefix, int stars) {
		for(int i = 1; i <= 3; i++)
			Assert.Contains(prefix + "Star" + i + (i <= stars ? " [img_stage1]" : " [img_stage2]"), text);
	}

	[Fact]
	public void MenuHud() {
		string output = Run(Play.Register + "; show Menu(Clone)/Hud; press Menu(Clone)/Bar/Profile; wait 1; show Menu(Clone)/Tabs; "
			+ "press Menu(Clone)/Bar/Level; wait 1; show Menu(Clone)/Tabs; " + ToBegin + "; " + PlayL01 + "; press " + Q + "Result/Back; wait 1; "
			+ "show Menu(Clone)/Hud; wait 3; show Menu(Clone)/Hud", XpBonus("-1"));
		string start = Part(output, "show Menu(Clone)/Hud");
		foreach(string line in new[] {"Name: Alice", "Level: Lv 1", "Xp: 0.0%", "Coins: 1000", "Credits: 20", "Gems: 10", "Energy: 20/20", "Mail/Alert [img_alert]"})
			Assert.Contains(Hud + line, start);
		Assert.DoesNotContain(Hud + "Refill", start);
		string profile = Part(output, "show Menu(Clone)/Tabs"), level = Part(output, "show Menu(Clone)/Tabs", 2);
		Assert.Contains("Tabs/Profile/PlayTime", profile);
		Assert.DoesNotContain("Tabs/Level/", profile);
		Assert.Contains("Tabs/Level/Panels/List/Level/Name", level);
		Assert.DoesNotContain("Tabs/Profile", level);
		// a stage costs 2 of 20 energy: the refill countdown runs from 5:00 and ticks down
		string after = Part(output, "show Menu(Clone)/Hud", 2), later = Part(output, "show Menu(Clone)/Hud", 3);
		Assert.Contains(Hud + "Energy: 18/20", after);
		Assert.Contains(Hud + "EnergyBar (0.90)", after);
		Match t1 = Regex.Match(after, @"Hud/Refill: (\d):(\d\d)"), t2 = Regex.Match(later, @"Hud/Refill: (\d):(\d\d)");
		Assert.True(t1.Success && t2.Success, "no refill countdown:\n" + after);
		int s1 = int.Parse(t1.Groups[1].Value) * 60 + int.Parse(t1.Groups[2].Value), s2 = int.Parse(t2.Groups[1].Value) * 60 + int.Parse(t2.Groups[2].Value);
		Assert.InRange(s1, 280, 300);
		Assert.InRange(s1 - s2, 2, 4);
	}

	[Fact]
	public void LevelSelect() {
		string output = Run(Play.Register + "; show " + P + "List; press Menu(Clone)/Tabs/Level/Side; wait 1; show " + P + "List; wait 2; show " + P
			+ "List; press Menu(Clone)/Tabs/Level/Main; wait 1; press " + P + "List/Level; wait 1; show " + P + "Stages; press " + P + "Stages/Stage; wait 1; show "
			+ B.TrimEnd('/') + "; " + PlayL01 + "; wait 3; show " + Q + "Result/Score; press " + Q + "Result/Back; wait 1; show " + P + "List; press " + P
			+ "List/Level; wait 1; show " + P + "Stages; press " + P + "Stages/Stage; wait 1; show " + B.TrimEnd('/'));
		string main = Part(output, "show " + P + "List");
		Assert.Contains("List/Level/Name: Cave of Sums", main);
		Assert.Contains("List/Level/Done: 0/3", main);
		Assert.DoesNotContain("List/Level(Clone)", main);
		// the bundled side quest untimed, the server's with their time left counting down
		string side = Part(output, "show " + P + "List", 2), later = Part(output, "show " + P + "List", 3);
		Assert.Contains("List/Level/Name: Side Quest", side);
		Assert.DoesNotContain("List/Level/Timer", side);
		Assert.Contains("List/Level(Clone)/Name: Weekend Trial", side);
		Func<string, int> timer = s => (Label(s, P + "List/Level(Clone)/Timer") ?? "0").Split(':').Aggregate(0, (t, v) => t * 60 + int.Parse(v));
		Assert.InRange(timer(side), 71 * 3600, 72 * 3600);
		Assert.InRange(timer(side) - timer(later), 1, 3);
		string stages = Part(output, "show " + P + "Stages");
		Assert.Contains("Stages/Back/Label: Cave of Sums", stages);
		Assert.Contains("Stages/Stage/Name: Add & Subtract 1", stages);
		Assert.Contains("Stages/Stage/Energy: Energy:2", stages);
		Assert.DoesNotContain("Stage(Clone)", stages);
		string begin = Part(output, "show " + B);
		foreach(string line in new[] {"Level: Cave of Sums", "Stage: Add & Subtract 1", "Pass/Value: 300", "Best/Value: - -", "Time/Value: 60s", "Energy: Energy:2", "Start/Label: Start"})
			Assert.Contains(B + line, begin);
		AssertStars(begin, B + "Stars/", 0);
		// after one play: the score is mine and the server's best, a passed stage opens the next one
		int score = Int(Part(output, "show " + Q + "Result/Score"), Q + "Result/Score"), stars = Stars(score);
		Assert.Contains("List/Level/Done: " + (stars > 0 ? 1 : 0) + "/3", Part(output, "show " + P + "List", 4));
		Assert.Equal(stars > 0, Part(output, "show " + P + "Stages", 2).Contains("Stages/Stage(Clone)/Name: Add & Subtract 2"));
		string after = Part(output, "show " + B, 2);
		AssertStars(after, B + "Stars/", stars);
		if(score > 0) {
			Assert.Contains(B + "MyScore/Value: " + score, after);
			Assert.Contains(B + "Best/Value: " + score, after);
		}
	}

	[Fact]
	public void BoostItems() {
		string I = B + "Items/";
		string output = Run(Play.Register + "; press Menu(Clone)/Bar/Others; press Menu(Clone)/Tabs/Others/Home/MailBox; wait 1; "
			+ "press Menu(Clone)/Tabs/Others/MailBox/Row(Clone); wait 1; show Menu(Clone)/Tabs/Others/Mail/Body; call Menu(Clone)/Tabs/Others/Mail collectReward; "
			+ "press Menu(Clone)/Bar/Level; " + ToBegin + "; show " + I + "time1; press " + I + "time1; show " + I + "time1; show TextEffect; press " + I + "time1; show "
			+ I + "time1; press " + I + "time2; show " + I + "time2; press " + I + "time1; press " + B + "Start; show " + Q + "HUD/Time; wait 4.6; " + O
			+ "; wait 70; press " + Q + "Result/Retry; wait 1; show " + I + "time1");
		Assert.Contains("Subject: A gift of time", output);
		Assert.Contains(I + "time1/Count: x2", Part(output, "show " + I + "time1"));
		// chosen: highlighted, shown as if used, its description floats up; chosen again: off
		string chosen = Part(output, "show " + I + "time1", 2);
		Assert.Contains(I + "time1 [txt_bg17]", chosen);
		Assert.Contains(I + "time1/Count: x1", chosen);
		Assert.Matches(@"TextEffect: \S", Part(output, "show TextEffect"));
		string off = Part(output, "show " + I + "time1", 3);
		Assert.Contains(I + "time1 [txt_bg6]", off);
		Assert.Contains(I + "time1/Count: x2", off);
		// none in stock: not chosen
		Assert.Contains(I + "time2 [txt_bg6]", Part(output, "show " + I + "time2"));
		Assert.Contains(I + "time2/Count: x0", Part(output, "show " + I + "time2"));
		// time +10%: 66 s instead of 60; one hourglass used up
		Assert.Contains(Q + "HUD/Time: 66.0s", output);
		string used = Part(output, "show " + I + "time1", 4);
		Assert.Contains(I + "time1 [txt_bg6]", used);
		Assert.Contains(I + "time1/Count: x1", used);
	}

	[Fact]
	public void Quiz() {
		string output = Run(Play.Register + "; " + ToBegin + "; press " + B + "Start; show Quiz(Clone); " + PlayL01 + "; show Quiz(Clone); show; wait 3; "
			+ "press " + Q + "Result/Back; wait 1; press Menu(Clone)/Tabs/Level/Side; press " + P + "List/Level(Clone); wait 1; press " + P + "Stages/Stage; wait 1; "
			+ "press " + B + "Start; wait 4.6; " + O + "; show " + Q + "Questions; wait 70; press " + Q + "Result/Back; wait 1; "
			+ "press Menu(Clone)/Tabs/Level/Side; press " + P + "List/Level(Clone); wait 1; press " + P + "Stages/Stage(Clone); wait 1; press " + B + "Start; "
			+ "show " + Q + "HUD; wait 4.6; " + O + "; " + O + "; show");
		// count-down over a greyed screen
		string count = Part(output, "show Quiz(Clone)");
		Assert.Contains(Q + "Count: 3", count);
		Assert.Contains(Q + "Grey [grey]", count);
		Assert.Contains(Q + "HUD/Left: 5", count);
		// mode 0 (L01): every answer O; rights and wrongs follow the equations shown
		string[] rows = {"Q", "Q(Clone)", "Q(Clone)#2", "Q(Clone)#3", "Q(Clone)#4"};
		string before = Part(output, "show " + Q + "Questions"), after = Part(output, "show Quiz(Clone)", 2);
		int right = 0, combo = 0, score = 0;
		foreach(string row in rows) {
			string eq = Label(before, Q + "Questions/" + row + "/Equation");
			Assert.True(eq != null, row + " not shown:\n" + before);
			Assert.Contains(Q + "Questions/" + row + "/Mark [o]", after);
			bool ok = Holds(eq);
			Assert.Equal(!ok, after.Contains(Q + "Questions/" + row + "/Cross: -----"));
			combo = ok ? combo + 1 : 0;
			if(ok) {
				right++;
				score += combo > 1 ? 100 + 25 * (combo - 1) : 100;
			}
			Assert.Equal(ok ? "Combo x" + combo : "", Label(after, Q + "Questions/" + row + "/Combo"));
		}
		Assert.Equal(right, Int(after, Q + "HUD/Right"));
		Assert.Equal(5 - right, Int(after, Q + "HUD/Wrong"));
		Assert.Contains(Q + "HUD/Left: 0", after);
		Assert.DoesNotContain(Q + "HUD/AB", after);	// the a/b bar is for algebra stages only
		Assert.Equal(score, Int(after, Q + "HUD/Score"));
		// each wrong answer: -3 s, vibration, shaking dust; each right one closes the gate
		string roots = Part(output, "show"), answers = output.Substring(output.IndexOf("> show " + Q + "Questions"));
		answers = answers.Substring(0, answers.IndexOf("> show Quiz(Clone)\n"));
		Assert.Equal(5 - right, Regex.Matches(roots, @"^TextEffect(#\d)?: -3\.0s$", RegexOptions.Multiline).Count);
		Assert.Equal(5 - right, Regex.Matches(answers, "^Handheld.Vibrate$", RegexOptions.Multiline).Count);
		Assert.Equal(right > 0, answers.Contains("Animation.Play: close (Gate)"));
		Assert.Contains("Waypoint: Agent at wp", output);
		// mode 2 (Weekend Trial 1): one question at a time
		string one = Part(output, "show " + Q + "Questions", 2);
		Assert.False(string.IsNullOrEmpty(Label(one, Q + "Questions/Q(Clone)/Equation")), "the next question is not shown:\n" + one);
		Assert.Equal("", Label(one, Q + "Questions/Q(Clone)#2/Equation"));
		// mode 1 (Weekend Trial 2): endless, +2 s for a right answer, -1 s for a wrong one
		Assert.Contains(Q + "HUD/Left: ∞", Part(output, "show " + Q + "HUD"));
		string endless = Part(output, "show", 2);
		int right2 = Int(endless, Q + "HUD/Right");
		Assert.Equal(right2, Regex.Matches(endless, @"^TextEffect(#\d)?: \+2s$", RegexOptions.Multiline).Count);
		Assert.Equal(2 - right2, Regex.Matches(endless, @"^TextEffect(#\d)?: -[01]\.0s$", RegexOptions.Multiline).Count);
	}

	[Fact]
	public void Result() {
		string device = Play.NewDevice(), R = Q + "Result/";
		string output = Play.Run(device, "wait 5; press Screens/Login/Main/Google; wait 8; " + ToBegin + "; " + PlayL01 + "; show " + R + "Score; wait 0.3; show; wait 3; show "
			+ R.TrimEnd('/') + "; press " + R + "Next; press " + R + "Retry; wait 1; show " + B + "Stage; " + TimeOut + "; show " + R.TrimEnd('/') + "; press " + R + "Retry; wait 1; show " + B
			+ "Stage; " + TimeOut + "; press " + R + "Back; wait 1; show " + P + "List");
		string result = Part(output, "show " + R);
		int score = Int(result, R + "Score"), stars = Stars(score);
		Assert.True(score == 0 || Int(Part(output, "show " + R + "Score"), R + "Score") < score, "the score does not count up");
		AssertStars(result, R, stars);
		Assert.Contains(R + "WinLose [" + (stars > 0 ? "a04" : "a05") + "]", result);
		// coins and XP of L01 (20, 30) halved below the pass mark, coins x1.25 at 2 stars, x2 at 3; the server's special bonus x1.5
		Assert.Equal((int)(20 * (stars == 0 ? 0.5f : stars == 3 ? 2f : stars == 2 ? 1.25f : 1f) * 1.5f), Int(result, R + "Coin"));
		Assert.Equal(stars > 0 ? 45 : 22, Int(result, R + "XP"));
		Assert.Equal(stars > 0, result.Contains(R + "LevelUp: Level up!"));
		Assert.Equal(score > 0, result.Contains(R + "HiScore [hiscore]"));
		Assert.Equal(stars > 0, result.Contains(R + "Next [button]"));
		// the stage score sent: its loot mailed; achievements reported to Google Play; the quiz log kept
		Assert.Matches(@"TextEffect(#\d)?: Loot: Coins 100", Part(output, "show"));
		Assert.Matches(@"TextEffect(#\d)?: Loot sent to your mailbox!", Part(output, "show"));
		Assert.Contains("achievement unlocked achievement_082", output);
		Assert.Equal(score > 0, output.Contains("achievement unlocked achievement_086"));
		Assert.Contains("\"qlog\"", File.ReadAllText(Path.Combine(device, "prefs.json")));
		// next (after a win) or retry: the begin panel of the next or the same stage
		string stage = stars > 0 ? "Add & Subtract 2" : "Add & Subtract 1";
		Assert.Contains(B + "Stage: " + stage, Part(output, "show " + B + "Stage"));
		// time out: no stars, no next; retry stays on the stage; back goes to the level list
		string lost = Part(output, "show " + R, 2);
		Assert.Contains(R + "WinLose [a05]", lost);
		Assert.Contains(R + "Score: 0", lost);
		Assert.DoesNotContain(R + "Next", lost);
		Assert.Contains(B + "Stage: " + stage, Part(output, "show " + B + "Stage", 2));
		Assert.Contains(P + "List/Level/Name: Cave of Sums", Part(output, "show " + P + "List"));
		// left at once, during the XP bar: the run's XP (x10: 300 or 150) and its level-ups count as if waited for
		output = Run(Play.Register + "; " + ToBegin + "; " + PlayL01 + "; show " + R + "WinLose; press " + R + "Back; wait 1; show Menu(Clone)/Hud", XpBonus("9"));
		string hud = Part(output, "show Menu(Clone)/Hud");
		bool won = Part(output, "show " + R + "WinLose").Contains("[a04]");
		Assert.Contains(Hud + (won ? "Level: Lv 5" : "Level: Lv 4"), hud);
		Assert.Contains(Hud + (won ? "Xp: 51.9%" : "Xp: 16.7%"), hud);
	}

	[Fact]
	public void QuickBuy() {
		// ten plays of 2 energy each, with no XP (so no level-up refills energy)
		string play = "; " + PlayL01 + "; press " + Q + "Result/Retry; wait 1";
		string output = Run(Play.Register + "; " + ToBegin + string.Concat(Enumerable.Repeat(play, 10)) + "; show " + Hud + "Energy; show " + B
			+ "Start; press " + B + "Start; show " + B + "QuickBuy; press " + B + "QuickBuy/Buy; wait 1; show " + B + "Start; show Menu(Clone)/Hud"
			+ string.Concat(Enumerable.Repeat(play, 10)) + "; press " + B + "Start; press " + Hud + "AddGems" + string.Concat(Enumerable.Repeat("; press Menu(Clone)/GemConvert/Coin", 5))
			+ "; press Menu(Clone)/GemConvert/Close; press " + B + "QuickBuy/Buy; wait 1; show Menu(Clone)/Hud", XpBonus("-1"));
		Assert.Contains(Hud + "Energy: 0/20", Part(output, "show " + Hud + "Energy"));
		Assert.Contains(B + "Start/Label: Not enough energy", Part(output, "show " + B + "Start"));
		Assert.Contains(B + "QuickBuy/Text: Refill energy for 3 gems?", Part(output, "show " + B + "QuickBuy"));
		Assert.Contains(B + "Start/Label: Start", Part(output, "show " + B + "Start", 2));
		Assert.DoesNotContain("QuickBuy", Part(output, "show " + B + "Start", 2));
		string hud = Part(output, "show Menu(Clone)/Hud");
		Assert.Contains(Hud + "Energy: 20/20", hud);
		Assert.Contains(Hud + "Gems: 7", hud);
		Assert.DoesNotContain(Hud + "Refill", hud);
		// the gems converted to 2 while the offer is open: the refill is not sold
		hud = Part(output, "show Menu(Clone)/Hud", 2);
		Assert.Contains(Hud + "Gems: 2", hud);
		Assert.Contains(Hud + "Energy: 0/20", hud);
	}

	[Fact]
	public void ItemShop() {
		string I = Shop + "Items/", buy = "; press " + I + "Buy";
		string output = Run(Play.Register + "; press Menu(Clone)/Bar/Shop; wait 1; press " + I + "time3; show " + I.TrimEnd('/') + "; press " + I + "time1; show " + I.TrimEnd('/')
			+ string.Concat(Enumerable.Repeat(buy, 5)) + "; show " + I + "time1; show " + Hud + "Coins" + buy + "; show Menu(Clone)/GemConvert; press Menu(Clone)/GemConvert/Coin; "
			+ "press Menu(Clone)/GemConvert/Close" + string.Concat(Enumerable.Repeat(buy, 5)) + "; show " + I + "time1; show Menu(Clone)");
		string credit = Part(output, "show " + I), coin = Part(output, "show " + I, 2);
		Assert.Contains(I + "Currency [img_playinfo5]", credit);
		Assert.Contains(I + "Price: 5", credit);
		Assert.Contains(I + "Name: Time +10%", coin);
		Assert.Contains(I + "Currency [img_playinfo3]", coin);
		Assert.Contains(I + "Price: 200", coin);
		// five at 200 use up the 1000 coins; one more offers gem conversion
		Assert.Contains(I + "time1/Count: x5", Part(output, "show " + I + "time1"));
		Assert.Contains(Hud + "Coins: 0", Part(output, "show " + Hud + "Coins"));
		Assert.Contains("Menu(Clone)/GemConvert/Coin [img_playinfo3]", Part(output, "show Menu(Clone)/GemConvert"));
		// a gem for 1000 coins, then Buy buys four more to the stock limit of 9; the fifth press buys nothing
		Assert.Contains(I + "time1/Count: x9", Part(output, "show " + I + "time1", 2));
		string end = Part(output, "show Menu(Clone)");
		Assert.Contains(Hud + "Coins: 200", end);
		Assert.Contains(Hud + "Gems: 9", end);
		Assert.DoesNotContain("GemConvert", end);
	}

	[Fact]
	public void GemConversion() {
		string output = Run(Play.Register + "; press " + Hud + "AddGems; show Menu(Clone)/GemConvert; press Menu(Clone)/GemConvert/Coin; show Menu(Clone)/Hud; "
			+ "press Menu(Clone)/GemConvert/Credit" + string.Concat(Enumerable.Repeat("; press Menu(Clone)/GemConvert/Coin", 9)) + "; press Menu(Clone)/GemConvert/Credit; "
			+ "press Menu(Clone)/GemConvert/Close; show Menu(Clone)");
		Assert.Contains("Menu(Clone)/GemConvert/Text: One gem for 1000 coins or 5 credits", Part(output, "show Menu(Clone)/GemConvert"));
		string coins = Part(output, "show Menu(Clone)/Hud");
		Assert.Contains(Hud + "Coins: 2000", coins);
		Assert.Contains(Hud + "Gems: 9", coins);
		string end = Part(output, "show Menu(Clone)");
		// the gems used up by Coin: Credit converts no more
		Assert.Contains(Hud + "Credits: 25", end);
		Assert.Contains(Hud + "Gems: 0", end);
		Assert.Contains(Hud + "Coins: 10000", end);
		Assert.DoesNotContain("GemConvert", end);
	}

	[Fact]
	public void GemPurchase() {
		string G = Shop + "Gems/";
		string output = Run(Play.Register + "; press Menu(Clone)/Bar/Shop; press " + Shop + "ShowGems; wait 1; show " + Shop.TrimEnd('/') + "; offline; press " + G + "Gem10; wait 1; online; press "
			+ G + "Gem10; wait 1; press " + G + "Gem850; wait 1; show " + Hud + "Gems");
		string gems = Part(output, "show " + Shop);
		Assert.Contains(G + "Gem850/Count: 1275 gems", gems);
		Assert.DoesNotContain(Shop + "Items/", gems);
		// a press offline gets no transaction ID and blocks no later one; the billing stand-in answers unpaid: nothing is added
		Assert.Contains("Billing: purchase of currency.gem.10 not paid", output);
		Assert.Contains("Billing: purchase of currency.gem.850 not paid", output);
		Assert.Contains(Hud + "Gems: 10", Part(output, "show " + Hud + "Gems"));
	}
}
