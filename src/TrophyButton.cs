/*
 * On release, shows the achievements screen, logging in first if no player is signed in. After the
 * login, local trophy flags are synced from the fetched achievements.
 */
using UnityEngine;

public class TrophyButton : MonoBehaviour {

	void OnPress(bool pressed) {
		if(pressed) {
		}
		else {
			MasterAudio.PlaySoundAndForget("Click");
			if(GooglePlayManager.instance.player != null) {
				GooglePlayManager.instance.ShowAchievementsUI();
			} else {
				ElbeTix.PlayerProfile.loginGoogle(SystemSettings.SettingData.instance.language, OnGoogleLoginComplete);
			}
		}
	}

	void OnGoogleLoginComplete(string error, string message) {
		if(error == null) {
			// Trophy entries and the enum share indices, so entry n is matched with the
			// achievement named for enum value n.
			for(int n=0; n<TrophyClass.list.Length; n++) {
				GPAchievement a = GooglePlayManager.instance.GetAchievement(TrophyClass.getName((TrophyEnum)n));
				TrophyClass.list[n].unlocked = (a.state == GPAchievementState.STATE_UNLOCKED);
			}
			GooglePlayManager.instance.ShowAchievementsUI();
		}
	}
}
