/*
 * Buys one item from a quick-buy panel on release, unlocking collection and spending achievements,
 * then saves and closes the panel.
 */
using UnityEngine;

public class QuickBuyButton : MonoBehaviour{
	public GameObject parentPanel;
	public ItemType item;
	private UISprite mySprite;
	void Start () {
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress(bool pressed){
		if(pressed) mySprite.color = Color.gray;
		else{
			MasterAudio.PlaySoundAndForget("Click");
			mySprite.color = Color.white;
			// Skips ItemType.none and anything the player cannot afford. The panel still closes in
			// both cases.
			if(item!=ItemType.none && PlayerData.canAfford(ItemCost.of(item))){
				if(item == ItemType.energyFull){
					PlayerData.refillEnergy(-1);
				}else{
					PlayerData.instance.itemCount[(int)item]++;
					int allOne =0;
					int allTen = 0;
					// Checks only the first 15 item counts. allOne counts kinds held at least once
					// and allTen kinds held at least ten times.
					for(int i=0;i<15;i++){
						if(PlayerData.instance.itemCount[i]>0) allOne++;
						if(PlayerData.instance.itemCount[i]>9) allTen++;
					}
					
					if(allOne == 15){
						TrophyClass.unlock(TrophyEnum.achievement_072);
					}
					if(allTen == 15){
						TrophyClass.unlock(TrophyEnum.achievement_073);
					}
				}
				PlayerData.pay(ItemCost.of(item));
				// Checked after payment, so spending the last coin unlocks this achievement.
				if(PlayerData.instance.coin == 0){
					TrophyClass.unlock(TrophyEnum.achievement_045);
				}
				
				PlayerData.save();
			}
			parentPanel.SetActive(false);
		}
	}
}
