/*
 * On release, restores this sprite's colour, plays a click and deactivates the parent object; the
 * sprite is grey while held.
 */
using UnityEngine;

public class CloseParentObject : MonoBehaviour {
	UISprite mySprite;

	void Start () {
		mySprite = GetComponent<UISprite> ();
	}

	void OnPress(bool pressed) {
		if(pressed) {
			mySprite.color = Color.gray;
		}
		else {
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			transform.parent.gameObject.SetActive(false);
		}
	}
}
