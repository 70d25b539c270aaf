// Stand-in for Google Mobile Ads: AdRequest, made by AdRequest.Builder (it carries nothing).
namespace GoogleMobileAds.Api {
	public class AdRequest {
		private AdRequest() {
		}

		public class Builder {
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}
}
