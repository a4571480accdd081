/*
 * Shortcut button that greys while held and, on release, hides every object in otherTabs and then
 * opens the mail view through the OthersTab.
 */
using UnityEngine;
public class MailShortCut : MonoBehaviour
{
    private UISprite mySprite;
    public OthersTab tab;
    /// <summary>
    /// Every entry must be assigned, since each is deactivated on release.
    /// </summary>
    public GameObject[] otherTabs=new GameObject[4];
	// Use this for initialization
	void Start () {
        mySprite = GetComponent<UISprite>();
	}
    void OnPress(bool pressed){
        if(pressed){
            mySprite.color=Color.grey;
        }
        else{
            mySprite.color=Color.white;
            MasterAudio.PlaySoundAndForget("Click");
            for(int i=0;i<otherTabs.Length;i=i+1){
                otherTabs[i].SetActive(false);
            }
            tab.openMail();
        }
    }
}
