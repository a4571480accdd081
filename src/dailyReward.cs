using UnityEngine;

public static class dailyReward {
	/// <summary>
	/// Days 1 to 7 map to fixed rewards. Any other day gives currency with amount zero.
	/// </summary>
	public static ClientReward atDay(int i){
		switch(i){
		case 1:
			return new ClientReward(RewardType.currency, 0, 500);
		case 2:
			return new ClientReward(RewardType.currency, 0, 1000);
		case 3:
			return new ClientReward(RewardType.item, 0, 1);
		case 4:
			return new ClientReward(RewardType.item, 3, 1);
		case 5:
			return new ClientReward(RewardType.item, 6, 1);
		case 6:
			return new ClientReward(RewardType.item, 9, 1);
		case 7:
			return new ClientReward(RewardType.item, 12, 1);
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

			int counter =0;
			int counter2 =0;
			
			// Achievement 072 needs all 15 item slots above zero, and 073 needs all 15 above nine.
			for(int i=0;i<15;i++){
				if(PlayerData.instance.itemCount[i]>0)counter += 1;
				if(PlayerData.instance.itemCount[i]>9)counter2 += 1;
				}
			if (counter==15) TrophyClass.unlock(TrophyEnum.achievement_072);
			if (counter2==15) TrophyClass.unlock(TrophyEnum.achievement_073);
		}
		// Saves after either branch.
		PlayerData.save();
	}
}
