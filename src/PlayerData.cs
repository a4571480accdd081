/*
 * Holds the single player profile as a lazily created singleton. It stores currencies, level and
 * XP, energy, item counts, quiz stats and linked account IDs. Static control methods change that
 * state and refresh the main menu HUD when the menu exists. save writes the profile, audio and
 * language settings and every level record into one JSON object, stores it encrypted in
 * PlayerPrefs and, when cloud saving is on and a token exists, uploads it. load reads it back with
 * a backup fallback, and CloudLoad applies a downloaded copy only if it is not older than the
 * local timestamp.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class PlayerData {

	/// <summary>
	/// Set true while a cloud download is pending and cleared on the first line of its callback,
	/// whatever the result.
	/// </summary>
	public static bool cloudLoading = false;
	private static PlayerData _instance = null;
	
	/// <summary>
	/// Indexed by the integer value of ItemType; every entry starts at 0 and is saved and loaded as
	/// the "item" array.
	/// </summary>
	public GameSecurity.safeInt[] itemCount = new GameSecurity.safeInt[15];
	/// <summary>
	/// A slot holding ItemType.none is empty and is skipped when items are consumed.
	/// </summary>
	public ItemType[] chosenItems = new ItemType[5]; // items chosen before battle
	
	public string playerID;
	public string playerName;
	public string fbID;
	public string googleID;
	
	public GameSecurity.safeInt level;
    public GameSecurity.safeInt xp;
	public GameSecurity.safeInt coin;
	public GameSecurity.safeInt credit;
	public GameSecurity.safeInt gem;
	public GameSecurity.safeInt energyCurrent;
	public GameSecurity.safeInt hiScore;
	public GameSecurity.safeInt hiCombo;
	public int quizPlayed;
	public int quizWon;
	public int quizFailed;
	public LogTime totalPlayingTime;
	public float energyTime;
	public DateTime energyLastFill;
	/// <summary>
	/// Time of the save last read from PlayerPrefs or accepted from the cloud; a cloud copy is
	/// applied only if its timestamp is not earlier than this.
	/// </summary>
	public DateTime timestamp;
	public string currentQuiz;
	
	/// <summary>
	/// Last parsed save JSON, plus any results added by cacheLvlResult; loadExtraLvlStats copies
	/// level records out of it.
	/// </summary>
	JSONClass saveJSON;
	
	public PlayerData () {
		playerID = string.Empty;
		playerName = string.Empty;
		fbID = string.Empty;
		googleID = string.Empty;
		level = 1;
		// energyMax depends on level, so level must be set first; at level 1 this gives 20.
		energyCurrent = energyMax;
		quizPlayed = quizWon = quizFailed = 0;
		coin = 1000;
		credit = 20;
		gem = 10;
		xp = 0;
		hiScore = 0;
		hiCombo = 0;
		for(int i = 0; i < itemCount.Length; i++){
			itemCount[i] = 0; // default
		}
		for(int i = 0; i < chosenItems.Length; i++) chosenItems[i] = ItemType.none;
		totalPlayingTime = new LogTime(36, 0.01f);
		totalPlayingTime.renameLooper("Total Playing Time");
	}
		
	public static PlayerData instance{
		get{
			// Created on first access; nothing is loaded until load or CloudLoad runs.
			if(_instance == null){
				_instance = new PlayerData();
			}
			return _instance;
		}	
	}
	
	public int energyMax{
		get{
			// Mathf.RoundToInt rounds halves to even: level 1 gives 19.5, rounded to 20; level 3
			// gives 20.5, also 20; level 4 gives 21; level 5 gives 21.5, rounded to 22.
			return Mathf.RoundToInt(19 + level * 0.50f);
		}
	}
	
	/// <summary>
	/// XP earned past the start of the current level, where xp is the running total; the loop sums
	/// the per-level cost for levels 1 to level-1. At level 2 with xp 50 that is 50 - 27 = 23; at
	/// level 1 the sum is empty and all of xp is returned.
	/// </summary>
	public int xpOverflow{
		get{
			int cursor = 0;
			for(int i = 1; i <= level - 1; i++){
				cursor += 4* i* i + 3 * i + 20;
			}
			return xp - cursor;
		}
	}
	
	/// <summary>
	/// Total XP needed to finish the current level, summed over levels 1 to level with the same
	/// formula as xpAdditionalForNextLvl: level 1 needs 27, level 2 needs 27 + 42 = 69.
	/// </summary>
	public int xpForNextLvl{
		get{
			int cursor = 0;
			for(int i = 1; i <= level; i++){
				cursor += 4* i* i + 3 * i + 20;
			}
			return cursor;
		}
	}
	
	public int xpAdditionalForNextLvl{
		// need more xp each level
		get{
			// Level 1 costs 4 + 3 + 20 = 27, level 2 costs 16 + 6 + 20 = 42.
			return 4 * level * level + 3 * level + 20;
		}
	}

	public int TrophyCount {
		get{
			// Without a network connection or a signed-in Google profile the count is 0 rather
			// than a stored value.
			if(Application.internetReachability != NetworkReachability.NotReachable && ElbeTix.PlayerProfile.playerGoogleInfo != null){				
				int count = 0;
				for(int i = 0; i < TrophyClass.list.Length; i++){
					// Each index of TrophyClass.list is cast to TrophyEnum and its achievement is
					// looked up by name; only unlocked ones are counted.
					if(SA_Singleton<GooglePlayManager>.instance.GetAchievement(TrophyClass.getName((TrophyEnum)i)).state == GPAchievementState.STATE_UNLOCKED) count++;
				}
				return count;
			}else{
				return 0;
			}
		}
	}
	
	#region control functions
	public static void levelUp(){
		// Level rises before the refill, so energy is filled to the new, possibly larger, maximum.
		instance.level++;
		// ALSO REFILL Energy
		refillEnergy();
	}
	
	public static void consumeEnergy(int amount){
		// reset refill coundown timer if energy from full
		if(instance.energyCurrent == instance.energyMax){
			instance.energyLastFill = DateTime.Now;
			MainMenuController.instance.startEnergyCountDown(Constants.EnergySeconds);
		}
		instance.energyCurrent -= amount;
	}
	
	/// <summary>
	/// Currencies not handled by the switch are never affordable.
	/// </summary>
	public static bool canAfford(ItemCost cost){
		switch(cost.currency){
		case InGameCurrency.coin: 
			return instance.coin >= cost.amount;
		case InGameCurrency.credit:
			return instance.credit >= cost.amount;
		case InGameCurrency.gem:
			return instance.gem >= cost.amount;
		}
		return false;
	}
	
	/// <summary>
	/// Deducts without checking the balance, so callers use canAfford first.
	/// </summary>
	public static void pay(ItemCost cost){
		switch(cost.currency){
		case InGameCurrency.coin: 
			instance.coin -= cost.amount;
			break;
		case InGameCurrency.credit:
			instance.credit -= cost.amount;
			break;
		case InGameCurrency.gem:
			instance.gem -= cost.amount;
			break;
		}
		if(MainMenuController.instance != null){
			MainMenuController.instance.updateHUD();
		}
	}
	
	public static void consumeItems(){
		// consume chosenItem counts
		for(int i = 0; i < 5; i++){
			if(instance.chosenItems[i] != ItemType.none){
				// The item type's integer value is the index into itemCount, so two slots holding
				// the same type decrement it twice; chosenItems itself is left unchanged.
				instance.itemCount[(int)instance.chosenItems[i]]--;
			}			
		}
		save(); // save
	}
	
	public static void refillEnergy(int amt = -1){
		// With amt 0 or more the energy grows but is capped: 15 plus 10 with a maximum of 20 gives
		// 20, and energyLastFill is reset to now. The default -1 fills to the maximum and leaves
		// energyLastFill unchanged.
		if(amt >= 0){
			instance.energyCurrent = Mathf.Min(instance.energyCurrent + amt, instance.energyMax);
			instance.energyLastFill = DateTime.Now;
		}else{
			instance.energyCurrent = instance.energyMax;
		}

		if(MainMenuController.instance != null){
			// The countdown stops only once energy is full; a partial refill keeps it running.
			if(instance.energyCurrent == instance.energyMax){
				MainMenuController.instance.stopEnergyCountDown();
			}
			MainMenuController.instance.updateHUD();
		}
	}
	
	public static void earnCurrency(InGameCurrency currency, int amount){
		switch(currency){
		case InGameCurrency.coin:
			instance.coin += amount;
			break;
		case InGameCurrency.credit:
			instance.credit += amount;
			break;
		case InGameCurrency.gem:
			instance.gem += amount;
			break;
		}
		if(MainMenuController.instance != null){
			MainMenuController.instance.updateHUD();
		}
	}
	#endregion
	
	#region save and load
	
	public static void save(){
		JSONClass json = new JSONClass();
		
		// Written in the same format that load and OnCloudLoadComplete parse, so a cloud copy can
		// be compared against the local timestamp.
		json["timestamp"] = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss");
		
		json["playerID"] = instance.playerID;
		json["playerName"] = instance.playerName;
		json["level"].AsInt = instance.level;
		
		json["xp"].AsInt = instance.xp;
		json["coin"].AsInt = instance.coin;
		json["credit"].AsInt = instance.credit;
		json["gem"].AsInt = instance.gem;
		json["energyCurrent"].AsInt = instance.energyCurrent;
		json["hiScore"].AsInt = instance.hiScore;
		json["hiCombo"].AsInt = instance.hiCombo;
		json["totalPlayingTime"].AsFloat = (float)instance.totalPlayingTime;
		json["quizPlayed"].AsInt = instance.quizPlayed;
		json["quizWon"].AsInt = instance.quizWon;
		json["quizFailed"].AsInt = instance.quizFailed;
		json["energyTime"].AsFloat = instance.energyTime;
		
		json["sound"].AsFloat = SystemSettings.SettingData.instance.sfxVolume;
		json["music"].AsFloat = SystemSettings.SettingData.instance.musicVolume;
		json["lang"] = SystemSettings.SettingData.instance.language;
		json["cloudSave"].AsInt = SystemSettings.SettingData.instance.cloudSave;
		
		for(int i = 0; i < instance.itemCount.Length; i++){
			// Writes the "item" array in itemCount order; load reads it back by the same index.
			json["item"][i].AsInt = instance.itemCount[i];
		}
		
		JSONClass lvlJSON = LevelDataController.instance.lvlJSON;
		for(int i = 0; i < lvlJSON.Count; i++){ // record for level
			// Each level key becomes a top-level key of the save beside the profile fields,
			// holding stars, score and full-combo flag; normal and extra levels share that key
			// space.
			json[lvlJSON.getKeyAt(i)]["starEarned"].AsInt = lvlJSON[i]["starEarned"].AsInt;
			json[lvlJSON.getKeyAt(i)]["myScore"].AsInt = lvlJSON[i]["myScore"].AsInt;
			json[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt = lvlJSON[i]["fullCombo"].AsInt;
		}
		
		lvlJSON = LevelDataController.instance.extralvlJSON;
		for(int i = 0; i < lvlJSON.Count; i++){ // record for extralevel
			json[lvlJSON.getKeyAt(i)]["starEarned"].AsInt = lvlJSON[i]["starEarned"].AsInt;
			json[lvlJSON.getKeyAt(i)]["myScore"].AsInt = lvlJSON[i]["myScore"].AsInt;
			json[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt = lvlJSON[i]["fullCombo"].AsInt;
		}
		
		// added on 16 March for FB integration
		json["fbID"] = instance.fbID;
		json["googleID"] = instance.googleID;
			
		// added for load energy
		json["energyLastFill"] = instance.energyLastFill.ToString("MM-dd-yyyy HH:mm:ss");

			
		
		// Any exception from encryption, storage or upload is swallowed, so save never reports a
		// failure.
		try {
			// Stores the encrypted text under "data", and load keeps the last copy that decrypted
			// under "backup"; the uploaded copy is the unencrypted JSON text.
			PlayerPrefs.SetString("data", GameSecurity.StringCipher.Encrypt(json.ToString()));
			if (SystemSettings.SettingData.instance.cloudSave == 1 && ElbeTix.PlayerProfile.AccessToken != null)
			{
				ElbeTix.PlayerProfile.uploadSave(json.ToString(), instance.OnCloudSaveComplete);
			}
		}catch{}

	}
	
	private void OnCloudSaveComplete(String error, String message)
	{
	}
	
	public static void CloudLoad()
	{
		if (SystemSettings.SettingData.instance.cloudSave == 1 && ElbeTix.PlayerProfile.AccessToken != null)
		{
			// Stays true until OnCloudLoadComplete runs.
			cloudLoading = true;
			ElbeTix.PlayerProfile.downloadSave(instance.OnCloudLoadComplete);
		}
	}
	
	private void OnCloudLoadComplete(String error, String message)
	{
		// Cleared before any check, so every return path ends the loading state.
		cloudLoading = false;
		if (error != null)
		{
			return;
		}
		
		// An error, or a reply shorter than 10 characters, is treated as no save and leaves the
		// profile untouched.
		if (message == null || message.Length < 10) 
		{
			return;
		}
		
		JSONClass json = new JSONClass();
		json = (JSONClass)JSONNode.Parse(message);
		
		DateTime downloadTimestamp;
		downloadTimestamp = DateTime.ParseExact(json["timestamp"].ToString().Replace("\"", string.Empty), "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None);
		// An older cloud copy is dropped; an equal timestamp gives zero seconds and is applied.
		TimeSpan timediff = downloadTimestamp - timestamp;
		if(timediff.TotalSeconds < 0){
			return;
		}
		
		timestamp = downloadTimestamp;
		// Unlike load, this does not take playerID, playerName, fbID or googleID from the cloud
		// copy, and it does not apply extra-level records here.
		instance.level = json["level"].AsInt;
		
		instance.xp = json["xp"].AsInt;
		instance.coin = json["coin"].AsInt;
		instance.credit = json["credit"].AsInt;
		instance.gem = json["gem"].AsInt;
		instance.energyCurrent = json["energyCurrent"].AsInt;
		instance.hiScore = json["hiScore"].AsInt;
		instance.hiCombo = json["hiCombo"].AsInt;
		instance.totalPlayingTime.setTime(json["totalPlayingTime"].AsFloat);
		instance.quizPlayed = json["quizPlayed"].AsInt;
		instance.quizWon = json["quizWon"].AsInt;
		instance.quizFailed = json["quizFailed"].AsInt;
		instance.energyTime = json["energyTime"].AsFloat;
		
		SystemSettings.SettingData.instance.sfxVolume = json["sound"].AsFloat;
		SystemSettings.SettingData.instance.musicVolume = json["music"].AsFloat;
		SystemSettings.SettingData.instance.language = (string)json["lang"];
		SystemSettings.SettingData.instance.cloudSave = json["cloudSave"].AsInt;
		
		for(int i = 0; i < instance.itemCount.Length; i++){
			instance.itemCount[i] = json["item"][i].AsInt;
		}
		
		JSONClass lvlJSON = LevelDataController.instance.lvlJSON;
		for(int i = 0; i < lvlJSON.Count; i++){ // record for level
			lvlJSON[i]["starEarned"].AsInt = json[lvlJSON.getKeyAt(i)]["starEarned"].AsInt;
			lvlJSON[i]["myScore"].AsInt = json[lvlJSON.getKeyAt(i)]["myScore"].AsInt;
			lvlJSON[i]["fullCombo"].AsInt = json[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt;
		}
		
		// Any loadout picked before the load is discarded.
		for(int i = 0; i < 5; i++){
			instance.chosenItems[i] = ItemType.none;
		}

		// energy refill
		instance.energyLastFill = DateTime.Now;
		if(json["energyLastFill"] != null){
			if(json["energyLastFill"].ToString().Length > 1){
				// ToString keeps the JSON quotes, so they are stripped before parsing; an empty or
				// malformed value leaves energyLastFill at the current time.
				if(!DateTime.TryParseExact(json["energyLastFill"].ToString().Replace("\"", string.Empty), "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out instance.energyLastFill)){
					instance.energyLastFill = DateTime.Now;
				}
			}
		}
		
		// Applies the loaded language and volumes at once, which load itself does not do.
		TextLocalization.Language.loadFromResources("Text/" + SystemSettings.SettingData.instance.language);

		SystemSettings.SoundSettings.updateVolume();
		
		// refresh the saveJSON
		saveJSON = json;
	}

	
	public static void load(){	
		// With no "data" key nothing changes and the constructor defaults stand.
		if(PlayerPrefs.HasKey("data")){
			string pp = PlayerPrefs.GetString("data");
			string ppdec;
			try{
				ppdec = GameSecurity.StringCipher.Decrypt(pp);
				// A save that decrypts is copied to "backup" before parsing, so the fallback holds
				// the last one that decrypted.
				PlayerPrefs.SetString("backup", pp);
			}catch{
				// If "data" fails to decrypt, the backup is tried; if that also fails or is
				// absent, load returns with the profile unchanged.
				if(PlayerPrefs.HasKey("backup")){
					pp = PlayerPrefs.GetString("backup");
					try{
						ppdec = GameSecurity.StringCipher.Decrypt(pp);
					}catch{
						return;
					}
				}else{
					return;
				}
			}
			
			JSONClass json = new JSONClass();
			json = (JSONClass)JSONNode.Parse(ppdec);
			
			// A missing or malformed timestamp becomes the current time, so a cloud copy stamped
			// earlier than this will be rejected.
			if(!DateTime.TryParseExact(json["timestamp"].ToString().Replace("\"", string.Empty), "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out instance.timestamp)){
				instance.timestamp = DateTime.Now;
			}
			
			instance.playerID = json["playerID"];
			instance.playerName = json["playerName"];
			instance.level = json["level"].AsInt;
			
			instance.xp = json["xp"].AsInt;
			instance.coin = json["coin"].AsInt;
			instance.credit = json["credit"].AsInt;
			instance.gem = json["gem"].AsInt;
			instance.energyCurrent = json["energyCurrent"].AsInt;
			instance.hiScore = json["hiScore"].AsInt;
			instance.hiCombo = json["hiCombo"].AsInt;
			instance.totalPlayingTime.setTime(json["totalPlayingTime"].AsFloat);
			instance.quizPlayed = json["quizPlayed"].AsInt;
			instance.quizWon = json["quizWon"].AsInt;
			instance.quizFailed = json["quizFailed"].AsInt;
			instance.energyTime = json["energyTime"].AsFloat;
			
			SystemSettings.SettingData.instance.sfxVolume = json["sound"].AsFloat;
			SystemSettings.SettingData.instance.musicVolume = json["music"].AsFloat;
			SystemSettings.SettingData.instance.language = (string)json["lang"];
			SystemSettings.SettingData.instance.cloudSave = json["cloudSave"].AsInt;
			
			for(int i = 0; i < instance.itemCount.Length; i++){
				instance.itemCount[i] = json["item"][i].AsInt;
			}
			
			JSONClass lvlJSON = LevelDataController.instance.lvlJSON;
			for(int i = 0; i < lvlJSON.Count; i++){ // record for level
				lvlJSON[i]["starEarned"].AsInt = json[lvlJSON.getKeyAt(i)]["starEarned"].AsInt;
				lvlJSON[i]["myScore"].AsInt = json[lvlJSON.getKeyAt(i)]["myScore"].AsInt;
				lvlJSON[i]["fullCombo"].AsInt = json[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt;
			}
			
			for(int i = 0; i < 5; i++){
				instance.chosenItems[i] = ItemType.none;
			}
			
			// added on 16 March for FB integration
			instance.fbID = json["fbID"];
			instance.googleID = json["googleID"];
				
			// null consideration
			if(instance.fbID == null){
				instance.fbID = string.Empty;
			}
			if(instance.googleID == null){
				instance.googleID = string.Empty;
			}
			
			
			instance.energyLastFill = DateTime.Now;
			if(json["energyLastFill"] != null){
				if(json["energyLastFill"].ToString().Length > 1){
					if(!DateTime.TryParseExact(json["energyLastFill"].ToString().Replace("\"", string.Empty), "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out instance.energyLastFill)){
						instance.energyLastFill = DateTime.Now;
					}
				}
			}
			
			
			// refresh the saveJSON
			instance.saveJSON = json;

		}
	
	}
	
	/// <summary>
	/// This function should be called when level result was confirmed!
	/// </summary>
	public static void cacheLvlResult(string key, JSONNode val){
		// Creates the cache when no save has been loaded so that results can still be recorded; an
		// existing key is overwritten.
		if(instance.saveJSON == null) instance.saveJSON = new JSONClass();
		instance.saveJSON[key] = val;
	}
	
	/// <summary>
	/// Returns without changes until load, CloudLoad or cacheLvlResult has filled saveJSON.
	/// </summary>
	public static void loadExtraLvlStats(){
		if(instance.saveJSON == null){
			return; // no save stats
		}
		
		JSONClass lvlJSON = LevelDataController.instance.extralvlJSON;
		for(int i = 0; i < lvlJSON.Count; i++){ // record for extralevel
			// Each table entry is matched by its key in saveJSON. Extra levels are filled first,
			// then normal levels, so this also restores the extra-level records that load and
			// OnCloudLoadComplete skip.
			lvlJSON[i]["starEarned"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["starEarned"].AsInt;
			lvlJSON[i]["myScore"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["myScore"].AsInt;
			lvlJSON[i]["fullCombo"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt;
		}
		
		lvlJSON = LevelDataController.instance.lvlJSON;
		for(int i = 0; i < lvlJSON.Count; i++){ // record for level
			lvlJSON[i]["starEarned"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["starEarned"].AsInt;
			lvlJSON[i]["myScore"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["myScore"].AsInt;
			lvlJSON[i]["fullCombo"].AsInt = instance.saveJSON[lvlJSON.getKeyAt(i)]["fullCombo"].AsInt;
		}
	}
	
	#endregion
}
