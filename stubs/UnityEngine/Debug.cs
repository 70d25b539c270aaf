// Stand-in for the Unity engine: Debug. Log lines go to standard error.
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) {
			Write(message);
		}

		public static void LogWarning(object message) {
			Write(message);
		}

		public static void LogError(object message) {
			Write(message);
		}

		static void Write(object message) {
			Console.Error.WriteLine(message == null ? "Null" : message.ToString());
		}
	}
}
