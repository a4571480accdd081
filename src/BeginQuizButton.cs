/*
 * While locked, a press opens the quick energy purchase if the player has at least 3 gems and
 * maximum energy covering the level cost; while unlocked, press grays the button and release
 * starts the quiz.
 */
using UnityEngine;

public class BeginQuizButton : MonoBehaviour {
	public bool activated = true;
	public UISprite mySprite;
	public UILabel myLabel;
	public GameObject QuickBuyEnergy;
	
	void OnPress(bool ispressed) {
		
		if(!activated)
		{
			if((int)PlayerData.instance.gem >= 3 && PlayerData.instance.energyMax >= BeginLevelPanel.levelEnergy)
			QuickBuyEnergy.SetActive(true);
			return;
		}
		
		if (ispressed) {
			mySprite.color = Color.gray;
		}
		else {
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			AndroidQuitDialog.SetActive(false);
			BeginLevelPanel.instance.beginQuiz();
		}
	}
}
