// Stand-in for the Unity engine: UnityEngine.Analytics. Nothing is sent; each event is written as one
// line on standard output.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics {
	public static class Analytics {
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			StringBuilder line = new StringBuilder("Analytics ").Append(customEventName);
			if (eventData != null) {
				foreach (KeyValuePair<string, object> kv in eventData)
					line.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
			}
			Console.Out.WriteLine(line.ToString());
		}
	}
}
