/*
 * Loads one interstitial ad on Awake and shows it at most once per instance, because the show flag
 * is never cleared and later Show calls just return true. When the ad closes, the stored callback
 * runs and the ad is destroyed.
 */
using UnityEngine;
using GoogleMobileAds.Api;
 
public class AdMobInterstitial : MonoBehaviour
{
	public InterstitialAd interstitial { get; private set;}

	private bool show;
	private Callback onCloseCallback;
  
	private void Awake()
	{
		AdMobInit.Init();
		RequestInterstitial();
	}
 
	private void OnDestroy()
	{
		if (interstitial != null) {
			interstitial.Destroy();
			interstitial = null;
		}
	}

	public bool IsReady()
	{
		return interstitial.IsLoaded();
	}

	public bool Show(Callback callback)
	{
		// Returns false while no ad has loaded, so the caller can carry on without waiting.
		if (!show && interstitial.IsLoaded()) {
			show = true;
			onCloseCallback = callback;
			interstitial.Show();
		}
		return show;
	}
 
	public void RequestInterstitial()
	{
		Debug.Log("RequestInterstitial()");
		string adUnitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

		// Initialize an InterstitialAd.
		interstitial = new InterstitialAd(adUnitId);
		// Create an empty ad request.
		var request = new AdRequest.Builder().Build();

		// Called when the ad is closed.
		interstitial.OnAdClosed += (sender, args) => {
			if (onCloseCallback != null) {
				onCloseCallback();
			}
			// Leaves interstitial null, so RequestInterstitial must run again before IsReady or
			// Show can be called.
			OnDestroy();
		};

		// Load the interstitial with the request.
		interstitial.LoadAd(request);
	}

	public delegate void Callback();
}
