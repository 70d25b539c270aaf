// Stand-in for the NCMB SDK and server: a data store object. Fields hold values the way the server
// hands them back; changes wait in a list until a save sends them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NCMB {
	public class NCMBObject {
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		readonly List<NCMBOp> ops = new List<NCMBOp>();

		public string ClassName { get; private set; }
		public string ObjectId { get; set; }
		public DateTime? CreateDate { get; set; }
		public DateTime? UpdateDate { get; private set; }

		public NCMBObject(string className) {
			ClassName = className;
		}

		public static NCMBObject CreateWithoutData(string className, string objectId) {
			return new NCMBObject(className) { ObjectId = objectId };
		}

		public object this[string key] {
			get {
				object v;
				if (!fields.TryGetValue(key, out v))
					throw new NCMBException("The key '" + key + "' has no data.");
				return v;
			}
			set { Perform(new NCMBOp(key, "Set", NCMBValue.Local(value))); }
		}

		public void Add(string key, object value) {
			this[key] = value;
		}

		public bool ContainsKey(string key) {
			return fields.ContainsKey(key);
		}

		public void Increment(string key, long amount) {
			Perform(new NCMBOp(key, "Increment", amount));
		}

		public void AddToList(string key, object value) {
			Perform(new NCMBOp(key, "Add", NCMBValue.Local(new ArrayList { value })));
		}

		public void AddRangeToList(string key, IEnumerable values) {
			Perform(new NCMBOp(key, "Add", NCMBValue.Local(values)));
		}

		public void AddRangeUniqueToList(string key, IEnumerable values) {
			Perform(new NCMBOp(key, "AddUnique", NCMBValue.Local(values)));
		}

		public void RemoveRangeFromList(string key, IEnumerable values) {
			Perform(new NCMBOp(key, "Remove", NCMBValue.Local(values)));
		}

		void Perform(NCMBOp op) {
			ops.Add(op);
			fields[op.Key] = op.Apply(Field(op.Key), false);
		}

		object Field(string key) {
			object v;
			fields.TryGetValue(key, out v);
			return v;
		}

		/// <summary>
		/// Answered from the in-process store on a later frame, whereas the NCMB SDK sends an HTTP
		/// request to the mobile backend.
		/// </summary>
		public void FetchAsync(NCMBCallback callback) {
			string id = ObjectId;
			NCMBServer.Call(() => NCMBServer.Get(ClassName, id), (r, e) => {
				if (e == null)
					_mergeFromServer(r, true);
				if (callback != null)
					callback(e);
			});
		}

		public void Save(NCMBCallback callback) {
			string id = ObjectId;
			Send(sent => NCMBServer.Save(ClassName, id, sent), callback);
		}

		public void SaveAsync(NCMBCallback callback) {
			Save(callback);
		}

		public void SaveAsync() {
			Save(null);
		}

		// Sends the changes not yet sent; they are kept for the next save if the request fails
		internal void Send(Func<List<NCMBOp>, Dictionary<string, object>> request, NCMBCallback callback) {
			var batch = ops.FindAll(o => !o.Sent);
			batch.ForEach(o => o.Sent = true);
			var sent = batch.ConvertAll(o => o.Encoded());
			NCMBServer.Call(() => request(sent), (r, e) => {
				if (e != null)
					batch.ForEach(o => o.Sent = false);
				else {
					ops.RemoveAll(batch.Contains);
					_mergeFromServer(r, false);
				}
				if (callback != null)
					callback(e);
			});
		}

		// Takes the fields of a server answer (REST encoding); changes not yet saved stay on top
		public void _mergeFromServer(Dictionary<string, object> responseDic, bool completeData) {
			foreach (var kv in responseDic) {
				switch (kv.Key) {
				case "objectId":
					ObjectId = (string)kv.Value;
					break;
				case "createDate":
					CreateDate = NCMBValue.ParseDate((string)kv.Value);
					break;
				case "updateDate":
					UpdateDate = NCMBValue.ParseDate((string)kv.Value);
					break;
				default:
					fields[kv.Key] = NCMBValue.Decode(kv.Value);
					break;
				}
			}
			foreach (var op in ops)
				if (responseDic.ContainsKey(op.Key))
					fields[op.Key] = op.Apply(Field(op.Key), false);
		}
	}
}
