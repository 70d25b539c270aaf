/*
 * Runs the pre-play shop as a chain of panels: runner select, world select and boost shop, with
 * confirm and error overlays on top. The static panel, set by LoadScenePanel before the scene
 * loads, chooses the first panel in Start and also where the back and decide buttons lead. Runner
 * unlocks and coins persist through EPlayerPrefs and SaveData. Bought boosts live only in
 * boostItems until OnClickBoostStart hands them to Game. When coins run short, the confirm panel
 * offers coins for watching a video ad, and PurchaseSuccess and PurchaseError handle coin
 * purchases reported from outside.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

/**************************************/
public class SelectShop : MonoBehaviour
{
    /// <summary>
    /// Runner and RunnerOnUserStage share the runner panel, but the latter returns to the stage
    /// preview. BoostOnContinue carries over the current equips and starts a continue instead of a
    /// new play.
    /// </summary>
    public enum Panel { Runner = 0, RunnerOnUserStage, Stage, Boost, BoostOnContinue };

    public GameObject panelConfirm;
    public GameObject panelRunner;
    public GameObject panelWorldSelect;
    public GameObject panelBoostShop;
    public GameObject panelTransaction;
    public GameObject panelError;

    public UILabel labelCoin;
    public UILabel labelConfirm;
    public UILabel labelConfirmYes;
    public UILabel labelConfirmNo;
    public UILabel[] labelRunners;
    public UISprite[] spriteRunners;
    public UILabel[] labelStages;
    public GameObject[] buttonBoosts;
    public GameObject[] hatenaBoosts;
    public UILabel[] labelBoosts;
    public UISprite[] spriteBoosts;

    /// <summary>
    /// Coins paid for a finished video ad; the same value is formatted into the confirm text.
    /// </summary>
    private const int adMovieBonusCoin = 2000;
    /// <summary>
    /// priceBoost is indexed by boost button 0 to 5. priceRunner is indexed by runner, and entry 0
    /// is 0 because the first runner is always available.
    /// </summary>
    private static int[] priceBoost = new int[]{2151, 2203, 2413, 2612, 5289, 6280};
    private static int[] priceRunner = new int[]{0, 4004, 9995, 35902, 6502, 68000, 4004};

    /// <summary>
    /// Static, so the value set by LoadScenePanel survives the scene load and stays until the next
    /// call.
    /// </summary>
    private static Panel panel = Panel.Runner;
    /// <summary>
    /// Per-visit purchase flags, one per Game.Boost entry. They start false on each scene load
    /// unless a continue adopts Game.equips.
    /// </summary>
    private bool[] boostItems = new bool[(int)Game.Boost.Total];
    /// <summary>
    /// Set once the boost shop has been shown; after an error, OK then returns there instead of to
    /// runner select.
    /// </summary>
    private bool stepBoostShop;
    private int transactionCoin;

    public static SelectShop instance { get; private set; }

    /**************************************/
    void Awake ()
	{
        instance = this;

        // The banner is created here and disposed on the paths that load another scene.
        AdMobBanner.CreateBL();
	}

    /**************************************/
    void Start ()
	{
		SoundManager.Create ();
        UnityAdsManager.Init();

        labelConfirm.text = string.Format(Localization.instance.Get("ConfirmAds"), adMovieBonusCoin);
        labelConfirmYes.text = Localization.instance.Get("ConfirmAdsYes");
        labelConfirmNo.text = Localization.instance.Get("ConfirmAdsNo");

        ShowPanel();
        labelCoin.text = "C " + SaveData.GetCoin ();
    }

	/**************************************/
	void Update ()
	{
	}

    /**************************************/
    void ShowPanel()
    {
        switch (panel)
        {
            case SelectShop.Panel.Runner:
            case SelectShop.Panel.RunnerOnUserStage:
                ViewRunnerSelect();
                break;

            case SelectShop.Panel.Stage:
                ViewWorldSelect ();
                break;

            case SelectShop.Panel.Boost:
            case SelectShop.Panel.BoostOnContinue:
                ViewBoostShop ();
                break;
        }

        labelCoin.text = "C " + SaveData.GetCoin ();
    }

    /**************************************/
    void ViewRunnerSelect()
    {
        PanelAllOff ();
        panelRunner.SetActive (true);

        // コイン表示
        labelCoin.text = "C " + SaveData.GetCoin ();

        // ABE君は常に有効
        int ix = 0;
        // A saved level of 0 means locked. Runner 0 is always drawn as unlocked, with its level.
        int lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        SetAlphaUIRunners (ix, true);
        labelRunners[ix].text = Localization.instance.Get ("Runner0") + "\n" + Localization.instance.Get ("Runner0d") + "\nLV " + lv;

        // ガイ.L君
        ix = 1;
        lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        // Locked runners show their price, unlocked ones their level; runner 1 at level 0 reads
        // 4004 C.
        SetAlphaUIRunners(ix, lv > 0);

        labelRunners[ix].text = Localization.instance.Get ("Runner1") + "\n"
            + Localization.instance.Get ("Runner1d") + "\n"
            + (lv == 0 ? priceRunner[ix] + " C" : "LV " + lv);

        // めーTee君
        ix = 2;
        lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        SetAlphaUIRunners(ix, lv > 0);

        labelRunners[ix].text = Localization.instance.Get ("Runner2") + "\n"
            + Localization.instance.Get ("Runner2d") + "\n"
            + (lv == 0 ? priceRunner[ix] + " C" : "LV " + lv);

        // ダフトP君
        ix = 3;
        lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        SetAlphaUIRunners(ix, lv > 0);

        labelRunners[ix].text = Localization.instance.Get ("Runner3") + "\n"
            + Localization.instance.Get ("Runner3d") + "\n"
            + (lv == 0 ? priceRunner[ix] + " C" : "LV " + lv);

        // てぃーじぇい君
        ix = 4;
        lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        SetAlphaUIRunners(ix, lv > 0);

        labelRunners[ix].text = Localization.instance.Get ("Runner4") + "\n"
            + Localization.instance.Get ("Runner4d") + "\n"
            + (lv == 0 ? priceRunner[ix] + " C" : "LV " + lv);

        // グリンウズ君
        ix = 5;
        lv = EPlayerPrefs.GetInt(Runner.saveKeys[ix]);
        SetAlphaUIRunners(ix, lv > 0);

        labelRunners[ix].text = Localization.instance.Get ("Runner5") + "\n"
            + Localization.instance.Get ("Runner5d") + "\n"
            + (lv == 0 ? priceRunner[ix] + " C" : "LV " + lv);
    }

    /**************************************/
    void OnClickRunnerBack()
    {
        // Back leads to the scene this shop was entered from, going by the panel mode.
        if(panel == Panel.RunnerOnUserStage)
        {
            SceneManager.LoadScene ("StagePreviewScene");
            AdMobBanner.Dispose ();
        }
        else
        {
            SceneManager.LoadScene ("TitleScene");
            AdMobBanner.Dispose ();
        }
    }

    /**************************************/
    void OnClickRunnerABE()
    {
        DecideRunner(0);
    }

    /**************************************/
    void OnClickRunnerGuyL()
    {
        DecideRunner(1);
    }

    /**************************************/
    void OnClickRunnerMrTee()
    {
        DecideRunner(2);
    }

    /**************************************/
    void OnClickRunnerDaftP()
    {
        DecideRunner(3);
    }

    /**************************************/
    void OnClickRunnerTJ()
    {
        DecideRunner(4);
    }

    /**************************************/
    void OnClickRunnerGW()
    {
        DecideRunner(5);
    }

    /**************************************/
    void OnClickRunnerHST()
    {
        DecideRunner(6);
    }

    /**************************************/
    void DecideRunner(int runner)
    {
        // Locked runners are bought, unlocked ones are picked. A saved coin total equal to the
        // price is enough to buy.
        var price = priceRunner[runner];
        var lv = EPlayerPrefs.GetInt(Runner.saveKeys[runner]);

        if (lv == 0)
        {
            // 所持チェック
            var coin = SaveData.GetCoin();
            if(coin >= price)
            {
                // アンロック
                EPlayerPrefs.SetInt(Runner.saveKeys[runner], 1);
                // Coins are deducted after the level is set to 1. UnlockRunner writes the same
                // level again and calls PlayerPrefs.Save.
                SaveData.AddCoinSave(-price);
                UnlockRunner((Runner.Type)runner);

                // The panel is redrawn to show the new level. Buying does not select the runner; a
                // second tap does.
                ViewRunnerSelect();
                SoundManager.I.SoundPlay((uint)SfxID.CoinA, 0.8f);

                // Analytics カスタムイベント
                Analytics.CustomEvent("Buy Runner2", new Dictionary<string, object>() { { "runner", Runner.saveKeys[runner] } });
            }
            else
            {
                SoundManager.I.SoundPlay((uint)SfxID.Error, 0.8f);
                // Short on coins, the player gets the error sound and the offer of ad coins.
                ViewConfirm();
            }
        }
        else
        {
            // Picking an unlocked runner moves on to world select, or back to the preview for user
            // stages.
            Game.runnerType = (Runner.Type)runner;
            SoundManager.I.SoundPlay((uint)SfxID.Decide, 0.8f);

            if(panel == Panel.RunnerOnUserStage)
            {
                SceneManager.LoadScene ("StagePreviewScene");
                AdMobBanner.Dispose ();
            }
            else
            {
                ViewWorldSelect ();
            }
        }
    }

    /**************************************/
    void UnlockRunner(Runner.Type runner)
    {
        EPlayerPrefs.SetInt(Runner.saveKeys[(int)runner], 1);
        PlayerPrefs.Save ();

        GoogleManager.UnlockRunner (runner);
    }

    /**************************************/
    void ViewWorldSelect()
    {
        PanelAllOff ();
        panelWorldSelect.SetActive (true);

        // コイン表示
        labelCoin.text = "C " + SaveData.GetCoin ();

        // World n is drawn bright once world n-1 has a goal count; world 1 also brightens with exp
        // of at least 1, and world256 after world 6. Only the label color changes here.
        SetAlphaUIStages (1, EPlayerPrefs.GetInt ("goal0") > 0 || EPlayerPrefs.GetInt("exp") >= 1);
        SetAlphaUIStages (2, EPlayerPrefs.GetInt ("goal1") > 0);
        SetAlphaUIStages (3, EPlayerPrefs.GetInt ("goal2") > 0);
        SetAlphaUIStages (4, EPlayerPrefs.GetInt ("goal3") > 0);
        SetAlphaUIStages (5, EPlayerPrefs.GetInt ("goal4") > 0);
        SetAlphaUIStages (6, EPlayerPrefs.GetInt ("goal5") > 0);
        SetAlphaUIStages (Game.world256, EPlayerPrefs.GetInt ("goal6") > 0);
    }

    /**************************************/
    void OnClickStageBack()
    {
        ViewRunnerSelect();
    }

    /**************************************/
    void OnClickStageR()
    {
        DecideStage(0);
    }

    /**************************************/
    void OnClickStage1()
    {
        DecideStage(1);
    }

    /**************************************/
    void OnClickStage2()
    {
        DecideStage(2);
    }

    /**************************************/
    void OnClickStage3()
    {
        DecideStage(3);
    }

    /**************************************/
    void OnClickStage4()
    {
        DecideStage(4);
    }

    /**************************************/
    void OnClickStage5()
    {
        DecideStage(5);
    }

    /**************************************/
    void OnClickStage6()
    {
        DecideStage(6);
    }

    /**************************************/
    void OnClickStage256()
    {
        DecideStage(Game.world256);
    }

    /**************************************/
    void DecideStage(int world)
    {
        // The chosen world is stored first, because the boost shop's weapon check reads
        // Game.world.
        Game.world = world;

        SoundManager.I.SoundPlay((uint)SfxID.Decide, 0.8f);
        ViewBoostShop();
    }

    /**************************************/
    void ViewBoostShop()
    {
        stepBoostShop = true;

        PanelAllOff ();
        panelBoostShop.SetActive (true);

        labelCoin.text = "C " + SaveData.GetCoin ();

        // コンティニュー時はアイテム持ち込み
        if(panel == Panel.BoostOnContinue)
        {
            // On a continue, Game.equips is adopted and then nulled, so reopening the shop does
            // not take it again. The assignment shares the array rather than copying it.
            if(Game.equips != null) // 未ロード、未リセット
            {
                boostItems = Game.equips;
                Game.equips = null;
            }
        }

        // ボタン
        for(int btn=0; btn<(int)Game.Boost.Total; btn++)
        {
            SetAlphaUIBoosts(btn, boostItems[btn]);
            labelBoosts[btn].text = Localization.instance.Get ("Boost" + btn) + "\n" +
                (boostItems[btn] ? Localization.instance.Get ("Equip") : priceBoost[btn] + " C");
        }

        // 未所持ボタン
        int exp = EPlayerPrefs.GetInt ("exp");
        // Each unlock tier needs 2 more exp.
        int expPerCount = 2;
		Debug.Log ("exp = " + exp);

        for(int btn=0; btn<3; btn++)
        {
            // Button btn appears once exp reaches (btn + 1) × 2, so 2, 4 and 6 for the first
            // three; until then its placeholder shows.
            SetActiveUIBoosts(btn, exp >= (btn + 1) * expPerCount);
        }

        // Weapon buttons also need the current world cleared, with the same formula; button 3
        // needs exp 8.
        bool clearWorld = EPlayerPrefs.GetInt ("goal" + Game.world) > 0;
        for(int btn=(int)BoostId.Knife; btn<=(int)BoostId.Bomb; btn++)
        {
            SetActiveUIBoosts(btn, clearWorld == true && exp >= (btn + 1) * expPerCount);
        }
    }

    /**************************************/
    void OnClickBoostBack()
    {
        // Back only swaps panels; the world panel keeps its earlier drawing and Game.world is left
        // as chosen.
        PanelAllOff ();
        panelWorldSelect.SetActive (true);
    }

    /**************************************/
    void OnClickBoostStart()
    {
		// A new play passes runner, world and boosts to PlayStartInit, while a continue passes the
		// boosts to ContinueInit.
		if (panel != Panel.BoostOnContinue)
		{
            Game.PlayStartInit(Game.runnerType, Game.world, boostItems);

            // Analytics カスタムイベント
            Analytics.CustomEvent("PlayStart2", new Dictionary<string, object>() { { "world-runner", Map.worlds[Game.world] + "-" + Runner.saveKeys[(int)Game.runnerType] } });
		}
		else
		{
            Game.ContinueInit(true, boostItems);

            // Analytics カスタムイベント
            Analytics.CustomEvent("Continue2", new Dictionary<string, object>() { { "world-stage", Map.worlds[Game.world] + "-" + (Game.area + 1) } });
		}

        SceneManager.LoadScene ("GameStartScene");
        AdMobBanner.Dispose ();
    }

    /**************************************/
    void OnClickBoostSink()
    {
        BuyBoost(0);
    }

    /**************************************/
    void OnClickBoostWall()
    {
        BuyBoost(1);
    }

    /**************************************/
    void OnClickBoostCandy()
    {
        BuyBoost(2);
    }

    /**************************************/
    void OnClickBoostKnife()
    {
        BuyBoost(3);
    }

    /**************************************/
    void OnClickBoostLaser()
    {
        BuyBoost(4);
    }

    /**************************************/
    void OnClickBoostBomb()
    {
        BuyBoost(5);
    }

    /**************************************/
    void BuyBoost(int item)
    {
        // Weapons are exclusive: once any weapon is owned, every weapon click gives the error
        // sound, including the same weapon.
        if (item >= (int)BoostId.Knife && isWeaponEquip())
        {
             SoundManager.I.SoundPlay((uint)SfxID.Error, 0.8f);
            return;
        }

        // An owned item does nothing when clicked, and nothing here gives a purchase back.
        if(boostItems[item] == false)
        {
            // 所持チェック
            var coin = SaveData.GetCoin();
            if(coin >= priceBoost[item])
            {
                // アンロック
                boostItems[item] = true;
                SaveData.AddCoinSave(-priceBoost[item]);

                ViewBoostShop();
                SoundManager.I.SoundPlay((uint)SfxID.CoinA, 0.8f);

                // Analytics カスタムイベント
                Analytics.CustomEvent("Buy Boost2", new Dictionary<string, object>() { { "item", item.ToString() } });
            }
            else
            {
                SoundManager.I.SoundPlay((uint)SfxID.Error, 0.8f);
                ViewConfirm();
            }
        }
    }

    /**************************************/
    bool isWeaponEquip()
    {
        for (int i = (int)BoostId.Knife; i <= (int)BoostId.Bomb; ++i) {
            if (boostItems[i]) { return true; }
        }
        return false;
    }

    /**************************************/
    public void PurchaseSuccess(int addCoins)
    {
        // Called from outside with the purchased amount. It saves the coins, refreshes the label
        // and closes the confirm panel.
        SaveData.AddCoinSave(addCoins);

        labelCoin.text = "C " + SaveData.GetCoin ();
        SoundManager.I.SoundPlay((uint)SfxID.CoinA, 0.8f);

        OnClickConfirmNo();
    }

    /**************************************/
    public void PurchaseError()
    {
        OnErrorAlert();
    }

    /**************************************/
    void ViewConfirm()
    {
        panelConfirm.SetActive(true);
    }

    /**************************************/
    void OnClickConfirmYes()
    {
        // Coins are paid only when the ad reports it finished; an unfinished ad leaves the panel
        // open, and an ad that isn't ready gives the error sound.
        if(UnityAdsManager.IsReady())
        {
            UnityAdsManager.Show((finished)=>{
                if(finished) {
                    SaveData.AddCoinSave(adMovieBonusCoin);
                    labelCoin.text = "C " + SaveData.GetCoin();
                    SoundManager.I.SoundPlay((uint)SfxID.CoinA, 0.8f);
                    OnClickConfirmNo();
                }
            });
        }
        else
        {
    	    SoundManager.I.SoundPlay((uint)SfxID.Error, 1f);
        }
    }

    /**************************************/
    void OnClickConfirmNo()
    {
        panelConfirm.SetActive(false);
        SoundManager.I.SoundPlay((uint)SfxID.Start, 0.8f);
    }

    /**************************************/
    void OnErrorAlert()
    {
        // transactionCoin is cleared only here.
        transactionCoin = 0;

        SoundManager.I.SoundPlay((uint)SfxID.Advents, 0.8f);

        // The error panel replaces every other panel; OK redraws the runner panel or the boost
        // shop.
        PanelAllOff ();
        panelError.SetActive(true);
    }

    /**************************************/
    void OnClickErrorOK()
    {
        if(stepBoostShop == false)
        {
            ViewRunnerSelect();
        }
        else
        {
            ViewBoostShop();
        }
    }

    /**************************************/
    public static void LoadScenePanel(Panel p)
    {
        // Stores the panel in the static before loading, so Start in the new scene can read it.
        panel = p;
        SceneManager.LoadScene ("SelectShop");
    }

    /**************************************/
    void PanelAllOff()
    {
        panelConfirm.SetActive (false);
        panelRunner.SetActive (false);
        panelWorldSelect.SetActive (false);
        panelBoostShop.SetActive (false);
        panelTransaction.SetActive (false);
        panelError.SetActive (false);
    }

    // ===============================
    void SetAlphaUIStages(int ix, bool flag)
    {
        // Stages not yet reached are drawn at 60% opacity.
        Color col = flag ? Color.white : new Color(1, 1, 1, 0.6f);
        labelStages[ix].color = col;
    }

    /**************************************/
    void SetAlphaUIRunners(int ix, bool flag)
    {
        // The runner label is always white; only the sprite is grayed to 0.7 while locked.
        labelRunners[ix].color = Color.white;

        Color colr = flag ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1);
        spriteRunners[ix].color = colr;
    }

    /**************************************/
    void SetActiveUIBoosts(int ix, bool flag)
    {
        // Each boost slot shows either its button or the placeholder, never both.
        buttonBoosts[ix].SetActive(flag);
        hatenaBoosts[ix].SetActive(!flag);
    }

    /**************************************/
    void SetAlphaUIBoosts(int ix, bool flag)
    {
        labelBoosts[ix].color = Color.white;

        Color colr = flag ? Color.white : new Color(0.7f, 0.7f, 0.7f, 1);
        spriteBoosts[ix].color = colr;
    }

}
