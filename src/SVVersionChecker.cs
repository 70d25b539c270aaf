/*
 * Holds back play until the server's required version is no newer than the app's own. Check keeps
 * the outcome in the static status. Playable calls back at once and NeedUpdate shows the update
 * prompt. Any other state logs out, stores the callback and fetches a fixed version record, and
 * SVStateUI's OK retries the fetch after an error.
 */
using NCMB;
using UnityEngine;


public class SVVersionChecker : SVBehaviour {

	public enum Status
	{
		None,
		Waiting,
		ConnectError,
		NeedUpdate,
		Playable
	}

	public static long AppVersion10()
	{
		// Turns a version string such as "1.2" into 12 so it can be compared with the server's
		// ver. The added 0.01 keeps a float result that lands slightly under a whole number from
		// truncating down.
		return (int)(float.Parse(Application.version, System.Globalization.CultureInfo.InvariantCulture) * 10.0f + 0.01f);
	}

	public static Status status { get; private set; }

	private static long serverVersion;

	private static SVSucceed cbSucceed;

	public static void Check(SVSucceed callback)
	{
		if (status == Status.Playable) {
			if (callback != null) {
				callback();
			}
			return;
		}
		if (status == Status.NeedUpdate) {
			ShowNeedUpdate();
			return;			
		}
		NCMBUser.LogOutAsync();

		cbSucceed = callback;

		Check();
	}

	private static bool svRetry;

	private static void Check()
	{
		SVStateUI.I.callbackErrorOK = Check;
		SVStateUI.I.ShowBusy();
		status = Status.Waiting;

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			status = Status.ConnectError;
			var e = new NCMBException("No internet connection...");
			e.ErrorCode = "0";
			SVStateUI.I.ShowError(e);
			return;
		}

		var m = new NCMBObject("classMatchVersion");
		m.ObjectId = "rVEh9iaQyz2pG547";
		m.FetchAsync((e) => {
			if (e != null) {
				status = Status.ConnectError;
				SVStateUI.I.ShowError(e);
				return;
			}
			svRetry = false;
			SVStateUI.I.HideBusy();
			SVStateUI.I.callbackErrorOK = null;
			serverVersion = (long)m["ver"];
			Debug.Log("server ver=" + serverVersion + "ver=" + AppVersion10());
			// Example: server ver 13 against app 1.2 (12) needs an update, while a server ver of
			// 12 or lower is playable.
			if (serverVersion > AppVersion10()) {
				status = Status.NeedUpdate;
				ShowNeedUpdate();
				return;
			}
			status = Status.Playable;
			if (cbSucceed != null) {
				cbSucceed();
				cbSucceed = null;
			}
		});
	}

	private static void ShowNeedUpdate()
	{
		SVStateUI.I.ShowResult(
			Localization.instance.Get("newVersion"),
			true,
			() => {
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					Application.OpenURL("https://store.example/ios/app");
        }else{
				Application.OpenURL("https://store.example/android/app");
        }
				// Quits right after opening the store page, so the outdated build cannot continue.
				Application.Quit();
			}
		);
	}
}
