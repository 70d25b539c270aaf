/*
 * Searches the matchText field of StageClass and leaves the hits in the static list, which is null
 * while a search runs. Input containing commas goes to a server script. The script's response
 * names a SearchResult record, and the hits are fetched back from that record. A single word
 * becomes a regex query run directly, and a SearchResult record with the word and the user is
 * created afterwards. Both paths show the busy indicator and call the callback only on success.
 * The helpers turn user input into the comma-separated word list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NCMB;
using MiniJSON;

public class SVRegex : SVBehaviour
{
	static string		className = "StageClass";
	static string		fieldName = "matchText";

	public static List<NCMBObject> list;

	public static void RegexSearch (string csvword, SVSucceed callback)
	{
		// GetCsvSearchword joins several words with commas, so a comma means more than one word.
		// The full csv string is still passed on as one value.
		if (csvword.Contains (","))
			RegexSearch5 (csvword, callback);
		else
			RegexSearchUnity (csvword, callback);
	}

	static void RegexSearch5 (string csvword, SVSucceed callback)
	{
		Debug.Log ("RegexSearch5() regex=" + csvword);

		list = null;

		NCMBScript script = new NCMBScript ("regex_search5.js", NCMBScript.MethodType.POST);
		// The script receives the current user's display name and user class ID, so SVUser.I must
		// already be set.
		Dictionary<string, object> parameters = new Dictionary<string, object> {
			{ "classname", className },
			{ "field",  fieldName },
			{ "csvword",  csvword },
			{ "userName", SVUser.I.GetDisplayName() },
			{ "userClassId", SVUser.I.GetUserClass().ObjectId },
		};
		
		SVStateUI.I.ShowBusy ();
		
		script.ExecuteAsync (null, null, parameters, (byte[] result, NCMBException error) => {
			if (error != null)
				SVStateUI.I.ShowError(error);
			else
			{
				string responseData = Encoding.UTF8.GetString(result);
				Debug.Log ("responseData=\n" + responseData);
				
				Dictionary<string, object> responseDic = Json.Deserialize (responseData) as Dictionary<string, object>;
				
				NCMBObject srobj = new NCMBObject ("SearchResult");
				// The script response carries only the record ID; the hits sit in that record's
				// result field as a JSON string.
				srobj.ObjectId = (string)responseDic ["searchResultId"];
				Debug.Log ("srobj.ObjectId=" + srobj.ObjectId);
				srobj.FetchAsync ((NCMBException e2) => {
					if (e2 != null)
						SVStateUI.I.ShowError(e2);
					else
					{
						// The inner JSON is read the same way as a find response with a results
						// array.
						responseDic = Json.Deserialize ((string)srobj ["result"]) as Dictionary<string, object>;
						
						ArrayList arrayList = ConvertResponseDataToObject(responseDic, className);

						list = new List<NCMBObject>();
						for (int i = 0; i < arrayList.Count; i++) {
							NCMBObject obj = (NCMBObject)arrayList[i];
							Debug.Log (string.Format("ObjectId: {0}, {1}: {2}", obj.ObjectId, fieldName, obj[fieldName]));
							list.Add(obj);
						}
						
						// Blanking the stored result keeps the record but drops its payload; the
						// save is not awaited.
						srobj ["result"] = null;
						srobj.SaveAsync ();
						
						SVStateUI.I.HideBusy ();
						if (callback != null)
							callback ();
					}
				});
			}
		} );
	}

	static void RegexSearchUnity (string word, SVSucceed callback)
	{
		Debug.Log ("RegexSearchUnity() word=" + word);

		list = null;

		// The word is sent as a $regex pattern; input that went through GetCsvSearchword has had
		// its metacharacters replaced by spaces.
		Dictionary<string, string> regex = new Dictionary<string, string> {
			{ "$regex", word }
		};

		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> (className);
		query.WhereEqualTo (fieldName, regex);
		// The result count is capped by the server-configured find limit, newest first.
		query.Limit = SVInfo.I.FindLimit ();
		query.OrderByDescending("createDate");

		SVStateUI.I.ShowBusy ();
		
		query.FindAsync ((List<NCMBObject> objects, NCMBException error) => {
			if (error != null) SVStateUI.I.ShowError(error);
			else
			{
				Debug.Log ("Result count=" + objects.Count);
				foreach (NCMBObject stage in objects) {
					Debug.Log (string.Format("ObjectId: {0}, {1}: {2}", stage.ObjectId, fieldName, (string)stage[fieldName]));
				}
				
				list = objects;
				
				NCMBObject srobj = new NCMBObject ("SearchResult");
				srobj.Add ("word", word);
				srobj.Add ("userName", SVUser.I.GetDisplayName());
				srobj.Add ("userClassId", SVUser.I.GetUserClass().ObjectId);
				// The save is not awaited and its outcome does not affect the callback.
				srobj.SaveAsync ();
				
				SVStateUI.I.HideBusy ();
				if (callback != null)
					callback ();
			}
		});
	}
	
	/// <summary>
	/// Builds SDK objects from find-style JSON. Built-in class names get their special subclass and
	/// any other name gets a plain object. The className in the response overrides the requested
	/// one.
	/// </summary>
	static ArrayList ConvertResponseDataToObject(Dictionary<string, object> response, string className)
	{
		ArrayList objects = new ArrayList ();
		List<object> results = (List<object>)response["results"];
		if (results == null) {
			Debug.Log ("null results in find response");
			return objects;
		}
		
		string receivedClassName = className;
		object classNameInResponse = null;
		if (response.TryGetValue ("className", out classNameInResponse))
			receivedClassName = (string)classNameInResponse;
		
		for (int i = 0; i < results.Count; ++i) {
			NCMBObject obj = null;
			if (receivedClassName.Equals ("user"))
				obj = new NCMBUser ();
			else if (receivedClassName.Equals ("role"))
				obj = new NCMBRole ();
			else if (receivedClassName.Equals ("installation"))
				obj = new NCMBInstallation ();
			else if (receivedClassName.Equals ("push"))
				obj = new NCMBPush ();
			else if (receivedClassName.Equals ("file"))
				obj = new NCMBFile ();
			else
				obj = new NCMBObject (receivedClassName);
			
			// Each results entry must be a JSON object dictionary.
			obj._mergeFromServer ((Dictionary<string, object>)results [i], true);
			objects.Add (obj);
		}

		return objects;
	}

	/// <summary>
	/// Example: "Red  Fox.Jump" becomes "Red  Fox Jump", splits into Red, empty, Fox and Jump,
	/// skips the empty piece, and yields "red,fox,jump".
	/// </summary>
	public static string GetCsvSearchword(string searchwords)
	{
		string csv = "";
		string[] words = GetNoMetaString (searchwords).Split (' ');
		foreach (string a in words)
		{
			if (!string.IsNullOrEmpty (a))
				csv += "," + a;
		}
		// Drops the leading comma added before the first word; input with no words yields an empty
		// string.
		if (csv.Length > 0)
			csv = csv.Remove(0, 1);

		csv = csv.ToLowerInvariant ();
		Debug.Log ("GetCsvSearchword( " + searchwords + ") => " + csv);
		return csv;
	}
	
	public static string GetNoMetaString(string text)
	{
		// Regex metacharacters, the comma separator and the full-width space all become ASCII
		// spaces, so they act as word breaks.
		foreach (char c in new char[] { '\\', '*', '+', '.', '?', '{', '}', '(', ')', '[', ']', '^', '$', '-', '|', '/', ',', '　' })
		{
			text = text.Replace (c.ToString (), " ");
		}
		return text;
	}
}
