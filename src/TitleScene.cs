/*
 * Title screen setup: it initialises ads, the frame rate, save data, sound, sign-in and social
 * capture. It picks the Japanese or English logo by system language and shows the saved high
 * score, coins and version. Button handlers open the game-mode panel, the runner shop, the shared
 * world, the leaderboard or the privacy page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScene : MonoBehaviour
{
	[SerializeField]
	GameObject panelGameMode;

	[SerializeField]
	GameObject LogoJP;
	
	[SerializeField]
	GameObject LogoEN;
	
	[SerializeField]
	UILabel labelCoin;

	[SerializeField]
	UILabel labelVer;


	void Awake()
	{
		UnityAdsManager.Init ();
		
		Application.targetFrameRate = 60;

		SaveData.Init ();
	}
	
	void Start()
	{
		AdMobInit.Init ();

		SoundManager.Create ();
		
		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			Debug.Log ("Language Japanese");
			LogoJP.SetActive (true);
			LogoEN.SetActive (false);
		}
		else
		{
			Debug.Log ("Language English");
			LogoJP.SetActive (false);
			LogoEN.SetActive (true);
		}

		// The high-score label is looked up by object name at runtime rather than through a
		// serialized field.
		GameObject.Find("Label HiScore").GetComponent<UILabel>().text = "HI-SCORE " + SaveData.LoadScore (0);
		labelCoin.text = SaveData.GetCoin().ToString();
		
		labelVer.text = "ver" + SVVersionChecker.AppVersion10 ();
		
		GoogleManager.RebootAutoLogin ();

		if (!SocialManager.Exists())
			SocialManager.Capture();

		// Local notifications start only once exp is 2 or more or there have been at least two
		// user-stage clears.
		if (EPlayerPrefs.GetInt ("exp") >= 2 ||
			EJSaveData.GetInt ("userStageClears", 0) >= 2)
			LocalNotificationManager.Init ();

		// A pending stage ID from a received link skips straight to the shared world panel.
		if (! string.IsNullOrEmpty(MyUrlReceiver.stageID))
			ShareStageScene.LoadScenePanel (ShareStageScene.Panel.World);
	}

	void OnDestroy()
	{
	}

	void Update()
	{
	}

	void OnClickGameStart()
	{
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		panelGameMode.SetActive (true);
	}

	void OnClickStagePlay ()
	{
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		SelectShop.LoadScenePanel (SelectShop.Panel.Runner);
	}
	
	void OnClickUsersWorld()
	{
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		ShareStageScene.LoadScenePanel (ShareStageScene.Panel.World);
	}

	void OnClickScore()
	{
		// loginCalled is set from loginResult before Login, HiscoreUpdateAll and ShowLeaderboard
		// run in that order.
		GoogleManager.loginCalled = GoogleManager.loginResult;
		GoogleManager.Login ();
		GoogleManager.HiscoreUpdateAll ();
		GoogleManager.ShowLeaderboard ();
	}

	void OnClickCoin()
	{
	}

	void OnClickPrivacy()
	{
		Application.OpenURL ("http://privacy.example/privacy-policy/");
	}
}
