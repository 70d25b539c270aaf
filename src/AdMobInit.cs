/*
 * A static flag lets every ad component call Init while the SDK initializes only once.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobInit
{
	private static bool initialized;

	public static void Init()
	{
		if (initialized) {
			return;
		}
		MobileAds.Initialize("YOUR_ADMOB_APP_ID");
		initialized = true;
	}
}
