/*
 * A button that turns grey while held and, on release, plays a click and opens the configured URL.
 */
using UnityEngine;

public class ButtonURL : MonoBehaviour {
	public string URL;

	UISprite mySprite;

	// Use this for initialization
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
			Application.OpenURL(URL);
		}
	}
}
