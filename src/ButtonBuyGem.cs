/*
 * Store button that shows the localized price for its sku, greys its sprite while held and starts
 * a purchase of that sku on release.
 */
using UnityEngine; using IxnoVex;
public class ButtonBuyGem : MonoBehaviour
{
    public int gemCount;
    public string sku;
    public UILabel priceLabel;
    public UISprite mySprite;
	// Use this for initialization
	void Start () {
        string s=IapController.instance.getPriceString(sku);
        // A price string of one character or less leaves the label's preset text in place.
        if(s.Length>1)priceLabel.text=s;
	}
    private void OnPress(bool pressed){
        if(pressed){
            mySprite.color = Color.gray;
        }
        else{
            MasterAudio.PlaySoundAndForget("Click");
            mySprite.color = Color.white;
            IapController.instance.buy(sku);
        }
    }
}
