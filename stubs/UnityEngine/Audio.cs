// Stand-in for the Unity engine: AudioClip and AudioSource. Nothing is heard: clips are blank and never
// end, and a playing source's time grows with the frames.
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		internal AudioClip(string name) {
			objName = name;
		}
	}

	public class AudioSource : Behaviour {
		float m_Volume = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] bool paused;
		[NonSerialized] float m_Time;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		public float volume {
			get { return m_Volume; }
			set { m_Volume = value; }
		}

		public bool isPlaying {
			get { return playing && !paused; }
		}

		public float time {
			get { return m_Time; }
			set { m_Time = value; }
		}

		public void Play() {
			playing = true;
			paused = false;
			m_Time = 0f;
		}

		public void Stop() {
			playing = false;
			paused = false;
			m_Time = 0f;
		}

		public void Pause() {
			paused = true;
		}

		public void UnPause() {
			paused = false;
		}

		internal void Advance(float deltaTime) {
			if (isPlaying)
				m_Time += deltaTime;
		}
	}
}
