// Stand-in for the Unity engine: the enums the game uses, with Unity's numbers.
namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		UpArrow = 273,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303
	}

	public enum SystemLanguage {
		English = 10,
		Japanese = 22
	}

	public enum RuntimePlatform {
		IPhonePlayer = 8,
		LinuxPlayer = 13
	}

	public enum NetworkReachability {
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}
}
