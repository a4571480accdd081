// Stand-in for the ads plug-in (UM_AdManager, GoogleMobileAdBanner): banners and interstitials are printed; a banner is loaded and shown on creation.
using System.Collections.Generic;
using UnityEngine;

public interface GoogleMobileAdBanner {
}

public class UM_AdManager : SA_Singleton<UM_AdManager> {
	readonly Dictionary<int, bool> onScreen = new Dictionary<int, bool>();

	public void Init() {
		Debug.Log("Ad: init");
	}

	public int CreateAdBanner(TextAnchor anchor) {
		int id = onScreen.Count + 1;
		onScreen[id] = true;
		Debug.Log("Ad: banner " + id + " created at " + anchor + " and shown");
		return id;
	}

	public bool IsBannerLoaded(int id) {
		return onScreen.ContainsKey(id);
	}

	public bool IsBannerOnScreen(int id) {
		return onScreen.ContainsKey(id) && onScreen[id];
	}

	public void ShowBanner(int id) {
		onScreen[id] = true;
		Debug.Log("Ad: banner " + id + " shown");
	}

	public void HideBanner(int id) {
		onScreen[id] = false;
		Debug.Log("Ad: banner " + id + " hidden");
	}

	/// <summary>
	/// Refreshing only prints and leaves the banner's on-screen state as it was, unlike the
	/// plug-in, which requests a new ad.
	/// </summary>
	public void RefreshBanner(int id) {
		Debug.Log("Ad: banner " + id + " refreshed");
	}

	public void StartInterstitialAd() {
		Debug.Log("Ad: interstitial shown");
	}
}
