// Stand-in for Google Mobile Ads: AdSize (only the standard banner size).
namespace GoogleMobileAds.Api {
	public class AdSize {
		public static readonly AdSize Banner = new AdSize();

		private AdSize() {
		}
	}
}
