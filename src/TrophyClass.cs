/// <summary>
/// Values are 0-based and in list order: TrophyClass.list[i] belongs to (TrophyEnum)i.
/// </summary>
public enum TrophyEnum {
	achievement_001 = 0, achievement_002, achievement_003, achievement_004, achievement_005, achievement_006, achievement_007, achievement_008,
	achievement_009, achievement_010, achievement_011, achievement_012, achievement_013, achievement_014, achievement_015, achievement_016,
	achievement_017, achievement_018, achievement_019, achievement_020, achievement_021, achievement_022, achievement_023, achievement_024,
	achievement_025, achievement_026, achievement_027, achievement_028, achievement_029, achievement_030, achievement_031, achievement_032,
	achievement_033, achievement_034, achievement_035, achievement_036, achievement_037, achievement_038, achievement_039, achievement_040,
	achievement_041, achievement_042, achievement_043, achievement_044, achievement_045, achievement_046, achievement_047, achievement_048,
	achievement_049, achievement_050, achievement_051, achievement_052, achievement_053, achievement_054, achievement_055, achievement_056,
	achievement_057, achievement_058, achievement_059, achievement_060, achievement_061, achievement_062, achievement_063, achievement_064,
	achievement_065, achievement_066, achievement_067, achievement_068, achievement_069, achievement_070, achievement_071, achievement_072,
	achievement_073, achievement_074, achievement_075, achievement_076, achievement_077, achievement_078, achievement_079, achievement_080,
	achievement_081, achievement_082, achievement_083, achievement_084, achievement_085, achievement_086, achievement_087, achievement_088
}

public struct Trophy {
	public TrophyEnum trophy;
	public bool unlocked;
}

/// <summary>
/// Local trophy flags, synced from Google Play at sign-in; not saved.
/// </summary>
public static class TrophyClass {
	public static Trophy[] list = makeList();

	static Trophy[] makeList() {
		Trophy[] l = new Trophy[88];
		for(int i = 0; i < l.Length; i++){
			l[i].trophy = (TrophyEnum)i;
		}
		return l;
	}

	/// <summary>
	/// The Google achievement id of a trophy.
	/// </summary>
	public static string getName(TrophyEnum t) {
		return t.ToString();
	}

	/// <summary>
	/// Marks the trophy once; it is reported to Google Play only while a player is connected.
	/// </summary>
	public static void unlock(TrophyEnum t) {
		if(list[(int)t].unlocked){
			return;
		}
		list[(int)t].unlocked = true;
		if(GooglePlayManager.instance.player != null){
			GooglePlayManager.instance.UnlockAchievement(getName(t));
		}
	}
}
