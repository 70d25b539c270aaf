/*
 * Test scene driver for the stage service. Awake creates SVUser, then SVInfo, then SVStage through
 * chained callbacks, without the SVVersionChecker step that SVStateUI runs, and then loads the
 * newest stages. The public handlers each call one SVStage or SVUser action with no callback.
 */
using UnityEngine;

using NCMB;

public class SVTest : SVBehaviour
{
    void Awake()
    {
        SVUser.Create(InitInfo);
    }

    void InitInfo()
    {
        SVInfo.Create(InitFinish);
    }

    void InitFinish()
    {
        SVStage.Create();
        SVStage.I.Find(SVStage.Finder.New, null);
    }

    void Update()
    {
    }

    public void OnSave()
    {
        // The stored editNumber counter builds the title and moves up only after the share
        // completes, so a failed upload reuses the same number.
        int number = PlayerPrefs.GetInt("editNumber", 0);
        string stageData = "32:11:0,0,0,0,0,...:0:0:0:0";
        SVStage.I.ShareUpload("激ムズすてーじtest"+number, number, stageData, 0, () =>
        {
            PlayerPrefs.SetInt("editNumber", number + 1);
			SVStateUI.I.ShowResult("ステージを公開しました");
        });
    }

    public void OnFindHot()
    {
        SVStage.I.Find(SVStage.Finder.Hot, null);
    }

    public void OnFindNew()
    {
        SVStage.I.Find(SVStage.Finder.New, null);
    }

    public void OnFindHard()
    {
        SVStage.I.Find(SVStage.Finder.Hard, null);
    }

    public void OnFindLike()
    {
        SVStage.I.Find(SVStage.Finder.Like, null);
    }

    public void OnFindSelf()
    {
        SVStage.I.Find(SVStage.Finder.Self, null);
    }

    public void OnPlay()
    {
        SVUser.I.Play(null);
    }

    public void OnLike()
    {
        SVUser.I.Like(null);
    }

    public void OnClear()
    {
		SVStage.I.IncClears();
    }

    public void OnNext()
    {
        SVStage.I.Next(null);
    }

    public void OnPrev()
    {
        SVStage.I.Prev(null);
    }

}
