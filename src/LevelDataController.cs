using UnityEngine;
using System.Collections.Generic;
using ElbeTix;

/// <summary>
/// Holds the core and extra level JSON plus the derived name lists and extra-level timers; all
/// static helpers work on the single shared instance.
/// </summary>
public class LevelDataController{
	
	private static LevelDataController _instance;
	public SimpleJSON.JSONClass lvlJSON;
	public SimpleJSON.JSONClass extralvlJSON;
	
	public string[] lvlList;
	public string[] extralvlList;
	
	public float[] extralvlTimeLimit;
	public LogTime[] extralvlTimer;
	
	public LevelDataController(string file = "LevelData/CoreLevels")
	{
		//text data for level info
		lvlJSON = SimpleJSON.JSONNode.Parse((Resources.Load(file)as TextAsset).text)as SimpleJSON.JSONClass;
		List<string> tmpLvlList = new List<string>();
		
		// Stars are zeroed here so the level data never carries earned progress; saved stats have
		// to be applied on top afterwards.
		for(int a = 0; a < lvlJSON.Count; a++)
		{
			//clear star earned
			lvlJSON[a]["starEarned"].AsInt = 0;
			//everything named as levelname gets appended to this list
			string namae = lvlJSON[a]["levelName"];
			// Several entries can share one levelName, so the list keeps each name once, in
			// first-seen order.
			if(!tmpLvlList.Contains(namae))
				tmpLvlList.Add(namae);
		}
		
		lvlList = tmpLvlList.ToArray();
	}
	
	/// <summary>
	/// Built lazily from the bundled core levels on first use, so reading this before any server
	/// data arrives still yields playable levels.
	/// </summary>
	public static LevelDataController instance{
		get{
			if(_instance == null)
				_instance = new LevelDataController("LevelData/CoreLevels");

			return _instance;
		}set{
			_instance = value;
		}
	}

    /// <summary>
    /// Replaces the core levels with a server or cached JSON string; stars are reset exactly as in
    /// the constructor, and lvlList is rebuilt to match.
    /// </summary>
    public static void RefreshCoreLevel(string core) {
        instance.lvlJSON = SimpleJSON.JSONNode.Parse(core) as SimpleJSON.JSONClass;
        List<string> tmpLvlList = new List<string>();

        for (int a = 0; a < instance.lvlJSON.Count; a++) {
            //clear star earned
            instance.lvlJSON[a]["starEarned"].AsInt = 0;
            //everything named as levelname gets appended to this list
            string namae = instance.lvlJSON[a]["levelName"];
            if (!tmpLvlList.Contains(namae))
                tmpLvlList.Add(namae);
        }

        instance.lvlList = tmpLvlList.ToArray();
    }
	
	/// <summary>
	/// Reloads the bundled extra levels, then overlays each level the player holds by its levelID,
	/// so a held level replaces the bundled entry or adds a new one.
	/// </summary>
	public static void RefreshExtraLevel (string extra = "LevelData/ExtraLevels") {
		//text data for extra level info
		instance.extralvlJSON = SimpleJSON.JSONNode.Parse((Resources.Load(extra)as TextAsset).text)as SimpleJSON.JSONClass;	

		//now transpose the data from the player's inventory
		if(PlayerProfile.ExtraLevel.Length > 0){
			// Any earlier overlay is discarded, because the bundled file is parsed again just
			// before this loop.
			foreach(ExtraLevel el in PlayerProfile.ExtraLevel)
			{
				//write level data
				_instance.extralvlJSON[el.levelID] = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(el.levelData);
				//write remaining time into the element
				_instance.extralvlJSON[el.levelID]["remainingSeconds"].AsFloat = el.remainingSeconds;
			}
		}
		
		//after json loaded (using resources.load) the levelnames will be more than the normal elements (because taken data would overwrite the original,
		//even if the data was out of order.
		//to solve this i will make another list that checks against the original

		//we will use this to get the time value that we need to put one at a time when the game is able to track specific limits and can run multiple timers at once
		List<string> extralvlListTmp = new List<string>();
		List<float> extralvlTimeLimitTmp = new List<float>();
		
		for(int a = 0; a < _instance.extralvlJSON.Count; a++)
		{
			
			//clear star earned
			_instance.extralvlJSON[a]["starEarned"].AsInt = 0;
			
			//everything named as levelname gets appended to this list
			string namae = _instance.extralvlJSON[a]["levelName"];
			// The time limit is taken only from the first entry of each name, so both lists stay
			// index-aligned: extralvlTimeLimit[i] belongs to the i-th distinct name.
			if(!extralvlListTmp.Contains(namae)){
				extralvlListTmp.Add(namae);
				extralvlTimeLimitTmp.Add(_instance.extralvlJSON[a]["remainingSeconds"].AsFloat);
			}
		}
		
		foreach(ExtraLevel el in PlayerProfile.ExtraLevel)
		{
			// Taken levels leave the name list with their time limit, before the timers are built.
			int nameIndex = extralvlListTmp.IndexOf(_instance.extralvlJSON[el.levelID]["levelName"]);
			if(el.taken == 1 && nameIndex >= 0)
			{
				extralvlListTmp.RemoveAt(nameIndex);
				extralvlTimeLimitTmp.RemoveAt(nameIndex);
			}
		}

		//reset timer
		if(_instance.extralvlTimer != null)
		{
			// Old timers are released before the array is replaced, so repeat calls (offline
			// start, then after login) do not leave earlier timers running.
			for(int i=0; i<_instance.extralvlTimer.Length; i++)
			if(_instance.extralvlTimer[i]!=null)
				_instance.extralvlTimer[i].release();
		}
		_instance.extralvlTimer = new LogTime[extralvlTimeLimitTmp.Count];
		for(int i = 0; i < _instance.extralvlTimer.Length; i++)
		{
			// A limit of zero or less leaves the slot null, so timer entries can be null and
			// callers must check.
			if(extralvlTimeLimitTmp[i] > 0)
			{
				_instance.extralvlTimer[i] = new LogTime(1f);
				_instance.extralvlTimer[i].renameLooper(extralvlListTmp[i]);
				_instance.extralvlTimer[i].setTime(extralvlTimeLimitTmp[i]);
			}
		}
		
		//and since the extra is already written to the main json file rather than a small taken 'cache',
		//once the loader reads a taken extra, it will NOT be saved to the original.
		//so when they are loaded into the game, we will already have an overriden data with those stage marked as taken.
		

		_instance.extralvlList = extralvlListTmp.ToArray();

		_instance.extralvlTimeLimit = extralvlTimeLimitTmp.ToArray();
		
		//now we have a saved data and a list
	}
	
	/// <summary>
	/// Copies one level out of the core JSON, or the extra JSON when extra is true, into a new
	/// LevelData; keys missing from the JSON read as zero.
	/// </summary>
	public static LevelData getLevel (string id, bool extra = false){
		LevelData getLevel;
		
		getLevel = new LevelData();
		
		SimpleJSON.JSONClass curlvlJSON = instance.lvlJSON;
		//which level will we use
		if(extra)
			curlvlJSON = instance.extralvlJSON;
		
		//the first thing we will get is the name of the level
		getLevel.levelName = curlvlJSON[id]["levelName"];//the json class
		getLevel.subLvlName = curlvlJSON[id]["subLvlName"];//can get the value just by providing a string as an index
		
		//get all the level's info
		
		getLevel.energy = curlvlJSON[id]["energy"].AsInt;
		getLevel.xp = curlvlJSON[id]["xp"].AsInt;
		getLevel.coin = curlvlJSON[id]["coin"].AsInt;
		getLevel.score = curlvlJSON[id]["score"].AsInt;
		getLevel.penalty = curlvlJSON[id]["penalty"].AsFloat;
		getLevel.timeLimit = curlvlJSON[id]["timeLimit"].AsFloat;
		getLevel.scoringTime = curlvlJSON[id]["scoringTime"].AsFloat;
		
		getLevel.star1 = curlvlJSON[id]["star1"].AsInt;
		getLevel.star2 = curlvlJSON[id]["star2"].AsInt;
		getLevel.star3 = curlvlJSON[id]["star3"].AsInt;
		getLevel.starEarned = curlvlJSON[id]["starEarned"].AsInt;
		
		getLevel.questionCount = curlvlJSON[id]["questionCount"].AsInt;
		getLevel.mode = curlvlJSON[id]["mode"].AsInt;
		
		getLevel.comboTime = curlvlJSON[id]["comboTime"].AsFloat;
		
		int arrayCount = 0;
		// The question array length is found by probing indices until a null comes back, so this
		// relies on the JSON library returning null past the end.
		while(curlvlJSON[id]["questionType"][arrayCount] != null)
			arrayCount++;
		
		getLevel.questions = new qType[arrayCount];
		for(int a = 0; a < arrayCount; a++)
		{
			getLevel.questions[a] = new qType();
			
			// The type string has to match a questionType member name exactly, otherwise
			// Enum.Parse throws and the whole level load fails.
			getLevel.questions[a].type = (questionType)System.Enum.Parse(typeof(questionType),curlvlJSON[id]["questionType"][a]["type"]);
			getLevel.questions[a].rate = curlvlJSON[id]["questionType"][a]["rate"].AsFloat;
			getLevel.questions[a].error = curlvlJSON[id]["questionType"][a]["error"].AsInt;
		}
		
		getLevel.bonusQuestionCount = curlvlJSON[id]["bonusQuestionCount"].AsInt;
		arrayCount = 0;
		while(curlvlJSON[id]["bonusQuestion"][arrayCount] != null)
			arrayCount++;
		
		getLevel.bonusQuestions = new qType[arrayCount];
		for(int a = 0; a < arrayCount; a++)
		{
			getLevel.bonusQuestions[a] = new qType();
			
			getLevel.bonusQuestions[a].type = (questionType)System.Enum.Parse(typeof(questionType),curlvlJSON[id]["bonusQuestion"][a]["type"]);
			getLevel.bonusQuestions[a].rate = curlvlJSON[id]["bonusQuestion"][a]["rate"].AsFloat;
			getLevel.bonusQuestions[a].error = curlvlJSON[id]["bonusQuestion"][a]["error"].AsInt;
		}
		
		
		//when all of that is complete....
		return getLevel;
	}

    /// <summary>
    /// Same reload as the offline path: extra levels first, then saved stats, because the refresh
    /// zeroes starEarned.
    /// </summary>
    public void OnStageLoaded(string error, string message) {
        RefreshExtraLevel("LevelData/ExtraLevels");
        PlayerData.loadExtraLvlStats();
    }
}
