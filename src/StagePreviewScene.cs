/*
 * Preview screen for one shared user stage. It draws the stage with the player's runner while the
 * game is suspended, and shows stage info, a like button and the coin price to play. When
 * needIncClears is set, Start records a clear with the last game's score and time. It then uploads
 * a new high score if there is one and awards bonus coins through a result dialog shown from
 * Update. Static fields survive the scene reloads used for navigation: the ad counters, the last
 * cleared stage and the flag saying the stage must be saved before leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StagePreviewScene : MonoBehaviour
{
	[SerializeField]
	Text		textCoin;

	[SerializeField]
	RectTransform content;

	[SerializeField]
	Button		buttonLike;
	[SerializeField]
	Image		imageLike;
	[SerializeField]
	Text		textLike;
	[SerializeField]
	GameObject	panelConfirm;
	
	[SerializeField]
	Image		imagePlayCoin;
	[SerializeField]
	Text		textPlay;

	[SerializeField]
	GameObject	panelConfirmUnityAds;
	[SerializeField]
	Text		textConfirmUnityAds;

	/// <summary>
	/// Start consumes this flag once and records a clear from Game.score and Game.playSec.
	/// </summary>
	public static bool needIncClears = false;
	int clearScore;
	int clearSec;
	/// <summary>
	/// Passed to the clear-bonus calculation and set to the current stage once a bonus dialog is
	/// dismissed.
	/// </summary>
	static string previousClearedStageId;
	int clearBonus;
	/// <summary>
	/// Coins granted for a finished rewarded ad, also shown in the confirm text.
	/// </summary>
	const int unityAdCoin = 2151;

	int scoreBonus = 0;

	/// <summary>
	/// Counts plays; Update opens an ad once it reaches the AdInterval config value, and a new high
	/// score sets it straight to that value.
	/// </summary>
	static int adCounter;
	/// <summary>
	/// Counts ads opened from Update; it is incremented before the modulo check against
	/// AdIntervalForcedUnityAds.
	/// </summary>
	static int adIntervalForcedUnityAds;

	/// <summary>
	/// Set by Play and Like so that leaving the scene saves the stage first.
	/// </summary>
	static bool needSVSave;
	int price;


	void Start()
	{
		textCoin.text = SaveData.GetCoin().ToString();

		if (needIncClears)
		{
			needIncClears = false;
			clearScore = Game.score;
			clearSec = (int)Game.playSec;
			IncClears();
		}

		Game.PlayStartInit(Game.runnerType, Game.worldUsers);
		GameBehaviour.SetSuspend (true);

		AttackManager.Initialize ();

		Map map = Map.CreateUserMap (null);
		map.viewRadius *= 4;

		GameObject runnerParent = Runner.LoadPrefab (Game.runnerType);
		Util.SetP2 (runnerParent.transform, map.editStartP);

		if (Map.IsUserStageAutoRun())
			GameObject.Instantiate(Resources.Load("Prefab/RunnerAutoRunArrow", typeof(GameObject)), runnerParent.transform);

		InitStageInfo ();
		InitButtonLike ();

		// A price of 0 means free play and leaves the coin icon as set in the scene.
		price = SVInfo.I.StagePrice (SVStage.I.GetFamePoint ());
		if (price > 0)
		{
			imagePlayCoin.gameObject.SetActive (true);
			textPlay.text = price + " " + Localization.instance.Get ("play");
		}

		// Clears a pending link stage ID once that stage is shown, so the title scene's link check
		// no longer fires for it.
		if (MyUrlReceiver.stageID == SVStage.I.Id ())
			MyUrlReceiver.stageID = null;
	}

	void InitStageInfo()
	{
		foreach (RectTransform child in content)
		{
			Destroy(child.gameObject);
		}
		
		StageListItem.Create(SVStage.I.index, content);
	}

	void InitButtonLike()
	{
		buttonLike.gameObject.SetActive (false);
		
		// The button stays hidden on the player's own stages unless IsRendavex holds, and on
		// stages not yet played.
		if (SVUser.I.IsMine() && !SVUser.I.IsRendavex())
			return;
		
		if (SVUser.I.HasPlayed ())
		{
			buttonLike.gameObject.SetActive (true);
			
			if (SVUser.I.IsLike ())
			{
				// Gray icon and cyan text mark an existing like.
				imageLike.color = Color.gray;
				textLike.color = new Color (0, 1, 1);
			}
			else
			{
				imageLike.color = Color.white;
				textLike.color = Color.white;
			}
		}
	}

	void IncClears()
	{
		SVStage.I.IncClears ();
		UpdateHiScore ();
	}

	void UpdateHiScore()
	{
		// Only a score above the cached high score triggers a refetch. The check repeats on fresh
		// data, so nothing is uploaded if the score is no longer higher. Error-OK re-enters this
		// method, retrying the whole sequence.
		if (SVStage.I.CheckHiScore (clearScore))
		{
			SVStateUI.I.callbackErrorOK = UpdateHiScore;
			SVStage.I.LoadFetch (() => {
				
				if (SVStage.I.CheckHiScore (clearScore))
				{
					SVStage.I.UploadHiScore (clearScore, Game.runnerType, () => { 
						SVStateUI.I.callbackErrorOK = null;
						clearScore = 0;
						clearBonus = SVStage.I.CalcClearBonusCoin (clearSec, previousClearedStageId);
						scoreBonus = SVStage.I.CalcHiscoreBonusCoin ();
						InitStageInfo();
						// Setting the counter to the interval makes Update open an ad once no
						// state dialog is showing.
						adCounter = SVInfo.I.AdInterval ();
					} );
				}
				else
				{
					SVStateUI.I.callbackErrorOK = null;
					clearScore = 0;
					clearBonus = SVStage.I.CalcClearBonusCoin (clearSec, previousClearedStageId);
					InitStageInfo();
				}
			} );
		}
		else
		{
			// With no new high score only the clear bonus is computed and scoreBonus stays 0.
			clearBonus = SVStage.I.CalcClearBonusCoin (clearSec, previousClearedStageId);
		}
	}

	void Update()
	{
		// The dialog callback zeroes both bonuses, and IsShowing holds this block back while the
		// dialog is up, so each bonus is shown once.
		if (!SVStateUI.I.IsShowing() && clearBonus + scoreBonus > 0)
		{
			string ms = "";
			if (scoreBonus > 0)
				SoundManager.I.MusicPlay (MUSIC.GOT_THE_BEST, false, 0.7f);
			else
				SoundManager.I.SoundPlay (SOUND.TIME_OUT, 0.8f);
			
			if (scoreBonus > 0)
			{
				ms += Localization.instance.Get ("gotTheBest") + "\n\n";
				ms += "HI-SCORE BONUS " + scoreBonus + " COINS!\n";
				EJSaveData.AddInt (1, "userStageHiscores");
			}

			if (clearBonus > 0)
			{
				ms += "CLEAR BONUS " + clearBonus + " COINS!";
				EJSaveData.AddInt (1, "userStageClears");
			}

			SVStateUI.I.ShowResult (ms, false,
			() => {
				SaveData.AddCoinSave (clearBonus + scoreBonus);
				clearBonus = scoreBonus = 0;
				previousClearedStageId = SVStage.I.Object ().ObjectId;
				textCoin.text = SaveData.GetCoin().ToString();
				// The review scene opens once, after at least one high-score bonus or ten clear
				// bonuses; the ad counter is reset so an ad does not follow it.
				if (EJSaveData.GetInt ("offerReview", 0) == 0)
				{
					if (EJSaveData.GetInt ("userStageHiscores", 0) >= 1 || EJSaveData.GetInt ("userStageClears", 0) >= 10)
					{
						EJSaveData.SetInt ("offerReview", 1);
						adCounter = 0;
						ReviewScene.LoadReviewScene (true);
					}
				}
				EJSaveData.Save ();
			});
		}

		if (!SVStateUI.I.IsShowing() && adCounter >= SVInfo.I.AdInterval())
		{
			adCounter = 0;
			// The stage is saved before leaving for the ad, without waiting for the save to
			// finish.
			SVStage.I.Save(null);
			// With the config at 3, the 3rd, 6th and 9th ads use Unity Ads when ready; others, or
			// any case where Unity Ads is not ready, load the full-screen ad scene.
			if (++adIntervalForcedUnityAds % SVInfo.I.AdIntervalForcedUnityAds () == 0 && UnityAdsManager.IsReady())
				UnityAdsManager.Show();
			else
				AdSceneFull.LoadSceneWithBackToStagePreviewScene ();
		}
	}

	public void OnClickRunner()
	{
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		SelectShop.LoadScenePanel (SelectShop.Panel.RunnerOnUserStage);
	}

	public void OnClickPlay()
	{
		// When the player is short of coins, the rewarded-ad offer opens and nothing starts;
		// otherwise the price is deducted before the server Play call.
		if (price > 0)
		{
			if (SaveData.GetCoin () < price)
			{
				panelConfirmUnityAds.SetActive (true);
				textConfirmUnityAds.text = string.Format (Localization.instance.Get ("ConfirmAds"), unityAdCoin);
				
				SoundManager.I.SoundPlay (SOUND.MYDIE, 0.8f);
				return;
			}
			
			SaveData.AddCoinSave (-price);
			textCoin.text = SaveData.GetCoin().ToString();
			
			SoundManager.I.SoundPlay (SOUND.PICKUP, 0.6f);
		}
		else
			SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		
		needSVSave = true;

		Game.PlayStartInit (Game.runnerType, Game.worldUsers);
		SVStateUI.I.ShowBusy ();
		
		SVUser.I.Play(() => {
			// Incremented only in the Play callback, so Update's ad check sees the new count on
			// return.
			adCounter ++;
			SceneManager.LoadScene ("PlayScene");
		});
	}

	public void OnClickNext()
	{
		SoundManager.I.MusicStop ();
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);

		// The flag clears only in the save callback, so a save that never calls back leaves it
		// set.
		if (needSVSave)
			SVStage.I.Save (()=> {
				needSVSave = false;
				SVStage.I.Next (LoadNextOrAdScene);
			});
		else
			SVStage.I.Next (LoadNextOrAdScene);
	}

	/// <summary>
	/// Next and Prev call this after moving the stage; reloading the scene rebuilds the preview
	/// from SVStage.I.
	/// </summary>
	void LoadNextOrAdScene()
	{
			#pragma warning disable CS0618
			SceneManager.LoadScene ("StagePreviewScene");
			#pragma warning restore CS0618
	}

	public void OnClickPrev()
	{
		SoundManager.I.MusicStop ();
		SoundManager.I.SoundPlay (SOUND.CURSOR, 0.8f);
		
		if (needSVSave)
			SVStage.I.Save (()=> {
				needSVSave = false;
				SVStage.I.Prev (LoadNextOrAdScene);
			});
		else
			SVStage.I.Prev (LoadNextOrAdScene);
	}

	public void OnClickLike()
	{
		// Set for both liking and the removal path.
		needSVSave = true;
		if (!SVUser.I.IsLike ())
		{
			SoundManager.I.SoundPlay (SOUND.POWERUP, 0.8f);
			SVUser.I.Like (() => {
				InitButtonLike ();
			});
		}
		else
		{
			SoundManager.I.SoundPlay (SOUND.BEAM, 0.8f);
			// Removing a like goes through a confirmation panel first.
			panelConfirm.SetActive (true);
		}
	}

	public void OnClickConfirmRemoveLikeOK()
	{
		SVUser.I.LikeDisable (SVStage.I.Object().ObjectId, () => {
			InitButtonLike ();
		});
		panelConfirm.SetActive (false);
	}

	public void OnClickConfirmRemoveLikeCancel()
	{
		panelConfirm.SetActive (false);
	}

	public void OnClickConfirmUnityAdsYes()
	{
		if (UnityAdsManager.IsReady ())
			UnityAdsManager.Show((bool finished) => {
				if (finished)
				{
					SaveData.AddCoinSave (unityAdCoin);
					textCoin.text = SaveData.GetCoin().ToString();
					
					SoundManager.I.SoundPlay (SOUND.PICKUP, 0.8f);
					panelConfirmUnityAds.SetActive (false);
				}
			});
		else
		{
			SoundManager.I.SoundPlay (SOUND.MYDIE, 0.8f);
			panelConfirmUnityAds.SetActive (false);
		}
	}

	public void OnClickConfirmUnityAdsNo()
	{
		SoundManager.I.SoundPlay (SOUND.BEAM, 0.8f);
		panelConfirmUnityAds.SetActive (false);
	}

	public void OnClickBack()
	{
		SoundManager.I.MusicStop ();
		SoundManager.I.SoundPlay (SOUND.BEAM, 0.8f);

		ShareStageScene.Panel nextPanel = ShareStageScene.Panel.List;
		// Returns to the search panel when the stage was reached by search, else the list panel.
		if (SVStage.I.finder == SVStage.Finder.Search)
			nextPanel = ShareStageScene.Panel.Search;
		
		if (needSVSave)
			SVStage.I.Save (()=> {
				needSVSave = false;
				ShareStageScene.LoadScenePanel (nextPanel);
			});
		else
			ShareStageScene.LoadScenePanel (nextPanel);
	}

	public void OnClickShare()
	{
		SVStage.I.SNSCaptureShare ();
	}
}
