// Stand-in for MiniJSON (the JSON reader bundled with the NCMB SDK): Deserialize only, the parsing
// handed to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON {
	public static class Json {
		// Objects give Dictionary<string, object>, arrays List<object>, whole numbers long, other
		// numbers double, then string, bool and null. Date-like strings stay strings.
		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
			return Convert(JToken.ReadFrom(reader));
		}

		static object Convert(JToken token) {
			switch (token.Type) {
			case JTokenType.Object:
				var dict = new Dictionary<string, object>();
				foreach (var pair in (JObject)token) {
					dict[pair.Key] = Convert(pair.Value);
				}
				return dict;
			case JTokenType.Array:
				var list = new List<object>();
				foreach (var item in token) {
					list.Add(Convert(item));
				}
				return list;
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
