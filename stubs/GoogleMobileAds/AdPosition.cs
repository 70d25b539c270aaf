// Stand-in for Google Mobile Ads: AdPosition (the places the banner prefabs use).
namespace GoogleMobileAds.Api {
	public enum AdPosition {
		Bottom,
		BottomLeft
	}
}
