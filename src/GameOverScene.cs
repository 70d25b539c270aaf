/*
 * Shows the game-over or clear screen. Start plays the music, labels the score "HI-SCORE" when it
 * beats the stored high score, shows a clear title when Game.area is -1 and then calls
 * SaveData.GameOverSave. Update makes the high-score label blink and, once the music reaches 7.5
 * seconds, loads the continue scene or the ad scene depending on how far the player got.
 * CommentString builds the share text, and Game.area below 0 marks a cleared stage there too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverScene : MonoBehaviour
{
    /// <summary>
    /// コンティニューボタンが有効化されるステージ数
    /// </summary>
    private const int continueActivateStage = 1;

    public UILabel hiScore;
    public UILabel labelGameOver;
    public UILabel labelShare;
    public UITexture texScreenShot;

    private bool shared;

    void Start()
    {
        SoundManager.Create();
        SoundManager.I.MusicPlay(3, false, 0.7f);

        // Game.hiscore is compared here, before SaveData.GameOverSave runs at the end of Start.
        if (Game.hiscore < Game.score) {
            hiScore.text = "HI-SCORE " + Game.score;
        } else {
            hiScore.text = "SCORE " + Game.score;
        }
        labelShare.text = "SHARE";
        texScreenShot.mainTexture = SocialManager.Texture();

        if (Game.area == -1) {
            labelGameOver.text = "STAGE " + Map.worlds[Game.world] + " CLEAR!";
        }

        SaveData.GameOverSave();
    }

    void Update()
    {
        if (Game.hiscore < Game.score) {
            // Bit 16 of the frame count changes every 16 frames, so the label alternates between
            // "HI-SCORE" and a padded "SCORE" of the same width.
            if ((Time.frameCount & 16) == 0) {
                hiScore.text = "HI-SCORE " + Game.score;
            } else {
                hiScore.text = "   SCORE " + Game.score;
            }
        }

        if (SoundManager.I.MusicTime() >= 7.5f) {
            // With continueActivateStage at 1, areas 1 and higher go to ContinueScene, while area
            // 0 and a clear (-1) go to the ad scene.
            if (Game.area >= continueActivateStage) {
                SceneManager.LoadScene("ContinueScene");
            } else {
                SceneManager.LoadScene("AdSceneFull");
            }
        }
    }

    private string CommentString()
    {
        // Areas are shown counting from 1, so area 2 appears as "-3".
        string stage = Map.worlds[Game.world] + "-" + (Game.area + 1);
        if (Game.area < 0) {
            stage = "STAGE " + Map.worlds[Game.world] + " GOAL!";
        }
        return Localization.instance.Get("Title") + "\n" +
            Localization.instance.Get("Runner" + (int)Game.runnerType) + "\n" +
            stage + " \n" +
            Localization.instance.Get("TryIt") + "\n" +
            Localization.instance.Get("Hash") + "\n";
    }
    private void OnClickShare()
    {
        Debug.Log("OnClickShare()");
        SocialManager.Share(CommentString());
    }
}
