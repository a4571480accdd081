/*
 * Buy button for the item shop; ItemShopPanel.select sets its active state.
 */
using UnityEngine;
public class ItemBuyButton : MonoBehaviour
{
    public UISprite mySprite;
    private bool activated;

    public void setActive(bool act){
        activated=act;
        mySprite.color=activated?Color.white : Color.grey;
    }
    private void OnPress(bool pressed){
        // Selecting the current item again recomputes price, affordability and stock, which calls
        // setActive, so the check below sees fresh state.
        ItemShopPanel.instance.select((ItemType)ItemShopPanel.instance.selected);
        if(!activated){
            // An inactive button still reacts on release by handing over to DisabledBuy.
            if(!pressed) ItemShopPanel.instance.DisabledBuy();
            return;
        }
        if(pressed){
            mySprite.color=Color.gray;
        }
        else{
            MasterAudio.PlaySoundAndForget("Click");
            mySprite.color=Color.white;
            ItemShopPanel.instance.buy();
        }
    }
}
