/*
 * Registers the build's three scenes with Engine and builds each one in code. Splash and Tour both
 * build the same dungeon and its walking camera through Dungeon. Screens creates the
 * SceneController with the login screen live and the menu and quiz templates from MenuScene and
 * QuizScene. Roots are created inactive through Root, filled, then activated at the end, so
 * components are configured before they wake.
 */
using UnityEngine;
using WaypointSystem;

/// <summary>
/// The build's scenes: 0 the splash and the dungeon that outlives scene loads, 1 the screens, 2 a camera tour.
/// </summary>
static class Scenes {
	/// <summary>
	/// Names of extra waypoints placed after wp1 to wp14; Tour stops at levelSelect and shop from
	/// this list.
	/// </summary>
	static readonly string[] paths = {"bugreport", "checkin", "credit", "gem", "item", "leader", "levelSelect", "mail",
		"other", "profile", "setting", "shop", "sublevelSelect", "sysSetting"};

	public static void Register() {
		Engine.RegisterScene(0, Splash);
		Engine.RegisterScene(1, Screens);
		Engine.RegisterScene(2, Tour);
	}

	// Scene 0: the dungeon with its camera, then the splash that loads scene 1 on top.
	static void Splash() {
		Dungeon();
		GameObject root = Root("Splash");
		// The splash loads scene 1 by itself.
		root.AddComponent<AutoLoadScene>().scene = 1;
		Build.Sprite("Background", root, "splash").gameObject.AddComponent<AspectRatioFixer>().type = AspectRatioFixer.fixerType.scaleThis;
		UILabel title = Build.Label("Title", root, "Math Quiz");
		AlternativeTerms terms = title.gameObject.AddComponent<AlternativeTerms>();
		terms.Chinese = "數學測驗";
		terms.English = "Math Quiz";
		Build.Label("Loading", root).gameObject.AddComponent<LoadingLabel>();
		// Activated only after all children are wired.
		root.SetActive(true);
	}

	// Scene 2: the same dungeon, toured along a few waypoints.
	static void Tour() {
		GameObject dungeon = Dungeon();
		GameObject root = Root("Tour");
		DemoPath demo = root.AddComponent<DemoPath>();
		demo.startingDelay = 1;
		string[] stops = {"wp1", "wp4", "wp8", "levelSelect", "shop"};
		demo.waypoints = new Waypoint[stops.Length];
		for(int i = 0; i < stops.Length; i++)
			demo.waypoints[i] = dungeon.transform.Find("Waypoints").Find(stops[i]).GetComponent<Waypoint>();
		root.SetActive(true);
	}

	static GameObject Root(string name) {
		GameObject root = Build.Obj(name, null);
		// Starts inactive; each caller activates it after setup.
		root.SetActive(false);
		return root;
	}

	/// <summary>The dungeon (gate, torches, dust, agent, waypoints) and the camera that walks it; returns the dungeon.</summary>
	static GameObject Dungeon() {
		GameObject dungeon = Root("Dungeon");
		Animation gate = Build.Add<Animation>("Gate", dungeon);
		gate.transform.localPosition = new Vector3(0, 0, -8);
		Light torch = Torch("TorchL", dungeon, -3);
		Torch("TorchR", dungeon, 3);
		GameObject dust = Build.Obj("Dust", Build.Obj("Effects", dungeon));
		dust.SetActive(false);
		WaypointAgent agent = Build.Add<WaypointAgent>("Agent", dungeon);
		agent.speed = 20;
		GameObject wps = Build.Obj("Waypoints", dungeon);
		for(int i = 1; i <= 14; i++)
			Build.Add<Waypoint>("wp" + i, wps).transform.localPosition = new Vector3((i % 2) * 4 - 2, 0, i * 3);
		for(int i = 0; i < paths.Length; i++)
			Build.Add<Waypoint>(paths[i], wps).transform.localPosition = new Vector3(i * 3 - 20, 0, -4 - (i % 3) * 2);

		GameObject camRoot = Root("DungeonCamera");
		camRoot.transform.localPosition = new Vector3(0, 2.5f, -20);
		DungeonCamera dc = camRoot.AddComponent<DungeonCamera>();
		dc.loginTargetPos = new Vector3(0, 2.5f, -12);
		dc.dungeon = dungeon;
		dc.agent = agent;
		// The left torch's object doubles as the light prefab.
		dc.lightPrefab = torch.gameObject;
		dc.gate = gate;
		dc.shakeDust = dust;
		// dust starts empty; only shakeDust gets an object.
		dc.dust = new GameObject[0];
		Build.Add<Camera>("Camera", camRoot).gameObject.AddComponent<CameraShake>();
		dungeon.SetActive(true);
		camRoot.SetActive(true);
		return dungeon;
	}

	static Light Torch(string name, GameObject parent, float x) {
		Light light = Build.Add<Light>(name, parent);
		light.intensity = 1;
		light.transform.localPosition = new Vector3(x, 3, -6);
		LightFlicker flicker = light.gameObject.AddComponent<LightFlicker>();
		flicker.speed = 2;
		// The curve array's length comes from LightFlicker; curve i dips to 0.7 + 0.1·i at time
		// 0.3, so curve 0 reaches 0.7 and curve 1 reaches 0.8, and all start and end at 1.
		for(int i = 0; i < flicker.curve.Length; i++)
			flicker.curve[i] = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 0.7f + 0.1f * i), new Keyframe(0.7f, 0.9f), new Keyframe(1, 1));
		return light;
	}

	// Scene 1: the screens; the login screen shows, the menu and the quiz wait as templates.
	static void Screens() {
		GameObject root = Root("Screens");
		SceneController sc = root.AddComponent<SceneController>();
		Camera uiCam = Build.Add<Camera>("Camera", root);
		// Four slots indexed by Scene: login is built live in scene, while menu and quiz are only
		// templates in scenePrefab.
		sc.scene = new GameObject[4];
		sc.scenePrefab = new GameObject[4];
		sc.scene[(int)Scene.Login] = Login(root, uiCam);
		sc.scenePrefab[(int)Scene.Menu] = MenuScene.Build(root);
		sc.scenePrefab[(int)Scene.Quiz] = QuizScene.Build(root);
		sc.CurrentScene = (int)Scene.Login;
		root.SetActive(true);
	}

	static GameObject Login(GameObject parent, Camera uiCam) {
		GameObject login = Build.Obj("Login", parent);
		LoginInit init = login.AddComponent<LoginInit>();
		init.logo = Build.Add<MeshRenderer>("Logo", login);
		// Three materials named by language, in the order jp, zh, en.
		init.logoMat = new Material[] {new Material(), new Material(), new Material()};
		init.logoMat[0].name = "logo-jp";
		init.logoMat[1].name = "logo-zh";
		init.logoMat[2].name = "logo-en";
		UISprite flame = Build.Sprite("Flame", login);
		AnimatedSprite anim = flame.gameObject.AddComponent<AnimatedSprite>();
		anim.mySprite = flame;
		anim.start = 1;
		anim.end = 4;
		anim.speed = 8;
		GameObject frame = Build.Obj("Frame", login);
		// The corners sit at (-100, 100) and (100, -100) and are found again by name below.
		Build.Obj("TopLeft", frame).transform.localPosition = new Vector3(-100, 100, 0);
		Build.Obj("BottomRight", frame).transform.localPosition = new Vector3(100, -100, 0);
		UIViewport view = Build.Add<Camera>("View", frame).gameObject.AddComponent<UIViewport>();
		view.sourceCamera = uiCam;
		view.topLeft = frame.transform.Find("TopLeft");
		view.bottomRight = frame.transform.Find("BottomRight");
		init.idLabel = Build.Label("ID", login);

		GameObject main = Build.Obj("Main", login);
		main.AddComponent<AspectRatioFixer>().type = AspectRatioFixer.fixerType.repositionChildren;
		GameObject register = Build.Obj("Register", login);
		register.SetActive(false);
		GameObject loading = Build.Obj("Loading", login);
		loading.SetActive(false);
		Build.Label("Label", loading).gameObject.AddComponent<LoadingLabel>();

		LoginButton start = Button<LoginButton>("Start", main, "Start", -150);
		start.parentPanel = main;
		start.registerPanel = register;
		start.loadingPanel = loading;
		init.normalLogin = start.gameObject;
		// Button always names its caption Label, which is found here to localize it.
		start.transform.Find("Label").gameObject.AddComponent<TextLocalization.LocalizedLabel>().Text = "startGame";
		FbButton fb = Button<FbButton>("Facebook", main, "Facebook", 0);
		fb.parentPanel = main;
		fb.loadingPanel = loading;
		GpButton gp = Button<GpButton>("Google", main, "Google", 150);
		gp.parentPanel = main;
		gp.loadingPanel = loading;

		Build.Label("Title", register, "Enter your name");
		UIInput input = Build.Add<UIInput>("Name", register);
		input.gameObject.AddComponent<UISprite>().spriteName = "input";
		input.gameObject.AddComponent<Collider>();
		input.label = Build.Label("Label", input.gameObject);
		RegisterButton ok = Button<RegisterButton>("OK", register, "OK", 0);
		ok.mySprite = ok.GetComponent<UISprite>();
		ok.nameInput = input;
		ok.parentPanel = register;
		ok.loadingPanel = loading;

		GameObject offline = Build.Obj("Offline", login);
		offline.SetActive(false);
		init.offlineAlert = offline;
		Build.Label("Message", offline, "No connection. Play offline, or retry?");
		Button("Play", offline, "Play offline", -100);
		// Retry loads scene 1 again.
		Button<LoadScene>("Retry", offline, "Retry", 100).SceneNumber = 1;
		return login;
	}

	/// <summary>A touchable button with its sprite and a caption label.</summary>
	public static GameObject Button(string name, GameObject parent, string caption, float x) {
		GameObject go = Build.Add<UIButton>(name, parent).gameObject;
		go.AddComponent<Collider>();
		go.AddComponent<UISprite>().spriteName = "button";
		// All such buttons sit at y = -200; only x comes from the caller.
		go.transform.localPosition = new Vector3(x, -200, 0);
		Build.Label("Label", go, caption);
		return go;
	}

	public static T Button<T>(string name, GameObject parent, string caption, float x) where T : Component {
		// T is added to the same object as the UIButton, sprite and collider.
		return Button(name, parent, caption, x).AddComponent<T>();
	}
}
