/*
 * Drives the play screen's score display and pause menus. Update copies Game.score into its label,
 * and outside user worlds also Game.coin, writing only when a value has changed. PauseUIActive
 * picks one of three pause panels by Game.world. The click handlers close that panel and then
 * unpause, restart, or leave for another scene. Awake publishes the instance for other code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/**************************************/
public class PlaySceneUI : MonoBehaviour
{
    [SerializeField] private GameObject panelPause;
    [SerializeField] private GameObject panelPauseUsers;
    [SerializeField] private GameObject panelPauseEdit;
    [SerializeField] private UILabel labelScore;
    [SerializeField] private UILabel labelCoin;
    [SerializeField] private GameObject labelFinish;
    [SerializeField] private GameObject spriteCoin;

    /// <summary>
    /// Static, so the tap count survives scene reloads until it reaches 10.
    /// </summary>
    private static int hideCount = 0;
    /// <summary>
    /// Starting at -1 makes the first Update write both labels, even when the values are 0.
    /// </summary>
    private int lastScore = -1;
    private int lastCoin = -1;

    public static PlaySceneUI This { get; private set; }

    /**************************************/
    void Awake()
    {
        This = this;
    }

    /**************************************/
    void Start()
    {
        PauseUIActive(false);

        // User worlds hide the coin display, and Update then skips the coin label as well.
        if(Game.IsUsersWorld() == true)
        {
            labelCoin.gameObject.SetActive(false);
            spriteCoin.SetActive(false);
        }
    }

    /**************************************/
    void Update()
    {
        if (Game.IsUsersWorld() == false)
        {
            if (lastScore != Game.score)
            {
                lastScore = Game.score;
                labelScore.text = "SCORE " + Game.score;
            }

            if (lastCoin != Game.coin)
            {
                lastCoin = Game.coin;
                labelCoin.text = "" + Game.coin;
            }
        }
        else
        {
            if (lastScore != Game.score)
            {
                lastScore = Game.score;
                labelScore.text = "SCORE " + Game.score;
            }
        }
    }

    /**************************************/
    public void PauseUIActive(bool flag)
    {
        // Opening and closing both go through this choice, so the panel that is hidden is always
        // the one that was shown.
        if(Game.world == Game.worldUsers) {
            panelPauseUsers.SetActive(flag);
        }
        else if(Game.world == Game.worldEdit) {
            panelPauseEdit.SetActive(flag);
        }
        else {
            panelPause.SetActive(flag);
        }
    }

    /**************************************/
    void OnClickContinue()
    {
        PauseUIActive(false);

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickRestart()
    {
        // A restart records the runner's x for the next start, takes a life only while more than
        // one remains, zeroes the score and keeps coins.
        Game.UpdateRestartX(Runner.Position().x);

        if(Game.rest > 1)
        Game.rest --;
        Game.score = 0;

        SoundManager.I.MusicStop();

        PauseUIActive(false);
		SceneManager.LoadScene ("GameStartScene");

        // LoadScene finishes in a later frame, so the unpause after it still runs.
        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickExit()
    {
        SoundManager.I.MusicStop();

        PauseUIActive(false);
        SceneManager.LoadScene ("AdSceneFull");

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickDebugHide()
    {
        // Ten taps hide only the normal pause panel; the game stays paused.
        if (++hideCount >= 10)
        {
            hideCount = 0;
            panelPause.SetActive(false);
        }
    }

    /**************************************/
    void OnClickUsersContinue()
    {
        PauseUIActive(false);

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickUsersExit()
    {
        // Unlike the other exits, this one neither stops the music nor closes the panel before
        // loading.
        GameBehaviour.SetPause(false);

        SceneManager.LoadScene ("StagePreviewScene");
    }

    /**************************************/
    void OnClickEditContinue()
    {
        PauseUIActive(false);

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickEditRestart()
    {
        // An edit restart zeroes both score and coin and reloads PlayScene directly, without going
        // through the start scene.
        Game.score = 0;
        Game.coin = 0;

        SoundManager.I.MusicStop();

        PauseUIActive(false);
        SceneManager.LoadScene ("PlayScene");

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickEditExit()
    {
        SoundManager.I.MusicStop();

        PauseUIActive(false);
        // Returns to the share-stage scene, opened on its Make panel.
        ShareStageScene.LoadScenePanel(ShareStageScene.Panel.Make);

        GameBehaviour.SetPause(false);
    }

    /**************************************/
    void OnClickEditHide()
    {
        OnClickEditContinue();
    }

    /**************************************/
    public void ShowFinish(bool flag)
    {
        labelFinish.SetActive(flag);
    }
}
