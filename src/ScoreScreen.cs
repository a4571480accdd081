/*
 * Shows a finished quiz's result and applies it to the saved player data. setup stores the run's
 * numbers before Start animates them, picks the star count, updates the level's entry, submits
 * scores, starts the play log and tallies stars over all main levels for trophies. The log line
 * begun by prepareLog is finished by saveLog in the stage-score callback. The XP animation adds
 * the run's XP when it ends, and OnDisable finishes it if the screen closes first.
 */
using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;
using System.Text;
using ElbeTix;
using TelroTro;

public class ScoreScreen : MonoBehaviour {
	public UISprite winLoseSprite;
	public UISprite hiScoreSprite;
	public UILabel scoreLabel;
	public UILabel coinLabel;
	public UILabel xpLabel;
	public UILabel levelupLabel;
	public UIProgressBar xpBar;
	public UILabel xpPercent;
	public UISprite[] stars = new UISprite[3];
	public GameObject[] buttons = new GameObject[3];
	
	private int _score;
	private int _coin;
	private int _xp;
	private LevelData _quiz;
	private int _combo;
	private float timeLeft;
	private float timeUsed;
	private int qCount;
	private int oCount;
	private int xCount;
	
	private static StringBuilder sb;
	private IEnumerator xpAnimation;
	
	/// <summary>
	/// Only stores values that Start reads, so it has to run before Start. time is the time left
	/// and tUsed the time spent; q, o and x go to the play log.
	/// </summary>
	public void setup(int score, int coin, int xp, int combo, LevelData quiz, float time, float tUsed,int q,int o,int x) {
		_score = score;
		_coin = coin;
		_xp = xp;
		_quiz = quiz;
		_combo = combo;
		timeLeft = time;
		timeUsed = tUsed;
		qCount = q;
		oCount = o;
		xCount = x;
	}
	
	void Start()
	{
		DungeonCamera.goToWaypoint("levelSelect");
		StartCoroutine(numberUp(scoreLabel,_score));
		StartCoroutine(numberUp(coinLabel,_coin));
		StartCoroutine(numberUp(xpLabel,_xp));
		// With star1 300, star2 600 and star3 900, a score of 650 gives 2 stars and a score under
		// 300 gives 0, a loss.
		int win = 0;
		if (_score >= _quiz.star3)
			win = 3;
		else if (_score >= _quiz.star2) 
			win = 2;
		else if (_score >= _quiz.star1) 
			win = 1;
		if(win==3)
			TrophyClass.unlock(TrophyEnum.achievement_083);
		
			if(win > 0)
			{
			// Both time trophies need time left above zero; at 0.5 or less both unlock.
			if(timeLeft <= 1 && timeLeft > 0 )
				TrophyClass.unlock(TrophyEnum.achievement_055);
			if(timeLeft <= 0.5 && timeLeft > 0 )
				TrophyClass.unlock(TrophyEnum.achievement_056);
			if( _combo == 0)
				TrophyClass.unlock(TrophyEnum.achievement_057);
			if( _combo == _quiz.questionCount)
				TrophyClass.unlock(TrophyEnum.achievement_058);
		}
		
		winLoseSprite.spriteName = (win>0)?"a04":"a05";
		
		if (win < 1) {
			buttons[2].SetActive(false);
		}
		else {
			StartCoroutine(showStars(win));
		}
		
		
		
		JSONClass lvlJSON = LevelDataController.instance.lvlJSON;
		// A side-quest result goes to the side-quest data with buttons 1 and 2 hidden, and the
		// quest type is reset to main quest.
		if (MenuLevelPanel.currentQuestType == QuestType.sidequest) {
			lvlJSON = LevelDataController.instance.extralvlJSON;
			MenuLevelPanel.currentQuestType = QuestType.mainquest;
			buttons[1].SetActive(false);
			buttons[2].SetActive(false);
		}
		
		
		// The maximum keeps the best star count, so a weaker replay never lowers it; the
		// full-combo flag below is only ever set here.
		lvlJSON[PlayerData.instance.currentQuiz]["starEarned"].AsInt = Mathf.Max(win,lvlJSON[PlayerData.instance.currentQuiz]["starEarned"].AsInt);
		if (_combo==_quiz.questionCount)
			lvlJSON[PlayerData.instance.currentQuiz]["fullCombo"].AsInt = 1;
		
		StartCoroutine(xpAnimation = showXP());
		
		
		//update GameData
		
		if (_score > lvlJSON[PlayerData.instance.currentQuiz]["myScore"].AsInt) {
			// Only a higher score replaces the stored best, which also shows the high-score
			// sprite.
			lvlJSON[PlayerData.instance.currentQuiz]["myScore"].AsInt = _score;
			//update hiscore sprite
			hiScoreSprite.enabled = true;
			MasterAudio.PlaySoundAndForget("hiscore");
			if(lvlJSON[PlayerData.instance.currentQuiz]["myScore"].AsInt != 0)
				TrophyClass.unlock(TrophyEnum.achievement_086);
			}
		else {
			hiScoreSprite.enabled = false;
		}
		
		// The cached entry's best score, not this run's score, is sent.
		PlayerData.cacheLvlResult(PlayerData.instance.currentQuiz,lvlJSON[PlayerData.instance.currentQuiz]);
		
		PlayerProfile.sumbitStageScore(PlayerData.instance.currentQuiz, lvlJSON[PlayerData.instance.currentQuiz]["myScore"].AsInt, LoginInit.versionCode, OnStageScoreSubmitted);
		// Fills the shared builder that OnStageScoreSubmitted completes through saveLog; the log
		// line is only written once that callback runs.
		prepareLog();
		PlayerData.instance.coin = (int)PlayerData.instance.coin + _coin;
		PlayerData.instance.hiScore = Math.Max((int)PlayerData.instance.hiScore,_score);
		PlayerData.instance.hiCombo = Math.Max((int)PlayerData.instance.hiCombo,_combo);
		PlayerData.instance.quizPlayed++;
		if (win > 0) {
			PlayerData.instance.quizWon++;
		}
		else {
			PlayerData.instance.quizFailed++;
		}
		
		
		PlayerProfile.submitScore(OnScoreSubmitted,(int)PlayerData.instance.level,(int)PlayerData.instance.coin,PlayerData.instance.TrophyCount);
		
		// Tallies always read the main data, even after a side quest. In each range the first
		// counter counts levels with at least one star, the second at least two, the third three;
		// victory, greatVictory and perfectVictory do the same over all main levels.
		int total1 = 0;
		int total2 = 0;
		int total3 = 0;
		int total4 = 0;
		int total5 = 0;
		int total6 = 0;
		int total7 = 0;
		int total8 = 0;
		int total9 = 0;
		int total10 = 0;
		int total11 = 0;
		int total12 = 0;
		int victory = 0;
		int greatVictory = 0;
		int perfectVictory = 0;
		
		// Levels 0 to 8 are nine levels, so total1 == 9 below means each has a star; levels 9 to
		// 38 give the 30 checks.
		for(int i = 0 ; i < 9 ; i++ )
		{ 
			switch(LevelDataController.instance.lvlJSON[i]["starEarned"].AsInt)
			{
			case 3:
				total1++;total2++;total3++;
				victory++;
				greatVictory++;
				perfectVictory++;
				break;
			case 2:
				total2++;total1++;
				victory++;
				greatVictory++;
				break;
			case 1:
				total1++;
				victory++;
				break;
			}
		}
		
		for(int i = 9 ; i < 39 ; i++ )
		{ 
			switch(LevelDataController.instance.lvlJSON[i]["starEarned"].AsInt)
			{
			case 3:
				total4++;total5++;total6++;
				victory++;
				greatVictory++;
				perfectVictory++;
				break;
			case 2:
				total5++;total4++;
				victory++;
				greatVictory++;
				break;
			case 1:
				total4++;
				victory++;
				break;
			}
		}
		
		// Levels 39 to 80, forty-two levels, counted only once the data has 80 entries and capped
		// by its length.
		if(LevelDataController.instance.lvlJSON.Count >= 80)
		for(int i = 39 ; i < 81 && i < LevelDataController.instance.lvlJSON.Count ; i++ )
		{ 
			switch(LevelDataController.instance.lvlJSON[i]["starEarned"].AsInt)
			{
			case 3:
				total7++;total8++;total9++;
				victory++;
				greatVictory++;
				perfectVictory++;
				break;
			case 2:
				total8++;total7++;
				victory++;
				greatVictory++;
				break;
			case 1:
				total7++;
				victory++;
				break;
			}
		}
		
		// Levels 81 to 116, thirty-six levels, guarded the same way.
		if(LevelDataController.instance.lvlJSON.Count >= 116)
		for(int i = 81 ; i < 117 && i < LevelDataController.instance.lvlJSON.Count ; i++ )
		{ 
			switch(LevelDataController.instance.lvlJSON[i]["starEarned"].AsInt)
			{
			case 3:
				total10++;total11++;total12++;
				victory++;
				greatVictory++;
				perfectVictory++;
				break;
			case 2:
				total11++;total10++;
				victory++;
				greatVictory++;
				break;
			case 1:
				total10++;
				victory++;
				break;
			}
		}
		
		if(LevelDataController.instance.lvlJSON.Count > 117)
		for(int i = 117 ; i < LevelDataController.instance.lvlJSON.Count ; i++ )
		{ 
			switch(LevelDataController.instance.lvlJSON[i]["starEarned"].AsInt)
			{
			case 3:
				victory++;
				greatVictory++;
				perfectVictory++;
				break;
			case 2:
				victory++;
				greatVictory++;
				break;
			case 1:
				victory++;
				break;
			}
		}
		
		int vComboCount = 0;
		// Adds 1 for each main level whose stored fullCombo is 1.
		for(int i = 0 ; i < LevelDataController.instance.lvlJSON.Count ; i++)
		{
			vComboCount += LevelDataController.instance.lvlJSON[i]["fullCombo"].AsInt;
		}
		
		if(total1 == 9)
		{
			// The Rated key is stored before prompting, so the rating prompt appears at most once
			// per device.
			if(!PlayerPrefs.HasKey("Rated"))
			{
				PlayerPrefs.SetInt("Rated",1);
				PlayerProfile.PromptRating("https://play.google.com/store/apps/details?id=com.zalladex.encodingdungeon", String.Empty, TextLocalization.Language.text("rateTitle"), TextLocalization.Language.text("rateText"));
		}
			
			
			
			TrophyClass.unlock(TrophyEnum.achievement_001);
		}
		if(total2 == 9)
			TrophyClass.unlock(TrophyEnum.achievement_002);
		if(total3 == 9)
			TrophyClass.unlock(TrophyEnum.achievement_003);
		
		
		if(total4 == 30)
			TrophyClass.unlock(TrophyEnum.achievement_004);
		if(total5 == 30)
			TrophyClass.unlock(TrophyEnum.achievement_005);
		if(total6 == 30)
			TrophyClass.unlock(TrophyEnum.achievement_006);
		
		if(total7 == 42)
			TrophyClass.unlock(TrophyEnum.achievement_007);
		if(total8 == 42)
			TrophyClass.unlock(TrophyEnum.achievement_008);
		if(total9 == 42)
			TrophyClass.unlock(TrophyEnum.achievement_009);
		
		if(total10 == 36)
			TrophyClass.unlock(TrophyEnum.achievement_010);
		if(total11 == 36)
			TrophyClass.unlock(TrophyEnum.achievement_011);
		if(total12 == 36)
			TrophyClass.unlock(TrophyEnum.achievement_012);
		
		if(_score > 700)
			TrophyClass.unlock(TrophyEnum.achievement_013);
		if(_score > 1000)
			TrophyClass.unlock(TrophyEnum.achievement_014);
		if(_score > 1300)
			TrophyClass.unlock(TrophyEnum.achievement_015);
		
		if( PlayerData.instance.quizPlayed >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_016);
		
		if( PlayerData.instance.quizPlayed >= 300)
			TrophyClass.unlock(TrophyEnum.achievement_017);
		
		if( PlayerData.instance.quizPlayed >= 1000)
			TrophyClass.unlock(TrophyEnum.achievement_018);
		
		if( PlayerData.instance.quizPlayed >= 10000)
			TrophyClass.unlock(TrophyEnum.achievement_019);
		
		if( _combo >= 20)
			TrophyClass.unlock(TrophyEnum.achievement_020);
		if( _combo >= 45)
			TrophyClass.unlock(TrophyEnum.achievement_021);
		if( _combo >= 70)
			TrophyClass.unlock(TrophyEnum.achievement_022);
		
		
		
		if( victory >= 30)
			TrophyClass.unlock(TrophyEnum.achievement_023);
		if( victory >= 60)
			TrophyClass.unlock(TrophyEnum.achievement_024);
		if( victory >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_025);
		
		if( greatVictory >= 30)
			TrophyClass.unlock(TrophyEnum.achievement_026);
		if( greatVictory >= 60)
			TrophyClass.unlock(TrophyEnum.achievement_027);
		if( greatVictory >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_028);
		
		if( perfectVictory >= 30)
			TrophyClass.unlock(TrophyEnum.achievement_029);
		if( perfectVictory >= 60)
			TrophyClass.unlock(TrophyEnum.achievement_030);
		if( perfectVictory >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_031);
		
		if ((int)PlayerData.instance.coin >= 100000)
			TrophyClass.unlock(TrophyEnum.achievement_041);
		if ((int)PlayerData.instance.coin >= 1000000)
			TrophyClass.unlock(TrophyEnum.achievement_042);
		if ((int)PlayerData.instance.coin >= 10000000)
			TrophyClass.unlock(TrophyEnum.achievement_043);
		if (vComboCount >= 10)
			TrophyClass.unlock(TrophyEnum.achievement_059);
		if (vComboCount >= 50)
			TrophyClass.unlock(TrophyEnum.achievement_060);
		if (vComboCount >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_061);
		if (PlayerData.instance.quizFailed >= 1)
			TrophyClass.unlock(TrophyEnum.achievement_068);
		if (PlayerData.instance.quizFailed >= 10)
			TrophyClass.unlock(TrophyEnum.achievement_069);
		if (PlayerData.instance.quizFailed >= 100)
			TrophyClass.unlock(TrophyEnum.achievement_070);
		// Needs a score exactly equal to the one-star mark.
		if (_score == _quiz.star1)
			TrophyClass.unlock(TrophyEnum.achievement_071);
		
		
		
		
		
		AdsController.refreshBanner();		
		Invoke("showAd",2f);
	}
	
	void OnDisable() {
		AdsController.hideBanner ();		
		// Left before the XP bar ended (the menu is shown by then): the rest of it runs at once,
		// then the menu is redrawn and saved with the run's XP and level.
		if (xpAnimation.MoveNext()) {
			// Each MoveNext runs one more loop step with this frame's deltaTime, until the final
			// XP addition has run.
			while (xpAnimation.MoveNext()) {}
			MainMenuController.instance.updateHUD();
			PlayerData.save();
		}
	}
	
	/// <summary>
	/// No ad while totalPlayingTime is below 1; below 12 an interstitial shows with a 10% chance,
	/// from 12 on with 20%.
	/// </summary>
	void showAd() {
		if ((float)PlayerData.instance.totalPlayingTime < 1f)
			return;
		if ((float)PlayerData.instance.totalPlayingTime < 12f) 
		{
			if(UnityEngine.Random.value<0.1f)
				AdsController.showInterstitial();
		}
		else  
		{
			if(UnityEngine.Random.value<0.2f)
				AdsController.showInterstitial();
		}
	}
	
	static void OnScoreSubmitted (string error, string message)
	{
			
	}
	
	static void OnStageScoreSubmitted (string error, string message, Reward reward)
	{
		
		// The side-quest level list is requested before the error check, so it is refreshed even
		// when the submission fails.
		PlayerProfile.getExtraLevel(LoginInit.versionCode,LevelDataController.instance.OnStageLoaded);
		
		if (error != null)
			return;
		
		
		string text = TextLocalization.Language.text("loot");
		
		// rewardType -1 logs an empty loot field; otherwise type, enum and amount are joined by
		// commas, such as 1,4,2.
		if (reward.rewardType == -1)
			saveLog(string.Empty);
		else
			saveLog(reward.rewardType.ToString()+','+reward.rewardEnum.ToString()+','+reward.amount.ToString());
		
		
		// Only currency and item rewards get a popup; other types end here, after the log is
		// saved.
		if (reward.rewardType == (int)LootType.currency) {
			text = text + TextLocalization.Language.text(((InGameCurrency)reward.rewardEnum).ToString())+' '+reward.amount.ToString();
		}
		else if (reward.rewardType == (int)LootType.item) {
			text = text + TextLocalization.Language.text(((ItemType)reward.rewardEnum).ToString())+'x'+reward.amount.ToString();
		}
        else
            return;

        // The loot text appears at 80% of screen height and the mail notice below it at 60%.
        TextEffect.PlayAndForget(text, 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height), new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
        TextEffect.PlayAndForget(TextLocalization.Language.text("mailSent"), 120, new Vector3(0.5f * Screen.width, 0.6f * Screen.height), new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
    }
	
	/// <summary>
	/// Counts over 1/speed seconds. Mathf.Lerp clamps its factor, so the last frame, with timer at
	/// 1 or more, shows endNumber exactly; with endNumber 500 and timer 0.5 the label reads 250.
	/// </summary>
	IEnumerator numberUp(UILabel label, int endNumber, int startNumber = 0, float speed = 1f) {
		float timer = 0f;
		while (timer < 1f) {
			timer += Time.deltaTime * speed;
			label.text = ((int)Mathf.Lerp(startNumber,endNumber,timer)).ToString();
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits a third of a second before each star; for 2 stars, stars 0 and 1 light at about 0.33 s
	/// and 0.67 s.
	/// </summary>
	IEnumerator showStars(int star) {
		float delay = 1f / 3f;
		for (int i=0; i<3; i++) {
			yield return new WaitForSeconds(delay);
			if (star>i) {
				stars[i].spriteName = "img_stage1";
			}
		}
	}
	
	/// <summary>
	/// Progress is the XP carried toward the next level plus the shown part of this run's XP, over
	/// what that level needs: xpOverflow 40, _xp 100, xpAdditionalForNextLvl 200 and timer 0.5 give
	/// (40 + 50) / 200 = 0.45, shown as 45.00%.
	/// </summary>
	IEnumerator showXP(float speed = 1f) {
		float timer = 0f;
		levelupLabel.enabled = false;
		while (timer < 1f) {
			timer += Time.deltaTime * speed;
			
			float progress = (PlayerData.instance.xpOverflow + Mathf.Lerp(0f,_xp,timer)) / PlayerData.instance.xpAdditionalForNextLvl;
		
			// A full bar calls levelUp, shows the level-up label, holds the bar at 100% and checks
			// the level trophies.
			if (progress >= 1f) {
				MasterAudio.PlaySoundAndForget("lvlup");
				PlayerData.levelUp();
				levelupLabel.enabled = true;
				progress = 1f;
			
			if((int)PlayerData.instance.level >= 10)
				TrophyClass.unlock(TrophyEnum.achievement_062);
			if((int)PlayerData.instance.level >= 30)
				TrophyClass.unlock(TrophyEnum.achievement_063);
			if((int)PlayerData.instance.level >= 70)
				TrophyClass.unlock(TrophyEnum.achievement_064);
			if((int)PlayerData.instance.level >= 100)
				TrophyClass.unlock(TrophyEnum.achievement_065);
			if((int)PlayerData.instance.level >= 175)
				TrophyClass.unlock(TrophyEnum.achievement_066);
			if((int)PlayerData.instance.level >= 250)
				TrophyClass.unlock(TrophyEnum.achievement_067);
			}
			
			xpBar.value = progress;
			xpPercent.text = (progress*100).ToString("F2") + "%";
			yield return null;
		}
		
		// The XP total is added when the animation ends; OnDisable ends it at once if the result is left first.
		PlayerData.instance.xp = (int)PlayerData.instance.xp + _xp;
	}

    private void prepareLog()
    {
        // Quoted time stamp and quiz id, the five chosen item values, time used and time left to
        // one decimal, the q, o and x counts and the score, each followed by a comma for saveLog's
        // loot.
        sb = new StringBuilder();
        sb.Append('\'').Append(DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss")).Append('\'').Append(',');
        sb.Append('\'').Append(PlayerData.instance.currentQuiz).Append('\'').Append(',');
        sb.Append((int)PlayerData.instance.chosenItems[0]).Append(',');
        sb.Append((int)PlayerData.instance.chosenItems[1]).Append(',');
        sb.Append((int)PlayerData.instance.chosenItems[2]).Append(',');
        sb.Append((int)PlayerData.instance.chosenItems[3]).Append(',');
        sb.Append((int)PlayerData.instance.chosenItems[4]).Append(',');
        sb.Append(timeUsed.ToString("F1")).Append(',');
        sb.Append(timeLeft.ToString("F1")).Append(',');
        sb.Append(qCount).Append(',');
        sb.Append(oCount).Append(',');
        sb.Append(xCount).Append(',');
        sb.Append(_score).Append(',');
    }
	
	/// <summary>
	/// Closes the line from the latest prepareLog with the quoted loot and adds it to the qlog game
	/// log.
	/// </summary>
	private static void saveLog(string loot) {
		sb.Append('\'').Append(loot).Append('\'');
		GameLog.AddLog("qlog",sb.ToString());
	}
}
