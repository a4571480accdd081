/*
 * Shows one mail: setup fills the body and attachment from the mailbox entry at an index, marks
 * unread mail as opened on the server and sets the collect button from the attachment state.
 * collectReward asks the server to collect the attachment and applies the reward only on success;
 * deleteMail asks the server to delete it and returns to the mailbox panel. mailID and reward
 * carry what setup loaded to those later calls, so setup must run first.
 */
using UnityEngine;
using ElbeTix;
using System.Text;
public class MailPanel : MonoBehaviour
{
    public UILabel mailbodyLabel;
    public GameObject attachment;
    public UILabel attachmentLabel;
    public UIButton collectButton;
    public UILabel collectLabel;
    public GameObject mailBoxPanel;
    private int mailID;
    private ClientReward reward;
    private bool collecting;

    public void setup(int index){
        // The server id is kept instead of the index, so later requests target this mail.
        mailID=PlayerProfile.Mail[index].mid;
        if(!PlayerProfile.Mail[index].isRead){
            // The reply is ignored, since OnMailUpdated does nothing.
            PlayerProfile.updateMail(mailID,MailAction.Open,OnMailUpdated);
        }
        collecting=false;
        StringBuilder sb=new StringBuilder();
        sb.Append(TextLocalization.Language.text("sender")).Append(": ").Append(PlayerProfile.Mail[index].sender).Append('\n');
        sb.Append(TextLocalization.Language.text("subject")).Append(": ").Append(PlayerProfile.Mail[index].subject).Append('\n');
        // Only the first 10 characters of the date string are shown, so it must be at least that
        // long.
        sb.Append(TextLocalization.Language.text("date")).Append(": ").Append(PlayerProfile.Mail[index].date.Substring(0,10)).Append('\n').Append('\n');
        sb.Append(PlayerProfile.Mail[index].message);
        mailbodyLabel.text=sb.ToString();
        // A negative reward type means there is no attachment, so its block is hidden.
        if(PlayerProfile.Mail[index].reward.rewardType<0){
            attachment.SetActive(false);
        }
        else{
            reward.type=(RewardType)PlayerProfile.Mail[index].reward.rewardType;
            reward.rewardEnum=PlayerProfile.Mail[index].reward.rewardEnum;
            reward.amount=PlayerProfile.Mail[index].reward.amount;
            sb=new StringBuilder();
            sb.Append(TextLocalization.Language.text("attach")).Append(":\n");
            // Items read "item:name xN" and currency reads "name N"; any other type shows only the
            // heading.
            if(reward.type==RewardType.item){
                sb.Append(TextLocalization.Language.text("item")).Append(':').Append(TextLocalization.Language.text(((ItemType)reward.rewardEnum).ToString()));
                sb.Append('x').Append(reward.amount);
            }
            else if(reward.type==RewardType.currency){
                sb.Append(TextLocalization.Language.text(((InGameCurrency)reward.rewardEnum).ToString())).Append(' ').Append(reward.amount);
            }
            attachmentLabel.text=sb.ToString();
            if(!PlayerProfile.Mail[index].isCollected){
                // An uncollected item attachment is blocked while the player already holds 9 or
                // more of that item.
                if(reward.type == RewardType.item && PlayerData.instance.itemCount[reward.rewardEnum] >= 9){
                    collectButton.SetState(UIButtonColor.State.Disabled, true);
                    collectButton.collider.enabled=false;
                    collectLabel.text = TextLocalization.Language.text("itemFull");
                }
                else{
                    collectButton.SetState(UIButtonColor.State.Normal, true);
                    collectButton.collider.enabled=true;
                    collectLabel.text=TextLocalization.Language.text("collect");
                }
            }
            else{
                collectButton.SetState(UIButtonColor.State.Disabled, true);
                collectLabel.text=TextLocalization.Language.text("collected");
                collectButton.collider.enabled=false;
            }
            attachment.SetActive(true);
        }
        gameObject.SetActive(true);
    }
    public void deleteMail(){
        // Hides the panel and shows the mailbox at once, without waiting for the server reply.
        PlayerProfile.updateMail(mailID,MailAction.Delete,OnMailUpdated);
        gameObject.SetActive(false);
        mailBoxPanel.SetActive(true);
    }
    void OnMailUpdated(string error,string message){
    }
    public void collectReward(){
        // Blocks a second request while one is pending; the flag clears whatever the outcome, so a
        // failed collect can be retried.
        if(collecting)return;
        collecting=true;
        PlayerProfile.updateMail(mailID,MailAction.CollectAttachment,OnRewardCollected);
    }
    private void OnRewardCollected(string error,string message){
        collecting=false;
        if (error == null)
        {
            // Only a successful reply applies the reward and locks the button.
            reward.collect();
            collectButton.SetState(UIButtonColor.State.Disabled, true);
            collectLabel.text=TextLocalization.Language.text("collected");
            collectButton.collider.enabled=false;
        }
    }
}
