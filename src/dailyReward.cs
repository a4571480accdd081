/*
 * Maps a day number to a fixed reward: days 1 and 2 give coins, days 3 to 7 give one item each.
 * ClientReward.collect credits the reward to PlayerData, checks two item-collection trophies and
 * saves.
 */
using UnityEngine;

public static class dailyReward {
	public static ClientReward atDay(int i){
		switch(i){
		case 1:
			return new ClientReward(RewardType.currency, (int)InGameCurrency.coin, 500);
		case 2:
			return new ClientReward(RewardType.currency, (int)InGameCurrency.coin, 1000);
		case 3:
			return new ClientReward(RewardType.item, (int)ItemType.time1, 1);
		case 4:
			return new ClientReward(RewardType.item, (int)ItemType.score1, 1);
		case 5:
			return new ClientReward(RewardType.item, (int)ItemType.coin1, 1);
		case 6:
			return new ClientReward(RewardType.item, (int)ItemType.xp1, 1);
		case 7:
			return new ClientReward(RewardType.item, (int)ItemType.combo1, 1);
		// Any other day, including 0 or 8, yields a currency reward of zero amount.
		default:
			return new ClientReward(RewardType.currency, 0,0);
		}
	}
}

public struct ClientReward {

	public RewardType type;
	public int rewardEnum;
	public int amount;
	
	public ClientReward (RewardType t, int e, int a) {
		type = t;
		rewardEnum = e;
		amount = a;
	}

	public void collect(){
		if(type == RewardType.currency){
			PlayerData.earnCurrency((InGameCurrency)rewardEnum, amount);
		}else if(type == RewardType.item){
			PlayerData.instance.itemCount[rewardEnum] +=amount;

			int allOne =0;
			int allTen =0;
			
			// Counts item types held at least once and at least ten times; all 15 slots must
			// qualify for each trophy.
			for(int i=0;i<15;i++){
				if(PlayerData.instance.itemCount[i]>0)allOne += 1;
				if(PlayerData.instance.itemCount[i]>9)allTen += 1;
				}
			if (allOne==15) TrophyClass.unlock(TrophyEnum.achievement_072);
			if (allTen==15) TrophyClass.unlock(TrophyEnum.achievement_073);
		}
		PlayerData.save();
	}
}
