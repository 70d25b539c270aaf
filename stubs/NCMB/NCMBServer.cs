// Stand-in for the NCMB SDK and server: the server itself, in process. It keeps the objects of
// each class by objectId in REST encoding, in <persistentDataPath>/ncmb.json (first filled from
// the embedded seed), answers each request on the next frame and runs the script
// regex_search5.js.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NCMB {
	/// <summary>
	/// Keeps every class in memory and in a JSON file under persistentDataPath, not on the remote
	/// backend the NCMB SDK reaches over HTTP, and checks no session, signature or access list on
	/// any request.
	/// </summary>
	internal static class NCMBServer {
		const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		static readonly System.Random random = new System.Random();
		static string dir;
		static Dictionary<string, Dictionary<string, Dictionary<string, object>>> db;
		static DateTime last;

		// Loads the data again when persistentDataPath has changed; the current user goes with it
		public static void Sync() {
			string d = Application.persistentDataPath;
			if (d == dir)
				return;
			dir = d;
			NCMBUser.current = null;
			string file = Path.Combine(dir, "ncmb.json");
			string text;
			if (File.Exists(file))
				text = File.ReadAllText(file);
			else
				using (var s = new StreamReader(typeof(NCMBServer).Assembly.GetManifestResourceStream("NCMB.seed.json")))
					text = s.ReadToEnd();
			var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
			db = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
			foreach (var c in (JObject)JToken.ReadFrom(reader)) {
				var objects = new Dictionary<string, Dictionary<string, object>>();
				foreach (var o in (JObject)c.Value)
					objects[o.Key] = (Dictionary<string, object>)Plain(o.Value);
				db[c.Key] = objects;
			}
		}

		static object Plain(JToken t) {
			if (t is JObject) {
				var d = new Dictionary<string, object>();
				foreach (var p in (JObject)t)
					d[p.Key] = Plain(p.Value);
				return d;
			}
			if (t is JArray)
				return t.Select(Plain).ToList();
			return ((JValue)t).Value;
		}

		static void Write() {
			File.WriteAllText(Path.Combine(dir, "ncmb.json"), JsonConvert.SerializeObject(db, Formatting.Indented));
		}

		// Runs a request on the next frame; offline it fails
		public static void Call<T>(Func<T> work, Action<T, NCMBException> done) {
			EngineHost.Later(() => {
				T result = default(T);
				NCMBException error = null;
				try {
					Sync();
					if (Application.internetReachability == NetworkReachability.NotReachable)
						throw Error("0", "Network unreachable.");
					result = work();
				} catch (NCMBException e) {
					error = e;
				}
				done(result, error);
			});
		}

		static NCMBException Error(string code, string message) {
			var e = new NCMBException(message);
			e.ErrorCode = code;
			return e;
		}

		static Dictionary<string, Dictionary<string, object>> Class(string cls) {
			Dictionary<string, Dictionary<string, object>> c;
			if (!db.TryGetValue(cls, out c))
				db[cls] = c = new Dictionary<string, Dictionary<string, object>>();
			return c;
		}

		static Dictionary<string, object> Stored(string cls, string id) {
			Dictionary<string, object> o = null;
			if (id != null)
				Class(cls).TryGetValue(id, out o);
			return o;
		}

		static object Field(Dictionary<string, object> o, string key) {
			object v;
			o.TryGetValue(key, out v);
			return v;
		}

		// What a client gets: the stored fields but the password
		static Dictionary<string, object> Out(Dictionary<string, object> o) {
			var d = new Dictionary<string, object>(o);
			d.Remove("password");
			return d;
		}

		// Dates strictly rising, to the millisecond
		static string Now() {
			var t = DateTime.UtcNow;
			t = new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerMillisecond);
			if (t <= last)
				t = last.AddMilliseconds(1);
			last = t;
			return NCMBValue.FormatDate(t);
		}

		static string NewId(string cls) {
			var c = new char[16];
			do {
				for (int i = 0; i < c.Length; i++)
					c[i] = IdChars[random.Next(IdChars.Length)];
			} while (Class(cls).ContainsKey(new string(c)));
			return new string(c);
		}

		public static Dictionary<string, object> Get(string cls, string id) {
			var o = Stored(cls, id);
			if (o == null)
				throw Error("E404001", "No data available.");
			return Out(o);
		}

		// Creates the object when id is null; answers objectId, createDate (new ones) and updateDate
		public static Dictionary<string, object> Save(string cls, string id, List<NCMBOp> ops) {
			string now = Now();
			var answer = new Dictionary<string, object>();
			var o = Stored(cls, id);
			if (id == null) {
				id = NewId(cls);
				o = new Dictionary<string, object> { { "objectId", id }, { "createDate", now } };
				Class(cls)[id] = o;
				answer["objectId"] = id;
				answer["createDate"] = now;
			} else if (o == null)
				throw Error("E404001", "No data available.");
			foreach (var op in ops)
				o[op.Key] = op.Apply(Field(o, op.Key), true);
			o["updateDate"] = answer["updateDate"] = now;
			Write();
			return answer;
		}

		public static Dictionary<string, object> SignUp(List<NCMBOp> ops) {
			object name = null;
			foreach (var op in ops)
				if (op.Key == "userName")
					name = op.Value;
			if (Class("user").Values.Any(u => Equals(Field(u, "userName"), name)))
				throw Error("E409001", "userName is duplication.");
			return Save("user", null, ops);
		}

		public static Dictionary<string, object> LogIn(string userName, string password) {
			var u = Class("user").Values.FirstOrDefault(o => Equals(Field(o, "userName"), userName));
			if (u == null || !Equals(Field(u, "password"), password))
				throw Error("E401002", "Authentication error by ID/Pass.");
			return Out(u);
		}

		public static List<Dictionary<string, object>> Find(string cls, Dictionary<string, object> where, string order, int skip, int limit) {
			return Select(cls, o => where.All(w => Match(o, w.Key, w.Value)), order, skip, limit);
		}

		static List<Dictionary<string, object>> Select(string cls, Func<Dictionary<string, object>, bool> match, string order, int skip, int limit) {
			var found = Class(cls).Values.Where(match);
			if (order != null)
				found = found.OrderByDescending(o => Field(o, order), Comparer<object>.Create(Compare));
			return found.Skip(skip).Take(limit > 0 ? limit : 100).Select(Out).ToList();
		}

		static bool Match(Dictionary<string, object> o, string key, object cond) {
			object v = Field(o, key);
			var c = cond as IDictionary;
			if (c != null && c.Contains("$regex"))
				return v is string && Regex.IsMatch((string)v, (string)c["$regex"]);
			if (c != null && c.Contains("$gt")) {
				var a = Key(v);
				var b = Key(c["$gt"]);
				return a != null && b != null && a.GetType() == b.GetType() && Compare(v, c["$gt"]) > 0;
			}
			return o.ContainsKey(key) && NCMBValue.Same(v, cond);
		}

		// What a stored value is ordered by: numbers, false < true, text, dates by their iso text
		static IComparable Key(object v) {
			if (v is long || v is double)
				return Convert.ToDouble(v);
			if (v is bool || v is string)
				return (IComparable)v;
			var d = v as IDictionary;
			return d != null ? d["iso"] as string : null;
		}

		// Missing values lowest, then by kind, then by value
		static int Compare(object x, object y) {
			var a = Key(x);
			var b = Key(y);
			if (a == null || b == null)
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			if (a.GetType() != b.GetType())
				return string.CompareOrdinal(a.GetType().Name, b.GetType().Name);
			if (a is string)
				return string.CompareOrdinal((string)a, (string)b);
			return a.CompareTo(b);
		}

		// regex_search5.js: the objects of classname whose field matches every word of csvword,
		// newest first (up to GameInfo's searchLimit), stored as a SearchResult
		public static byte[] Script(string name, Dictionary<string, string> q) {
			if (name != "regex_search5.js")
				throw Error("E404001", "No such script.");
			var words = q["csvword"].Split(',').Where(w => w != "").ToList();
			string field = q["field"];
			var info = Stored("GameInfo", "lMj0pqHf4FrqoXJE");
			object searchLimit = info != null ? Field(info, "searchLimit") : null;
			var found = Select(q["classname"], o => {
				var s = Field(o, field) as string;
				return s != null && words.All(w => Regex.IsMatch(s, w));
			}, "createDate", 0, searchLimit is long ? (int)(long)searchLimit : 100);
			var result = new List<NCMBOp> {
				new NCMBOp("word", "Set", q["csvword"]),
				new NCMBOp("userName", "Set", q["userName"]),
				new NCMBOp("userClassId", "Set", q["userClassId"]),
				new NCMBOp("result", "Set", JsonConvert.SerializeObject(new Dictionary<string, object> { { "results", found } }))
			};
			var saved = Save("SearchResult", null, result);
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new Dictionary<string, object> { { "searchResultId", saved["objectId"] } }));
		}
	}
}
