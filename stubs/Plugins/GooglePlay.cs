// Stand-in for the Google Play Games plug-in: a local player whose id, name and friends come from GP_PLAYER_ID, GP_PLAYER_NAME and GP_FRIEND_IDS; the achievements already unlocked on the account from GP_ACHIEVEMENTS.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayConnectionResult {
	public bool IsSuccess { get; private set; }

	public GooglePlayConnectionResult(bool success) {
		IsSuccess = success;
	}
}

public class GooglePlayResult {
}

public class GooglePlayerTemplate {
	public string playerId;
	public string name;
	public Texture2D image;
}

public enum GPAchievementState {
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1
}

public class GPAchievement {
	public string name;
	public GPAchievementState state;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	/// <summary>
	/// Always connects, setting the manager's player first.
	/// </summary>
	public void connect() {
		GooglePlayerTemplate p = new GooglePlayerTemplate();
		p.playerId = PluginSettings.Get("GP_PLAYER_ID", "g100000001");
		p.name = PluginSettings.Get("GP_PLAYER_NAME", "Google Player");
		// The player image is a blank 1x1 texture, not the account's picture.
		p.image = new Texture2D(1, 1);
		GooglePlayManager.instance.player = p;
		Debug.Log("Google Play: connected as " + p.name + " (" + p.playerId + ")");
		if(ActionConnectionResultReceived != null) {
			ActionConnectionResultReceived(new GooglePlayConnectionResult(true));
		}
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
	public static event Action<GooglePlayResult> ActionFriendsListLoaded;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	/// <summary>
	/// Null until connected.
	/// </summary>
	public GooglePlayerTemplate player { get; internal set; }
	public List<string> friendsList { get; private set; }
	readonly List<string> unlocked = PluginSettings.GetList("GP_ACHIEVEMENTS", "");

	public GooglePlayManager() {
		friendsList = new List<string>();
	}

	public void LoadAchievements() {
		if(ActionAchievementsLoaded != null) {
			ActionAchievementsLoaded(new GooglePlayResult());
		}
	}

	public void LoadConnectedPlayers() {
		friendsList = PluginSettings.GetList("GP_FRIEND_IDS", "g100000002,g100000003");
		if(ActionFriendsListLoaded != null) {
			ActionFriendsListLoaded(new GooglePlayResult());
		}
	}

	public void UnlockAchievement(string name) {
		// Unlocks live only in this instance's list, seeded from GP_ACHIEVEMENTS, so they are gone
		// when the program ends, unlike Google Play, which keeps them on the account.
		if(!unlocked.Contains(name)) {
			unlocked.Add(name);
			Debug.Log("Google Play: achievement unlocked " + name);
		}
	}

	public GPAchievement GetAchievement(string name) {
		GPAchievement a = new GPAchievement();
		a.name = name;
		a.state = unlocked.Contains(name) ? GPAchievementState.STATE_UNLOCKED : GPAchievementState.STATE_REVEALED;
		return a;
	}

	public void ShowAchievementsUI() {
		Debug.Log("Achievements: " + unlocked.Count + " unlocked" + (unlocked.Count > 0 ? ": " + string.Join(", ", unlocked) : ""));
	}
}
