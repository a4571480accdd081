/*
 * Static wrapper around the ad manager for one banner and interstitials. bID stays -1 until
 * prepareBanner creates the banner, and the show, hide and refresh calls do nothing until then.
 */
using UnityEngine;

namespace TelroTro {
	public class AdsController {
		static bool inited;
		static bool interstitialReady;
		static GoogleMobileAdBanner banner;
		static int bID = -1;

		public static void init() {
			// Repeat calls are ignored, so the manager is initialised once.
			if(inited) {
				return;
			}
			UM_AdManager.instance.Init();
			inited = true;
		}

		public static void prepareBanner(bool showOnLoad = true, int x = 0, int y = 0) {
			bID = UM_AdManager.instance.CreateAdBanner(TextAnchor.UpperCenter);
		}
		
		static void OnBannerLoaded(GoogleMobileAdBanner b) {
		}

		public static void showBanner() {
			// Shows only a loaded banner that is not already on screen.
			if(bID != -1 && UM_AdManager.instance.IsBannerLoaded(bID) && !UM_AdManager.instance.IsBannerOnScreen(bID)) {
				UM_AdManager.instance.ShowBanner(bID);
			}
		}

		public static void hideBanner() {
			if(bID != -1 && UM_AdManager.instance.IsBannerLoaded(bID) && UM_AdManager.instance.IsBannerOnScreen(bID)) {
				UM_AdManager.instance.HideBanner(bID);
			}
		}

		public static void refreshBanner() {
			if(bID != -1 && UM_AdManager.instance.IsBannerLoaded(bID)) {
				// A hidden banner is shown before it is refreshed, so a refresh always leaves it
				// visible.
				if(!UM_AdManager.instance.IsBannerOnScreen(bID)) {
					UM_AdManager.instance.ShowBanner(bID);
				}
				UM_AdManager.instance.RefreshBanner(bID);
			}
		}

		public static void showInterstitial() {
			UM_AdManager.instance.StartInterstitialAd();
		}
	}
}
