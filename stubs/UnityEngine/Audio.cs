// Stand-in for the Unity engine: AudioClip and AudioSource. Nothing is heard: clips are blank and a
// source only keeps what it is given.
namespace UnityEngine {
	public sealed class AudioClip : Object {
		internal AudioClip(string name) {
			objName = name;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;

		public void Play() {
		}

		public void Stop() {
		}

		public void Pause() {
		}

		public void UnPause() {
		}
	}
}
