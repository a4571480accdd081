/*
 * Daily check-in panel: on enable it uses the access token and the profile info to decide whether
 * today's reward can be collected, and shows that reward. collect asks the server to check in, and
 * only a successful reply applies the reward, locks the button and unlocks check-in count
 * trophies. canCollect is the one flag that gates collecting and blocks repeat requests while one
 * is pending.
 */
using UnityEngine;
using ElbeTix;
public class CheckinController : MonoBehaviour
{
    public UILabel rewardLabel;
    public UILabel buttonLabel;
    public UIButton button;
    private bool canCollect;
    /// <summary>
    /// Set by setReward and applied later by OnFinishCollect, so setReward must run before a
    /// collect can succeed.
    /// </summary>
    private ClientReward reward;
	// Use this for initialization
	void OnEnable () {
        DungeonCamera.goToWaypoint("checkin");
        // Without an access token no reward is shown and collecting stays off.
        if(PlayerProfile.AccessToken==null){
            button.SetState(UIButtonColor.State.Disabled, true);
            buttonLabel.text = TextLocalization.Language.text("collect");
            rewardLabel.text=TextLocalization.Language.text("loginFirst");
            canCollect=false;
        }
        else{
            PlayerInfo info=PlayerProfile.playerInfo;
            if(info.canCheckin){
                setReward(info.nextCheckin);
                // An item reward cannot be taken while that item's stack is already 9 or more, so
                // the button is locked with the "itemFull" label.
                if(reward.type == RewardType.item && (int)PlayerData.instance.itemCount[reward.rewardEnum] >= 9){
                    button.SetState(UIButtonColor.State.Disabled, true);
                    button.collider.enabled=false;
                    buttonLabel.text = TextLocalization.Language.text("itemFull");
                    canCollect=false;
                }
                else{
                    button.SetState(UIButtonColor.State.Normal, true);
                    button.collider.enabled=true;
                    buttonLabel.text=TextLocalization.Language.text("collect");
                    canCollect=true;
                }
            }
            else{
                // Already checked in: shows the day just collected (checkinRow) instead of the
                // next one, with the button locked.
                setReward(info.checkinRow);
                button.SetState(UIButtonColor.State.Disabled, true);
                buttonLabel.text = TextLocalization.Language.text("collected");
                button.collider.enabled=false;
                canCollect=false;
            }
        }
	}
    void setReward(int day){
        // The localized "rewardDay" text has its NN marker replaced by the day number, e.g. 7 for
        // day 7, followed by a line break.
        string s = TextLocalization.Language.text("rewardDay").Replace("NN", day.ToString())+'\n';
        reward=dailyReward.atDay(day);
        // Item rewards add "item: name xN" and currency rewards add "name N"; any other type adds
        // nothing after the day line.
        switch(reward.type){
            case RewardType.item:
                s=s+TextLocalization.Language.text("item")+": "+TextLocalization.Language.text(((ItemType)(reward.rewardEnum)).ToString())+" x"+reward.amount.ToString();
                break;
            case RewardType.currency:
                s=s+TextLocalization.Language.text(((InGameCurrency)(reward.rewardEnum)).ToString())+' '+reward.amount.ToString();
                break;
        }
        rewardLabel.text=s;
    }
    public void collect(){
        if(!canCollect)return;
        MasterAudio.PlaySoundAndForget("Click");
        // Cleared before the server call, so more taps do nothing while it is pending.
        canCollect=false;
        PlayerProfile.checkIn(OnFinishCollect);
    }
    private void OnFinishCollect(string error, string message){
        if (error == null)
        {
            // The reward is applied only after the server confirms the check-in.
            reward.collect();
            button.SetState(UIButtonColor.State.Disabled, true);
            buttonLabel.text = TextLocalization.Language.text("collected");
            button.collider.enabled=false;
            // Each threshold is checked on its own, so a total of 30 unlocks achievements 084,
            // 032, 033 and 034 in one pass.
            if (PlayerProfile.playerInfo.checkinTotal >= 2)
            {
                TrophyClass.unlock(TrophyEnum.achievement_084);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 10)
            {
                TrophyClass.unlock(TrophyEnum.achievement_032);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 20)
            {
                TrophyClass.unlock(TrophyEnum.achievement_033);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 30)
            {
                TrophyClass.unlock(TrophyEnum.achievement_034);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 60)
            {
                TrophyClass.unlock(TrophyEnum.achievement_035);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 90)
            {
                TrophyClass.unlock(TrophyEnum.achievement_036);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 100)
            {
                TrophyClass.unlock(TrophyEnum.achievement_037);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 200)
            {
                TrophyClass.unlock(TrophyEnum.achievement_038);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 300)
            {
                TrophyClass.unlock(TrophyEnum.achievement_039);
            }
            if (PlayerProfile.playerInfo.checkinTotal >= 365)
            {
                TrophyClass.unlock(TrophyEnum.achievement_040);
            }
        }
        else
        {
            // On failure collecting is allowed again so the player can retry.
            canCollect=true;
        }
    }
}
