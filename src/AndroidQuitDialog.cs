/*
 * Turns the Escape key into a quit prompt. The prompt is a native dialog with localized texts, and
 * one persistent object handles it, created on demand by SetActive. The showing flag blocks a
 * second dialog until the first one has closed.
 */
using UnityEngine;
using System.IO;
using UnionAssets.FLE;

public class AndroidQuitDialog : MonoBehaviour {
	public bool activated;
	static AndroidQuitDialog _instance;

	/// <summary>
	/// Creates the handler object once and keeps it across scene loads; later calls only toggle
	/// whether Escape is handled.
	/// </summary>
	public static void SetActive(bool on) {
		if(_instance == null)
		{
			GameObject obj = new GameObject();
			obj.name = "Android ESC";
			DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<AndroidQuitDialog>();
		}
		_instance.activated = on;
	}
	
	public bool showing;

	void Update() {
		if(!activated || showing) {
			return;
		}

		if(Input.GetKeyUp(KeyCode.Escape)) {
			// The flag is set before the dialog opens so that repeated Escape presses during the
			// same session do nothing until onDiagClose clears it.
			showing = true;
			AndroidDialog diag = AndroidDialog.Create(TextLocalization.Language.text("quitTitle"), TextLocalization.Language.text("quitMsg"), TextLocalization.Language.text("quitYes"), TextLocalization.Language.text("quitNo"));
			diag.addEventListener("complete", onDiagClose);
		}
	}


	void onDiagClose(CEvent e) {
		(e.dispatcher as AndroidDialog).removeEventListener("complete", onDiagClose);
		switch((AndroidDialogResult)((int)e.data)) {
		case AndroidDialogResult.YES:
			Application.Quit();
			break;
		case AndroidDialogResult.NO:
			break;
		}
		showing = false;
	}
}
