/*
 * Chat-style input that, once switched on by setActive, sends each submitted line through the
 * controller and adds it to the text list under the player's name.
 */
using UnityEngine;
public class BugReportInput : MonoBehaviour
{
    public BugReportController myController;
    public UITextList textList;
    private UIInput mInput;
    private bool activated;
	// Use this for initialization
	void Start () {
        mInput=GetComponent<UIInput>();
        // Limits the input label to one visible line.
        mInput.label.maxLineCount =1;
	}
    public void setActive(bool on){
        activated=on;
        // The collider is switched off too, so the field gets no taps while inactive.
        collider.enabled=on;
    }
    public void OnSubmit(){
        if(!activated)return;
        if(textList != null){
            // Symbols are stripped first, so input made only of symbols ends up empty and is
            // neither sent nor listed.
            string text = NGUIText.StripSymbols(mInput.value);
            if(!string.IsNullOrEmpty(text)){
                myController.sendQnA(text);
                textList.Add(PlayerData.instance.playerName + ": " + text);
                mInput.value = string.Empty;
                mInput.isSelected = false;
            }
        }
    }
}
