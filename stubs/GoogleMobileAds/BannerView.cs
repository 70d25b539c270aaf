// Stand-in for Google Mobile Ads: BannerView. No ad service: a banner shows nothing.
namespace GoogleMobileAds.Api {
	public class BannerView {
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
		}

		public void LoadAd(AdRequest request) {
		}

		public void Hide() {
		}

		public void Destroy() {
		}
	}
}
