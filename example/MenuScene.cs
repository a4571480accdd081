/*
 * Builds the whole menu hierarchy in code and wires each component's fields to the objects it
 * creates. Build makes the root and stores its MainMenuController in a static field, which Hud and
 * GemConvert then fill. It assembles the five tabs so that array index i matches (MenuTab)i. Each
 * tab builder nests its panels and hides all but the one shown first. Short helpers wrap Build
 * calls and add sprites, captions, fade-ins and back buttons. Child names matter, since Build
 * later finds the mail shortcut by path.
 */
using UnityEngine;
using TextLocalization;

/// <summary>
/// The menu screen (SceneController.scenePrefab[2]): HUD, tab bar, the five tabs and two pop-ups, built as an
/// inactive template that SceneController instantiates at login. Buttons whose event delegate calls a method
/// (collect, delete, apply, send...) are plain ButtonSound buttons; `call` does their delegate's part.
/// </summary>
static class MenuScene {
	/// <summary>
	/// Set by Build before Hud and GemConvert run, and both write into it, so neither works unless
	/// Build has assigned it first; each new Build call replaces it.
	/// </summary>
	static MainMenuController menu;

	public static GameObject Build(GameObject parent) {
		GameObject root = O("Menu", parent);
		// Deactivated before any component is added, so the hierarchy stays a dormant template:
		// Unity defers Awake and Start on components of an inactive object until it becomes
		// active.
		root.SetActive(false);
		menu = root.AddComponent<MainMenuController>();
		Camera cam = Add<Camera>("Camera", root);
		Hud(root);
		GameObject tabs = O("Tabs", root);
		// Laid out so that index i matches (MenuTab)i, which the tab bar buttons and the mail
		// wiring below rely on; OthersTab returns its component, hence .gameObject.
		menu.Tab = new GameObject[] {LevelTab(tabs, cam), ProfileTab(tabs), ShopTab(tabs), OthersTab(tabs).gameObject, SettingsTab(tabs)};
		// Starting at one leaves only the level tab active.
		for(int i = 1; i < menu.Tab.Length; i++)
			menu.Tab[i].SetActive(false);
		// Found by the child names Hud and Mail given in Hud; renaming either makes Find return
		// null and this line throw.
		MailShortCut mail = root.transform.Find("Hud").Find("Mail").GetComponent<MailShortCut>();
		// global:: is needed because this class's own OthersTab method hides the OthersTab type
		// name.
		mail.tab = menu.Tab[(int)MenuTab.others].GetComponent<global::OthersTab>();
		// Every tab but the others tab, kept in MenuTab order.
		mail.otherTabs = new GameObject[] {menu.Tab[(int)MenuTab.level], menu.Tab[(int)MenuTab.player], menu.Tab[(int)MenuTab.shop], menu.Tab[(int)MenuTab.setting]};
		GemConvert(root);
		return root;
	}

	// HUD and tab bar: player stats, energy refill, mail shortcut with its alert, gem conversion.
	static void Hud(GameObject root) {
		GameObject hud = O("Hud", root);
		menu.nameLabel = L("Name", hud);
		menu.lvlLabel = L("Level", hud);
		menu.xpBar = Add<UIProgressBar>("XpBar", hud);
		menu.xpLabel = L("Xp", hud);
		menu.coinLabel = L("Coins", hud);
		menu.creditLabel = L("Credits", hud);
		menu.gemLabel = L("Gems", hud);
		Btn<OpenGemConvert>("AddGems", hud, "btn_plus");
		menu.energyBar = Add<UIProgressBar>("EnergyBar", hud);
		menu.energyLabel = L("Energy", hud);
		menu.timerLabel = L("Refill", hud);
		MailShortCut mail = Btn<MailShortCut>("Mail", hud, "img_mail");
		menu.mailSprite = mail.transform;
		// global::Build is needed because the static Build method of this class hides the Build
		// type.
		menu.mailAlert = global::Build.Sprite("Alert", mail.gameObject, "img_alert").gameObject;
		menu.mailAlert.SetActive(false);
		Animated(hud, "Torch");
		GameObject bar = O("Bar", root);
		// names become object names and captions the shown text, so both arrays must stay
		// parallel; position i becomes (MenuTab)i, making Level 0 and Settings 4.
		string[] names = {"Level", "Profile", "Shop", "Others", "Settings"}, captions = {"Levels", "Profile", "Shop", "Others", "Settings"};
		for(int i = 0; i < names.Length; i++)
			Btn<MainMenuTabButton>(names[i], bar, "btn_tab", captions[i]).tab = (MenuTab)i;
	}

	// Level tab: main/side quest switch, then level list, stage list and begin panel (one shown at a time).
	static GameObject LevelTab(GameObject tabs, Camera cam) {
		GameObject tab = O("Level", tabs);
		QuestSwitchButton main = Btn<QuestSwitchButton>("Main", tab, "btn_quest", "Main quest");
		QuestSwitchButton side = Btn<QuestSwitchButton>("Side", tab, "btn_quest", "Side quests");
		// Only the side button's type is set; the main button keeps the field's default.
		side.type = QuestType.sidequest;
		DefaultPanelSelect panels = Add<DefaultPanelSelect>("Panels", tab);
		MenuLevelPanel list = Add<MenuLevelPanel>("List", panels.gameObject);
		list.gameObject.AddComponent<UIPanel>();
		MenuSubLevelPanel stages = Add<MenuSubLevelPanel>("Stages", panels.gameObject);
		stages.gameObject.AddComponent<UIPanel>();
		BeginLevelPanel begin = Add<BeginLevelPanel>("Begin", panels.gameObject);
		// Stages and Begin start hidden, so the list is the one panel shown, matching
		// defaultPanel.
		stages.gameObject.SetActive(false);
		begin.gameObject.SetActive(false);
		panels.defaultPanel = list.transform;
		// Both quest switches drive the same list panel.
		main.controller = side.controller = list;
		main.mySprite = Sp(main);
		side.mySprite = Sp(side);

		LevelSelectButton level = Row<LevelSelectButton>("Level", list.gameObject, "2btn_d2");
		level.mySprite = Sp(level);
		level.nameLabel = L("Name", level.gameObject);
		level.completionLabel = L("Done", level.gameObject);
		level.timeLeftLabel = L("TimeLeft", level.gameObject, "Time left");
		level.timerLabel = L("Timer", level.gameObject);
		list.buttonTemplate = level.gameObject;
		// The list starts with an empty buttons array, not null, and keeps the row as its
		// template.
		list.buttons = new LevelSelectButton[0];
		list.subLevelPanel = stages;
		list.switchButton = new QuestSwitchButton[] {main, side};

		// Back returns the button object, so the caption label is made under it and kept as
		// backLabel; this button leads back to the list.
		stages.backLabel = L("Label", Back(stages.gameObject, list.gameObject));
		SubLevelSelectButton stage = Row<SubLevelSelectButton>("Stage", stages.gameObject, "2btn_d2");
		stage.mySprite = Sp(stage);
		stage.nameLabel = L("Name", stage.gameObject);
		stage.energyLabel = L("Energy", stage.gameObject);
		stage.starSprites = Stars(stage.gameObject);
		stages.buttonTemplate = stage.gameObject;
		stages.buttons = new SubLevelSelectButton[0];
		stages.levelPanel = list;
		stages.beginPanel = begin;

		GameObject b = begin.gameObject;
		// From the begin panel, Back leads to the stage list.
		Back(b, stages.gameObject);
		begin.subLevelPanel = stages;
		begin.levelLabel = L("Level", b);
		begin.subLevelLabel = L("Stage", b);
		begin.starSprites = Stars(b);
		begin.passLabel = Stat(b, "Pass", "Pass mark");
		begin.myScoreLabel = Stat(b, "MyScore", "My score");
		begin.hiScoreLabel = Stat(b, "Best", "Best score");
		begin.timeLimitLabel = Stat(b, "Time", "Time limit");
		begin.energyLabel = L("Energy", b);
		GameObject items = O("Items", b);
		// Each call makes three buttons for consecutive values, e.g. time1, time1 + 1 and time1 +
		// 2; the five groups differ only in their first value.
		begin.itemTime = Items<gameItemButton>(items, (int)ItemType.time1, 3);
		begin.itemScore = Items<gameItemButton>(items, (int)ItemType.score1, 3);
		begin.itemCoin = Items<gameItemButton>(items, (int)ItemType.coin1, 3);
		begin.itemXp = Items<gameItemButton>(items, (int)ItemType.xp1, 3);
		begin.itemCombo = Items<gameItemButton>(items, (int)ItemType.combo1, 3);
		begin.myCam = cam;
		begin.textPlaceholder = O("ItemText", b).transform;
		begin.button = Btn<BeginQuizButton>("Start", b, "btn_start");
		begin.button.mySprite = Sp(begin.button);
		begin.button.myLabel = L("Label", begin.button.gameObject);
		// The energy quick-buy box starts hidden and is handed to the start button; its Buy button
		// names energyFull and points back at the box.
		GameObject quick = O("QuickBuy", b);
		quick.SetActive(false);
		begin.button.QuickBuyEnergy = quick;
		L("Text", quick, "Refill energy for 3 gems?");
		QuickBuyButton buy = Btn<QuickBuyButton>("Buy", quick, "btn_m1c", "Buy");
		buy.item = ItemType.energyFull;
		buy.parentPanel = quick;
		Btn<CloseParentObject>("Close", quick, "btn_close");
		return tab;
	}

	// Profile tab: stats, picture, share and invite, Google trophies.
	static GameObject ProfileTab(GameObject tabs) {
		ProfileTab p = Add<ProfileTab>("Profile", tabs);
		GameObject go = p.gameObject;
		// true makes each caption a localized key; the label kept is the Value child, not the
		// caption.
		p.playTime = Stat(go, "PlayTime", "profilePlayTime", true);
		p.hiScore = Stat(go, "HiScore", "profileHiScore", true);
		p.hiCombo = Stat(go, "HiCombo", "profileHiCombo", true);
		p.rank = Stat(go, "Rank", "profileRank", true);
		p.profilePic = Add<MeshRenderer>("Picture", go);
		p.profilePic.sharedMaterial = new Material();
		// The first share button keeps the default type; the other two set googleShare and invite.
		Btn<SocialButton>("Share", go, "btn_fb", "Share").myController = p;
		SocialButton g = Btn<SocialButton>("GoogleShare", go, "btn_gp", "Share");
		g.myController = p;
		g.type = SocialButton.FbSocialType.googleShare;
		SocialButton invite = Btn<SocialButton>("Invite", go, "btn_fb", "Invite friends");
		invite.myController = p;
		invite.type = SocialButton.FbSocialType.invite;
		Btn<TrophyButton>("Trophies", go, "btn_trophy", "Trophies");
		return go;
	}

	// Shop tab: item shop and gem shop, switched by two radio buttons.
	static GameObject ShopTab(GameObject tabs) {
		GameObject tab = O("Shop", tabs);
		ItemShopPanel shop = Add<ItemShopPanel>("Items", tab);
		BuyGemController gems = Add<BuyGemController>("Gems", tab);
		// Gems starts hidden and the Items radio shows its active sprite, so the first state
		// matches the visible panel.
		gems.gameObject.SetActive(false);
		ButtonRadioSwitchPanel a = Radio("ShowItems", tab, shop.gameObject, "Items");
		ButtonRadioSwitchPanel b = Radio("ShowGems", tab, gems.gameObject, "Gems");
		a.mySprite.spriteName = a.activeSprite;
		// Each radio lists the other as its only sibling.
		a.siblings = new ButtonRadioSwitchPanel[] {b};
		b.siblings = new ButtonRadioSwitchPanel[] {a};

		GameObject s = shop.gameObject;
		// Sixteen item buttons for ItemType values 0 to 15.
		shop.items = Items<shopItemButton>(s, 0, 16);
		shop.itemNameLabel = L("Name", s);
		shop.itemDesLabel = L("Desc", s);
		shop.currencySprite = global::Build.Sprite("Currency", s);
		shop.priceLabel = L("Price", s);
		shop.button = Btn<ItemBuyButton>("Buy", s, "btn_buy", "Buy");
		shop.button.mySprite = Sp(shop.button);

		// Pack names go into object names and SKUs while counts go into gemCount and the label, so
		// the two can differ: i = 3 gives object Gem300, sku currency.gem.300, gemCount 330 and
		// the label 330 gems.
		string[] packs = {"10", "60", "120", "300", "600", "850"};
		int[] counts = {10, 60, 120, 330, 720, 1275};
		for(int i = 0; i < packs.Length; i++) {
			ButtonBuyGem gem = Btn<ButtonBuyGem>("Gem" + packs[i], gems.gameObject, "btn_gem");
			gem.sku = "currency.gem." + packs[i];
			gem.gemCount = counts[i];
			gem.mySprite = Sp(gem);
			L("Count", gem.gameObject, counts[i] + " gems");
			gem.priceLabel = L("Price", gem.gameObject, "- -");
		}
		Btn<OpenGemConvert>("Convert", gems.gameObject, "btn_m1c", "Convert gems");
		return tab;
	}

	// Others tab: a home list opening mail box, letter, leaderboards, check-in, bug report and credits.
	static global::OthersTab OthersTab(GameObject tabs) {
		global::OthersTab tab = Add<global::OthersTab>("Others", tabs);
		GameObject home = O("Home", tab.gameObject);
		// Home is the default panel and the only child left active after the loops below.
		tab.defaultPanel = home.transform;
		MailController box = Add<MailController>("MailBox", tab.gameObject);
		MailPanel mail = Add<MailPanel>("Mail", tab.gameObject);
		LeaderBoardController lb = Add<LeaderBoardController>("Leaders", tab.gameObject);
		CheckinController checkin = Add<CheckinController>("Checkin", tab.gameObject);
		BugReportController bugs = Add<BugReportController>("Bugs", tab.gameObject);
		CreditsPanel credits = Add<CreditsPanel>("Credits", tab.gameObject);
		tab.mailPanel = box.transform;
		// Each of the five panels gets a home button captioned with its object name and a Back
		// button to home; the mail reader is left out here and gets its own Back to the box
		// further down.
		foreach(Component panel in new Component[] {box, lb, checkin, bugs, credits}) {
			Btn<ButtonSwitchPanel>(panel.gameObject.name, home, "btn_other", panel.gameObject.name).targetPanel = panel.gameObject;
			Back(panel.gameObject, home);
		}
		// All six panels start hidden, the mail reader included.
		foreach(Component panel in new Component[] {box, mail, lb, checkin, bugs, credits})
			panel.gameObject.SetActive(false);

		// The scroll view is the UIPanel on the mail box object itself.
		box.scrollView = box.gameObject.AddComponent<UIPanel>();
		MailButton row = Row<MailButton>("Row", box.gameObject, "txt_bg6");
		row.subjectLabel = L("Subject", row.gameObject);
		row.readLabel = L("State", row.gameObject);
		row.parentPanel = box.gameObject;
		row.mailPanel = mail;
		box.buttonTemplate = row.gameObject;
		box.buttons = new MailButton[0];

		GameObject m = mail.gameObject;
		Back(m, box.gameObject);
		mail.mailBoxPanel = box.gameObject;
		mail.mailbodyLabel = L("Body", m);
		mail.attachment = O("Attachment", m);
		mail.attachmentLabel = L("Label", mail.attachment);
		ButtonSound collect = Btn<ButtonSound>("Collect", mail.attachment, "btn_collect");
		// The field takes the UIButton from the collect button's own object, which must already
		// carry one.
		mail.collectButton = collect.GetComponent<UIButton>();
		mail.collectLabel = L("Label", collect.gameObject);
		Btn<ButtonSound>("Delete", m, "btn_delete", "Delete");

		GameObject l = lb.gameObject;
		lb.boardName = L("Title", l);
		lb.myRank = Stat(l, "MyRank", "My rank");
		lb.myScore = Stat(l, "MyScore", "My score");
		lb.scrollView = Add<UIPanel>("Board", l);
		lb.boardBody = L("Body", lb.scrollView.gameObject);
		string[] boards = {"Me", "Friends", "Top"};
		LeaderBoardBoardButton[] bb = new LeaderBoardBoardButton[3];
		for(int i = 0; i < 3; i++) {
			bb[i] = Btn<LeaderBoardBoardButton>(boards[i], l, "btn_board", boards[i]);
			bb[i].type = (leaderboardType)i;
		}
		string[] keys = {"playerLvl", "coin", "trophy"};
		LeaderBoardKeyButton[] kb = new LeaderBoardKeyButton[3];
		for(int i = 0; i < 3; i++) {
			// Object names: playerLvl becomes Level and the other keys get a capital first letter,
			// giving Coin and Trophy.
			kb[i] = Btn<LeaderBoardKeyButton>(keys[i] == "playerLvl" ? "Level" : char.ToUpper(keys[i][0]) + keys[i].Substring(1), l, "btn_board");
			// The caption is localized, showing the raw key until translated.
			Loc("Label", kb[i].gameObject, keys[i]);
			kb[i].key = keys[i];
		}
		for(int i = 0; i < 3; i++) {
			// The i-th board button and key button share the controller and the default flag; only
			// index 0 (Me and Level) is default.
			bb[i].boardController = kb[i].boardController = lb;
			bb[i].mySprite = Sp(bb[i]);
			kb[i].mySprite = Sp(kb[i]);
			bb[i].defaultButton = kb[i].defaultButton = i == 0;
			// Neighbours are the other two by wrapping index: i = 0 gets 1 and 2, i = 1 gets 2 and
			// 0, i = 2 gets 0 and 1.
			bb[i].neigbor = new LeaderBoardBoardButton[] {bb[(i + 1) % 3], bb[(i + 2) % 3]};
			kb[i].neigbor = new LeaderBoardKeyButton[] {kb[(i + 1) % 3], kb[(i + 2) % 3]};
		}

		checkin.rewardLabel = L("Reward", checkin.gameObject);
		// Another plain ButtonSound; its UIButton and caption label are wired into the check-in
		// controller.
		ButtonSound take = Btn<ButtonSound>("Collect", checkin.gameObject, "btn_collect");
		checkin.button = take.GetComponent<UIButton>();
		checkin.buttonLabel = L("Label", take.gameObject);

		bugs.textList = Add<UITextList>("Log", bugs.gameObject);
		// Made with Build.Button rather than Btn, so the input gets no sprite; its UIInput label
		// is the Label child.
		BugReportInput input = global::Build.Button<BugReportInput>("Input", bugs.gameObject);
		input.gameObject.AddComponent<UIInput>().label = L("Label", input.gameObject);
		input.myController = bugs;
		// The input and the controller share one UITextList.
		input.textList = bugs.textList;
		bugs.myInput = input;
		Btn<ButtonSound>("Send", bugs.gameObject, "btn_send", "Send");

		L("Text", credits.gameObject, "Made with Unity and NGUI. Thanks for playing!");
		Btn<ButtonURL>("Link", credits.gameObject, "btn_url", "Website").URL = "https://www.example.com/";
		Animated(credits.gameObject, "Flame");
		return tab;
	}

	// Settings tab: sound and music sliders, language and cloud-save buttons (children of the panel), apply.
	static GameObject SettingsTab(GameObject tabs) {
		SysSettingPanel s = Add<SysSettingPanel>("Settings", tabs);
		GameObject go = s.gameObject;
		L("SoundText", go, "Sound");
		s.soundBar = Add<UISlider>("Sound", go);
		L("MusicText", go, "Music");
		s.musicBar = Add<UISlider>("Music", go);
		// Parallel arrays of language codes, object names and captions; langButtons[i] holds the
		// sprite of the button for langs[i].
		string[] langs = {"zh-tw", "jp", "en"}, names = {"Zh", "Jp", "En"}, captions = {"繁體中文", "日本語", "English"};
		s.langButtons = new UISprite[3];
		for(int i = 0; i < 3; i++) {
			LanguageButton lang = Btn<LanguageButton>(names[i], go, "btn_lang");
			lang.lang = langs[i];
			L("Label", lang.gameObject, captions[i]);
			s.langButtons[i] = Sp(lang);
		}
		CloudButton off = Btn<CloudButton>("CloudOff", go, "btn_cloud", "Cloud save off");
		CloudButton on = Btn<CloudButton>("CloudOn", go, "btn_cloud", "Cloud save on");
		// Only the on button sets on; cloudButtons holds off first, then on.
		on.on = true;
		s.cloudButtons = new UISprite[] {Sp(off), Sp(on)};
		Btn<ButtonSound>("Apply", go, "btn_apply", "Apply");
		return go;
	}

	// Gem conversion pop-up: one gem to coins or credits.
	static void GemConvert(GameObject root) {
		GameObject pop = O("GemConvert", root);
		pop.SetActive(false);
		menu.gemConversion = pop;
		L("Text", pop, "One gem for 1000 coins or 5 credits");
		// The coin button keeps its default type while the credit button sets
		// InGameCurrency.credit; both captions are localized keys.
		Loc("Label", Btn<ConvertGemButton>("Coin", pop, "img_playinfo3").gameObject, "coin");
		ConvertGemButton credit = Btn<ConvertGemButton>("Credit", pop, "img_playinfo5");
		credit.type = InGameCurrency.credit;
		Loc("Label", credit.gameObject, "credit");
		Btn<CloseParentObject>("Close", pop, "btn_close");
	}

	/// <summary>
	/// O, Add and L only forward to the Build type, giving short names inside a class whose Build
	/// method hides it.
	/// </summary>
	static GameObject O(string name, GameObject parent) {
		return global::Build.Obj(name, parent);
	}

	static T Add<T>(string name, GameObject parent) where T : Component {
		return global::Build.Add<T>(name, parent);
	}

	static UILabel L(string name, GameObject parent, string text = "") {
		return global::Build.Label(name, parent, text);
	}

	/// <summary>A label whose text is the localized key.</summary>
	static UILabel Loc(string name, GameObject parent, string key) {
		// The label first shows the key itself, and LocalizedLabel gets the same key.
		UILabel l = L(name, parent, key);
		l.gameObject.AddComponent<LocalizedLabel>().Text = key;
		return l;
	}

	/// <summary>A caption row (fading in; localized when text is a key) with its value label "Value" under it.</summary>
	static UILabel Stat(GameObject parent, string name, string text, bool key = false) {
		// The caption fades in, and the returned label is its Value child, so callers keep the
		// value label.
		UILabel caption = key ? Loc(name, parent, text) : L(name, parent, text);
		Fade(caption.gameObject);
		return L("Value", caption.gameObject);
	}

	/// <summary>A button with its sprite on the same object and an optional caption "Label".</summary>
	static T Btn<T>(string name, GameObject parent, string sprite, string caption = null) where T : Component {
		T b = global::Build.Button<T>(name, parent);
		// Every Btn result carries a UISprite on the button object, which Sp later finds.
		b.gameObject.AddComponent<UISprite>().spriteName = sprite;
		// null skips the caption; an empty string would still create a Label.
		if(caption != null)
			L("Label", b.gameObject, caption);
		return b;
	}

	/// <summary>A list row template: a button that fades and flies in.</summary>
	static T Row<T>(string name, GameObject parent, string sprite) where T : Component {
		T b = Btn<T>(name, parent, sprite);
		Fade(b.gameObject);
		return b;
	}

	static void Fade(GameObject go) {
		// Shared by Stat captions and Row templates, so all of them get the same speeds and
		// origin.
		FadeIn f = go.AddComponent<FadeIn>();
		f.fadeInSpeed = 3;
		f.flyInSpeed = 3;
		f.flyInOrigin = new Vector3(-200, 0, 0);
	}

	static UISprite Sp(Component c) {
		// Returns null when the object has no UISprite; objects from Btn always have one.
		return c.GetComponent<UISprite>();
	}

	/// <summary>A ButtonSwitchPanel "Back" under panel that shows target; returns the button.</summary>
	static GameObject Back(GameObject panel, GameObject target) {
		ButtonSwitchPanel b = Btn<ButtonSwitchPanel>("Back", panel, "btn_back");
		b.targetPanel = target;
		return b.gameObject;
	}

	static UISprite[] Stars(GameObject parent) {
		// Three child sprites with no sprite name, Star1 to Star3 in order.
		GameObject stars = O("Stars", parent);
		return new UISprite[] {global::Build.Sprite("Star1", stars), global::Build.Sprite("Star2", stars), global::Build.Sprite("Star3", stars)};
	}

	/// <summary>Item buttons for count ItemType values from first, named after the item, each with a "Count" label.</summary>
	static T[] Items<T>(GameObject parent, int first, int count) where T : gameItemButton {
		T[] items = new T[count];
		for(int i = 0; i < count; i++) {
			// first + i is cast straight to ItemType; ToString gives the member name, or the
			// number when the value is not a defined member.
			ItemType type = (ItemType)(first + i);
			items[i] = Btn<T>(type.ToString(), parent, "txt_bg6");
			items[i].item = type;
			items[i].mySprite = Sp(items[i]);
			items[i].countLabel = L("Count", items[i].gameObject);
		}
		return items;
	}

	static ButtonRadioSwitchPanel Radio(string name, GameObject parent, GameObject tab, string caption) {
		ButtonRadioSwitchPanel r = Btn<ButtonRadioSwitchPanel>(name, parent, "btn_radio", caption);
		// Sprite names for the two states; myTab is the panel this radio is linked to.
		r.activeSprite = "btn_radio_on";
		r.inactiveSprite = "btn_radio";
		r.mySprite = Sp(r);
		r.myTab = tab;
		return r;
	}

	static void Animated(GameObject parent, string name) {
		// Frames 1 to 4 at speed 8, the same settings the login flame uses.
		AnimatedSprite a = global::Build.Sprite(name, parent).gameObject.AddComponent<AnimatedSprite>();
		a.mySprite = a.GetComponent<UISprite>();
		a.start = 1;
		a.end = 4;
		a.speed = 8;
	}
}
