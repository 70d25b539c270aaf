/*
 * Singleton holding configuration read from one fixed GameInfo record, plus a list of stage IDs
 * read from one fixed UserClass record. Create builds an object that persists across scenes and
 * starts Init. Init fetches the two records one after the other while the busy indicator shows,
 * and fires the success callback once both arrive. The getters read fields of the fetched GameInfo
 * record, so their values come from the server only after that callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NCMB;

public class SVInfo : SVBehaviour
{
	SVSucceed cbSucceed;

	NCMBObject obj;
	string[] godLikeStages;

	public static SVInfo I { get; private set; }

	public static void Create(SVSucceed callback)
	{
		// When an instance already exists, the callback runs at once if no earlier callback is
		// still pending; if one is pending, this callback is dropped.
		if (I != null)
		{
			if (I.cbSucceed == null && callback != null)
				callback ();
			return;
		}

		GameObject go = new GameObject("SVInfo");
		DontDestroyOnLoad(go);
		I = go.AddComponent<SVInfo>();
		I.cbSucceed = callback;
		I.Init ();
	}

	void Init()
	{
		Debug.Log ("SVInfo.Init()");

		DontDestroyOnLoad (gameObject);

		obj = new NCMBObject ("GameInfo");
		obj.ObjectId = "lMj0pqHf4FrqoXJE";

		NCMBObject userGod = new NCMBObject ("UserClass");
		userGod.ObjectId = "tk1HHunja70bCxQh";

		// Making Init the error-OK handler means dismissing an error retries the whole two-step
		// fetch; the handler is cleared after success.
		SVStateUI.I.callbackErrorOK = Init;
		SVStateUI.I.ShowBusy ();
		obj.FetchAsync ((NCMBException e) => {
			if (e != null)
				SVStateUI.I.ShowError (e);
			else
			{
				userGod.FetchAsync ((NCMBException e2) => {
					if (e2 != null)
						SVStateUI.I.ShowError (e2);
					else
					{
						// GetStrings turns a missing historyLike list into {"0"}.
						godLikeStages = userGod.GetStrings ("historyLike");

						SVStateUI.I.HideBusy ();
						SVStateUI.I.callbackErrorOK = null;
						// Clearing the callback after invoking it keeps it to one call, even
						// across retries.
						if (cbSucceed != null) {
							cbSucceed ();
							cbSucceed = null;
						}
					}
				});
			}
		});
	}

	public float HotRecLikeMulti()
	{
		return obj.GetFixfloat ("hotRecLikeMulti1K");
	}

	public int FindLimit()
	{
		return (int)(long)obj ["findLimit"];
	}

	public int SearchLimit()
	{
		return (int)(long)obj ["searchLimit"];
	}

	public int HoursOfUploadLimit()
	{
		return (int)(long)obj ["hoursOfUploadLimit"];
	}

	public int GodBless()
	{
		return (int)(long)obj ["godBless"];
	}

	public string[] RendavexID()
	{
		return obj.GetStrings ("rendavex");
	}

	/// <summary>
	/// These fields are cast through double, so they are read as floating-point values, unlike the
	/// 1K fields, which are fixed-point longs.
	/// </summary>
	public float FameCoLike()
	{
		return (float)(double)obj ["fameCoLike"];
	}

	public float FameCoHard()
	{
		return (float)(double)obj ["fameCoHard"];
	}

	public float FameCoBase()
	{
		return (float)(double)obj ["fameCoBase"];
	}

	public float FameCoGod()
	{
		return (float)(double)obj ["fameCoGod"];
	}

	public float FameCoFair()
	{
		return (float)(double)obj ["fameCoFair"];
	}

	public float FameBanCo()
	{
		return (float)(double)obj ["fameBanCo"];
	}

	/// <summary>
	/// godLikeStages is assigned only after the UserClass fetch succeeds.
	/// </summary>
	public bool IsGodLike(string stageObjID)
	{
		return System.Array.IndexOf (godLikeStages, stageObjID) >= 0;
	}

	public string[] Fames()
	{
		return obj.GetStrings ("fames");
	}

	public void UpdateFames(string[] fameArray)
	{
		Debug.Log ("UpdateFames() " + Util.StringArray2Csv (fameArray));

		SVStateUI.I.ShowBusy ();
		
		// The server list is replaced in two saves: every current entry is removed first, and
		// fameArray is added only after the removal has saved.
		IEnumerable<string> rangeRemove = Fames();
		obj.RemoveRangeFromList ("fames", rangeRemove);
		obj.Save ((NCMBException e) => {
			if (e != null) SVStateUI.I.ShowError (e);
			else
			{
				Debug.Log ("RemoveRangeFromList() " + Util.StringArray2Csv (Fames()));

				IEnumerable<string> rangeAddition = fameArray;
				obj.AddRangeToList ("fames", rangeAddition);
				obj.Save ((NCMBException e1) => {
					if (e1 != null) SVStateUI.I.ShowError (e1);
					else
					{
						Debug.Log ("AddRangeToList() " + Util.StringArray2Csv (Fames()));
						
						SVStateUI.I.HideBusy ();
						SVStateUI.I.ShowResult ("Fames updated!", false, null);
					}
				});
			}
		});
	}

	public int StagePriceMax()
	{
		return obj.GetInt ("stagePriceMax");
	}

	public float StagePriceFameMin()
	{
		return obj.GetFixfloat ("stagePriceFameMin1K");
	}
	
	public float StagePriceFameMax()
	{
		return obj.GetFixfloat ("stagePriceFameMax1K");
	}

	public int StagePrice(float fame)
	{
		int price = 0;

		float fameMin = StagePriceFameMin ();
		float fameMax = StagePriceFameMax ();

		// Maps fame linearly onto 0..1 between min and max, scales the max price, and rounds down
		// to a multiple of 10. For example, with min 0, max 200, fame 50 and max price 500, the
		// rate is 0.25, the price 125, and the result 120.
		float fameRate = Mathf.Clamp01 ((fame - fameMin) / (fameMax - fameMin));

		price = (int)(StagePriceMax() * fameRate) / 10 * 10;

		Debug.Log ("StagePrice() =" + price + " : fame=" + fame);
		return price;
	}

	public int AdInterval()
	{
		return obj.GetInt ("adInterval");
	}

	public int AdIntervalForcedUnityAds()
	{
		return obj.GetInt ("adIntervalForcedUnityAds");
	}

}
