// Stand-in for the Unity engine: SystemInfo, a device that names itself as the stand-in.
namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceModel {
			get { return "Stand-in"; }
		}

		public static string operatingSystem {
			get { return "Stand-in"; }
		}
	}
}
