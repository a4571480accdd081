/// <summary>
/// Values index PlayerData.itemCount and are sent by the server as reward enums; three tiers per
/// kind, in the order time, score, coin, xp, combo. Names are localisation keys.
/// </summary>
public enum ItemType {
	time1 = 0, time2, time3,
	score1, score2, score3,
	coin1, coin2, coin3,
	xp1, xp2, xp3,
	combo1, combo2, combo3,
	energyFull = 15,
	none = 16
}

/// <summary>
/// Values are the server's reward enums for currency; names are localisation keys.
/// </summary>
public enum InGameCurrency {
	coin = 0,
	credit = 1,
	gem = 2
}

/// <summary>
/// The server's reward type; -1 means no reward. LootType reads the same field.
/// </summary>
public enum RewardType {
	currency = 0,
	item = 1
}

public enum LootType {
	currency = 0,
	item = 1
}

public struct ItemCost {
	public InGameCurrency currency;
	public int amount;

	public ItemCost(InGameCurrency currency, int amount) {
		this.currency = currency;
		this.amount = amount;
	}

	/// <summary>
	/// Tier 1 items cost 200 coins, tier 2 items 500 coins, tier 3 items 5 credits, and a full
	/// energy refill 3 gems.
	/// </summary>
	public static ItemCost of(ItemType item) {
		if(item == ItemType.energyFull){
			return new ItemCost(InGameCurrency.gem, 3);
		}
		if(item < ItemType.time1 || item > ItemType.combo3){
			return new ItemCost(InGameCurrency.coin, 0);
		}
		switch((int)item % 3){
		case 0:
			return new ItemCost(InGameCurrency.coin, 200);
		case 1:
			return new ItemCost(InGameCurrency.coin, 500);
		default:
			return new ItemCost(InGameCurrency.credit, 5);
		}
	}
}
