// Stand-in for the Unity engine: UnityEngine.Advertisements.ShowResult.
namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}
}
