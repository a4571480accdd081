/*
 * Drives the main menu HUD. On enable it saves player data, sends the camera into the dungeon,
 * works out how much energy refilled since the last recorded fill, and starts a per-second
 * countdown to the next point. It then requests leaderboards and mail and fills the labels and
 * bars from PlayerData. Leaderboard callbacks unlock rank achievements, and the mail callback
 * shakes the mail icon when a message is unread. switchTab moves the camera to a named waypoint
 * and shows the matching Tab entry. Other menu scripts reach this controller through the static
 * instance set in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The numeric values double as indexes into Tab in switchTab, so their order must match the array
/// slots 0 to 4.
/// </summary>
public enum MenuTab{
	level = 0,
	player,
	shop,
	others,
	setting
}

public class MainMenuController : MonoBehaviour{
	public UILabel nameLabel,lvlLabel,xpLabel,coinLabel,creditLabel,gemLabel,energyLabel,timerLabel;
	public GameObject mailAlert;
	public Transform mailSprite;
	public UIProgressBar xpBar,energyBar;
	/// <summary>
	/// Owned by startEnergyCountDown and stopEnergyCountDown, which unhook updateTimer and release
	/// the old timer before dropping it.
	/// </summary>
	private LogTime energyTimer;
	public GameObject gemConversion;
	/// <summary>
	/// When true and a current quiz is stored, MenuLevelPanel and MenuSubLevelPanel pass straight
	/// through to the begin panel on enable.
	/// </summary>
	public static bool GoToQuizPanel;
	public static MainMenuController instance = null;
	void Awake(){
		instance = this;
	}
	public GameObject[] Tab = new GameObject[5];
	public static void ShowGemConvert(){
		instance.gemConversion.SetActive(true);
	}
	
	private float adTimer = 0;
	/// <summary>
	/// Hides the banner once per two seconds of accumulated frame time rather than every frame.
	/// Resetting to zero drops any excess over 2.
	/// </summary>
	void Update(){
		adTimer+=Time.deltaTime;
		if(adTimer<2) return;
		adTimer = 0;
		TelroTro.AdsController.hideBanner();
	}
	
	void OnEnable () {
		PlayerData.save();
		DungeonCamera.goIntoDungeon();
		
		AndroidQuitDialog.SetActive(true);
		
		// Worked example with EnergySeconds 300: 750 seconds since energyLastFill gives refill 2.
		// Subtracting 600 leaves 150 seconds, so the countdown starts at 150 seconds to the next
		// point.
		if (PlayerData.instance.energyCurrent < PlayerData.instance.energyMax) {
			TimeSpan refTime = DateTime.Now - PlayerData.instance.energyLastFill;
			float timeElapsed = (float)refTime.TotalSeconds;
			int refill = Mathf.FloorToInt(timeElapsed / Constants.EnergySeconds);
			if (refill > 0) {
				PlayerData.refillEnergy(refill) ;
			}
			// Checked again because the refill may already have reached the maximum, and then no
			// countdown is needed.
			if (PlayerData.instance.energyCurrent < PlayerData.instance.energyMax) {
				timeElapsed -= refill * Constants.EnergySeconds;
				startEnergyCountDown(Constants.EnergySeconds - timeElapsed);
			} else {
				timerLabel.enabled = false;
			}
		} else {
			timerLabel.enabled = false;
		}

		// Leaderboard and mail results come back through callbacks. updateHUD fills the labels
		// from local data straight away.
		GetLeaderboard();
		GetMail();
		updateHUD();
	}
	
	public void GetMail()
	{
		ElbeTix.PlayerProfile.getMail(OnMailLoaded);
	}
	
	private void OnMailLoaded(string error,string message)
	{
		if(error!=null) return;
		// One unread message is enough to show the alert. The break keeps the shake coroutine to
		// one start per load.
		if(ElbeTix.PlayerProfile.Mail.Length > 0)
		{
			for(int i=0;i<ElbeTix.PlayerProfile.Mail.Length;i++)
			{
				if(!ElbeTix.PlayerProfile.Mail[i].isRead){
					mailAlert.SetActive(true);
					StartCoroutine(mailShake());
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Rocks the icon about z from 0 to 20 degrees, then from 20 to -20 at double speed, then back
	/// to 0. At speed 3 each outer leg lasts about a third of a second and the middle leg about a
	/// sixth. Lerp clamps t, so overshooting 1 lands exactly on the end angle.
	/// </summary>
	private IEnumerator mailShake(){
		float speed = 3;
		float timer = 0;
		while(timer<1){
			timer+=Time.deltaTime*speed;
			
			mailSprite.localEulerAngles = Vector3.Lerp(new Vector3(0,0,0),new Vector3(0,0,20),timer);
			yield return null;
		}
		timer = 0;
		speed = 6;
		while(timer<1){
			timer+=Time.deltaTime*speed;
			
			mailSprite.localEulerAngles = Vector3.Lerp(new Vector3(0,0,20),new Vector3(0,0,-20),timer);
			yield return null;
		}
		timer = 0;
		speed = 3;
		while(timer<1){
			timer+=Time.deltaTime*speed;
			
			mailSprite.localEulerAngles = Vector3.Lerp(new Vector3(0,0,-20),new Vector3(0,0,0),timer);
			yield return null;
		}
	}
	
	public void GetLeaderboard()
	{
		// Only the three own-rank requests, for playerLvl, coin and trophy, have handlers that
		// act. Every other request passes OnLeaderBoardLoaded, which ignores the result.
		ElbeTix.PlayerProfile.retreiveStageScore(OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboard("playerLvl",OnLeaderBoardLoadedLvl);
		ElbeTix.PlayerProfile.retreiveLeaderboard("coin",OnLeaderBoardLoadedCoin);
		ElbeTix.PlayerProfile.retreiveLeaderboard("trophy",OnLeaderBoardLoadedTrophy);
		ElbeTix.PlayerProfile.retreiveLeaderboardTop("playerLvl",OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboardTop("coin",OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboardTop("trophy",OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboardFriends("playerLvl",OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboardFriends("coin",OnLeaderBoardLoaded);
		ElbeTix.PlayerProfile.retreiveLeaderboardFriends("trophy",OnLeaderBoardLoaded);
	}
	
	void OnLeaderBoardLoaded(string error,string message)
	{
	}
	
	/// <summary>
	/// A rank of 0 is treated as unranked. The tiers are checked independently, so rank 8 unlocks
	/// all three achievements and rank 40 only the first.
	/// </summary>
	void OnLeaderBoardLoadedLvl(string error,string message)
	{
		if(error!=null) return;
		if(ElbeTix.PlayerProfile.readMyRank("playerLvl")!=0 && ElbeTix.PlayerProfile.readMyRank("playerLvl") <=50){
			TrophyClass.unlock(TrophyEnum.achievement_046);
		}
		if(ElbeTix.PlayerProfile.readMyRank("playerLvl")!=0 && ElbeTix.PlayerProfile.readMyRank("playerLvl") <=30){
			TrophyClass.unlock(TrophyEnum.achievement_049);
		}
		if(ElbeTix.PlayerProfile.readMyRank("playerLvl")!=0 && ElbeTix.PlayerProfile.readMyRank("playerLvl") <=10){
			TrophyClass.unlock(TrophyEnum.achievement_052);
		}
	}
	
	/// <summary>
	/// Same three-tier rank check as the level board, on the coin ranking.
	/// </summary>
	void OnLeaderBoardLoadedCoin(string error,string message)
	{
		if(error!=null) return;
		if(ElbeTix.PlayerProfile.readMyRank("coin")!=0 && ElbeTix.PlayerProfile.readMyRank("coin") <=50){
			TrophyClass.unlock(TrophyEnum.achievement_047);
		}
		if(ElbeTix.PlayerProfile.readMyRank("coin")!=0 && ElbeTix.PlayerProfile.readMyRank("coin") <=30){
			TrophyClass.unlock(TrophyEnum.achievement_050);
		}
		if(ElbeTix.PlayerProfile.readMyRank("coin")!=0 && ElbeTix.PlayerProfile.readMyRank("coin") <=10){
			TrophyClass.unlock(TrophyEnum.achievement_053);
		}
	}
	
	/// <summary>
	/// Same three-tier rank check, on the trophy ranking.
	/// </summary>
	void OnLeaderBoardLoadedTrophy(string error,string message)
	{
		if(error!=null) return;
		if(ElbeTix.PlayerProfile.readMyRank("trophy")!=0 && ElbeTix.PlayerProfile.readMyRank("trophy") <=50){
			TrophyClass.unlock(TrophyEnum.achievement_048);
		}
		if(ElbeTix.PlayerProfile.readMyRank("trophy")!=0 && ElbeTix.PlayerProfile.readMyRank("trophy") <=30){
			TrophyClass.unlock(TrophyEnum.achievement_051);
		}
		if(ElbeTix.PlayerProfile.readMyRank("trophy")!=0 && ElbeTix.PlayerProfile.readMyRank("trophy") <=10){
			TrophyClass.unlock(TrophyEnum.achievement_054);
		}
	}
	
	/// <summary>
	/// Any existing timer is released first, so updateTimer is never hooked to two timers. The
	/// argument is the seconds left to the next point. updateTimer runs at once so the label is
	/// filled without waiting for the first tick.
	/// </summary>
	public void startEnergyCountDown(float time){
		if(energyTimer!=null){
			energyTimer.timeIncrement -= updateTimer;
			energyTimer.release();
			energyTimer = null;
		}
		
		energyTimer = new LogTime(1);
		energyTimer.renameLooper("Energy Timer");
		energyTimer.setTime(time);
		energyTimer.timeIncrement += updateTimer;
		timerLabel.enabled = true;
		updateTimer(time);
	}
	
	public void stopEnergyCountDown(){
		if(energyTimer!=null){
			energyTimer.timeIncrement -= updateTimer;
			energyTimer.release();
			energyTimer = null;
		}
		timerLabel.enabled = false;
	}
	
	/// <summary>
	/// Receives the seconds remaining from timeIncrement. At zero it grants one point and then
	/// either restarts a full EnergySeconds cycle or, at the maximum, stops the countdown. The
	/// label reads minutes:seconds, so 125 gives 2:05.
	/// </summary>
	private void updateTimer(float time){
		int second = (int)time;
		if(second==0){
			PlayerData.refillEnergy(1);
			if(PlayerData.instance.energyCurrent < PlayerData.instance.energyMax){
				second = (int)Constants.EnergySeconds;
				energyTimer.setTime(Constants.EnergySeconds);
			}else{
				stopEnergyCountDown();
			}
		}
		timerLabel.text = (second/60).ToString()+':'+(second%60).ToString().PadLeft(2,'0');
		updateEnergeyBar();
	}
	
	public void updateHUD(){
		nameLabel.text = PlayerData.instance.playerName;
		lvlLabel.text = "Lv "+PlayerData.instance.level;
		coinLabel.text = PlayerData.instance.coin.ToString();
		creditLabel.text = PlayerData.instance.credit.ToString();
		gemLabel.text = PlayerData.instance.gem.ToString();
		updateXpBar();
		updateEnergeyBar();
	}
	
	private void updateXpBar(){
		// Progress through the current level. 45 of 120 sets the bar to 0.375 and the label to
		// 37.5%. The float casts avoid integer division.
		float xpValue = (float)PlayerData.instance.xpOverflow/(float)PlayerData.instance.xpAdditionalForNextLvl;
		xpBar.value = xpValue;
		xpLabel.text = (xpValue*100).ToString("F1")+"%";
	}
	
	private void updateEnergeyBar(){
		// The float cast keeps the division fractional, so 3 of 5 energy sets the bar to 0.6.
		float energyValue = (float)PlayerData.instance.energyCurrent/PlayerData.instance.energyMax;
		energyBar.value = energyValue;
		energyLabel.text = PlayerData.instance.energyCurrent+"/"+PlayerData.instance.energyMax;
	}
	
	public void switchTab(MenuTab t){
		MasterAudio.PlaySoundAndForget("Click");
		switch(t){
			case MenuTab.level: DungeonCamera.goToWaypoint("levelSelect"); break;
			case MenuTab.player: DungeonCamera.goToWaypoint("profile"); break;
			case MenuTab.shop: DungeonCamera.goToWaypoint("shop"); break;
			case MenuTab.others: DungeonCamera.goToWaypoint("other"); break;
			case MenuTab.setting: DungeonCamera.goToWaypoint("setting"); break;
		}
		// Every tab is hidden and only index t is shown again. Null slots are skipped, but the
		// selected slot must be set.
		for(int i=0;i<Tab.Length;i++){
			if(Tab[i]!=null) Tab[i].SetActive(false);
		}
		Tab[(int)t].SetActive(true);
	}
}
