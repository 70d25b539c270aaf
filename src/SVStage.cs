/*
 * Lets the player browse shared stages stored as StageClass records on the NCMB backend. Find and
 * its variants fill list one page at a time for the chosen finder, and Prev and Next move index
 * through it; Next calls Find again when index reaches skip. finder, skip, list and index are
 * shared state, and a search resets them when the mode or the target changes. Per-stage calls such
 * as IncLikes and UploadHiScore act on the record at index, and Save recomputes the derived
 * hardRate100K, fame1M, fair and matchText fields before writing. Most network calls show the
 * SVStateUI busy panel, then either hide it and run the callback, or show the error and skip the
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using NCMB;

public class SVStage : SVBehaviour
{
    // Static singleton property
    public static SVStage I { get; private set; }

    public enum Finder
    {
        None, Hot, New, Fame, Hard, Like, Url, Self, Creator, Search
    }
    /// <summary>
    /// Holds one entry per Finder value in the same order, ten in all, so (int)finder selects the
    /// entry for the current mode.
    /// </summary>
    public static string[] FindHeader = new string[] {
        "noData","hot","recent","fame","hard","favor","urlStage","myWorld", "creators",
        "search"
    };
    public Finder finder;
    /// <summary>
    /// Server offset for the next page, advanced before each request. Next also uses it as the
    /// count of loaded entries: when index reaches it, Next asks for another page. FindUrl and
    /// FindSearch set it high so that never happens in those modes.
    /// </summary>
    private int skip;

    // Think like stage list then go back/forward
    public List<NCMBObject> list = new List<NCMBObject>();
    /// <summary>
    /// Position of the current stage in list; -1 marks an empty result, which IsReady reports as
    /// not ready.
    /// </summary>
    public int index;
    /// <summary>
    /// Kept between calls so Find(Finder.Creator) can page on through the last creator's stages,
    /// and so NameOfFinderTargetCreator can read that creator's name.
    /// </summary>
    private NCMBObject lastFinderTargetCreator;
    /// <summary>
    /// Counters for one FindLike batch: fetches started, succeeded and failed.
    /// </summary>
    private int fetchCount;
    private int fetchSuccess;
    private int fetchLost;

    public bool IsReady()
    {
        if (finder == Finder.None) return false;
        if (index < 0) return false;
        return true;
    }
    public NCMBObject Object()
    {
        return Object(index);
    }
    public NCMBObject Object(int i)
    {
        return list[i];
    }
    public string Id()
    {
        return Object().ObjectId;
    }

    /// <summary>
    /// Only the first call builds the object, and DontDestroyOnLoad keeps it alive across scene
    /// loads.
    /// </summary>
    public static void Create()
    {
        if (I != null) return;

        var go = new GameObject("SVStage");
        I = go.AddComponent<SVStage>();
        DontDestroyOnLoad(go);
    }

    /// <summary>
    /// Builds a new StageClass record with every play counter at zero, hot1K seeded at 1000 and the
    /// uploader as placeholder top scorer, then saves it. The object is returned before the save
    /// completes. On success SVUser.I.Share receives callback; on failure the error is shown and
    /// callback never runs.
    /// </summary>
    public NCMBObject ShareUpload(string title, int number, string stageData, int stageEnvs, SVSucceed callback)
    {
        var obj = new NCMBObject("StageClass");
        var user = SVUser.I.GetUserClass();
        var displayName = SVUser.I.GetDisplayName();
        obj.Add("title", title);
        obj.Add("userClass", user);
        obj.Add("userName", displayName);
        obj.Add("number", number);
        obj.Add("stageData", stageData);
        obj.Add("stageEnvs", stageEnvs);
        obj.Add("plays", 0);
        obj.Add("clears", 0);
        obj.Add("players", 0);
        obj.Add("likes", 0);
        obj.Add("hot1K", 1000);
        obj.Add("hardRate100K", 0);
        obj.Add("topScore", 0);
        obj.Add("topScoreUser", user);
        obj.Add("topScoreName", " - ");
        obj.Add("topScoreRnr", 0);
        obj.Add("fair", EditMap.IsFairStageData(stageData));
        obj.Add("fame1M", 0);
        // GetMatchText reads title and userName back from obj, so this line must stay after both
        // are added.
        obj.Add("matchText", GetMatchText(obj));
        obj.Add("autoRun", EditMap.IsAutoRunStageData(stageData));
        SVStateUI.I.ShowBusy();
        obj.Save(e =>
        {
            if (e != null)
            {
                SVStateUI.I.ShowError(e);
            }
            else
            {
                SVStateUI.I.HideBusy();
                SVUser.I.Share(callback);
            }
        });
        return obj;
    }

    /// <summary>
    /// Joins title and userName with a space, lowercases the result with invariant culture and
    /// passes it through SVRegex.GetNoMetaString; "Stage A" by "Bob" reaches that filter as "stage
    /// a bob".
    /// </summary>
    public string GetMatchText(NCMBObject obj)
    {
        return SVRegex.GetNoMetaString(((string)obj["title"]+" "+(string)obj["userName"]).ToLowerInvariant());
    }

    /// <summary>
    /// Requests the next page for mode f and appends it to list. Creator, Like and Url hand off to
    /// their own methods. Search returns without calling callback, because search results come only
    /// from FindSearch, and None logs an error.
    /// </summary>
    public void Find(Finder f, SVSucceed callback)
    {
        Debug.Log("Find()"+f);
        if (f == Finder.Creator)
        {
            FindCreator(lastFinderTargetCreator, callback);
            return;
        }
		// Switching modes clears paging and list. Calling again with the same mode keeps both, so
		// the query below asks for the following page.
		if (finder != f)
        {
            finder = f;
            skip = 0;
            if (list != null) list.RemoveAll(o => true);
            list = new List<NCMBObject>();
            index = 0;
        }
        var query = new NCMBQuery<NCMBObject>("StageClass");
        switch (f)
        {
            case Finder.Hot:
                query.OrderByDescending("hot1K");
                break;
            case Finder.New:
                query.OrderByDescending("createDate");
                break;
            case Finder.Hard:
                query.OrderByDescending("hardRate100K");
                break;
            case Finder.Fame:
                query.OrderByDescending("fame1M");
                break;
            case Finder.Self:
                // Keeps stages whose userClass equals the current user's exUserClass value.
                query.WhereEqualTo("userClass", NCMBUser.CurrentUser["exUserClass"]);
                query.OrderByDescending("createDate");
                break;
            case Finder.Like:
                FindLike(callback);
                return;
            case Finder.Url:
                FindUrl(callback);
                return;
            case Finder.Search:
                return;
            default:
                Debug.LogError(f);
                return;
        }
        // Unless the saved trapSwitch setting is nonzero, every mode except Self keeps only stages
        // whose fair field compares greater than false.
        if (f != Finder.Self && EJSaveData.GetInt("trapSwitch", 0)==0) query.WhereGreaterThan("fair", false);
        query.Limit = SVInfo.I.FindLimit();
        query.Skip = skip;
        // skip moves forward before the request so the next call asks for the page after this one,
        // and Find(query) takes it back on failure. With a limit of 20, the first call queries
        // skip 0 and leaves skip at 20.
        skip += query.Limit;
        Find(query, callback);
    }

    public void Find(NCMBQuery<NCMBObject> query, SVSucceed callback)
    {
        SVStateUI.I.ShowBusy();
        query.FindAsync((objList, e) =>
        {
            if (e != null)
            {
                // After a failure, index points at the last loaded stage (or -1 if none) and skip
                // is restored, so the same page is requested again next time.
                index = list.Count - 1;
                skip -= query.Limit;
                SVStateUI.I.ShowError(e);
            }
            else
            {
                Debug.Log("Find() Success "+finder);
                if(objList.Any())
                {
                    foreach (var o in objList)
                    {
                        list.Add(o);
                    }
                }else{
                    // An empty page means the results have run out: index goes back to the first
                    // stage, or to -1 when nothing was ever found.
                    index = list.Any() ? 0 : -1;
                }
                Debug.Log("Find Success currentIndex="+index+" / Count="+list.Count);
                SVStateUI.I.HideBusy();
                if (callback != null) callback();
            }
        });
    }

    /// <summary>
    /// Fetches the creator record first, which also loads the displayName that
    /// NameOfFinderTargetCreator reads, then queries that creator's stages newest first. Paging
    /// restarts only when the mode was not Creator or the creator is a different one.
    /// </summary>
    public void FindCreator(NCMBObject creator, SVSucceed callback)
    {
        Debug.Log("FindCreator() "+creator.ObjectId+"\n"+creator);
        SVStateUI.I.ShowBusy();
        creator.FetchAsync(e =>
        {
            if (e != null)
            {
                SVStateUI.I.ShowError(e);
            }
            else
            {
                SVStateUI.I.HideBusy();
                var query = new NCMBQuery<NCMBObject>("StageClass");
                // On the first call there is no earlier creator to compare with, so this creator
                // counts as the last one.
                if (lastFinderTargetCreator == null)
                {
                    lastFinderTargetCreator = creator;
                }
                if(finder != Finder.Creator || creator.ObjectId != lastFinderTargetCreator.ObjectId)
                {
                    finder = Finder.Creator;
                    skip = 0;
                    if (list != null) list.RemoveAll(o => true);
                    list = new List<NCMBObject>();
                    index = 0;
                }
                if (EJSaveData.GetInt("trapSwitch", 0) == 0) query.WhereGreaterThan("fair", false);
                query.WhereEqualTo("userClass", creator);
                query.OrderByDescending("createDate");
                query.Limit = SVInfo.I.FindLimit();
                query.Skip = skip;
                skip += query.Limit;
                Find(query, callback);
                lastFinderTargetCreator = creator;
            }
        });
    }

    public string NameOfFinderTargetCreator()
    {
        return (string)lastFinderTargetCreator["displayName"];
    }

    /// <summary>
    /// Pages through the stages the user has liked. The first call turns the like ids into
    /// unfetched placeholders, in reverse of the stored order. Each call then fetches up to ten
    /// records that are not loaded yet. Failed fetches are dropped from list, and skip grows by the
    /// number of successes, so Next asks for more once index reaches the loaded count.
    /// </summary>
    public void FindLike(SVSucceed callback)
    {
        var likes = SVUser.I.GetLikes();
        // A likes array of length 1 or less counts as no favourites. list becomes null here, so
        // Next refuses to move, and the finder is cleared, so the next call starts afresh.
        if (likes.Length <= 1)
        {
            list = null;
            finder = Finder.None;
            index = -1;
            if (callback != null) callback();
            return;
        }
        // Placeholders are built only while list is empty, so later calls reuse the records
        // already fetched.
        if (list.Count == 0)
        {
            foreach (var oid in likes)
            {
                if (oid == "0" || oid.Substring(0, 1) == "-") continue;
                list.Add(NCMBObject.CreateWithoutData("StageClass", oid));
            }
            list.Reverse();
        }
        fetchCount = 0;
        fetchSuccess = 0;
        fetchLost = 0;
        SVStateUI.I.ShowBusy();
        foreach (var obj in list)
        {
            // A record with no UpdateDate has not been fetched yet; loaded records are skipped and
            // don't count toward the ten.
            if (obj.UpdateDate != null) continue;
            obj.FetchAsync(e =>
            {
                if (e != null)
                {
                    Debug.Log("error objIX="+list.IndexOf(obj)+" ObjId=" + obj.ObjectId + " " + e.ErrorCode + e.ErrorMessage);
                    list.Remove(obj);
                    fetchLost++;
                }
                else fetchSuccess++;
                // Each reply checks whether every started fetch has reported. Only the last reply
                // hides the busy panel and runs callback.
                if (fetchCount == fetchSuccess + fetchLost)
                {
                    SVStateUI.I.HideBusy();
                    skip += fetchSuccess;
                    if (callback != null) callback();
                }
            });
            if (++fetchCount >= 10) break; // for data efficient and search speed
        }
        // No fetch was started because every placeholder is already loaded, so index is held at
        // skip - 1, the last loaded entry, and callback runs at once.
        if (fetchCount == 0)
        {
            SVStateUI.I.HideBusy();
            if (index >= skip) index = skip - 1;
            if (callback != null) callback();
        }
    }

    /// <summary>
    /// Loads the single stage named by MyUrlReceiver.stageID into a fresh one-item list. On failure
    /// the entry is removed and the stored id is cleared, and callback runs only on success.
    /// </summary>
    private void FindUrl(SVSucceed callback)
    {
        var obj = NCMBObject.CreateWithoutData("StageClass", MyUrlReceiver.stageID);
        list = new List<NCMBObject>();
        list.Add(obj);
        index = 0;
        skip = 50; // to no need more search
        SVStateUI.I.ShowBusy();
        obj.FetchAsync(e =>
        {
            if (e != null)
            {
                SVStateUI.I.ShowError(e);
                list.Remove(obj);
                MyUrlReceiver.stageID = null;
            }
            else
            {
                SVStateUI.I.HideBusy();
                if (callback != null) callback();
            }
        });
    }

    /// <summary>
    /// Steps back without fetching and stops at 0.
    /// </summary>
    public void Prev(SVSucceed callback)
    {
        if (0 < index) index--;
        Debug.Log("currentIndex="+index);
        if (callback != null) callback();
    }

    /// <summary>
    /// Example with a limit of 20: after the first page skip is 20, so moving from 19 to 20 calls
    /// Find, which appends the next page. From index 1000 on, no more pages are requested and index
    /// is held at the last entry.
    /// </summary>
    public void Next(SVSucceed callback)
    {
        if (list == null || !list.Any())
        {
            Debug.LogError("Cant get next");
            return;
        }
        index++;
        if (skip <= index && index < 1000)
        {
            Debug.Log("Next() -> Find() currentIndex="+index);
            Find(finder, callback);
        }
        else
        {
            if (list.Count <= index) index = list.Count - 1;
            Debug.Log("Next() currentIndex="+index);
            if (callback != null) callback();
        }
    }

    public static string searchingWord { get; private set; }
    public void FindSearch(string keyword, SVSucceed callback)
    {
        // Repeating the current search does nothing, not even call callback.
        if(searchingWord==keyword && finder==Finder.Search) return;
        searchingWord = keyword;
        finder = Finder.Search;
        // A skip of 10000 keeps Next from calling Find, which would return at once for Search.
        skip = 10000;
        index = 0;
        if (list != null) list.RemoveAll(o => true);
        RegexSearch(keyword, callback);
    }

    /// <summary>
    /// Returns without callback when GetCsvSearchword yields nothing; otherwise list is replaced by
    /// SVRegex.list once the regex search reports back.
    /// </summary>
    private void RegexSearch(string keyword, SVSucceed callback)
    {
        Debug.Log("Regex("+keyword+")");
        var csv = SVRegex.GetCsvSearchword(keyword);
        if (string.IsNullOrEmpty(csv)) return;
        SVRegex.RegexSearch(csv, ()=>
        {
            list = SVRegex.list;
            if (callback != null) callback();
        });
    }

    /// <summary>
    /// Increment changes only the local object; the server sees the count when Save runs.
    /// </summary>
    public void IncPlays(SVSucceed callback)
    {
        Object().Increment("plays", 1);
        if (callback != null) callback();
    }

    public void IncClears()
    {
        Object().Increment("clears", 1);
    }

    public bool CheckHiScore(long score)
    {
        return ((long)Object()["topScore"]) < score;
    }

    /// <summary>
    /// Makes the current user the top scorer, stores the runner as a long and saves, which also
    /// refreshes the derived fields.
    /// </summary>
    public void UploadHiScore(long score, Runner.Type runner, SVSucceed callback)
    {
        var o = Object();
        o["topScore"] = score;
        o["topScoreUser"] = SVUser.I.GetUserClass();
        o["topScoreName"] = SVUser.I.GetDisplayName();
        o["topScoreRnr"] = (long)runner;
        Save(callback);
    }

    public void IncPlayersPlays(SVSucceed callback)
    {
        Object().Increment("players", 1);
        IncPlays(callback);
    }

    public void IncLikes(SVSucceed callback)
    {
        var o = Object();
        o.Increment("likes", 1);
        IncHotOnLike(o);
        Save(callback);
    }

    public float ClearRate()
    {
        return ClearRate(Object());
    }

    /// <summary>
    /// Both counts are floored at 1, so 0 clears out of 0 plays is passed to Rate as (1, 1).
    /// </summary>
    public float ClearRate(NCMBObject obj)
    {
        int c = Mathf.Max(SVExtension.GetInt(obj, "clears"), 1);
        int p = Mathf.Max(SVExtension.GetInt(obj, "plays"), 1);
        return Rate(c, p);
    }

    public float LikeRate()
    {
        return LikeRate(Object());
    }

    public float LikeRate(NCMBObject obj)
    {
        int n = Mathf.Max(SVExtension.GetInt(obj, "likes"), 1);
        int d = Mathf.Max(SVExtension.GetInt(obj, "players"), 1);
        return Rate(n, d);
    }

    private void IncHotOnLike()
    {
        IncHotOnLike(Object());
    }

    /// <summary>
    /// The like's weight comes from the liker's login count: 1 + min(logins, 200) / 200, so 50
    /// logins gives 1.25 and 200 or more gives 2. It is cut to 0.2 when IsNewComer is true, and
    /// IsRendavex replaces it with GodBless because that check comes last. The weight times
    /// HotRecLikeMulti is added to hot1K.
    /// </summary>
    private void IncHotOnLike(NCMBObject obj)
    {
        var u = SVUser.I.GetLogins();
        float u01 = 1f + ExMath.Clamp(u, 0, 200) / 200f;
        if (SVUser.I.IsNewComer()) u01 = 0.2f;
        if (SVUser.I.IsRendavex()) u01 = SVInfo.I.GodBless();
        float d1k = SVInfo.I.HotRecLikeMulti() * u01;
        SVExtension.IncFixfloat(obj, "hot1K", d1k);
        Debug.Log("IncHotOnLike() d="+d1k+" likeMulti="+SVInfo.I.HotRecLikeMulti()+" co="+u01);
    }

    /// <summary>
    /// Harder stages pay more. If ClearRate gives 0.05, then 0.95^12 is about 0.54, which gives
    /// 108. Below 100 the reward is a flat 100 for at least 15 seconds of play, else 0, and
    /// clearing the same stage as last time pays 0. The last step rounds to the nearest ten, so 108
    /// becomes 110.
    /// </summary>
    public int CalcClearBonusCoin(int playSec, string previousClearedStageID)
    {
        var clearRate = ClearRate();
        float hardPow = Mathf.Pow(1f - clearRate, 12f);
        int cost = Mathf.RoundToInt(hardPow * 200f);
        Debug.Log("ClearBonus =" + cost + " hardRate^N=" + hardPow);
        if (cost < 100) cost = 15 <= playSec ? 100 : 0;
        if (previousClearedStageID == Object().ObjectId) cost = 0;
        cost = (cost + 5) / 10 * 10;
        return cost;
    }

    /// <summary>
    /// Twice the play count, kept between 100 and 2000: 30 plays gives 100, 600 gives 1200.
    /// </summary>
    public int CalcHiscoreBonusCoin()
    {
        int play = (int)((long)Object()["plays"]);
        int cost = ExMath.Clamp(play*2, 100, 2000);
        Debug.Log("CalcHiscoreBonusCoin()=" + cost+" plays="+play);
        return cost;
    }

    // getters local only
    public float GetHardRate()
    {
        return GetHardRate(Object());
    }

    /// <summary>
    /// hardRate100K is overwritten only when the fixed value differs, and the key must already hold
    /// a long for the comparison cast.
    /// </summary>
    public float GetHardRate(NCMBObject obj)
    {
        var r = 1 - ClearRate(obj);
        long m = SVExtension.GetFixlong(r * 100f);
        if ((long)obj["hardRate100K"] != m) obj["hardRate100K"] = m;
        return r;
    }

    public float GetFamePoint()
    {
        return GetFamePoint(Object());
    }

    /// <summary>
    /// A weighted sum of like rate, hardness, a like-count term, the IsGodLike flag and fairness,
    /// with weights from SVInfo. Players are floored at 200, so 10 likes among 50 players counts as
    /// 10/200 = 0.05. likeC grows with likes up to 200; 100 likes gives 0.5. A negative hot1K
    /// scales the result by FameBanCo.
    /// </summary>
    public float GetFamePoint(NCMBObject obj)
    {
        int l = SVExtension.GetInt(obj, "likes");
        int p = Mathf.Max(SVExtension.GetInt(obj, "players"), 200);
        float likeRate = (float)l / p;
        float hardRate = 1 - ClearRate(obj);
        float likeC = Mathf.Clamp01(l/200f);
        float god = SVInfo.I.IsGodLike(obj.ObjectId)?1f:0f;
        float fair = GetFair(obj) ? 1f : 0f;
        float fame = likeRate * SVInfo.I.FameCoLike() + hardRate * SVInfo.I.FameCoHard() + likeC * SVInfo.I.FameCoBase() + god * SVInfo.I.FameCoGod() + fair * SVInfo.I.FameCoFair();
        if (SVExtension.GetFixfloat(obj, "hot1K") < 0)
        {
            fame *= SVInfo.I.FameBanCo();
            Debug.Log("fameBan fame="+fame+" hot1K="+ SVExtension.GetFixfloat(obj, "hot1K"));
        }
        // Stored as fame times one million, truncated to a long. It is added when the key is
        // missing and otherwise overwritten only when it changes.
        long m = (long) (fame * 1000f * 1000f);
        if(!obj.ContainsKey("fame1M")) obj.Add("fame1M", m);
        else if ((long)obj["fame1M"] != m) obj["fame1M"] = m;
        return fame;
    }
    public bool GetFair(NCMBObject obj)
    {
        // Records without a fair field get it computed from stageData.
        if(!obj.ContainsKey("fair")) obj["fair"] = EditMap.IsFairStageData((string)obj["stageData"]);
        return (bool)obj["fair"];
    }
    /// <summary>
    /// Sets matchText only when it is absent and returns whether it did; an existing value is never
    /// refreshed, even if the title changes.
    /// </summary>
    public bool UpdateMatchText(NCMBObject obj)
    {
        var text = GetMatchText(obj);
        if(!obj.ContainsKey("matchText"))
        {
            obj["matchText"] = text;
            return true;
        }
        return false;
    }

    public void LoadFetch(SVSucceed callback)
    {
        LoadFetch(Object(), callback);
    }

    private void LoadFetch(NCMBObject obj, SVSucceed callback)
    {
        SVStateUI.I.ShowBusy();
        obj.FetchAsync(e =>
        {
            if (e != null)
            {
                SVStateUI.I.ShowError(e);
            }
            else
            {
                SVStateUI.I.HideBusy();
                if (callback != null) callback();
            }
        });
    }

    public void Save(SVSucceed callback)
    {
        Save(Object(), callback);
    }

    /// <summary>
    /// Shows the busy panel only if it isn't already up, and hides it only in that case, so a
    /// caller that showed it keeps control. The derived fields are refreshed first so they go out
    /// in the same save.
    /// </summary>
    private void Save(NCMBObject obj, SVSucceed callback)
    {
        bool show = !SVStateUI.I.IsBusy();
        if (show) SVStateUI.I.ShowBusy();
        GetHardRate(obj); // apply hardRate, need Save
        GetFamePoint(obj); // apply fame, need Save
        GetFair(obj);
        UpdateMatchText(obj);
        obj.SaveAsync(e =>
        {
            if (e != null)
            {
                SVStateUI.I.ShowError(e);
            }
            else
            {
                if (show && SVStateUI.I != null) SVStateUI.I.HideBusy();
                if (callback != null) callback();
            }
        });
    }

    /// <summary>
    /// Builds share text from the current stage's title and uploader, a link carrying the object
    /// id, the localized Hash entry and a fixed tag, then starts SocialManager.CaptureShare as a
    /// coroutine on this component.
    /// </summary>
    public void SNSCaptureShare()
    {
        var o = SVStage.I.Object();
        var title = (string)o["title"];
        var displayName = (string)o["userName"];
        string shareUrl = "http://stages.example/smr.html?stg="+ o.ObjectId;
        string text = title + "(" + displayName + ")\n" + shareUrl + "\n" + Localization.instance.Get("Hash") + " #ピコランステージ" + "\n";
		StartCoroutine(SocialManager.CaptureShare( text ));
    }

    public IEnumerator SetupStages()
    {
        yield break;
    }

    public IEnumerator SetupMatchText()
    {
        yield break;
    }
}
