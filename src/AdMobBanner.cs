/*
 * Spawns a banner ad from one of two prefabs under Resources and parents it to the main camera.
 * Each instance's Awake runs the shared SDK setup once, then creates and loads a BannerView at the
 * position set on the prefab. Dispose or destruction hides and destroys that view.
 */
using UnityEngine;
using GoogleMobileAds.Api;
     
public class AdMobBanner : MonoBehaviour
{
	public GoogleMobileAds.Api.AdPosition adPosition;

	public static AdMobBanner I { get; private set; }

	public static void CreateB()
	{
		var prefab = Resources.Load("Prefab/Ads/AdMobBannerBottom", typeof(GameObject)) as GameObject;
		var ins = Instantiate(prefab);
		ins.transform.SetParent(Camera.main.transform);
	}
	
	public static void CreateBL()
	{
		var prefab = Resources.Load("Prefab/Ads/AdMobBannerBottomLeft", typeof(GameObject)) as GameObject;
		var ins = Instantiate(prefab);
		ins.transform.SetParent(Camera.main.transform);
	}

	public static void Dispose()
	{
		if (I != null) {
			// Releases only the ad view of the latest instance; its GameObject stays alive.
			I.OnDestroy();
		}
	}
	
	private BannerView bannerView;
 
	private void Awake()
	{
		I = this;
		AdMobInit.Init();
		RequestBanner();
	}
 
	private void OnDestroy()
	{
		if (bannerView != null) {
			bannerView.Hide();
			bannerView.Destroy();
			bannerView = null;
		}
	}
     
	private void RequestBanner()
	{
		string adUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";

		bannerView = new BannerView(adUnitId, AdSize.Banner, adPosition);
		var request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);
	}
}
