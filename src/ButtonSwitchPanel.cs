/*
 * On release, hides the panel that contains this button and shows targetPanel in its place.
 */
using UnityEngine;

public class ButtonSwitchPanel : MonoBehaviour {
	public GameObject targetPanel;
	
	void OnPress(bool pressed) {
		if(pressed) {
			return;
		}
		
		transform.parent.gameObject.SetActive(false);
		targetPanel.SetActive(true);
		MasterAudio.PlaySoundAndForget("Click");
	}
}
