/*
 * This runs the splash scene. Awake picks a language from the system setting and loads saved
 * player data, text and the matching logo. It also prepares ads and in-app purchases. Start shows
 * the player ID and, when there is no network, presses the login button for the player. The login
 * buttons' callbacks then call the static StartGame or OfflineStart. StartGame fires the remote
 * loads, waits on their flags, appends text, rebuilds the extra levels, logs a snapshot and opens
 * the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameSecurity;

public class LoginInit : MonoBehaviour {
	// Login = splash
	
	public UILabel idLabel;
	/// <summary>
	/// Set in Awake and cleared in OnDisable. The static StartGame and OfflineStart work through
	/// it, so they need this component enabled in the scene.
	/// </summary>
	private static LoginInit instance;
	public static int versionCode = 1;

	/// <summary>
	/// LoadLanguage and LoadStage set each flag before sending a request. Each request's callback
	/// clears its flag, and StartGameC polls the flags every frame until all are false.
	/// </summary>
	bool textLoading = false, stageLoading = false, coreLvlLoading = false;
	
	/// <summary>
	/// The index follows the language: 0 for jp, 1 for zh-tw, 2 for any other.
	/// </summary>
	public UnityEngine.Material[] logoMat = new UnityEngine.Material[3];
	/// <summary>
	/// Set only by OnLanguageLoaded, and to an empty string on error. It is read once textLoading
	/// has cleared.
	/// </summary>
	string languageFile;

	public MeshRenderer logo;

	public GameObject offlineAlert, normalLogin;



	void Awake () {
		instance = this;
		
		// Only Chinese, English and Japanese are mapped; any other system language keeps the value
		// SettingData already holds.
		if(Application.systemLanguage == SystemLanguage.Chinese)
			SystemSettings.SettingData.instance.language = "zh-tw";
		else if(Application.systemLanguage == SystemLanguage.English)
			SystemSettings.SettingData.instance.language = "en";
		else if(Application.systemLanguage == SystemLanguage.Japanese)
			SystemSettings.SettingData.instance.language = "jp";
		
		PlayerData.load ();
			
		// The path is built from the language code, so "en" loads "Text/en".
		TextLocalization.Language.loadFromResources ("Text/"+SystemSettings.SettingData.instance.language);
		
		//configure logos
		if(SystemSettings.SettingData.instance.language == "jp")
			logo.sharedMaterial = logoMat[0];
		else if(SystemSettings.SettingData.instance.language == "zh-tw")
			logo.sharedMaterial = logoMat[1];
		else 
			logo.sharedMaterial = logoMat[2];
		
		ElbeTix.PlayerProfile.setGame("mathquiz");

		TelroTro.AdsController.init();
		TelroTro.AdsController.prepareBanner(true, 0, 0);

        //iap init
		IxnoVex.IapController.instance.Init(OnIapInited,BuyGemController.OnTransactionCompleted);
		
	}

    void OnIapInited(string error, string message) {
        //do nada
    }

	// Use this for initialization
	void Start () {
		SystemSettings.SoundSettings.updateVolume();

		// The label is empty when playerID is null or empty; otherwise it reads "ID " followed by
		// the ID.
		idLabel.text = (PlayerData.instance.playerID == null || PlayerData.instance.playerID == string.Empty)? 
					string.Empty : "ID "+PlayerData.instance.playerID;

		// The normal login is hidden as soon as either fbID or googleID is longer than one
		// character.
		if( PlayerData.instance.fbID.Length > 1 || PlayerData.instance.googleID.Length > 1)
		{
			normalLogin.SetActive(false);
		}

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            StartCoroutine(offlineButt());
        }
		
	}

    IEnumerator offlineButt() {
        yield return null;// u know, lets wait for this single frame. in case the startup is not yet finished
        // A release with a stored name goes to OfflineStart, since there is no network. Without a
        // stored name it opens the register panel instead.
        normalLogin.GetComponent<LoginButton>().OnPress(false);
    }

    /// <summary>
    /// The coroutine runs on the live instance, because a static caller cannot start one itself.
    /// </summary>
    public static void StartGame() {
        instance.StartCoroutine(instance.StartGameC());
    }

    /// <summary>
    /// This rebuilds the bundled extra levels, then overlays core levels from the encrypted "core"
    /// cache in PlayerPrefs. A cache that fails to decrypt or parse is ignored, leaving the current
    /// core data in place. It shows offlineAlert but does not change the scene.
    /// </summary>
    public static void OfflineStart() {
        ElbeTix.PlayerProfile profile = ElbeTix.PlayerProfile.instance;
        LevelDataController.RefreshExtraLevel("LevelData/ExtraLevels");
        PlayerData.loadExtraLvlStats();

        try {
            if (PlayerPrefs.HasKey("core"))
                LevelDataController.RefreshCoreLevel(StringCipher.Decrypt(PlayerPrefs.GetString("core")));
        }
        catch { 
            // the cached data may be corrupted
        }

        instance.offlineAlert.SetActive(true);
    }
	
	/// <summary>
	/// Cloud load, language, extra level, core level and special bonus requests all go out before
	/// any wait. The special bonus has no flag, so the menu can open before it answers.
	/// </summary>
	IEnumerator StartGameC(){		
		PlayerData.CloudLoad ();
		LoadLanguage ();
		LoadStage ();

		ElbeTix.PlayerProfile.getExtraString (versionCode, "specialbonus",OnSpecialBonusLoaded);

		while(PlayerData.cloudLoading)
		{
			yield return null;
		}

		while(textLoading || stageLoading || coreLvlLoading)
		{
			yield return null;
		}
		
		// An empty languageFile, from a failed request, leaves the text loaded in Awake as it is.
		if(languageFile.Length > 0)
		{
			TextLocalization.Language.appendLanguage (languageFile);
		}
		
		// The extra levels are rebuilt here, after every flag has cleared, instead of in
		// OnStageLoaded.
		LevelDataController.RefreshExtraLevel("LevelData/ExtraLevels");
		PlayerData.loadExtraLvlStats();

		// saveLog runs before GetLog, so the snapshot just taken is part of the "plog" data sent.
		saveLog ();

		string log = GameLog.GetLog("plog");
		if(log != null){
			ElbeTix.PlayerProfile.sendLog("playerlog", log, OnLogSent);
		}

		string qlog = GameLog.GetLog("qlog");
		if(qlog != null){
			ElbeTix.PlayerProfile.sendLog("quizlog", qlog, OnQuizLogSent);
		}
		// The scene changes without waiting for either log upload to finish.
		SceneController.ChangeScene((int)Scene.Menu, true);
	}
	
	void LoadLanguage () {
		textLoading = true;
		ElbeTix.PlayerProfile.getLanguage(OnLanguageLoaded);
	}

	void LoadStage () {
		stageLoading = true;
		ElbeTix.PlayerProfile.getExtraLevel(versionCode, OnStageLoaded);

		//new: core
		coreLvlLoading = true;
		ElbeTix.PlayerProfile.getExtraString (versionCode,"mainquest",OnCoreStageLoaded);
	}

    /// <summary>
    /// Each multiplier is one plus its bonus, so a scoreBonus of 0.25 gives 1.25. On error the
    /// multipliers keep their current values.
    /// </summary>
    void OnSpecialBonusLoaded(string error, string message) {
        if (error == null) {
            SimpleJSON.JSONClass jso = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(message);

            MainGameController.ScoreMultiplier = 1+ jso["scoreBonus"].AsFloat;
            MainGameController.XpMultiplier = 1+ jso["xpBonus"].AsFloat;
            MainGameController.CoinMultiplier = 1+ jso["coinBonus"].AsFloat;
        }
    }

    /// <summary>
    /// The flag clears before the data is handled. Fresh data is applied and cached in encrypted
    /// form under "core". On error the cached copy is used, and with no cache the current core
    /// levels remain.
    /// </summary>
    void OnCoreStageLoaded(string error, string message) {
        coreLvlLoading = false;

        if (error == null) {

            LevelDataController.RefreshCoreLevel(message);
            PlayerPrefs.SetString("core", StringCipher.Encrypt(message));
        } 
        else {
            if (PlayerPrefs.HasKey("core"))
                LevelDataController.RefreshCoreLevel(StringCipher.Decrypt(PlayerPrefs.GetString("core")));
        }
    }

    /// <summary>
    /// The log is cleared only after a successful send, so a failed upload stays in place for the
    /// next run.
    /// </summary>
    static void OnLogSent(string error, string message) {
        if (error == null) {
            GameLog.ClearLog("plog");
        }
    }

    static void OnQuizLogSent(string error, string message) {
        if (error == null) {
            GameLog.ClearLog("qlog");
        }
    }

    void OnLanguageLoaded(string error, string message) {
        if (error == null) {
            languageFile = message;
        }
        else {
            languageFile = string.Empty;
        }

        textLoading = false;//finishish
    }

    /// <summary>
    /// The flag clears whether or not the request failed.
    /// </summary>
    void OnStageLoaded(string error, string message) {
        stageLoading = false;
    }

    void OnDisable() {
        TelroTro.AdsController.hideBanner();
        instance = null;
    }

    /// <summary>
    /// Takes the same snapshot and opens the menu as StartGameC does, but without any remote
    /// loading.
    /// </summary>
    public void LoadLevel() {
        saveLog();
        SceneController.ChangeScene((int)Scene.Menu, true);
    }

    /// <summary>
    /// maxLvl is the index of the last core level with at least one star, plus one. For core stars
    /// 3,1,0,2 it is 3+1 = 4, and with no stars it is 1. totalStar counts levels by star value from
    /// 1 to 3, across both core and extra levels.
    /// </summary>
    void saveLog() {
        int maxLvl = 0;
        int[] totalStar = new int[3];

        SimpleJSON.JSONClass currLevel = LevelDataController.instance.lvlJSON;
        for (int i = 0; i < currLevel.Count; i++) {
            int _star = currLevel[i]["starEarned"].AsInt;
            if (_star >= 1) {
                maxLvl = i;
                totalStar[_star - 1]++;
            }
        }

        currLevel = LevelDataController.instance.extralvlJSON;
        for (int i = 0; i < currLevel.Count; i++) {
            int _star = currLevel[i]["starEarned"].AsInt;
            if (_star >= 1) {
                totalStar[_star - 1]++;
            }
        }

        maxLvl++;

        // The entry is a quoted timestamp followed by the comma-separated counts and player
        // values, each cast to int.
        StringBuilder log = new StringBuilder();
        //date
        log.Append('\'').Append(System.DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss")).Append('\'').Append(',');
        log.Append(maxLvl).Append(',');
        log.Append(totalStar[0]).Append(',');
        log.Append(totalStar[1]).Append(',');
        log.Append(totalStar[2]).Append(',');
        //player
        log.Append((int)PlayerData.instance.coin).Append(',');
        log.Append((int)PlayerData.instance.credit).Append(',');
        log.Append((int)PlayerData.instance.gem).Append(',');
        log.Append((int)PlayerData.instance.xp).Append(',');
        log.Append((int)PlayerData.instance.level);

        GameLog.AddLog("plog", log.ToString());
    }
}
