/*
 * Builds one row of the shared-stage list from a prefab and fills it from the SVStage object at
 * its index. It formats clear and like percentages and colours the clear text by difficulty tier.
 * A tap either opens the preview scene or, inside the preview, saves and lists that creator's
 * stages.
 */
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class StageListItem : MonoBehaviour {

	/// <summary>
	/// Clear-rate tier colours, in order: at least 50%, at least 20%, at least 5%, below 5%.
	/// </summary>
	static Color32[] clearColors = {
		new Color32(128, 255, 255, 255),
		new Color32(255, 255, 128, 255),
		new Color32(255, 160, 0, 255),
		new Color32(255, 048, 096, 255)
	};

	/// <summary>
	/// Position in SVStage.I.list; it is copied into SVStage.I.index on tap.
	/// </summary>
	int index;

	public Image caution;
	public Text name;
	public Text info;
	public Text clear;
	public Button btnCreator;

	public static StageListItem Create(int i, RectTransform content) {
		StageListItem item = GameObject.Instantiate(Resources.Load("Prefab/UI/StageListItem") as GameObject).GetComponent<StageListItem>();
		item.Init(i);
		// Passing false keeps the prefab's local layout instead of preserving its world position.
		item.transform.SetParent(content, false);
		return item;
	}

	public void Init(int i) {
		NCMBObject obj = SVStage.I.Object(i);
		string title = (string)obj["title"];
		string userName = (string)obj["userName"];
		float clearRate = SVStage.I.ClearRate(obj);
		float likeRate = SVStage.I.LikeRate(obj);
		// Whole percentages are used, but rates under 1% get three decimals; 0.004 shows "0.400%
		// ".
		string clearRateText = (clearRate * 100).ToString("N0") + "% ";
		string likeRateText = (likeRate * 100).ToString("N0") + "% ";
		if (clearRate < 0.01f) {
			clearRateText = (clearRate * 100).ToString("N3") + "% ";
		}
		int minPlays = 10;
		// Fewer than 10 plays hides the clear rate as "?%" in white; fewer than 10 players hides
		// the like rate the same way.
		if ((long)obj["plays"] < minPlays) {
			clearRateText = "?% ";
			this.clear.color = Color.white;
		} else if (clearRate >= 0.50f) {
			this.clear.color = clearColors[0];
		} else if (clearRate >= 0.20f) {
			this.clear.color = clearColors[1];
		} else if (clearRate >= 0.05f) {
			this.clear.color = clearColors[2];
		} else {
			this.clear.color = clearColors[3];
		}
		if ((long)obj["players"] < minPlays) {
			likeRateText = "?% ";
		}
		long topScore = (long)obj["topScore"];
		string topScoreName = (string)obj["topScoreName"];
		this.index = i;
		this.name.text = title + "(" + userName + ")";
		this.clear.text = Localization.instance.Get("clearRate") + clearRateText;
		this.info.text = Localization.instance.Get("likeRate") + likeRateText + Localization.instance.Get("hiScore") + topScore + "(" + topScoreName + ")";
		// The caution mark is invisible when GetFair is true and white otherwise.
		this.caution.color = SVStage.I.GetFair(obj) ? Color.clear : Color.white;
		// Only the preview scene shows the creator button, and only when the finder is not None,
		// Self or Creator.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StagePreviewScene") {
			switch (SVStage.I.finder) {
				case SVStage.Finder.None:
				case SVStage.Finder.Self:
				case SVStage.Finder.Creator:
					break;
				default:
					this.btnCreator.gameObject.SetActive(true);
					break;
			}
			if (EditMap.flagCheatStageData) {
				this.clear.color = Color.gray;
				this.caution.color = Color.red;
			}
		}
	}

	public void OnTapPlay() {
		Debug.Log("OnTapPlay() i="+index);
		SVStage.I.index = this.index;
		// Outside the preview scene a tap opens the preview. Inside it, a tap does something only
		// when the creator button is active: it saves first and then lists the creator's stages.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "StagePreviewScene") {
			UnityEngine.SceneManagement.SceneManager.LoadScene("StagePreviewScene");
		} else if (this.btnCreator.IsActive()) {
			SVStage.I.Save(delegate{
				OnTapCreator();
			});
		}
	}

	public void OnTapCreator() {
		Debug.Log("OnTapCreator() i="+index);
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StagePreviewScene") {
			// Reads the creator from the current stage object, then reloads the share scene on its
			// list panel once FindCreator calls back.
			NCMBObject user = (NCMBObject)SVStage.I.Object()["userClass"];
			SVStage.I.FindCreator(user, delegate{
				ShareStageScene.LoadScenePanel(ShareStageScene.Panel.List);
			});
		}
	}
}
