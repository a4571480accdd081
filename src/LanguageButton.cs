/*
 * Settings button that greys while held and, on release, plays a click and passes its lang string
 * to the parent's SysSettingPanel as the chosen language.
 */
using UnityEngine;
public class LanguageButton : MonoBehaviour
{
    public string lang;
    private UISprite mySprite;

	// Use this for initialization
	void Start () {
        mySprite=GetComponent<UISprite>();
	}
    private void OnPress(bool pressed){
        if(pressed){
            mySprite.color=Color.grey;
        }
        else{
            MasterAudio.PlaySoundAndForget("Click");
            // Needs a SysSettingPanel on the direct parent object.
            transform.parent.GetComponent<SysSettingPanel>().chooseLanguage(lang);
        }
    }
}
