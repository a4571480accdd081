// Stand-in for the Facebook plug-in (SPFacebook, FBResult): a local account whose id, name and friends come from FB_USER_ID, FB_USER_NAME and FB_FRIEND_IDS.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBResult {
	public string Text { get; private set; }

	public FBResult(string text) {
		Text = text;
	}
}

public class FacebookUserInfo {
	public string id;
	public string name;

	public FacebookUserInfo(string id, string name) {
		this.id = id;
		this.name = name;
	}
}

/// <summary>
/// Each call answers at once by raising its event.
/// </summary>
public class SPFacebook : SA_Singleton<SPFacebook> {
	public event Action OnInitCompleteAction;
	public event Action<FBResult> OnAuthCompleteAction;
	public event Action<FBResult> OnUserDataRequestCompleteAction;
	public event Action<FBResult> OnAppRequestCompleteAction;
	public event Action<FBResult> OnFriendsDataRequestCompleteAction;

	public bool IsLoggedIn { get; private set; }
	public FacebookUserInfo userInfo { get; private set; }
	public List<FacebookUserInfo> friendsList { get; private set; }

	static string UserId { get { return PluginSettings.Get("FB_USER_ID", "100000000000001"); } }
	static List<string> FriendIds { get { return PluginSettings.GetList("FB_FRIEND_IDS", "100000000000002,100000000000003,100000000000004,100000000000005"); } }

	public SPFacebook() {
		friendsList = new List<FacebookUserInfo>();
	}

	public void Init() {
		Debug.Log("Facebook: init");
		if(OnInitCompleteAction != null) {
			OnInitCompleteAction();
		}
	}

	public void Login() {
		// Login always succeeds at once with no dialog. The plug-in's login asks the user and can
		// fail or be cancelled.
		IsLoggedIn = true;
		Debug.Log("Facebook: logged in as " + UserId);
		if(OnAuthCompleteAction != null) {
			OnAuthCompleteAction(new FBResult("{\"user_id\":" + PluginSettings.Quote(UserId) + "}"));
		}
	}

	public void LoadUserData() {
		userInfo = new FacebookUserInfo(UserId, PluginSettings.Get("FB_USER_NAME", "Facebook Player"));
		if(OnUserDataRequestCompleteAction != null) {
			OnUserDataRequestCompleteAction(new FBResult("{\"id\":" + PluginSettings.Quote(userInfo.id) + ",\"name\":" + PluginSettings.Quote(userInfo.name) + "}"));
		}
	}

	public void LoadFrientdsInfo(int limit) {
		friendsList = new List<FacebookUserInfo>();
		List<string> ids = FriendIds;
		for(int i = 0; i < ids.Count && i < limit; i++) {
			friendsList.Add(new FacebookUserInfo(ids[i], "Friend " + ids[i]));
		}
		if(OnFriendsDataRequestCompleteAction != null) {
			OnFriendsDataRequestCompleteAction(new FBResult("{\"data\":" + IdArray(friendsList.ConvertAll(f => f.id)) + "}"));
		}
	}

	public void Post(string toId, string link, string title, string caption, string description, string pictureLink, string actionLinkLink, string actionLinkTitle, string mediaSource) {
		// Only prints: nothing is posted and no dialog opens, unlike the plug-in.
		Debug.Log("Facebook: post" + (string.IsNullOrEmpty(toId) ? "" : " to " + toId) + ": " + title + " | " + caption + " | " + description + " | " + link + " | " + pictureLink);
	}

	/// <summary>
	/// Every friend of the setting accepts the request.
	/// </summary>
	public void AppRequest(string message, string actionType, string objectId, string[] to, string[] excludeIds, string data, string title) {
		// The to and excludeIds arguments are ignored, and the result names every id in
		// FB_FRIEND_IDS rather than the chosen recipients.
		List<string> ids = FriendIds;
		Debug.Log("Facebook: app request \"" + message + "\" to " + string.Join(",", ids));
		if(OnAppRequestCompleteAction != null) {
			OnAppRequestCompleteAction(new FBResult("{\"to\":" + IdArray(ids) + "}"));
		}
	}

	static string IdArray(List<string> ids) {
		return "[" + string.Join(",", ids.ConvertAll(PluginSettings.Quote)) + "]";
	}
}
