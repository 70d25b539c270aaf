/*
 * Shows shared status panels for network work and runs the startup chain. Awake publishes the
 * instance as I. Start calls SVVersionChecker.Check, then creates SVUser, SVInfo and finally
 * SVStage, each step starting from the previous one's callback, and sets initialized at the end.
 * One panel serves as both busy indicator and error box: ShowBusy shows it without buttons,
 * ShowError adds the OK and info buttons, and HideBusy leaves it up while OK is visible, so an
 * error stays until OnErrorOK. A second panel shows result messages with their own callback.
 */
using NCMB;
using UnityEngine;
using UnityEngine.UI;

public class SVStateUI : SVBehaviour
{
	[SerializeField] private GameObject panelError;
	[SerializeField] private Text textError;
	[SerializeField] private Button buttonErrorOK;
	[SerializeField] private GameObject panelResult;
	[SerializeField] private Text textResult;
    [SerializeField] private Button buttonInfo;
	private bool error;

    // Static singleton property
    public static SVStateUI I { get; private set; }
    public bool initialized { get; private set; }

    private SVErrorOK callbackerrorok;
    /// <summary>
    /// Replacing a different non-null callback is logged as an error but still happens; assigning
    /// null always clears it.
    /// </summary>
    public SVErrorOK callbackErrorOK
    {
        get { return callbackerrorok; }
        set
        {
            if (value != null && callbackerrorok != null && callbackerrorok != value)
                Debug.LogError("callbackErrorOK already reserved " + callbackerrorok + "->" + value);
            callbackerrorok = value;
        }
    }

    public bool IsShowing()
    {
        // The non-short-circuit | reads both panels; true when either one is visible.
        return panelError.activeSelf | panelResult.activeSelf;
    }
    public bool IsError()
    {
        return error;
    }

    void Awake()
    {
        I = this;
    }

    void Start()
    {
        SVVersionChecker.Check(InitUser);
    }

    void InitUser()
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
        initialized = true;
    }

    public void ShowBusy()
    {
        panelError.SetActive(true);
        textError.text = "...";
        buttonErrorOK.gameObject.SetActive(false);
        buttonInfo.gameObject.SetActive(false);
    }

    public void HideBusy()
    {
        // A visible OK button means an error is on screen, and it stays until OnErrorOK.
        if (buttonErrorOK.gameObject.activeSelf) return;
        panelError.SetActive(false);
        textError.text = "";
    }

    public bool IsBusy()
    {
        return panelError.activeSelf;
    }

    public void ShowError(NCMBException e)
    {
        error = true;
        SoundManager.I.SoundPlay(12, 0.8f);
        textError.text = "ERROR "+ e.ErrorCode + "\n" + e.Message;
        panelError.SetActive(true);
        buttonErrorOK.gameObject.SetActive(true);
        buttonInfo.gameObject.SetActive(true);
        Debug.Log("ShowError()"+ e.ErrorCode + "\n" + e.Message);
    }
    /// <summary>
    /// Hides the buttons before calling HideBusy so the panel can close, then runs callbackErrorOK,
    /// which stays set afterwards.
    /// </summary>
    public void OnErrorOK()
    {
        error = false;
        SoundManager.I.SoundPlay(4, 0.8f);
        buttonErrorOK.gameObject.SetActive(false);
        buttonInfo.gameObject.SetActive(false);
        HideBusy();
        if (callbackErrorOK != null) callbackErrorOK();
    }

    public void ShowResult(string msg, bool info=false, SVErrorOK callback=null)
    {
        panelResult.SetActive(true);
        textResult.text = msg;
        buttonInfo.gameObject.SetActive(info);
        callbackResultOK = callback;
    }
    SVErrorOK callbackResultOK;
    public void OnResultOK()
    {
        SoundManager.I.SoundPlay(4, 0.8f);
        panelResult.SetActive(false);
        textResult.text = "";
        buttonInfo.gameObject.SetActive(false);
        if (callbackResultOK != null) callbackResultOK();
    }

    public void OnInfo()
    {
        Application.OpenURL("https://twitter.com/example_creator");
        Application.Quit(); // without quit retention ad can appear, hijack moretoget iOS
    }

}
