/*
 * Spends one gem per tap to buy the configured currency, and shows grey whenever the player has no
 * gems left.
 */
using UnityEngine;
public class ConvertGemButton : MonoBehaviour
{
    public InGameCurrency type;
    private UISprite mySprite;
    private bool available;
    // Use this for initialization
	void OnEnable () {
        mySprite=GetComponent<UISprite>();
        // The gem balance is checked again at every press, so the colour set here is only the
        // starting state.
        available = PlayerData.instance.gem > 0;
        if(available){
            mySprite.color=Color.white;
        }
        else{
            mySprite.color=Color.gray;
        }
	}
    private void OnPress(bool pressed){
        available = PlayerData.instance.gem > 0;
        // With no gems, both press and release are ignored.
        if(!available)return;
        if(pressed){
            mySprite.color=Color.gray;
        }
        else{
            mySprite.color=Color.white;
            MasterAudio.PlaySoundAndForget("Click");
            PlayerData.pay(new ItemCost(InGameCurrency.gem,1));

            // One gem buys 1000 coins or 5 credits; any other type gives the gem back, leaving the
            // balance unchanged.
            switch(type){
                case InGameCurrency.coin:
                    PlayerData.earnCurrency(InGameCurrency.coin,1000);
                    break;
                case InGameCurrency.credit:
                    PlayerData.earnCurrency(InGameCurrency.credit,5);
                    break;
                default:
                    PlayerData.earnCurrency(InGameCurrency.gem,1);
                    break;
            }
            // Checked again after paying, so spending the last gem greys the button at once.
            available = (int)PlayerData.instance.gem > 0;
            if (available)
            {
                mySprite.color = Color.white;
            }
            else
            {
                mySprite.color = Color.gray;
            }
            PlayerData.save();
        }
    }
}
