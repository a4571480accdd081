/*
 * Entry in the mail list showing a subject and read state; a tap without dragging hides the list
 * panel and opens the mail at its stored index in the mail panel.
 */
using UnityEngine;
public class MailButton : MonoBehaviour
{
    public UILabel subjectLabel;
    public UILabel readLabel;
    public GameObject parentPanel;
    public MailPanel mailPanel;
    private int mailIndex;
    private bool ispressing;

    /// <summary>
    /// Also activates the button, so entries stay hidden until they are filled.
    /// </summary>
    public void setup(string subject, bool read,int index){
        subjectLabel.text=subject;
        readLabel.text=TextLocalization.Language.text(read?"read" : "unread");
        mailIndex=index;
        gameObject.SetActive(true);
    }
    void OnDrag(){
        ispressing=false;
    }
    /// <summary>
    /// Any drag clears ispressing, so releasing after scrolling the list does not open the mail.
    /// </summary>
    private void OnPress(bool pressed){
        if(pressed){
            ispressing=true;
        }
        else{
            if(ispressing){
                parentPanel.SetActive(false);
                mailPanel.setup(mailIndex);
            }
            ispressing=false;
        }
    }
}
