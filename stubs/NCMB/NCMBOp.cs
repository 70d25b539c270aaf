// Stand-in for the NCMB SDK and server: a change to one field (Set, Increment, Add, AddUnique,
// Remove), applied to the object's own value at once and to the stored value when saved.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NCMB {
	internal class NCMBOp {
		public string Key;
		public string Kind;
		public object Value;
		// Sent with a save that has not answered yet
		public bool Sent;

		public NCMBOp(string key, string kind, object value) {
			Key = key;
			Kind = kind;
			Value = value;
		}

		public NCMBOp Encoded() {
			return new NCMBOp(Key, Kind, NCMBValue.Encode(Value));
		}

		// The field's value after this change; on the server lists are List<object>
		public object Apply(object old, bool server) {
			if (Kind == "Set")
				return Value;
			if (Kind == "Increment")
				return Convert.ToInt64(old ?? 0L) + Convert.ToInt64(Value);
			IList list = server ? (IList)new List<object>() : new ArrayList();
			if (old is IList)
				foreach (var x in (IList)old)
					list.Add(x);
			foreach (var x in (IList)Value) {
				bool has = false;
				for (int i = list.Count - 1; i >= 0; i--) {
					if (NCMBValue.Same(list[i], x)) {
						has = true;
						if (Kind == "Remove")
							list.RemoveAt(i);
					}
				}
				if (Kind == "Add" || (Kind == "AddUnique" && !has))
					list.Add(x);
			}
			return list;
		}
	}
}
