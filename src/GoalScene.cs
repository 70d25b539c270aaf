/*
 * Runs the stage-clear screen. Start works out the clear time and the time, level and coin
 * bonuses, adds them to Game.score and Game.coin at once and saves, so the totals are final before
 * anything is shown. Update then replays the bonuses as a timed sequence: the step counter raises
 * the local score and coin targets at fixed seconds after scene load, while the view floats ease
 * toward those targets every frame. After eight seconds the share and next buttons appear. Sharing
 * grants a one-time coin reward, and next records the world's goal count before leaving for the
 * review or game-over scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

/**************************************/
public class GoalScene : MonoBehaviour
{
    /// <summary>
    /// Coins granted by ShareBonus at most once per visit; the same value is printed on the share
    /// button.
    /// </summary>
    private const int shareCoin = 1000;

    public UIPanel panel;
    public UIButton buttonShare;
    public UILabel labelShare;
    public UITexture texScreenShot;
    public UIButton buttonNext;
    public GameObject bgSky;

    private UILabel labelHiScore, labelCoin;
    private UILabel labelGoal, labelTime;
    private UILabel labelTimeBonus;
    private UILabel labelLevelBonus;
    private UILabel labelCoinBonus;

    /// <summary>
    /// Built once in Start and reused in the share text, so the label and the shared message always
    /// agree.
    /// </summary>
    private string timeString;
    private int timeBonus;
    /// <summary>
    /// Eased display value for the time bonus; it starts at 0 and is only moved while step is 3.
    /// </summary>
    private float timeBonusView;
    private int levelBonus;
    private int coinBonus;

	/// <summary>
	/// Targets the score and coin counters ease toward. They start at the pre-bonus totals and gain
	/// each bonus at its step, while the view floats hold the fractional values on screen.
	/// </summary>
	int score;
	float hiScoreView;
	int coin;
	float coinView;

    /// <summary>
    /// Position in Update's timed sequence, 0 to 6; at 6 no case matches and only the easing and
    /// effects keep running.
    /// </summary>
    private int step;
    /// <summary>
    /// Keeps the share reward to one grant per scene visit, however many times share is pressed.
    /// </summary>
    private bool shared;

    /**************************************/
    void Start()
    {
        SoundManager.Create();

        // The buttons stay hidden until step 5, so the bonus animation can't be skipped.
        buttonShare.gameObject.SetActive(false);
        labelShare.text = "SHARE\n+" + shareCoin + "C";
        buttonNext.gameObject.SetActive(false);

        labelHiScore = GameObject.Find("Label HiScore").GetComponent<UILabel>();
        labelHiScore.text = "SCORE " + Game.score;
        hiScoreView = Game.score;

        labelCoin = GameObject.Find("Label Coin").GetComponent<UILabel>();
        labelCoin.text = Game.coin.ToString();
        coinView = Game.coin;

        labelGoal = GameObject.Find("Label Goal").GetComponent<UILabel>();
        labelTime = GameObject.Find("Label Time").GetComponent<UILabel>();
        labelTimeBonus = GameObject.Find("Label TimeBonus").GetComponent<UILabel>();
        labelLevelBonus = GameObject.Find("Label LvBonus").GetComponent<UILabel>();
        labelCoinBonus = GameObject.Find("Label CoinBonus").GetComponent<UILabel>();

        // タイム計算
        var span = new System.TimeSpan(Game.playFrame * 1000L*1000*10 / 60);
        // Milliseconds are printed as three digits, so 1.05 s shows as 0'1.050.
        timeString = span.Minutes + "'" + span.Seconds + "." + span.Milliseconds.ToString("000");
        // playFrame counts frames at 60 per second and a TimeSpan tick is 100 ns, so the span is
        // playFrame × 10,000,000 / 60 ticks; 3723 frames give 62.05 s, shown as 1'2.050.
        labelTime.text = "CLEAR TIME " + timeString;
        labelTime.gameObject.SetActive(false);
        // Faster clears score higher: the bonus is the map width minus the frames used, passed
        // through ClampMin with a bound of 0. A width of 5000 and 3723 frames give 1277.
        timeBonus = ExMath.ClampMin((int)Map.mapWidthTotal - Game.playFrame, 0);
        // The world256 stage adds a flat 10000 on top of the frame bonus.
        if (Game.world == Game.world256) { timeBonus += 10000; }
        // When the counted frames fall below two-thirds of playSec × 60, the bonus is replaced by
        // 1. With playSec 100 the limit is 4000 frames, so 3723 frames would get 1.
        if (Game.playFrame * 1.5f < Game.playSec * 60) {
            timeBonus = 1;
        }
        labelTimeBonus.gameObject.SetActive(false);

        // ランナーレベルボーナス
        int lvBonus = ExMath.ClampMax(EPlayerPrefs.GetInt(Runner.saveKeys[(int)Game.runnerType]), 50);
        // The runner's saved level, capped at 50 by ClampMax, is used as a percentage of score
        // plus time bonus. Score 8000, time bonus 1277 and level 10 give 9277 × 0.10 = 927.
        levelBonus = (int)((Game.score + timeBonus) * (lvBonus / 100f));
        labelLevelBonus.text = "LEVEL BONUS " + lvBonus + "%";
        labelLevelBonus.gameObject.SetActive(false);

        // 取得コインボーナス
        int cbonus = 50 + lvBonus;
        // The coin rate is 50% plus the level percentage. Level 10 gives 60%, so 300 coins earn
        // 180 more.
        coinBonus = (int)(Game.coin * (cbonus / 100f));
        labelCoinBonus.text = "COIN BONUS " + cbonus + "%";
        labelCoinBonus.gameObject.SetActive(false);

        // スコア計算開始
        score = Game.score;
        coin = Game.coin;
        // The game totals take the bonuses now rather than when the animation ends, so leaving
        // early still keeps them; the local copies above hold the values the display starts from.
        Game.score += timeBonus;
        Game.score += levelBonus;
        Game.coin += coinBonus;

        // Analytics 「STAGE GOAL!」回数
        Analytics.CustomEvent("Goal2", new Dictionary<string, object>() { { "world-stage", Map.worlds[Game.world] + "-" + (Game.area + 1) } });

        // セーブ
        Game.area = -1;
        // Area is reset to -1 before the save; the analytics event above reads the area first,
        // which is why it comes before this reset.
        SaveData.GameOverSave();

        step = 0;
    }

    /**************************************/
    void Update()
    {
        // Each case waits for a time since scene load and then advances one step. A long frame can
        // only delay the sequence, never skip a case.
        switch (step)
        {
            case 0:
                if(Time.timeSinceLevelLoad > 1.0f)
                {
                    labelTime.gameObject.SetActive(true);
                    step ++;
                }
                break;

            case 1:
                if (Time.timeSinceLevelLoad > 2.0f)
                {
                    if(Game.world == Game.world256)
                    {
                        // Only the world256 stage gets the special track and the changed heading.
                        SoundManager.I.MusicPlay(7, false, 0.7f);
                        labelGoal.text = "Congratulations!";
                    }
                    labelTimeBonus.gameObject.SetActive(true);
                    step ++;
                }
                break;
            
            case 2:
                if (Time.timeSinceLevelLoad > 3.0f)
                {
                    // At 3 s the time bonus joins the score target, and step 3 starts counting its
                    // label up.
                    score += timeBonus;
                    step ++;
                }
                break;

            // Each frame closes an eighth of the gap to timeBonus + 0.5; the half offset lets the
            // truncated value reach timeBonus. At 5 s the exact value is written over it.
            case 3:
                // スコア 加算
                timeBonusView += (timeBonus + 0.5f - timeBonusView) * 0.125f;
                labelTimeBonus.text = "TIME BONUS " + (int)timeBonusView;
                if(Time.timeSinceLevelLoad > 5.0f)
                {
                    step ++;
                    labelTimeBonus.text = "TIME BONUS " + timeBonus;
                    // At 5 s the level bonus joins the score target and its label appears.
                    score += levelBonus;
                    labelLevelBonus.gameObject.SetActive(true);
                }
                break;

            case 4:
                if (Time.timeSinceLevelLoad > 6.0f)
                {
                    step ++;

                    // At 6 s the coin bonus joins the coin target. The banner is created only
                    // outside world256.
                    coin += coinBonus;
                    labelCoinBonus.gameObject.SetActive(true);
                    if(Game.world != Game.world256) {
                        AdMobBanner.CreateBL();
                    }
                }
                break;

            case 5:
                if (Time.timeSinceLevelLoad > 8.0f)
                {
                    step ++;

                    // At 8 s the share image is loaded, then both buttons become usable.
                    texScreenShot.mainTexture = SocialManager.Texture();

                    buttonShare.gameObject.SetActive(true);
                    buttonNext.gameObject.SetActive(true);
                }
                break;
        }

        // スコア 加算
        int lastCoin = (int)coinView;
        // Coins close a sixteenth of the gap per frame, aiming 0.49 past the target so truncation
        // lands on it. From 300 toward 480 the first frame moves about 11.28, to 311. The sound
        // plays only when the shown integer changes.
        coinView += (coin + 0.49f - coinView) * 0.0625f;
        if (lastCoin != (int)coinView)
        {
            labelCoin.text = ((int)coinView).ToString();
            SoundManager.I.SoundPlay((uint)SfxID.CoinA, 0.3f);
        }

        var lastScore = (int)hiScoreView;
        // The score eases twice as fast as the coins, an eighth of the gap per frame, with the
        // same 0.49 offset.
        hiScoreView += (score + 0.49f - hiScoreView) * 0.125f;
        if (lastScore != (int)hiScoreView)
        {
            labelHiScore.text = "SCORE " + ((int)hiScoreView);
            SoundManager.I.SoundPlay((uint)SfxID.ScoreA, 0.8f);
        }

        // Once the target beats the saved hiscore, the label alternates between HI-SCORE and SCORE
        // every 16 frames as bit 16 of frameCount flips. This text replaces the plain text written
        // just above.
        if (Game.hiscore < score)
        {
            if((Time.frameCount & 16) == 0) {
                labelHiScore.text = "HI-SCORE " + ((int)(hiScoreView + 0.5f));
            }
            else {
                labelHiScore.text = "   SCORE " + ((int)(hiScoreView + 0.5f));
            }
        }

        if(Game.world == Game.world256)
        {
            // 紙吹雪
            if(Time.frameCount % 3 == 0)
            {
                // Confetti spawns on every third frame while this screen is open.
                EffectConfetti.Create();
            }

            // The sky tint rises from black by time / 4 and reaches full white at 4 s.
            var alpha = Time.timeSinceLevelLoad / 4;
            bgSky.GetComponent<Renderer>().GetComponent<SpriteRenderer>().color = new Color(alpha, alpha, alpha, 1);
        }
    }

    /**************************************/
    string CommentString()
    {
        // The share text is built from localized lines plus the world name, the total score
        // including bonuses, and the clear time.
        return
            Localization.instance.Get("Yeah") + "\n" +
            Localization.instance.Get("Title") + "\n" +
            Localization.instance.Get("Runner" + (int)Game.runnerType) + "\n" +
            "STAGE " + Map.worlds[Game.world] + " GOAL! \n" +
            Game.score + " " + timeString + "\n" +
            Localization.instance.Get("Hash") + "\n";
    }

    /**************************************/
    void OnClickShare()
    {
        // ShareBonus runs right after the share call, without waiting for any result from it.
        SocialManager.Share(CommentString());

        ShareBonus();
    }

    /**************************************/
    void ShareBonus()
    {
        // The shared flag is set before coins are added, so a repeated click finds it true and
        // grants nothing.
        if (shared == false)
        {
            shared = true;
            SaveData.AddCoinSave(shareCoin);
            // Shows the saved coins, which already include shareCoin.
            labelCoin.text = SaveData.GetCoin().ToString();
        }
    }

    /**************************************/
    void OnClickNext()
    {
        // ゴール数カウント
        var key = "goal" + Game.world;
        // A per-world clear counter. SelectShop reads goal0 to goal6 to brighten the next world
        // and to unlock weapon boosts.
        var goalCount = EPlayerPrefs.GetInt(key) + 1;
        EPlayerPrefs.SetInt(key, goalCount);
        PlayerPrefs.Save();

        // The review prompt appears at most once and never after a continued run. The flag is
        // stored before loading, and passing false makes ReviewScene return to the shop's stage
        // panel.
        var review = EPlayerPrefs.GetInt("review");
        if (review == 0 && !Game.continued)
        {
            EPlayerPrefs.SetInt("review", 1);
            PlayerPrefs.Save();
            ReviewScene.LoadReviewScene(false);
            AdMobBanner.Dispose();
        }
        else
        {
            SceneManager.LoadScene ("GameOverScene");
            AdMobBanner.Dispose();
        }
    }
}
