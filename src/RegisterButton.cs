/*
 * This button registers a new player by name. submit, or a released press, reads nameInput and
 * ignores an empty value. With no network it stores the name and starts offline; otherwise it
 * calls PlayerProfile.login with it. A successful start hides the parent panel and shows the
 * loading panel. It then runs loginFinished and playerInfoFinished through to LoginInit.StartGame,
 * falling back to LoginInit.OfflineStart on any error.
 */
using UnityEngine;
using ElbeTix;
public class RegisterButton : MonoBehaviour {
	
	public UISprite mySprite;
	public UIInput nameInput;

	public GameObject parentPanel;
	public GameObject loadingPanel;
	
	/// <summary>
	/// submit calls OnPress(false) directly, so it takes the release path, including the tint reset
	/// and the click sound.
	/// </summary>
	public void submit(){
		OnPress(false);
	}
	
	void OnPress (bool pressed) {
		if(pressed)
			this.mySprite.color = Color.gray;
		else{
			this.mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			
			//nothing changes if theres nothing on the input field
			if(this.nameInput.value == null || this.nameInput.value.Length < 1)
				return;

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Only the offline branch writes the typed name into PlayerData here; online, the
                // name comes back later as the profile nick.
                PlayerData.instance.playerName = this.nameInput.value;
                parentPanel.SetActive(false);
                LoginInit.OfflineStart();
                return;
            }
            else
            {

                // If login returns false, the panels stay as they are and no callback follows.
                if (PlayerProfile.login(this.nameInput.value, SystemSettings.SettingData.instance.language, new ZallaDexProfileCallback(loginFinished)))
                {
                    parentPanel.SetActive(false);
                    loadingPanel.SetActive(true);
                    DungeonCamera.loginSequence();
                }
            }
		}
	}
	
	void loginFinished(string error, string message){
		//if a connection error/max connection retry reached. don't think that would happen though
        if (error != null)
        {
            LoginInit.OfflineStart();
        }
        else
        {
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
			//everything is sunny
			PlayerData.instance.playerName = PlayerProfile.playerInfo.nick;
			PlayerData.instance.playerID = PlayerProfile.playerInfo.pid;
			PlayerData.instance.fbID = PlayerProfile.playerInfo.fbID;
			PlayerData.instance.googleID = PlayerProfile.playerInfo.googleID;
            LoginInit.StartGame();
		}
	}
}
