// Stand-in for Google Mobile Ads (Unity plugin 3.x-5.x API): MobileAds, the SDK start-up.
namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static void Initialize(string appId) {
		}
	}
}
