/*
 * When enabled, fills profile labels from PlayerData and the player's level rank, applies the
 * profile picture if one is loaded, and unlocks friend-count achievements. The share methods build
 * a text summary from those labels for Facebook or Google and unlock a share achievement five
 * seconds later through Invoke, whatever the outcome. Invites pay coins per invited friend.
 */
using UnityEngine;

public class ProfileTab : MonoBehaviour{
	public UILabel playTime,hiScore,hiCombo,rank;
	public MeshRenderer profilePic;
	void OnEnable () {
		playTime.text = PlayerData.instance.totalPlayingTime.ToString("F2")+TextLocalization.Language.text("hour");
		hiScore.text = PlayerData.instance.hiScore.ToString();
		hiCombo.text = PlayerData.instance.hiCombo.ToString();
		
		int r = ElbeTix.PlayerProfile.readMyRank("playerLvl");
		// A rank of 0 means unranked and is shown as "--".
		rank.text = r==0?"--":r.ToString();
		
		Texture2D pic = ElbeTix.PlayerProfile.ProfilePic;
		if(pic!=null){
			profilePic.sharedMaterial.mainTexture = pic;
		}
		
		// The thresholds are checked independently, so 40 friends unlock the first three
		// achievements.
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 4){
			TrophyClass.unlock(TrophyEnum.achievement_074);
		}
		
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 16){
			TrophyClass.unlock(TrophyEnum.achievement_075);
		}
		
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 32){
			TrophyClass.unlock(TrophyEnum.achievement_076);
		}
		
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 64){
			TrophyClass.unlock(TrophyEnum.achievement_077);
		}
		
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 128){
			TrophyClass.unlock(TrophyEnum.achievement_078);
		}
		
		if(ElbeTix.PlayerProfile.playerInfo.friendCount >= 255){
			TrophyClass.unlock(TrophyEnum.achievement_079);
		}
	}
	
	public void shareFB(){
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Reads the label texts set in OnEnable, so the summary matches what the tab shows.
		sb.Append(TextLocalization.Language.text("profilePlayTime")).Append(':').Append(playTime.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileHiScore")).Append(':').Append(hiScore.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileHiCombo")).Append(':').Append(hiCombo.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileRank")).Append(':').Append(rank.text);
		
		ElbeTix.PlayerProfile.shareToFB("https://play.google.com/store/apps/details?id=com.zalladex.encodingdungeon",TextLocalization.Language.text("shareTitle"),
		                                     TextLocalization.Language.text("shareCaption"),sb.ToString(),"http://203.0.113.10/001.jpg");
		// Invoke finds sharedGame by its name string, so renaming that method stops the unlock
		// without a compile error.
		Invoke("sharedGame",5);                             
	}
	
	public void shareG(){
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(TextLocalization.Language.text("profilePlayTime")).Append(':').Append(playTime.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileHiScore")).Append(':').Append(hiScore.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileHiCombo")).Append(':').Append(hiCombo.text).Append(", ");
		sb.Append(TextLocalization.Language.text("profileRank")).Append(':').Append(rank.text);
		
		ElbeTix.PlayerProfile.shareToGoogle(TextLocalization.Language.text("shareTitle"),sb.ToString(),"http://203.0.113.10/001.jpg");
		
		Invoke("sharedGame",5);
	}
	
	public void reqFB(){
		ElbeTix.PlayerProfile.inviteFB(TextLocalization.Language.text("inviteTitle"),reqCompleted);
	}
	
	private void reqCompleted(string err, string[] friends)
	{
		// Nothing is paid on an error or a null list. Otherwise each invited friend earns 1000
		// coins, so 3 friends earn 3000.
		if(err != null || friends == null) return;
		PlayerData.earnCurrency(InGameCurrency.coin,1000 * friends.Length);
		TrophyClass.unlock(TrophyEnum.achievement_081);
	}
	
	private void sharedGame(){
		TrophyClass.unlock(TrophyEnum.achievement_080);
	}
}
