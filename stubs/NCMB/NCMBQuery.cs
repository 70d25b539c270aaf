// Stand-in for the NCMB SDK and server: a find on one class (conditions, order, skip, limit).
using System.Collections.Generic;

namespace NCMB {
	public class NCMBQuery<T> where T : NCMBObject {
		readonly string className;
		readonly Dictionary<string, object> where = new Dictionary<string, object>();
		string order;

		public int Limit { get; set; }
		public int Skip { get; set; }

		public NCMBQuery(string theClassName) {
			className = theClassName;
		}

		// A value, a pointer, or an operator dictionary such as {"$regex": word}
		public NCMBQuery<T> WhereEqualTo(string key, object value) {
			where[key] = NCMBValue.Encode(value);
			return this;
		}

		public NCMBQuery<T> WhereGreaterThan(string key, object value) {
			where[key] = new Dictionary<string, object> { { "$gt", NCMBValue.Encode(value) } };
			return this;
		}

		public NCMBQuery<T> OrderByDescending(string key) {
			order = key;
			return this;
		}

		public void FindAsync(NCMBQueryCallback<T> callback) {
			var w = new Dictionary<string, object>(where);
			string o = order;
			int skip = Skip, limit = Limit;
			NCMBServer.Call(() => NCMBServer.Find(className, w, o, skip, limit), (found, e) => {
				var list = new List<T>();
				if (e == null) {
					foreach (var d in found) {
						var obj = (T)new NCMBObject(className);
						obj._mergeFromServer(d, true);
						list.Add(obj);
					}
				}
				callback(list, e);
			});
		}
	}
}
