/*
 * A settings panel that copies the stored volume, language and cloud-save values into its controls
 * when enabled. Changes stay local until applySettings writes them back, reloads the text and
 * saves. applyMusic previews volumes from the sliders, and disabling the panel calls the
 * stored-volume update again.
 */
using UnityEngine;

public class SysSettingPanel : MonoBehaviour {
	public UISlider soundBar;
	public UISlider musicBar;
	public UISprite[] langButtons = new UISprite[3];
	public UISprite[] cloudButtons = new UISprite[2];

	string language;
	int cloudSave;
	
	void OnEnable() {
		DungeonCamera.goToWaypoint("sysSetting");
		soundBar.value = SystemSettings.SettingData.instance.sfxVolume;
		musicBar.value = SystemSettings.SettingData.instance.musicVolume;
		chooseLanguage(SystemSettings.SettingData.instance.language);
		chooseCloud(SystemSettings.SettingData.instance.cloudSave == 1);
	}

	public void chooseLanguage(string lang) {
		language = lang;

		// Any language other than the three listed highlights the first button, the same as
		// "zh-tw".
		int index = 0;
		if(lang == "zh-tw") {
			index = 0;
		}
		if(lang == "jp") {
			index = 1;
		}
		if(lang == "en") {
			index = 2;
		}
		
		for(int n=0; n<langButtons.Length; n++) {
			langButtons[n].color = (index == n) ? Color.white: Color.grey;
		}
	}

	public void chooseCloud(bool on) {
		cloudSave = (on) ? 1: 0;
		// When cloud save is on, button 1 is white and button 0 grey; when it is off, the colours
		// swap.
		cloudButtons [0].color = (on) ? Color.gray: Color.white;
		cloudButtons [1].color = (on) ? Color.white: Color.gray;
	}

	public void applyMusic() {
		// Passes the slider values directly so they can be heard before they are stored.
		SystemSettings.SoundSettings.updateVolume (soundBar.value, musicBar.value);
	}

	public void applySettings() {
		SystemSettings.SettingData.instance.sfxVolume = soundBar.value;
		SystemSettings.SettingData.instance.musicVolume = musicBar.value;
		SystemSettings.SettingData.instance.language = language;
		SystemSettings.SettingData.instance.cloudSave = cloudSave;

		// Called after the new volumes are written, so the no-argument update sees them.
		SystemSettings.SoundSettings.updateVolume ();

		// The local text file for the chosen language is loaded first, so labels have text before
		// the server's additions arrive in OnLanguageLoaded.
		TextLocalization.Language.setLanguage(((TextAsset)Resources.Load("Text/"+language)).text);
		ElbeTix.PlayerProfile.SetLang(language);
		ElbeTix.PlayerProfile.getLanguage(OnLanguageLoaded);

		PlayerData.save ();
	}

	void OnLanguageLoaded(string error, string message) {
		if(error == null) {
			TextLocalization.Language.appendLanguage(message);
		}
		// Labels are told to refresh even when the server request failed, so they still pick up
		// the local text.
		transform.root.BroadcastMessage ("UpdateLocalized");
	}

	void OnDisable() {
		// Calls the no-argument volume update, the same one applySettings uses after storing the
		// slider values.
		SystemSettings.SoundSettings.updateVolume ();
	}
}
