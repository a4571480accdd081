/*
 * Greys the sprite while held and, on release, calls ProfileTab's share, invite or Google share
 * method according to type.
 */
using UnityEngine;

public class SocialButton : MonoBehaviour{
	public ProfileTab myController;
	public SocialButton.FbSocialType type;
	private UISprite mySprite;
	void Start () {
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress(bool pressed){
		if(pressed) mySprite.color = Color.gray;
		else {
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			switch(type){
				case FbSocialType.share:
					myController.shareFB();
					break;
				case FbSocialType.invite:
					myController.reqFB();
					break;
				case FbSocialType.googleShare:
					myController.shareG();
					break;
			}
		}
	}
	
	public enum FbSocialType{
		share,
		invite,
		googleShare
	}
}
