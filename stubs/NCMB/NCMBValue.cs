// Stand-in for the NCMB SDK and server: field values as an object holds them (long, double,
// ArrayList, NCMBObject, DateTime) and as the server stores and sends them (REST encoding: long,
// double, List<object>, pointer and date dictionaries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace NCMB {
	internal static class NCMBValue {
		const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

		public static string FormatDate(DateTime d) {
			return d.ToString(DateFormat, CultureInfo.InvariantCulture);
		}

		public static DateTime ParseDate(string s) {
			return DateTime.ParseExact(s, DateFormat, CultureInfo.InvariantCulture);
		}

		// A value the way the server hands it back: whole numbers as long, other numbers as
		// double, lists as ArrayList
		public static object Local(object v) {
			if (v == null || v is string || v is bool || v is DateTime || v is NCMBObject || v is IDictionary)
				return v;
			if (v is float || v is double || v is decimal)
				return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			if (v is IEnumerable) {
				var a = new ArrayList();
				foreach (var x in (IEnumerable)v)
					a.Add(Local(x));
				return a;
			}
			return Convert.ToInt64(v, CultureInfo.InvariantCulture);
		}

		public static object Encode(object v) {
			v = Local(v);
			if (v is DateTime)
				return new Dictionary<string, object> { { "__type", "Date" }, { "iso", FormatDate((DateTime)v) } };
			if (v is NCMBObject) {
				var o = (NCMBObject)v;
				return new Dictionary<string, object> { { "__type", "Pointer" }, { "className", o.ClassName }, { "objectId", o.ObjectId } };
			}
			if (v is IDictionary) {
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in (IDictionary)v)
					d[(string)e.Key] = Encode(e.Value);
				return d;
			}
			if (v is IList) {
				var l = new List<object>();
				foreach (var x in (IList)v)
					l.Add(Encode(x));
				return l;
			}
			return v;
		}

		public static object Decode(object v) {
			if (v is IDictionary) {
				var m = (IDictionary)v;
				var type = m["__type"] as string;
				if (type == "Date")
					return ParseDate((string)m["iso"]);
				if (type == "Pointer")
					return NCMBObject.CreateWithoutData((string)m["className"], (string)m["objectId"]);
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in m)
					d[(string)e.Key] = Decode(e.Value);
				return d;
			}
			if (v is IList) {
				var a = new ArrayList();
				foreach (var x in (IList)v)
					a.Add(Decode(x));
				return a;
			}
			return Local(v);
		}

		// Equal once encoded: pointers by class and objectId, numbers by value
		public static bool Same(object a, object b) {
			return Equal(Encode(a), Encode(b));
		}

		static bool Equal(object a, object b) {
			if (a is IDictionary && b is IDictionary) {
				var da = (IDictionary)a;
				var db = (IDictionary)b;
				if (da.Count != db.Count)
					return false;
				foreach (DictionaryEntry e in da)
					if (!db.Contains(e.Key) || !Equal(e.Value, db[e.Key]))
						return false;
				return true;
			}
			if (a is IList && b is IList) {
				var la = (IList)a;
				var lb = (IList)b;
				if (la.Count != lb.Count)
					return false;
				for (int i = 0; i < la.Count; i++)
					if (!Equal(la[i], lb[i]))
						return false;
				return true;
			}
			if ((a is long || a is double) && (b is long || b is double))
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			return Equals(a, b);
		}
	}
}
