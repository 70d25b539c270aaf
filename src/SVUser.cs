/*
 * Creates one persistent SVUser object that signs up or logs in to the NCMB backend, then reads
 * and updates the current user's linked UserClass record: display name, likes, plays, share date
 * and login count. Sign-up is a chain of async steps whose progress is saved in the local signUp
 * key (0, then 1, then 3), so an interrupted sign-up resumes where it stopped. Later runs log out,
 * log in again, then fetch the record and bump its login count. Failures go to SVStateUI's error
 * display, whose OK callback is set to Login so the user can restart the chain.
 */
using System;
using System.Text;
using NCMB;
using UnityEngine;

public class SVUser : SVBehaviour
{
	public static SVUser I { get; private set; }

	public static void Create(SVSucceed callback)
	{
		// If a stored callback is still pending, the new one is dropped. Otherwise the new
		// callback runs at once, even if the first Create passed null and sign-in is still in
		// progress.
		if (I != null) {
			if (I.cbSucceed == null && callback != null) {
				callback();
			}
			return;
		}
		var go = new GameObject("SVUser");
		DontDestroyOnLoad(go);
		I = go.AddComponent<SVUser>();
		I.cbSucceed = callback;
		I.deviceUID = SystemInfo.deviceModel + " : " + SystemInfo.operatingSystem;
		I.Login();
	}

	/////// Signup/Login

	private SVSucceed cbSucceed;
	private string deviceUID = "-";
	private static bool loginRetry;

	private void Login()
	{
		Debug.Log(
			"deviceUID = " + deviceUID
		);
		SVStateUI.I.callbackErrorOK = Login;
		SVStateUI.I.ShowBusy();
		// UUID
		if (!EJSaveData.ContainsKey("svid")) {
			Debug.Log("New GUID");
			EJSaveData.SetString("svid", System.Guid.NewGuid().ToString("N"));
			EJSaveData.SetString("svpass", System.Guid.NewGuid().ToString("N"));
			EJSaveData.Save();
		}
		var uuid = EJSaveData.GetString("svid", "");
		// Accounts made before the random password keep the one worked out from their id.
		var pass = EJSaveData.GetString("svpass", (System.Convert.ToInt32("0x" + uuid.Substring(2, 4), 16) * 73 + 56).ToString());
		// A signUp value below 3 means sign-up did not finish. The value 1 means the account
		// exists but its record was not yet saved.
		if (EJSaveData.GetInt("signUp", 0) < 3) {
			// signUp先
			SignUp(uuid, pass);
		} else {
			Login0(uuid, pass);
		}
	}

	private void SignUp(string name, string pass)
	{
		Debug.Log("SignUp");
		// Step 1 creates the account. When signUp is already 1 the account exists, so this only
		// logs in and continues at SignUp2.
		if (EJSaveData.GetInt("signUp", 0) == 0) {
			var user = new NCMBUser() {
				UserName = name,
				Password = pass
			};
			user.SignUpAsync((NCMBException e) => {
				if (e != null) {
					SVStateUI.I.ShowError(e);
				} else {
					Debug.Log("SignUp(1) Success");
					EJSaveData.SetInt("signUp", 1);
					EJSaveData.Save();
					SignUp2();
				}
			});
		} else {
			NCMBUser.LogInAsync(name, pass, (e) => {
				if (e != null) {
					SVStateUI.I.ShowError(e);
				} else {
					SignUp2();
				}
			});
		}
	}

	private void SignUp2()
	{
		Debug.Log("SignUp2");
		NCMBUser currentUser = NCMBUser.CurrentUser;
		// クラス作成
		NCMBObject userClass = null;
		if (!currentUser.ContainsKey("exUserClass")) {
			userClass = new NCMBObject("UserClass");
			currentUser.Add("exUserClass", userClass);
		} else {
			userClass = (NCMBObject)currentUser["exUserClass"];
		}
		userClass.Add("userID", NCMBUser.CurrentUser.ObjectId);
		userClass.Add("displayName", "");
		userClass.Add("shareDate", DateTime.MinValue);
		userClass.Add("loginTimes", 0);
		userClass.Add("deviceUID", deviceUID);
		// Seeds each history list with one "0" entry so it is never empty.
		var hd = new string[] { "0" };
		userClass.AddRangeUniqueToList("historyLike", hd);
		userClass.AddRangeUniqueToList("historyPlay", hd);
		// SignUp3, which saves the user that links to this record, runs only after the record has
		// saved.
		userClass.Save((NCMBException e) => {
			if (e != null) {
				SVStateUI.I.ShowError(e);
			} else {
				Debug.Log("SignUp2 Success");
				SignUp3(userClass);
			}
		});
	}

	private void SignUp3(NCMBObject userClass)
	{
		Debug.Log("SignUp3");
		NCMBUser.CurrentUser.SaveAsync((NCMBException e) => {
			if (e != null) {
				SVStateUI.I.ShowError(e);
			} else {
				Debug.Log("サインアップ成功");
				// A signUp value of 3 marks sign-up complete, so the next Login takes the Login0
				// path.
				EJSaveData.SetInt("signUp", 3);
				EJSaveData.Save();
				SVStateUI.I.HideBusy();
				SVStateUI.I.callbackErrorOK = null;
				if (cbSucceed != null) {
					cbSucceed();
					cbSucceed = null;
				}
			}
		});
	}
	
	private void Login0(string name, string pass)
	{
		// Logs out any cached session before logging in with the stored credentials.
		NCMBUser.LogOutAsync((e) => {
			if (e != null) {
				SVStateUI.I.ShowError(e);
			} else {
				Login1(name, pass);
			}
		});
	}

	private void Login1(string name, string pass)
	{
		Debug.Log("Login1");
		NCMBUser.LogInAsync(name, pass, (e) => {
			if (e != null) {
				// An INCORRECT_HEADER error gets one silent restart of the whole Login. The static
				// loginRetry flag blocks a second restart, and a successful login clears it.
				if (!loginRetry && e.ErrorCode == NCMBException.INCORRECT_HEADER)
				{
					loginRetry = true;
					SVStateUI.I.HideBusy();
					SVStateUI.I.callbackErrorOK = null;
					Login();
					return;
				}
				SVStateUI.I.ShowError(e);
			} else {
				Debug.Log("Login1 LogInAsync() UpdateDate=" + NCMBUser.CurrentUser.UpdateDate);
				loginRetry = false;
				Login2();
			}
		});
	}

	private void Login2()
	{
		Debug.Log("Login2");
		var c = (NCMBObject)NCMBUser.CurrentUser["exUserClass"];
		c.FetchAsync((e2) => {
			if (e2 != null) {
				SVStateUI.I.ShowError(e2);
			} else {
				Debug.Log("ログインに成功！");
				// Fills in fields that older records lack before incrementing, so the login count
				// starts from 0.
				if (!c.ContainsKey("shareDate")) {
					c.Add("shareDate", DateTime.MinValue);
				}
				if (!c.ContainsKey("loginTimes")) {
					c.Add("loginTimes", 0);
				}
				if (!c.ContainsKey("deviceUID")) {
					c.Add("deviceUID", deviceUID);
				}
				c.Increment("loginTimes", 1);
				c.SaveAsync((e3) => {
					if (e3 != null) {
						SVStateUI.I.ShowError(e3);
					} else {
						SVStateUI.I.HideBusy();
						SVStateUI.I.callbackErrorOK = null;
						if (cbSucceed != null) {
							cbSucceed();
							cbSucceed = null;
						}
					}
				});
			}
		});
	}

	public bool IsRendavex()
	{
		// Compares the record's object id, not the user's, against the server-provided list.
		var myID = GetUserClass().ObjectId;
		foreach (var id in SVInfo.I.RendavexID()) {
			if (myID == id) {
				return true;
			}
		}
		return false;
	}

	public NCMBObject GetUserClass()
	{
		return (NCMBObject)NCMBUser.CurrentUser["exUserClass"];
	}

	public int GetLogins()
	{
		var c = GetUserClass();
		return c.GetInt("loginTimes");
	}

	public float GetAccountDays()
	{
		var c = (NCMBObject)NCMBUser.CurrentUser["exUserClass"];
		// Measures from the record's creation to its last server update. Example: a record created
		// 36 hours before its latest save gives 1.5 days, so the user is not a newcomer.
		var t = (TimeSpan)(c.UpdateDate - c.CreateDate);
		return (float)t.TotalDays;
	}

	public bool IsNewComer()
	{
		var d = GetAccountDays();
		var isNew = d < 1;
		if (isNew) {
			Debug.Log("I am a New Comer " + d);
		}
		return isNew;
	}

	/////// DisplayName

	public string GetDisplayName()
	{
		return GetDisplayName(GetUserClass());
	}

	public static string GetDisplayName(NCMBObject userClass)
	{
		if (userClass == null) {
			return "";
		}
		return (string)userClass["displayName"];
	}

	public void SetDisplayName(string name, SVSucceed callback)
	{
		GetUserClass()["displayName"] = name;
		Save(callback);
	}


	/////// Likes

	public void Like(SVSucceed callback)
	{
		// historyLike holds stage ids. A withdrawn like is stored as the id with a leading "-", so
		// liking again restores the entry through LikeRenable instead of counting another like.
		string id = SVStage.I.Object().ObjectId;
		if (this.IsLike(id)) {
			Debug.LogError("Like() IsLike " + id);
			return;
		}
		if (this.IsLike("-"+id)) {
			LikeRenable(id, callback);
			return;
		}
		var c = GetUserClass();
		var a = new string[] { id };
		c.AddRangeUniqueToList("historyLike", a);
		// The stage's like count rises only after the user record has saved.
		Save(() => {
			SVStage.I.IncLikes(callback);
		});
	}

	public void LikeDisable(string stageId, SVSucceed callback)
	{
		Debug.Log("LikeDisable()");
		var a = new string[] { stageId };
		if (Array.IndexOf(GetLikes(), stageId) < 0) {
			Debug.LogError("LikeDisable() not found " + stageId);
			return;
		}
		var c = GetUserClass();
		// The plain id is removed and saved first, and only then is the "-" entry added and saved,
		// so the two forms are never in the list together.
		c.RemoveRangeFromList("historyLike", a);
		Save(() => {
			c.AddToList("historyLike", "-" + stageId);
			Save(() => {
				if (callback != null) {
					callback();
				}
			});
		});
	}

	public void LikeRenable(string stageId, SVSucceed callback)
	{
		Debug.Log("LikeRenable()");
		if (Array.IndexOf(GetLikes(), "-" + stageId) < 0) {
			Debug.LogError("LikeDisable() not found " + stageId);
			return;
		}
		var c = GetUserClass();
		c.RemoveRangeFromList("historyLike", new string[] { "-" + stageId });
		Save(() => {
			c.AddToList("historyLike", stageId);
			Save(callback);
		});
	}

	public bool IsLike()
	{
		return IsLike(SVStage.I.Object().ObjectId);
	}

	public bool IsLike(string stageObjID)
	{
		return GetLikeIndex(stageObjID) >= 0;
	}

	public int GetLikeIndex(string stageObjID)
	{
		return Array.IndexOf(GetLikes(), stageObjID);
	}

	public string[] GetLikes()
	{
		var c = GetUserClass();
		return c.GetStrings("historyLike");
	}

	/////// Plays

	public void Play(SVSucceed callback)
	{
		string id = SVStage.I.Object().ObjectId;
		// The first play of a stage adds it to historyPlay and, after saving, calls
		// IncPlayersPlays. Repeat plays go straight to IncPlays.
		if (!HasPlayed(id)) {
			var c = NCMBUser.CurrentUser["exUserClass"] as NCMBObject;
			var a = new string[] {id};
			c.AddRangeUniqueToList("historyPlay", a);
			Save(() => {
				SVStage.I.IncPlayersPlays(callback);
			});
		} else {
			SVStage.I.IncPlays(callback);
		}
	}

	public bool HasPlayed()
	{
		return HasPlayed(SVStage.I.Object().ObjectId);
	}

	public bool HasPlayed(string stageObjID)
	{
		var u = NCMBUser.CurrentUser["exUserClass"] as NCMBObject;
		var plays = u.GetStrings("historyPlay");
		var i = Array.IndexOf(plays, stageObjID);
		return i >= 0;
	}

	public bool IsMine()
	{
		// With no stage loaded there is no owner to compare, so the stage counts as not mine.
		if (!SVStage.I.IsReady()) {
			return false;
		}
		var u = (NCMBObject)SVStage.I.Object()["userClass"];
		return u.ObjectId == GetUserClass().ObjectId;
	}

	public bool IsAbleToShareTitle(string title)
	{
		// A title needs at least two characters; null or shorter titles are rejected.
		if (title == null || title.Length < 2) {
			return false;
		}
		return true;
	}

	public bool IsAbleToSharePast()
	{
		var u = (NCMBObject)NCMBUser.CurrentUser["exUserClass"];
		// Counts whole hours from the last share to the record's last update. Example: a share
		// 47.9 hours earlier gives 47, so a 48-hour limit still refuses. A new record's shareDate
		// is DateTime.MinValue, so its first check passes.
		var t = (TimeSpan)(u.UpdateDate - (DateTime)u["shareDate"]);
		var h = (long)(t.TotalHours);
		Debug.Log("IsAbleToShare() pastHours=" + h + " limit=" + SVInfo.I.HoursOfUploadLimit());
		return h >= SVInfo.I.HoursOfUploadLimit();
	}

	public void Share(SVSucceed callback)
	{
		var u = (NCMBObject)NCMBUser.CurrentUser["exUserClass"];
		// The share time is the record's last update time rather than the clock, which matches
		// what IsAbleToSharePast compares against.
		var t = (DateTime)u.UpdateDate;
		u["shareDate"] = t;
		Save(callback);
	}

	private void Save(SVSucceed callback)
	{
		// Shows and hides the busy indicator only if it is not already showing, so calls made
		// inside a busy chain leave it to the outer owner.
		var show = !SVStateUI.I.IsBusy();
		if (show) {
			SVStateUI.I.ShowBusy();
		}
		var u = NCMBUser.CurrentUser["exUserClass"] as NCMBObject;
		// Saves the record, then the user. On any error the chain stops and the callback does not
		// run.
		u.SaveAsync((e1) => {
			if (e1 != null) {
				SVStateUI.I.ShowError(e1);
			} else {
				NCMBUser.CurrentUser.SaveAsync((e2) => {
					if (e2 != null) {
						SVStateUI.I.ShowError(e2);
					} else {
						if (show) {
							SVStateUI.I.HideBusy();
						}
						if (callback != null) {
							callback();
						}
					}
				});
			}
		});
	}
}
