/*
 * Drives the game through Play.Run scripts of semicolon-separated commands such as wait, show,
 * press, type, call, key, dialog and online, then checks the printed output and the prefs.json
 * that the run saves in the device directory. Each test starts from a fresh directory from
 * Play.NewDevice. Tests that run Play.Run twice on one device check what carries over between
 * launches. The constants below are script fragments joined with "; " into longer scripts.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The start, the logins, offline play, the back key, the logs and the screen pieces.</summary>
public class StartTests {
	const string Hud = "Menu(Clone)/Hud/";
	/// <summary>
	/// Relaunches a device that already has an account: waits out the splash, presses Start, then
	/// prints the HUD name so a test can confirm the saved player came back.
	/// </summary>
	const string StartAgain = "wait 5; show Screens/Login; press Screens/Login/Main/Start; wait 8; show " + Hud + "Name";
	/// <summary>
	/// Creates the player Bob by hand, the same way on every run, so it can be used with --offline
	/// where the shared Play.Register script is not used.
	/// </summary>
	const string OfflineRegister = "wait 5; type Screens/Login/Register/Name Bob; press Screens/Login/Register/OK; wait 1";
	/// <summary>
	/// Opens the level list, picks a stage and starts it, then waits 70 seconds of game time.
	/// </summary>
	const string FirstStage = "press Menu(Clone)/Tabs/Level/Panels/List/Level; wait 1; press Menu(Clone)/Tabs/Level/Panels/Stages/Stage; wait 1; "
		+ "press Menu(Clone)/Tabs/Level/Panels/Begin/Start; wait 70";

	/// <summary>
	/// File.ReadAllText throws if prefs.json is missing, so call this only after a run that saves
	/// it.
	/// </summary>
	static string Prefs(string device) {
		return File.ReadAllText(Path.Combine(device, "prefs.json"));
	}

	[Fact]
	public void Start() {
		string output = Play.Run(Play.NewDevice(), "show; wait 5; show Screens/Login; press Screens/Login/Main/Start; show Screens/Login", "--lang", "Japanese");
		Assert.Contains("Splash/Background [splash]", output);
		Assert.Contains("Ad: init", output);
		Assert.Contains("Billing: store connected", output);
		// Carriage returns are stripped so that an empty ID line, shown before any account exists,
		// matches whichever line ending the output uses.
		Assert.Contains("Screens/Login/ID: \n", output.Replace("\r", ""));
		Assert.Contains("Screens/Login/Main/Start/Label: スタート", output);
		Assert.Contains("Screens/Login/Register/Name [input]", output);
	}

	[Fact]
	public void Register() {
		string device = Play.NewDevice();
		string output = Play.Run(device, Play.Register + "; show " + Hud + "Name; show " + Hud + "Mail; press Menu(Clone)/Tabs/Level/Side; "
			+ "show Menu(Clone)/Tabs/Level/Panels/List; press " + Hud + "Mail; wait 2; show Menu(Clone)/Tabs/Others/MailBox");
		Assert.Contains(Hud + "Name: Alice", output);
		Assert.Contains(Hud + "Mail/Alert [img_alert]", output);
		Assert.Contains("List/Level(Clone)/Name: Weekend Trial", output);
		Assert.Contains("/Subject: Welcome!", output);
		// Registering stores a "core" entry in prefs.json.
		Assert.Contains("\"core\"", Prefs(device));
	}

	[Fact]
	public void LoginAgain() {
		string device = Play.NewDevice();
		Play.Run(device, Play.Register);
		string output = Play.Run(device, StartAgain);
		// On the second launch the login screen shows the saved ID as three groups of three digits
		// and offers no Register panel.
		Assert.Matches(@"Screens/Login/ID: ID \d{3}\.\d{3}\.\d{3}", output);
		Assert.DoesNotContain("Screens/Login/Register", output);
		Assert.Contains(Hud + "Name: Alice", output);
	}

	[Fact]
	public void Facebook() {
		string device = Play.NewDevice();
		string output = Play.Run(device, "wait 5; press Screens/Login/Main/Facebook; wait 10; show " + Hud + "Name; press Menu(Clone)/Bar/Others; press Menu(Clone)/Tabs/Others/Home/Leaders; "
			+ "press Menu(Clone)/Tabs/Others/Leaders/Friends; show Menu(Clone)/Tabs/Others/Leaders/Board");
		Assert.Contains("Facebook: logged in as 100000000000001", output);
		Assert.Contains(Hud + "Name: Facebook Player", output);
		Assert.Matches("Board/Body: No.1\u3000Bella.*\nNo.2\u3000Carlos.*\nNo.3\u3000Dana.*\nNo.4\u3000Emil.*\n\\[FF0000\\]No.5\u3000Facebook Player", output);
		Assert.True(File.Exists(Path.Combine(device, "100000000000001.png")), "profile picture not cached");
		// A second launch on the same device offers Facebook but no Start button.
		output = Play.Run(device, "wait 5; show Screens/Login");
		Assert.DoesNotContain("Screens/Login/Main/Start", output);
		Assert.Contains("Screens/Login/Main/Facebook [button]", output);
	}

	[Fact]
	public void Google() {
		string output = Play.Run(Play.NewDevice(), "wait 5; press Screens/Login/Main/Google; wait 10; show " + Hud + "Name; "
			+ "press Menu(Clone)/Bar/Profile; press Menu(Clone)/Tabs/Profile/Trophies", "GP_ACHIEVEMENTS=achievement_046");
		Assert.Contains("Google Play: connected as Google Player (g100000001)", output);
		Assert.Contains(Hud + "Name: Google Player", output);
		Assert.DoesNotContain("achievement unlocked achievement_046", output);
		Assert.Contains("Achievements: 9 unlocked: achievement_046, achievement_049", output);
	}

	[Fact]
	public void Offline() {
		// Retry while still offline leaves the alert up, which is why the Retry label is expected
		// twice. LoadLevel then plays offline, where the level list has Side Quest but not the
		// Weekend Trial seen online.
		string output = Play.Run(Play.NewDevice(), OfflineRegister + "; show Screens/Login; call Screens/Login/Offline/Retry Go; wait 5; "
			+ "show Screens/Login/Offline; call Screens/Login LoadLevel; wait 3; show " + Hud + "Name; press Menu(Clone)/Tabs/Level/Side; "
			+ "show Menu(Clone)/Tabs/Level/Panels/List", "--offline");
		Assert.Contains("Screens/Login/Offline/Message: No connection. Play offline, or retry?", output);
		Assert.Contains("Ad: banner 2 created", output);
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "Offline/Retry/Label: Retry").Count);
		Assert.Contains(Hud + "Name: Bob", output);
		Assert.Contains("List/Level/Name: Side Quest", output);
		Assert.DoesNotContain("Weekend Trial", output);
		// a player linked to Facebook gets the same alert and plays offline
		string device = Play.NewDevice();
		Play.Run(device, "wait 5; press Screens/Login/Main/Facebook; wait 10");
		output = Play.Run(device, "wait 5; show Screens/Login/Offline; call Screens/Login LoadLevel; wait 3; show " + Hud + "Name", "--offline");
		Assert.Contains("Screens/Login/Offline/Message: No connection. Play offline, or retry?", output);
		Assert.Contains(Hud + "Name: Facebook Player", output);
	}

	[Fact]
	public void RetryOnline() {
		// The online command restores the connection before Retry, so the StartAgain part reaches
		// a normal login screen that has a Start button.
		string output = Play.Run(Play.NewDevice(), OfflineRegister + "; online; call Screens/Login/Offline/Retry Go; " + StartAgain, "--offline");
		Assert.Contains("Screens/Login/Main/Start [button]", output);
		Assert.Contains(Hud + "Name: Bob", output);
	}

	[Fact]
	public void BackKey() {
		string output = Play.Run(Play.NewDevice(), Play.Register + "; key escape; key escape; dialog no; show " + Hud + "Name; key escape; dialog yes");
		// If the echoed "> dialog no" is missing, IndexOf returns -1 and Substring throws. This
		// also holds for the "> dialog yes" slice below.
		string after = output.Substring(output.IndexOf("> dialog no"));
		// Escape is pressed three times, but the quit dialog must appear exactly twice.
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "Dialog: Quit \\| Do you want to quit the game\\? \\[Yes/No\\]").Count);
		Assert.Contains(Hud + "Name: Alice", after);
		Assert.DoesNotContain("Application.Quit", output.Substring(0, output.IndexOf("> dialog yes")));
		Assert.Contains("Application.Quit", after);
	}

	[Fact]
	public void Logs() {
		// The checks below require that prefs.json never holds today's date in MM-dd-yyyy form.
		string device = Play.NewDevice(), today = DateTime.Now.ToString("MM-dd-yyyy");
		// Offline play leaves a "plog" entry. The next online run with a stage swaps it for
		// "qlog", and the launch after that clears "qlog".
		Play.Run(device, OfflineRegister + "; call Screens/Login LoadLevel; wait 3", "--offline");
		string prefs = Prefs(device);
		Assert.Contains("\"plog\"", prefs);
		Assert.DoesNotContain(today, prefs);
		Play.Run(device, StartAgain + "; " + FirstStage);
		prefs = Prefs(device);
		Assert.DoesNotContain("\"plog\"", prefs);
		Assert.Contains("\"qlog\"", prefs);
		Assert.DoesNotContain(today, prefs);
		Assert.Contains(Hud + "Name: Bob", Play.Run(device, StartAgain));
		Assert.DoesNotContain("\"qlog\"", Prefs(device));
	}

	[Fact]
	public void ScreenPieces() {
		const string others = "Menu(Clone)/Tabs/Others/";
		// The splash is printed twice, 0.6 seconds apart, so that both loading texts, with and
		// without the dot, appear.
		string output = Play.Run(Play.NewDevice(), "show Splash; wait 0.6; show Splash; " + Play.Register + "; press Menu(Clone)/Bar/Others; "
			+ "press " + others + "Home/Credits; wait 1; show " + others + "Credits; wait 0.3; show " + others + "Credits/Flame; "
			+ "press " + others + "Credits/Link; press " + others + "Credits/Back; show " + others + "Home/Credits; "
			+ "press " + Hud + "AddGems; show Menu(Clone)/GemConvert; press Menu(Clone)/GemConvert/Close; show Menu(Clone)/GemConvert", "--lang", "Chinese");
		Assert.Contains("Splash/Title: 數學測驗", output);
		Assert.Contains("Splash/Loading: Loading\n", output);
		Assert.Contains("Splash/Loading: Loading.\n", output);
		Assert.Contains("Waypoint: Agent at credit", output);
		// The first flame frame digit is captured. The negative lookahead then requires a later
		// print of the flame with a different digit, so the flame must change within the
		// 0.3-second wait.
		Assert.Matches(@"Credits/Flame \[(\d)\][\s\S]*Credits/Flame \[(?!\1)\d\]", output);
		Assert.Contains("OpenURL: https://www.example.com/", output);
		Assert.Contains(others + "Home/Credits/Label: Credits", output);
		Assert.Contains("Menu(Clone)/GemConvert/Coin/Label: 金幣", output);
		// Only the output after Close is searched, so the text printed before Close does not
		// count.
		Assert.DoesNotContain("GemConvert/Text", output.Substring(output.IndexOf("> press Menu(Clone)/GemConvert/Close")));
	}

	[Fact]
	public void CameraTour() {
		// Scene 2 runs for 40 seconds with no input, and the waypoint regex below requires the
		// agent to reach the stops in that order.
		string output = Play.Run(Play.NewDevice(), "wait 40", "--scene", "2");
		Assert.Contains("Animation.Play: open-slowly (Gate)", output);
		Assert.Matches(@"Agent at wp1\n[\s\S]*Agent at wp4\n[\s\S]*Agent at wp8\n[\s\S]*Agent at levelSelect\n[\s\S]*Agent at shop", output);
	}
}
