/*
 * Runs the full-screen ad step between stages. Awake sets up sound and ads and hides the reward
 * panel. Start then polls each frame for the interstitial, falling back to a video ad after six
 * seconds. Every path ends in OnClickExit, which picks the next scene from a static flag. That
 * flag is set by LoadSceneWithBackToStagePreviewScene before it loads this scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class AdSceneFull : MonoBehaviour
{
	public GameObject panel;
	public GameObject btnUnityAds;
	public UILabel    labelCoin;
	public UILabel    labelUnityAds;
    public AdMobInterstitial    interstitial;

	
	/// <summary>
	/// Static, so it survives the scene load that LoadSceneWithBackToStagePreviewScene triggers;
	/// OnClickExit clears it, so it applies to one visit only.
	/// </summary>
	static bool backToStagePreview = false;

    void Awake()
    {
		SoundManager.Create();
		UnityAdsManager.Init();

		labelCoin.text = "C "+SaveData.GetCoin().ToString();
		labelUnityAds.text = Localization.instance.Get("AdMovie");
		
		panel.SetActive(false);
		btnUnityAds.SetActive(false);
    }

	IEnumerator Start()
	{
		Debug.Log("Start() => "+ gameObject.name );
	    SoundManager.I.MusicPause( true );
	    
		while (!interstitial.IsReady())
	    {
			// After six seconds without an interstitial, give up on it and leave, showing a video
			// ad first if one is ready.
			if ( Time.timeSinceLevelLoad > 6.0f )
			{
				if ( UnityAdsManager.IsReady() )
				{
					UnityAdsManager.Show
					(
						(finished) =>
						{					
							OnClickExit();
						}
					);
					yield break;
				}
				else
				{
					OnClickExit();
					yield break;
				}
			}
	        yield return null;
	    }
	 
		interstitial.Show
	    (
	        () =>
	        {
	            // With Game.area at 0 or 1 the player leaves at once; any other area, including
	            // negative ones, gets the offer to watch a video for coins.
	            if (Game.area < 0 || Game.area >= 2) {
					panel.SetActive(true);
					btnUnityAds.SetActive(true);
				}
	            else
					OnClickExit();
	        }
	    );
	}

	void Update()
	{
	}
	
	void OnClickExit()
	{
		SoundManager.I.MusicPause( false );
		if ( backToStagePreview )
		{
			backToStagePreview = false;
		    SceneManager.LoadScene ("StagePreviewScene");
		}
		else
			SelectShop.LoadScenePanel( SelectShop.Panel.Stage );
	}
	
	
	public void OnMovie()
	{
	    // A finished video pays 3000 coins; a skipped one still leaves the scene, only without the
	    // reward.
	    if ( UnityAdsManager.IsReady() )
	        UnityAdsManager.Show
			(
				(finished) =>
				{
	                    if ( finished )
	                    {
	                        EarnCoin(3000);
	                    }
	                	OnClickExit();
				}
				);
	    else
	        SoundManager.I.SoundPlay (12, 1.0f);
	}

    void EarnCoin(int earn)
    {
        SaveData.AddCoinSave( earn );
        SoundManager.I.SoundPlay(5, 1.0f);
    }
	
	public static void LoadSceneWithBackToStagePreviewScene()
	{
		backToStagePreview = true;
		SceneManager.LoadScene ("AdSceneFull");
	}
}
