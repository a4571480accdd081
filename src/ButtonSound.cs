/*
 * Plays the click sound when a press is released, not when it begins.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {

	void OnPress(bool pressed) {
		if(pressed) {
			return;
		}
		MasterAudio.PlaySoundAndForget("Click");
	}
}
