/*
 * Builds the mail list on enable from the player's mailbox, reusing the template and existing
 * buttons, creating more when needed and destroying any extras. buttons is replaced by the list
 * just built, so the next enable starts from it.
 */
using UnityEngine;
public class MailController : MonoBehaviour
{
    public GameObject buttonTemplate;
    public MailButton[] buttons;
    public UIPanel scrollView;
    private float buttonHeight=200f;
    void OnEnable(){
        DungeonCamera.goToWaypoint("mail");
        // With no mail, the template and every button after index 0 are hidden.
        if(ElbeTix.PlayerProfile.Mail.Length == 0){
            buttonTemplate.SetActive(false);
            for(int i=1;i<buttons.Length;i=i+1){
                buttons[i].gameObject.SetActive(false);
            }
        }
        else{
            // Hides the mail alert whenever the list opens with mail in it.
            MainMenuController.instance.mailAlert.SetActive(false);
            MailButton[] thisButton=new MailButton[ElbeTix.PlayerProfile.Mail.Length];
            buttonTemplate.GetComponent<FadeIn>().resetPos();
            thisButton[0]=buttonTemplate.GetComponent<MailButton>();
            Vector3 basePosition=buttonTemplate.transform.localPosition;
            Transform sc=scrollView.cachedTransform;
            // The template is entry 0 and entry i is placed buttonHeight * i below it, e.g. the
            // third mail sits 400 units lower.
            for(int i=1;i<thisButton.Length;i=i+1){
                if(buttons.Length<=i){
                    thisButton[i]=((GameObject)Instantiate(buttonTemplate)).GetComponent<MailButton>();
                }
                else{
                    thisButton[i]=buttons[i];
                }
                Transform bt=thisButton[i].transform;
                bt.parent=sc;
                bt.localPosition=basePosition;
                bt.localScale=Vector3.one;
                bt.localPosition += new Vector3(0f, -buttonHeight * i, 0f);
                bt.GetComponent<FadeIn>().initialize();
            }
            // Buttons beyond the mail count are destroyed; index 0 is never reached, since this
            // branch has at least one mail.
            for(int i=thisButton.Length;i<buttons.Length;i=i+1){
                Object.Destroy(buttons[i].gameObject);
            }
            buttons=thisButton;
            for(int i=0;i<buttons.Length;i=i+1){
                buttons[i].setup(ElbeTix.PlayerProfile.Mail[i].subject,ElbeTix.PlayerProfile.Mail[i].isRead,i);
            }
        }
    }
}
