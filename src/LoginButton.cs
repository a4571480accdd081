/*
 * This button logs in by saved name. On release, a player with no stored name is sent to the
 * register panel, and one without a network goes straight to LoginInit.OfflineStart. Otherwise it
 * starts PlayerProfile.login with the saved name. Success hides the parent panel, shows the
 * loading panel and continues through loginFinished and playerInfoFinished to LoginInit.StartGame.
 */
using UnityEngine;
using ElbeTix;
public class LoginButton : MonoBehaviour {
	
	UISprite mySprite;
	public GameObject parentPanel;
	public GameObject registerPanel;
	public GameObject loadingPanel;

	/// <summary>
	/// Fetching mySprite in Awake means it is already set when LoginInit's coroutine calls
	/// OnPress(false) one frame after startup.
	/// </summary>
	void Awake () {
		mySprite = GetComponent<UISprite>();
	}
	
	public void OnPress(bool pressed){
		if(pressed)
			mySprite.color = Color.gray;
		else{
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");

			//no name
			if(PlayerData.instance.playerName == null || PlayerData.instance.playerName.Length < 1){
				parentPanel.SetActive(false);
				registerPanel.SetActive(true);
				return;
			}

            //first, you need to double check if you are connected to the internet
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                parentPanel.SetActive(false);
                LoginInit.OfflineStart();
                return;
            }
            else // the rest as usual
            {
                // If login returns false, both panels stay as they are and no callback follows.
                if (PlayerProfile.login(PlayerData.instance.playerName, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished)))
                {
                    parentPanel.SetActive(false);
                    loadingPanel.SetActive(true);
                    DungeonCamera.loginSequence();
                }
            }
		}
	}
	
	void loginFinished(string error, string message){
		if(error != null){
            LoginInit.OfflineStart();
        }
        else{
            if (!PlayerProfile.getPlayerInfo(new ZallaDexProfileCallback(playerInfoFinished)))
            {
                print("failed to initiate get player info");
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

			// playerName is replaced with the nick from the server, which can differ from the name
			// used to log in.
			PlayerData.instance.playerName = PlayerProfile.playerInfo.nick;
			PlayerData.instance.playerID = PlayerProfile.playerInfo.pid;
			PlayerData.instance.fbID = PlayerProfile.playerInfo.fbID;
			PlayerData.instance.googleID = PlayerProfile.playerInfo.googleID;

            LoginInit.StartGame();
		}
	}
}
