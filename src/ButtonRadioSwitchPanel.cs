/*
 * A radio-style tab button: pressing it deactivates every sibling's tab and sprite, then activates
 * its own.
 */
using UnityEngine;

public class ButtonRadioSwitchPanel : MonoBehaviour {
	public string activeSprite;
	public string inactiveSprite;
	public UISprite mySprite;
	public GameObject myTab;
	public ButtonRadioSwitchPanel[] siblings = new ButtonRadioSwitchPanel[1];
	
	public void OnPress (bool pressed) {
		if(!pressed) {
			return;
		}

		MasterAudio.PlaySoundAndForget("Click");
		// Siblings are switched off before this one is switched on, so this button still ends up
		// active even if it appears in its own list.
		for(int n=0; n<siblings.Length; n++) {
			siblings[n].switchOff();
		}

		mySprite.spriteName = activeSprite;
		myTab.SetActive(true);
	}

	/// <summary>
	/// Same switch as a press, but without the click sound, for selecting a tab from code.
	/// </summary>
	public void switchOn() {
		for(int n=0; n<siblings.Length; n++) {
			siblings[n].switchOff();
		}
		
		mySprite.spriteName = activeSprite;
		myTab.SetActive(true);
	}

	public void switchOff() {
		mySprite.spriteName = inactiveSprite;
		myTab.SetActive(false);
	}
}
