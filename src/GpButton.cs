/*
 * This mirrors the other login buttons but uses PlayerProfile.loginGoogle. On release it starts
 * the request and shows the loading panel. It then chains loginFinished and playerInfoFinished,
 * falling back to LoginInit.OfflineStart on any error. On success it also syncs trophy state
 * before calling LoginInit.StartGame.
 */
using UnityEngine;
using ElbeTix;
public class GpButton : MonoBehaviour {
	
	UISprite mySprite;
	public GameObject parentPanel;
	public GameObject loadingPanel;
	
	void Start () {
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress(bool pressed){
		if(pressed)
			mySprite.color = Color.gray;
		else{
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");

            //failsafe
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;

			if(PlayerProfile.loginGoogle(SystemSettings.SettingData.instance.language,new ZallaDexProfileCallback(loginFinished))){
				parentPanel.SetActive(false);
				loadingPanel.SetActive(true);
				DungeonCamera.loginSequence();
			}
			else{
				LoginInit.OfflineStart();
			}
		}
	}
	
	void loginFinished(string error, string message){
		if(error != null){
            LoginInit.OfflineStart();
        }
        else{
			// If getPlayerInfo cannot start, no callback will come, so this handler goes offline
			// itself.
			if(!PlayerProfile.getPlayerInfo (new ZallaDexProfileCallback(playerInfoFinished))){
				print ("failed to initiate get player info");

                LoginInit.OfflineStart();
			}
		}
	}
	
	void playerInfoFinished(string error, string message){
		if(error != null){
			//reconnection prompted. stop startup sequence
            LoginInit.OfflineStart();

		}
		else
		{
			PlayerData.instance.playerName = PlayerProfile.playerInfo.nick;
			PlayerData.instance.playerID = PlayerProfile.playerInfo.pid;
			PlayerData.instance.fbID = PlayerProfile.playerInfo.fbID;
			PlayerData.instance.googleID = PlayerProfile.playerInfo.googleID;
			
			// Each TrophyClass entry is matched by position to a TrophyEnum name. Its unlocked
			// flag is then overwritten from the GooglePlayManager achievement, so it is true only
			// when that state is STATE_UNLOCKED.
			for(int i=0;i<TrophyClass.list.Length;++i)
			{
				GPAchievement ach = GooglePlayManager.instance.GetAchievement(TrophyClass.getName((TrophyEnum)i));
				TrophyClass.list[i].unlocked = ach.state == GPAchievementState.STATE_UNLOCKED;
			}
			
            LoginInit.StartGame();
		}
	}
}
