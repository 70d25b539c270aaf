/*
 * Offers a continue after a game ends, paid with 909 coins or by watching a full video ad. Either
 * path opens the boost panel, and declining goes to the ad scene. The coin button is dimmed at
 * start when the balance is short, but OnClickUseCoin checks the balance again before it charges.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ContinueScene : MonoBehaviour
{
	const int continueCoin = 909;
	const int continueP = 1;

    public GameObject panel;
    public GameObject panelError;
	public UILabel labelCoin;
	public UILabel labelUseP;
	public UILabel labelUseCoin;
	
	// Use this for initialization
	void Start()
	{
		SoundManager.Create();
		UnityAdsManager.Init();
	    
		labelCoin.text = SaveData.GetCoin().ToString();
		labelUseCoin.text = "YES!\n<"+continueCoin.ToString()+" COINS>";
		
		if ( SaveData.GetCoin() < continueCoin )
	        labelUseCoin.color = new Color( 1, 1, 1, 0.6f );
	}
	
	void OnDestroy()
	{}
	
	// Update is called once per frame
	void Update()
	{}

	void OnClickAdMovie()
	{
		if ( UnityAdsManager.IsReady() )
	        UnityAdsManager.Show
			(
				(finished) =>
				{
					// An unfinished video does nothing, leaving the player on this screen to
					// choose again.
					if ( finished )
					{
						// Do something after video ad completes
						SoundManager.I.SoundPlay(16, 0.8f );
						SelectShop.LoadScenePanel( SelectShop.Panel.BoostOnContinue );
					}
				}
				);
		else
			SoundManager.I.SoundPlay (12, 1.0f);
	}

	void OnClickUseCoin()
	{
		if ( SaveData.GetCoin() >= continueCoin )
		{
            SoundManager.I.SoundPlay(5, 0.8f );
	        SaveData.AddCoinSave( -continueCoin );
			SelectShop.LoadScenePanel( SelectShop.Panel.BoostOnContinue );
	    }
	    else
		    SoundManager.I.SoundPlay (12, 0.8f);
	}
	
	void OnClickEnd()
	{
		// Loads the ad scene without its back-to-preview flag, so it later exits to the stage
		// panel.
		SceneManager.LoadScene ("AdSceneFull");
	}

	void OnErrorAlert()
	{
	    panel.SetActive(false);
	    panelError.SetActive(true );
	}

	void OnClickError()
	{
	    panel.SetActive(true);
	    panelError.SetActive(false );
	}
}
