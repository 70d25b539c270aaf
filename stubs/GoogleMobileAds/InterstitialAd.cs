// Stand-in for Google Mobile Ads: InterstitialAd. No ad service: an ad requested while the network is
// reachable is loaded on a later frame, and a shown ad shows nothing and is closed on a later frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public class InterstitialAd {
		bool loaded;

		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) {
		}

		public void LoadAd(AdRequest request) {
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				EngineHost.Later(() => loaded = true);
			}
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void Show() {
			loaded = false;
			EngineHost.Later(() => {
				if (OnAdClosed != null) {
					OnAdClosed(this, EventArgs.Empty);
				}
			});
		}

		public void Destroy() {
		}
	}
}
