/*
 * Drives the game through text scripts of commands ("press", "show", "call", "type", "wait",
 * "dialog", "offline", "online") given to Play.Run, then asserts on the text it prints, which also
 * carries GameServer's console lines. PlayRegistered puts Play.Register in front of each script
 * and fails the test on any "error:" text. Out cuts the printed text into one chunk per command,
 * so an assertion can look at only the first or last run of a command that repeats. Some tests
 * make a second run on a new device with an FB_USER_ID setting, so that the Facebook login reaches
 * a seeded player.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menu's others, profile and settings tabs, cloud save and the rating prompt, played through the start.</summary>
public class MenuTests {
	/// <summary>
	/// SettingsTab has no trailing slash, unlike the other tab paths, so callers add "/" for child
	/// objects and use it bare when calling the tab's own methods.
	/// </summary>
	const string M = "Menu(Clone)/", Others = M + "Tabs/Others/", ProfileTab = M + "Tabs/Profile/", SettingsTab = M + "Tabs/Settings";
	/// <summary>
	/// Ends at "Home/", so callers append the button name directly, as in OpenOthers + "Checkin".
	/// </summary>
	const string OpenOthers = "press " + M + "Bar/Others; press " + Others + "Home/";
	const string Leaders = Others + "Leaders", Bugs = Others + "Bugs";

	/// <summary>
	/// The "error:" check covers the whole output, so a script here must not trigger any error
	/// text; a new device is used unless a test passes its own.
	/// </summary>
	static string PlayRegistered(string commands, string device = null) {
		string o = Play.Run(device ?? Play.NewDevice(), Play.Register + "; " + commands);
		Assert.DoesNotContain("error:", o);
		return o;
	}

	/// <summary>What the given command printed, at its first (or last) run.</summary>
	static string Out(string o, string command, bool last = false) {
		// Each echoed command starts a chunk after "\n> ". Matching command + "\n" keeps "show X"
		// from also matching "show X/Y". First() and Last() throw when the command never ran.
		IEnumerable<string> runs = o.Split("\n> ").Where(p => p.StartsWith(command + "\n"));
		return last ? runs.Last() : runs.First();
	}

	[Fact]
	public void Checkin() {
		string c = Others + "Checkin";
		// collect is called twice on the same day; the second call must add nothing.
		string o = PlayRegistered(OpenOthers + "Checkin; show " + c + "; call " + c + " collect; wait 1; show " + c + "; show " + M + "Hud/Coins; call " + c + " collect; wait 1; show " + M + "Hud/Coins");
		Assert.Contains(c + "/Reward: Day 1 reward\nCoins 500", o);
		Assert.Contains(c + "/Collect/Label: Collect\n", o);
		Assert.Contains(c + "/Collect/Label: Collected", o);
		Assert.Contains(M + "Hud/Coins: 1500", o);
		// The last Hud/Coins still reads 1500, the 1000 start plus the 500 day-1 reward, so the
		// repeated collect gave no coins.
		Assert.Contains(M + "Hud/Coins: 1500", Out(o, "show " + M + "Hud/Coins", true));
	}

	[Fact]
	public void Mail() {
		string box = Others + "MailBox/", mail = Others + "Mail";
		// Row(Clone)#2 is the Welcome! mail. It is opened, its gem attachment is collected, then
		// it is deleted, and the box is shown again.
		string o = PlayRegistered("show " + M + "Hud/Mail; press " + M + "Hud/Mail; wait 1; show " + Others + "MailBox; show " + M + "Hud/Mail; press " + box + "Row(Clone)#2; wait 1; show "
			+ mail + "; call " + mail + " collectReward; wait 1; show " + mail + "/Attachment; show " + M + "Hud/Gems; call " + mail + " deleteMail; wait 1; show " + Others + "MailBox");
		Assert.Contains(M + "Hud/Mail/Alert [img_alert]", Out(o, "show " + M + "Hud/Mail"));
		// Opening the unread mail clears the Hud alert by the last show.
		Assert.DoesNotContain("Alert", Out(o, "show " + M + "Hud/Mail", true));
		Assert.Contains(box + "Row(Clone)#2/Subject: Welcome!", o);
		Assert.Contains(box + "Row(Clone)#2/State: Unread", o);
		Assert.Contains(mail + "/Body: From: Dungeon Keeper\nSubject: Welcome!", o);
		Assert.Contains(mail + "/Attachment/Label: Attachment:\nGems 10", o);
		Assert.Contains(mail + "/Attachment/Collect/Label: Collected", o);
		Assert.Contains(M + "Hud/Gems: 20", o);
		string after = Out(o, "show " + Others + "MailBox", true);
		Assert.Contains("Subject: Daily check-in", after);
		Assert.Contains("Subject: A gift of time", after);
		// After the delete only the other mails remain in the box.
		Assert.DoesNotContain("Welcome!", after);
	}

	[Fact]
	public void Leaderboards() {
		string o = PlayRegistered(OpenOthers + "Leaders; show " + Leaders + "; press " + Leaders + "/Top; show " + Leaders + "/Board; press " + Leaders
			+ "/Coin; show " + Leaders + "/Title; press " + Leaders + "/Friends; press " + Leaders + "/Trophy; show " + Leaders);
		Assert.Contains(Leaders + "/Title: Level Leaderboard", o);
		// Alice has level 0 here, so on the level board she sits below the seeded players at No.6,
		// in red.
		Assert.Contains(Leaders + "/MyRank/Value: No.6", o);
		Assert.Matches(Regex.Escape("No.5\u3000Emil") + "\u3000*2\n" + Regex.Escape("[FF0000]No.6\u3000Alice"), o);
		Assert.Matches(Regex.Escape(Leaders + "/Board/Body: No.1\u3000Fiona") + "\u3000*20\nNo.2\u3000Bella\u3000*12\n(No.\\d\u3000\\w+\u3000*\\d\n){3}No.6\u3000Alice\u3000*0\n", o);
		Assert.Contains(Leaders + "/Title: Coins Leaderboard", o);
		Assert.Contains(Leaders + "/Title: Trophies Leaderboard", o);
		// Only one board may print Alice first and in red: the final show, after the Friends and
		// Trophy presses.
		Assert.Single(Regex.Matches(o, Regex.Escape("Body: [FF0000]No.1\u3000Alice")));
	}

	[Fact]
	public void Profile() {
		string device = Play.NewDevice();
		string o = PlayRegistered("press " + M + "Bar/Profile; wait 1; show " + M + "Tabs/Profile; press " + ProfileTab + "Share; press " + ProfileTab + "Share; press "
			+ ProfileTab + "GoogleShare; press " + ProfileTab + "Invite; wait 1; show " + M + "Hud/Coins", device);
		// Both the Facebook post and the Google share must carry this same stats line.
		string stats = "Play time:0.00 hours, Best score:0, Best combo:0, Rank:6";
		Assert.Contains(ProfileTab + "PlayTime/Value: 0.00 hours", o);
		Assert.Contains(ProfileTab + "HiScore/Value: 0", o);
		Assert.Contains(ProfileTab + "HiCombo/Value: 0", o);
		Assert.Contains(ProfileTab + "Rank/Value: 6", o);
		Assert.Contains("Facebook: logged in as 100000000000001", o);
		// The device value is used as a directory, so the picture file is looked up inside it.
		Assert.True(File.Exists(Path.Combine(device, "100000000000001.png")), "the Facebook login loads and keeps the profile picture");
		Assert.Matches("Facebook: post: .*" + Regex.Escape(stats), o);
		Assert.Contains("Share (com.google.android.apps.plus): ", o);
		Assert.Contains(stats + " [image]", o);
		Assert.Contains("Facebook: app request", o);
		Assert.Contains(M + "Hud/Coins: 5000", o);
		// A new device signs in with a seeded Facebook id, then opens Profile and Trophies.
		// Switching bars between them must unlock achievement_074.
		o = Play.Run(Play.NewDevice(), "wait 5; press Screens/Login/Main/Facebook; wait 10; press " + M + "Bar/Profile; press " + ProfileTab + "Trophies; press " + M + "Bar/Others; press "
			+ M + "Bar/Profile", "FB_USER_ID=100000000000002");
		Assert.Contains("Google Play: achievement unlocked achievement_074", o);
		// a device player's first Share links Facebook with the token it holds: its friends list on the friends board after a stage
		string level = M + "Tabs/Level/Panels/";
		o = PlayRegistered("press " + M + "Bar/Profile; press " + ProfileTab + "Share; wait 1; press " + M + "Bar/Level; press " + level + "List/Level; press " + level + "Stages/Stage; press "
			+ level + "Begin/Start; wait 70; press Quiz(Clone)/Result/Back; wait 2; " + OpenOthers + "Leaders; press " + Leaders + "/Friends; show " + Leaders + "/Board");
		// After the Share link and one stage, Bella tops the friends board.
		Assert.Contains(Leaders + "/Board/Body: No.1\u3000Bella", o);
	}

	[Fact]
	public void Trophies() {
		string o = PlayRegistered("press " + M + "Bar/Profile; press " + ProfileTab + "Trophies; wait 1; press " + ProfileTab + "GoogleShare; wait 6; press " + ProfileTab + "Trophies");
		string trophies = "press " + ProfileTab + "Trophies";
		// "[^>]*" keeps the match inside one command's chunk, since each echoed command starts
		// with "> ".
		Assert.Matches("Google Play: connected as Google Player[^>]*Achievements: 0 unlocked", Out(o, trophies));
		Assert.Contains("Google Play: achievement unlocked achievement_080", o);
		// The second Trophies press must not connect again, and it lists the achievement unlocked
		// by GoogleShare.
		Assert.DoesNotContain("connected", Out(o, trophies, true));
		Assert.Contains("Achievements: 1 unlocked: achievement_080", Out(o, trophies, true));
	}

	[Fact]
	public void BugReport() {
		string o = PlayRegistered(OpenOthers + "Bugs; wait 1; show " + Bugs + "/Log; offline; type " + Bugs + "/Input It froze; call " + Bugs + "/Input OnSubmit; wait 1; online; type " + Bugs
			+ "/Input The timer froze; call " + Bugs + "/Input OnSubmit; wait 1; show "
			+ Bugs + "/Log; press " + Bugs + "/Back; press " + Others + "Home/Bugs; wait 1; show " + Bugs + "/Log");
		// sent is the second run of the log show, taken with ElementAt(1) because Out gives only
		// the first or last run.
		string log = "show " + Bugs + "/Log", first = Out(o, log), sent = o.Split("\n> ").Where(p => p.StartsWith(log)).ElementAt(1);
		Assert.Contains(Bugs + "/Log | [FF0000]Hello! Tell us about any problem you found.[-]", first);
		Assert.DoesNotContain("Alice", first);
		// a message that failed to send gets no auto-reply; the first one sent does
		Assert.Contains(Bugs + "/Log | Alice: It froze\n" + Bugs + "/Log | Alice: The timer froze\n" + Bugs + "/Log | [FF0000]Thanks! We received your message and will reply soon.[-]", sent);
		// Opening Bugs again rebuilds the log from the server thread: the message sent online and
		// one server reply.
		Assert.Contains(Bugs + "/Log | Alice: The timer froze\n" + Bugs + "/Log | Support: Thank you for your message!", Out(o, log, true));
		// The message typed while offline never reached the server, so it is gone after the
		// reload.
		Assert.DoesNotContain("It froze", Out(o, log, true));
	}

	[Fact]
	public void Settings() {
		string s = SettingsTab + "/";
		// Volumes are set through set_value. The Jp button and applySettings switch the language,
		// checked on the Profile tab's labels.
		string o = PlayRegistered("press " + M + "Bar/Settings; show " + s + "Sound; call " + s + "Sound set_value 0.3; call " + s + "Music set_value 0.6; call " + SettingsTab
			+ " applyMusic; press " + s + "Jp; call " + SettingsTab + " applySettings; press " + M + "Bar/Profile; show " + ProfileTab + "PlayTime; press " + M + "Bar/Settings; show " + SettingsTab);
		// Sound starts at 1.00 before set_value changes it.
		Assert.Contains(s + "Sound (1.00)", o);
		Assert.Contains(ProfileTab + "PlayTime: プレイ時間", o);
		Assert.Contains(ProfileTab + "PlayTime/Value: 0.00時間", o);
		Assert.Contains(s + "Sound (0.30)", o);
		Assert.Contains(s + "Music (0.60)", o);
	}

	// A new player's login finds no cloud copy and the local one stays; uploads follow each save while cloud save is on.
	// A new device signing in with a seeded player's Facebook id gets that player's copy; at the next start (a fresh server) the newer local copy wins.
	[Fact]
	public void CloudSave() {
		string s = SettingsTab + "/";
		// Checks in with cloud save on, turns it off, collects the Welcome! gems, then turns it
		// back on. Each applySettings is followed by a wait so the upload can finish.
		string o = PlayRegistered("show " + M + "Hud/Coins; " + OpenOthers + "Checkin; call " + Others + "Checkin collect; wait 2; press " + M + "Bar/Settings; press " + s
			+ "CloudOff; call " + SettingsTab + " applySettings; wait 2; " + OpenOthers + "MailBox; press " + Others + "MailBox/Row(Clone)#2; call " + Others
			+ "Mail collectReward; wait 2; press " + M + "Bar/Settings; press " + s + "CloudOn; call " + SettingsTab + " applySettings; wait 2");
		Assert.Contains("Server: cloud save of Alice sent (0 chars)", o);
		Assert.Contains(M + "Hud/Coins: 1000", o);
		List<string> stored = Regex.Matches(o, "Server: cloud save of Alice stored: (.*)").Select(x => x.Groups[1].Value).ToList();
		// An upload after the check-in holds coin 1500, gem 10 and cloudSave 1.
		Assert.Contains(stored, x => x.Contains("\"coin\":1500,") && x.Contains("\"gem\":10,") && x.Contains("\"cloudSave\":1"));
		// No upload ever carries cloudSave 0, so turning cloud save off stores nothing to the
		// server.
		Assert.DoesNotContain(stored, x => x.Contains("\"cloudSave\":0"));
		// Turning cloud save back on uploads the gems collected while it was off: 10 + 10 = 20.
		Assert.Contains("\"gem\":20,", stored.Last());
		Assert.Contains("\"cloudSave\":1", stored.Last());
		string device = Play.NewDevice(), login = "wait 5; press Screens/Login/Main/Facebook; wait 10; show " + M + "Hud", carlos = "FB_USER_ID=100000000000003";
		o = Play.Run(device, login + "; press " + M + "Tabs/Level/Panels/List/Level; show " + M + "Tabs/Level/Panels/Stages/Stage; " + OpenOthers + "Checkin; call " + Others + "Checkin collect; wait 2", carlos);
		// The HUD shows Carlos's seeded name and level, which come from the cloud copy on the new
		// device.
		Assert.Contains(M + "Hud/Name: Carlos\n" + M + "Hud/Level: Lv 7", o);
		// 6200 is the cloud copy's coin count; the check-in adds 500, so 6700 is left in the local
		// copy.
		Assert.Contains(M + "Hud/Coins: 6200", o);
		Assert.Contains("Stages/Stage/Stars/Star2 [img_stage1]", o);
		Assert.Contains(M + "Hud/Coins: 6700", Play.Run(device, login, carlos));
	}

	// A device whose first nine stages have a star each; after the next result the prompt shows, once.
	[Fact]
	public void RatingPrompt() {
		string device = Play.NewDevice();
		// A local save made by hand for a device that has no server player yet.
		Dictionary<string, object> save = new Dictionary<string, object> {
			["playerName"] = "Alice", ["level"] = 1, ["coin"] = 1000, ["energyCurrent"] = 20, ["sound"] = 1, ["music"] = 1, ["lang"] = "en", ["cloudSave"] = 1,
			["fbID"] = "", ["googleID"] = ""
		};
		// Stages L01 to L09, each with one star and a score of 300.
		for(int i = 1; i <= 9; i++)
			save["L0" + i] = new Dictionary<string, int> {["starEarned"] = 1, ["myScore"] = 300};
		// prefs.json keeps the save under "data", encrypted with GameSecurity.StringCipher.
		File.WriteAllText(Path.Combine(device, "prefs.json"), JsonSerializer.Serialize(new Dictionary<string, string> {
			["data"] = GameSecurity.StringCipher.Encrypt(JsonSerializer.Serialize(save))
		}));
		string level = M + "Tabs/Level/Panels/";
		string quiz = "press " + level + "List/Level; press " + level + "Stages/Stage; press " + level + "Begin/Start; wait 70; press Quiz(Clone)/Result/Back; wait 2";
		// Plays two stages and answers the first prompt with "dialog yes"; the second result must
		// not prompt again.
		string o = Play.Run(device, "wait 5; press Screens/Login/Main/Start; wait 8; " + quiz + "; dialog yes; " + quiz);
		Assert.DoesNotContain("error:", o);
		// Both results are left through Back, so both quiz runs finish.
		Assert.Equal(2, Regex.Matches(o, "Quiz\\(Clone\\)/Result/Back\nSound: Click").Count);
		Assert.Single(Regex.Matches(o, Regex.Escape("Dialog: Rate us | Enjoying the game? Please rate it! [Yes/Later]")));
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", o);
	}
}
