/*
 * Item shop screen: select shows one item's name, description, price and currency icon and enables
 * the buy button only when it can be bought. buy grants the item, charges the price and unlocks
 * collection trophies, and DisabledBuy handles taps on a disabled button. The static instance is
 * set on enable so buttons can reach the open panel. selected and price carry state from select to
 * buy, so buy charges what select last priced.
 */
using UnityEngine;
public class ItemShopPanel : MonoBehaviour
{
    public ItemBuyButton button;
    public UISprite currencySprite;
    public UILabel priceLabel;
    public UILabel itemNameLabel;
    public UILabel itemDesLabel;
    public shopItemButton[] items=new shopItemButton[16];
    internal int selected = 0;
    private ItemCost price;
    public static ItemShopPanel instance;
    void OnEnable(){
        instance=this;
        DungeonCamera.goToWaypoint("item");
        refreshItemCount();
        select((ItemType)selected);
    }
    void refreshItemCount(){
        // Updates the count labels of the first 15 entries.
        for(int i=0;i<15;i=i+1){
            items[i].countLabel.text="x"+PlayerData.instance.itemCount[i].ToString();
        }
    }
    public void select(ItemType item){
        // The previous item is deselected before selected changes, so only one entry is
        // highlighted.
        items[selected].deselect();
        selected = (int)item;
        items[selected].select();
        itemNameLabel.text = TextLocalization.Language.text(item.ToString());
        // Description keys are the item name with "d" added.
        itemDesLabel.text = TextLocalization.Language.text(item.ToString()+"d");
        price=ItemCost.of(item);
        priceLabel.text=price.amount.ToString();
        switch(price.currency){
            case InGameCurrency.coin:
                currencySprite.spriteName="img_playinfo3";
                break;
            case InGameCurrency.credit:
                currencySprite.spriteName="img_playinfo5";
                break;
            case InGameCurrency.gem:
                currencySprite.spriteName="btn_m1c";
                break;
        }
        // Buyable when affordable and, for energyFull, when energy is below max, or for other
        // items when fewer than 9 are held; holding 9 of an item disables the button even with
        // enough money.
        button.setActive(PlayerData.canAfford(price) && (item == ItemType.energyFull ? PlayerData.instance.energyCurrent < PlayerData.instance.energyMax : PlayerData.instance.itemCount[(int)item]<9));
    }
    public void buy(){
        if(selected == (int)ItemType.energyFull){
            // energyFull refills energy instead of adding to a stack.
            PlayerData.refillEnergy(-1);
        }
        else{
            PlayerData.instance.itemCount[selected]=PlayerData.instance.itemCount[selected]+1;
            refreshItemCount();
            // allOne counts items held at least once and allTen counts items held more than 9
            // times; a trophy unlocks when all 15 qualify.
            int allOne = 0;

            int allTen = 0;
            for (int i = 0; i < 15; i = i + 1)
            {
                if (PlayerData.instance.itemCount[i] > 0)
                {
                    allOne += 1;
                }
                if (PlayerData.instance.itemCount[i] > 9)
                {
                    allTen += 1;
                }
            }
            if (allOne == 15)
            {
                TrophyClass.unlock(TrophyEnum.achievement_072);
            }
            if (allTen == 15)
            {
                TrophyClass.unlock(TrophyEnum.achievement_073);
            }
        }
        // Payment follows the grant; a coin balance of zero after paying unlocks achievement 045.
        PlayerData.pay(price);
        if (PlayerData.instance.coin == 0)
        {
            TrophyClass.unlock(TrophyEnum.achievement_045);
        }
        // Selecting again refreshes the price display and the buy button for the new counts and
        // balance.
        select((ItemType)selected);
        PlayerData.save();
    }
    public void DisabledBuy(){
        if (selected == (int)ItemType.energyFull)
        {
            return;
        }
        // Nothing happens for energyFull or a full stack; otherwise the gem conversion screen
        // opens.
        if(PlayerData.instance.itemCount[selected]>=9){
            return;
        }
        MasterAudio.PlaySoundAndForget("Click");
        MainMenuController.ShowGemConvert();
    }
}
