/*
 * Asks the player for a store review. Callers go through LoadReviewScene, which stores where to
 * return in a static and then loads the scene. Either answer stops the music and leaves for the
 * stage preview or the shop's stage panel. Yes first opens a review link chosen by platform.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/**************************************/
public class ReviewScene : MonoBehaviour
{
    /// <summary>
    /// Static, so the choice survives the scene load. It is reset after use, so a later load
    /// without it returns to the shop.
    /// </summary>
    static bool backToStagePreviewScene = false;

    /**************************************/
    public static void LoadReviewScene(bool backToStagePreview)
    {
        backToStagePreviewScene = backToStagePreview;
        SceneManager.LoadScene("ReviewScene");
    }

    /**************************************/
    void Start ()
	{
		SoundManager.Create();
	}

	/**************************************/
	void Update ()
	{
	}

	/**************************************/
	void OnClickReviewNo ()
	{
        SoundManager.I.MusicStop();

        if(backToStagePreviewScene) {
		    SceneManager.LoadScene ("StagePreviewScene");
        }
        else {
            SelectShop.LoadScenePanel(SelectShop.Panel.Stage);
        }
        backToStagePreviewScene = false;
    }

	/**************************************/
	void OnClickReviewYes ()
	{
        // iPhone gets one link and other platforms another. Both then take the same exit as No.
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
		    Application.OpenURL ("itms-apps://itunes.apple.com/jp/app/id000000000?mt=8&action=write-review");
        }
        else {
            Application.OpenURL ("http://goo.gl/PLACEHOLDER");
        }

		OnClickReviewNo ();
	}
}
