/*
 * Runs the stage-sharing hub, with one scene whose sub-panels are the world menu, the stage list,
 * search results, the stage-making panel, name entry and a special panel. Switching panels usually
 * reloads the whole scene through LoadScenePanel. The static panel field survives that reload, and
 * Start reads it to pick which panel to show. List rows are built from SVStage.I.list, and search
 * and finder buttons start SVStage queries. The making panel keeps its draft (title, environment,
 * map data, test-clear record, number) in EJSaveData keys. Upload checks that draft, asks for
 * confirmation and then sends it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShareStageScene : MonoBehaviour {

	/// <summary>
	/// Static so it survives the scene reload in LoadScenePanel, which sets it before reloading so
	/// that Start shows that panel.
	/// </summary>
	static Panel panel;

	[SerializeField]
	RectTransform content,searchContent;
	[SerializeField]
	Text textCoin;
	[SerializeField]
	GameObject[] panelList;
	[SerializeField]
	InputField inputTitle;
	[SerializeField]
	Text textName;
	[SerializeField]
	InputField inputName;
	[SerializeField]
	Text textList;
	[SerializeField]
	GameObject panelMakeConfirm,panelMakeDeleteConfirm;
	[SerializeField]
	GameObject[] envsImage;
	[SerializeField]
	Image imageTrapSwitch;
	[SerializeField]
	InputField inputSearchWord;
	[SerializeField]
	GameObject btnSearchOnWorldPanel;

	/// <summary>
	/// Per-instance rows already built, so it starts empty after each reload; its Count is the next
	/// index of SVStage.I.list to turn into a row.
	/// </summary>
	System.Collections.Generic.List<StageListItem> stageList = new System.Collections.Generic.List<StageListItem>();

	System.Collections.IEnumerator Start() {
		SoundManager.Create();
		UnityAdsManager.Init();
		textCoin.text = SaveData.GetCoin().ToString();
		// Removes every child left in the scroll contents before any rows are added.
		foreach (RectTransform t in content) {
			GameObject.Destroy(t.gameObject);
		}
		foreach (RectTransform t in searchContent) {
			GameObject.Destroy(t.gameObject);
		}
		// Waits one frame at a time until SVStateUI reports it is initialized, because the lines
		// after it read user and stage state.
		while (!SVStateUI.I.initialized) {
			yield return null;
		}
		Debug.Log("ShareStageScene Start()");
		textName.text = inputName.text = SVUser.I.GetDisplayName();
		if (SVUser.I.IsRendavex()) {
			textName.color = Color.yellow;
		}

		inputTitle.text = EJSaveData.GetString("editStageTitle", null);

		InitTrapSwitch();

		// An empty display name forces the name panel whatever panel was requested. Otherwise a
		// pending stage ID from a URL switches to the world panel and starts a URL search whose
		// callback opens the preview scene.
		if (string.IsNullOrEmpty(SVUser.I.GetDisplayName())) {
			panel = Panel.Name;
		}else if (!string.IsNullOrEmpty(MyUrlReceiver.stageID)) {
			panel = Panel.World;
			SVStage.I.Find(SVStage.Finder.Url, delegate{
				UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
				AdMobBanner.Dispose();
			});
		}
		ShowPanel(panel);
	}

	/// <summary>
	/// Adds rows only for entries not yet shown, so calling it again after paging appends. For
	/// example, 10 rows and 15 list entries build rows for entries 10 to 14.
	/// </summary>
	void ShowList() {
		Debug.Log("ShareStageScene ShowList()");
		if (!SVStage.I.IsReady()) {
			textList.text = Localization.instance.Get("noData");
			return;
		}
		for (int i = stageList.Count; i < SVStage.I.list.Count; i++) {
			// Stops at the first entry with no CreateDate, so nothing after it gets a row on this
			// call.
			if (SVStage.I.list[i].CreateDate == null) break;
			stageList.Add(StageListItem.Create(i, content));
		}
		// The header text comes from FindHeader indexed by the finder's enum value; for a creator
		// search it is replaced by the creator's name.
		textList.text = Localization.instance.Get(SVStage.FindHeader[(int)SVStage.I.finder]);
		if (SVStage.I.finder == SVStage.Finder.Creator) {
			textList.text = SVStage.I.NameOfFinderTargetCreator();
		}
	}

	/// <summary>
	/// Does nothing unless the current finder is Search; the rows go into searchContent rather than
	/// content.
	/// </summary>
	void ShowSearchResult(bool scroll) {
		Debug.Log("ShareStageScene ShowSearchResult()");
		if (!SVStage.I.IsReady()) {
			return;
		}
		if (SVStage.I.finder != SVStage.Finder.Search) {
			return;
		}
		for (int i = stageList.Count; i < SVStage.I.list.Count; i++) {
			stageList.Add(StageListItem.Create(i, searchContent));
		}
		inputSearchWord.text = SVStage.searchingWord;
		if (scroll) {
			StartCoroutine(AdjustScroll());
		}

		// searchCount is raised in OnClickRegex's callback and is static, so it counts across
		// reloads; on the fifth search it resets to 0 and shows an ad.
		if (searchCount >= searchCountToAd) {
			searchCount = 0;
			UnityAdsManager.Show(null);
		}

	}
	const int searchCountToAd = 5;
	static int searchCount = 0;
	/// <summary>
	/// Scrolls both content panes to SVStage.I.index rows down, using 28 units a row less 4; index
	/// 3 gives y = 80.
	/// </summary>
	System.Collections.IEnumerator AdjustScroll() {
		Vector3 v = new Vector3(0,SVStage.I.index*28-4,0);
		content.transform.localPosition = searchContent.transform.localPosition = v;
		// The same position is applied again after one frame.
		yield return null;
		content.transform.localPosition = searchContent.transform.localPosition = v;
	}

	/// <summary>
	/// Shows only the environment image whose array index equals the stored environment number.
	/// </summary>
	void ShowMakeEnvsImage() {
		int envs = EJSaveData.GetInt("editStageEnvs",0);
		for (int i = 0; i < this.envsImage.Length; i++) {
			this.envsImage[i].SetActive(i==envs);
		}
	}

	public void OnClickBack() {
		Debug.Log("back");
		// On the world panel this leaves for the title scene; every listed sub-panel goes back to
		// the world panel through a scene reload.
		switch (panel) {
			default:
				UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScene");
				break;
			case Panel.List:
			case Panel.Make:
			case Panel.Name:
			case Panel.Search:
			case Panel.God:
				LoadScenePanel(Panel.World);
				break;
		}
		AdMobBanner.Dispose();
		SoundManager.I.SoundPlay(4,0.8f);
	}

	public void OnClickWorldHot() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.Hot, delegate{
			UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
			AdMobBanner.Dispose();
		});
	}

	public void OnClickWorldRecent() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.New, delegate{
			UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
			AdMobBanner.Dispose();
		});
	}

	public void OnClickWorldFame() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.Fame, delegate{
			UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
			AdMobBanner.Dispose();
		});
	}

	public void OnClickWorldHard() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.Hard, delegate{
			UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
			AdMobBanner.Dispose();
		});
	}

	public void OnClickWorldFavorite() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.Like, delegate{
			ShowPanel(Panel.List);
		});
	}

	public void OnClickWorldSelf() {
		SoundManager.I.SoundPlay(4,0.8f);
		SVStage.I.Find(SVStage.Finder.Self, delegate{
			ShowPanel(Panel.List);
		});
	}

	public void OnClickWorldTrapSwitch() {
		SoundManager.I.SoundPlay(12,0.8f);
		bool on = EJSaveData.GetInt("trapSwitch",0) != 0;
		on = !on;
		EJSaveData.SetInt("trapSwitch", on?1:0);
		EJSaveData.Save();
		// Clearing the finder to None means the next query starts without a current finder.
		SVStage.I.finder = SVStage.Finder.None;
		InitTrapSwitch();
		string body = Localization.instance.Get(on?"trapOn":"trapOff");
		SVStateUI.I.ShowResult(body, false, null);
	}

	void InitTrapSwitch() {
		bool on = EJSaveData.GetInt("trapSwitch",0) != 0;
		imageTrapSwitch.color = on?Color.white:Color.gray;
	}

	public void OnClickWorldSearch() {
		LoadScenePanel(Panel.Search);
	}

	public void OnClickMake() {
		SoundManager.I.SoundPlay(11,0.8f);
		LoadScenePanel(Panel.Make);
	}

	public void OnInputTitle() {
		EJSaveData.SetString("editStageTitle", inputTitle.text);
		EJSaveData.Save();
	}

	public void OnClickMakeEnvs() {
		// Cycles through the environments and wraps at the image count; with 3 images a stored 2
		// becomes 0.
		int envs = (EJSaveData.GetInt("editStageEnvs", 0)+1) % envsImage.Length;
		EJSaveData.SetInt("editStageEnvs", envs);
		ShowMakeEnvsImage();
	}

	public void OnClickMakeEdit() {
		SoundManager.I.SoundPlay(11,0.8f);
		UnityEngine.SceneManagement.SceneManager.LoadScene("EditScene");
		AdMobBanner.Dispose();
	}

	public void OnClickMakeTestPlay() {
		// Test play needs draft map data; when it is empty, only a sound plays.
		if (string.IsNullOrEmpty(EJSaveData.GetString("editdata",""))) {
			SoundManager.I.SoundPlay(12,0.8f);
			return;
		}
		SoundManager.I.SoundPlay(11,0.8f);
		Game.PlayStartInit(Runner.Type.ABE, Game.worldEdit, null);
		UnityEngine.SceneManagement.SceneManager.LoadScene("PlayScene");
		AdMobBanner.Dispose();
	}

	public void OnClickMakeRule() {
		Application.OpenURL("http://studio.example/rule");
	}

	public void OnClickMakeUpload() {
		// Started by method name so the upload checks can yield a frame after showing the busy
		// indicator.
		StartCoroutine("OnClickMakeUpload2");
	}
	/// <summary>
	/// Runs the checks in order: title allowed, test clear and map data both present, test clear
	/// matching the current map, daily share limit. Each failure hides the busy indicator and shows
	/// a message. Only when all pass does the confirm panel open.
	/// </summary>
	public System.Collections.IEnumerator OnClickMakeUpload2() {
		SVStateUI.I.ShowBusy();
		yield return null;
		int number = EJSaveData.GetInt("editNumber",0);
		string data = EJSaveData.GetString("editdata","");
		string test = EJSaveData.GetString("editTestClear","");
		if (!SVUser.I.IsAbleToShareTitle(inputTitle.text)) {
			SoundManager.I.SoundPlay(12,0.8f);
			SVStateUI.I.HideBusy();
			SVStateUI.I.ShowResult(Localization.instance.Get("requireWorldName"), false, null);
			yield break;
		}
		// An empty record also gets stored as null here, the same as after a mismatch.
		if (string.IsNullOrEmpty(test) || string.IsNullOrEmpty(data)) {
			SoundManager.I.SoundPlay(12,0.8f);
			SVStateUI.I.HideBusy();
			SVStateUI.I.ShowResult(Localization.instance.Get("requireClearYourself"), false, null);
			EJSaveData.SetString("editTestClear", null);
			yield break;
		}
		// Needs at least four ';' fields in data and at least four ',' fields in test, with the
		// fourth test field an integer. The clear is accepted only when that stored hash equals
		// the hash of the map field.
		int stageHash = EditMap.GetStageHash(data.Split(';')[3]);
		int clearHash = int.Parse(test.Split(',')[3]);
		Debug.Log("stageHash="+stageHash+" clearHash="+clearHash);
		if (stageHash != clearHash) {
			SoundManager.I.SoundPlay(12,0.8f);
			SVStateUI.I.HideBusy();
			SVStateUI.I.ShowResult(Localization.instance.Get("requireClearYourself"), false, null);
			EJSaveData.SetString("editTestClear", null);
			yield break;
		}
		if (!SVUser.I.IsAbleToSharePast()) {
			SoundManager.I.SoundPlay(12,0.8f);
			SVStateUI.I.HideBusy();
			SVStateUI.I.ShowResult(Localization.instance.Get("limitedOnceADay"), false, null);
			yield break;
		}
		SVStateUI.I.HideBusy();
		SoundManager.I.SoundPlay(11,0.8f);
		panelMakeConfirm.SetActive(true);
	}

	/// <summary>
	/// The upload sends the map data with the test-clear record appended after one more ';'. For
	/// example, "a;b;c;d" and "w,x,y,7" become "a;b;c;d;w,x,y,7".
	/// </summary>
	public void OnClickMakeConfirmOK() {
		panelMakeConfirm.SetActive(false);
		int number = EJSaveData.GetInt("editNumber",0);
		string data = EJSaveData.GetString("editdata","");
		string test = EJSaveData.GetString("editTestClear","");
		int envs = EJSaveData.GetInt("editStageEnvs",0);
		data += ";" + test;
		NCMB.NCMBObject obj = null;
		// obj holds ShareUpload's return value; the inner callback reads its ObjectId only later,
		// after the result dialog is closed.
		obj = SVStage.I.ShareUpload(inputTitle.text, number, data, envs, delegate {
			// On success the draft number moves on by one and every other draft field is cleared
			// and saved.
			EJSaveData.SetInt("editNumber", number+1);
			EJSaveData.SetString("editStageTitle", "");
			EJSaveData.SetInt("editStageEnvs", 0);
			EJSaveData.SetString("editdata", "");
			EJSaveData.SetString("editTestClear", null);
			EJSaveData.Save();
			SoundManager.I.SoundPlay(16,0.8f);
			SVStateUI.I.ShowResult(Localization.instance.Get("uploadSucceeded"), false, delegate{
				// Setting the stage ID before reloading makes Start run a URL search for the
				// uploaded stage and open its preview.
				MyUrlReceiver.stageID = obj.ObjectId;
				LoadScenePanel(Panel.World);
			});
		});
	}
	public void OnClickMakeConfirmNo() {
		panelMakeConfirm.SetActive(false);
	}

	public void OnClickMakeDeleteIcon() {
		panelMakeDeleteConfirm.SetActive(true);
		SoundManager.I.SoundPlay(14,0.8f);
	}

	/// <summary>
	/// Clears the draft fields but keeps editNumber.
	/// </summary>
	public void OnClickMakeDeleteConfirmOK() {
		panelMakeDeleteConfirm.SetActive(false);
		SoundManager.I.SoundPlay(19,0.8f);
		EJSaveData.SetString("editStageTitle", "");
		EJSaveData.SetInt("editStageEnvs", 0);
		EJSaveData.SetString("editdata", "");
		EJSaveData.SetString("editTestClear", null);
		EJSaveData.Save();
	}

	public void OnClickMakeDeleteConfirmCancel() {
		panelMakeDeleteConfirm.SetActive(false);
		SoundManager.I.SoundPlay(4,0.8f);
	}


	/// <summary>
	/// The special panel opens only when SVUser.I.IsRendavex() is true; otherwise a tap does
	/// nothing.
	/// </summary>
	public void OnClickName() {
		if (SVUser.I.IsRendavex()) {
			SoundManager.I.SoundPlay(4,0.8f);
			LoadScenePanel(Panel.God);
		}
	}

	/// <summary>
	/// An empty name is refused with a message; otherwise the world panel reloads after
	/// SetDisplayName calls back.
	/// </summary>
	public void OnClickNameOK() {
		if (string.IsNullOrEmpty(inputName.text)) {
            SoundManager.I.SoundPlay(12,0.8f);
			SVStateUI.I.ShowResult(Localization.instance.Get("pleaseEnterName"), false, null);
			return;
		}
		SoundManager.I.SoundPlay(11,0.8f);
		SVUser.I.SetDisplayName(inputName.text, delegate {
			LoadScenePanel(Panel.World);
		});
	}

	// 下スクロールしたらリストを増やす
	public void OnScroll(Vector2 v) {
		// Paging is skipped while an SVStateUI message is showing, outside the list and search
		// panels, and for any scroll with a y value that is not negative.
		if (SVStateUI.I.IsShowing()) return;
		if (panel != Panel.List && panel != Panel.Search) return;
		if (v.y < -0f) {
			switch (SVStage.I.finder) {
				// URL, self and search results are not paged here.
				case SVStage.Finder.Url:
				case SVStage.Finder.Self:
				case SVStage.Finder.Search:
					break;
				case SVStage.Finder.Hot:
				case SVStage.Finder.New:
				case SVStage.Finder.Fame:
				case SVStage.Finder.Hard:
					// The index is set to the last loaded entry before Next, and the callback
					// appends the new rows through ShowList.
					SVStage.I.index = SVStage.I.list.Count-1;
					SVStage.I.Next(delegate {
						ShowList();
					});
					break;
				case SVStage.Finder.Like:
					SVStage.I.FindLike(ShowList);
					break;
				case SVStage.Finder.Creator:
					// Creator paging repeats Find with the current finder.
					SVStage.I.Find(SVStage.I.finder, ShowList);
					break;
			}
		}
	}
	
	public void OnClickSetupStages() {
		StartCoroutine(SVStage.I.SetupStages());
	}
	
	public void OnClickSetupMatchText() {
		StartCoroutine(SVStage.I.SetupMatchText());
	}

	public void OnClickRegex() {
		Debug.Log("OnClickRegex() "+inputSearchWord.text);
		// The search counter rises only when FindSearch calls back, and the scene then reloads on
		// the search panel.
		SVStage.I.FindSearch(inputSearchWord.text, delegate {
			searchCount++;
			LoadScenePanel(Panel.Search);
		});
	}

	public void OnClickGodCoinP() {

	}

	public void OnClickGodCoinM() {

	}

	/// <summary>
	/// Panels are matched to panelList by the enum's integer value, so panelList must follow the
	/// enum's order.
	/// </summary>
	void ShowPanel(Panel p) {
		panel = p;
		for (int i = 0; i < panelList.Length; i++) {
			panelList[i].SetActive(i == (int)p);
		}
		if (panel == Panel.List) {
			ShowList();
			StartCoroutine(AdjustScroll());
		} else if (panel == Panel.Search) {
			ShowSearchResult(true);
		}else{
			// The bottom banner is created only for panels other than list and search.
			AdMobBanner.CreateBL();
		}
		if (panel == Panel.Make) {
			ShowMakeEnvsImage();
		}
	}
	/// <summary>
	/// Sets the static panel and reloads this scene, so the panel is shown by the new instance's
	/// Start.
	/// </summary>
	public static void LoadScenePanel(Panel p) {
		panel = p;
		UnityEngine.SceneManagement.SceneManager.LoadScene("ShareStageScene");
		AdMobBanner.Dispose();
	}

	/// <summary>
	/// Each value's integer is its index in panelList.
	/// </summary>
	public enum Panel{
		World,
		List,
		Make,
		Name,
		Search,
		God,
	}
}
