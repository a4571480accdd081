/*
 * On release of a press, this button sets its sprite back to white, plays a click and starts a
 * PlayerProfile.loginFB request, then swaps the parent panel for the loading panel. It then chains
 * two callbacks. loginFinished requests player info, and playerInfoFinished copies the profile IDs
 * into PlayerData and calls LoginInit.StartGame. An error at any step falls back to
 * LoginInit.OfflineStart.
 */
using UnityEngine;
using ElbeTix;
public class FbButton : MonoBehaviour {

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

			// A false return means the request never started and no callback will come, so the
			// offline start runs at once.
			if(PlayerProfile.loginFB(SystemSettings.SettingData.instance.language,new ZallaDexProfileCallback(loginFinished))){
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
            LoginInit.StartGame();
		}
	}
}
