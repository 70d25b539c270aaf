using UnityEngine;

/// <summary>
/// Plays the sound effects and the one music track. Created once and kept across scenes; clips
/// are loaded from Resources "Sound/seNN" and "Sound/bgmNN".
/// </summary>
public class SoundManager : MonoBehaviour {

	// Sound effect ids; each name carries its number.
	public static class ID {
		public const int s05_Coin = 5;
		public const int s16_Itmfj = 16;
		public const int s17_Itmf = 17;
		public const int s19_Drop = 19;
	}

	// Enemy sound effect ids.
	public enum Se {
		PressEnemy = 3,
		PressHelmet = 4,
		PressNinja = 4,
		PressFlower = 4,
		BossMove = 7,
		PacLion = 8,
		PressGhost = 14,
		NinjaShot = 28,
	}

	public static SoundManager I { get; private set; }

	// The music id playing; -1 after MusicStop.
	public int musicIndex { get; private set; } = -1;

	AudioSource music;
	AudioSource[] channels = new AudioSource[8];
	int channel;
	double musicTime;	// double, so 180 frames of 1/60 s add up to 3
	bool musicPaused;

	public static void Create() {
		if ( I != null ) {
			return;
		}
		GameObject obj = new GameObject( "SoundManager" );
		DontDestroyOnLoad( obj );
		I = obj.AddComponent<SoundManager>();
	}

	void Awake() {
		music = gameObject.AddComponent<AudioSource>();
		for ( int i = 0; i < channels.Length; ++i ) {
			channels[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	// Counts on its own, since a clip's time goes back to 0 when it ends.
	void Update() {
		if ( !musicPaused ) {
			musicTime += Time.deltaTime;
		}
	}

	// Effects take the channels in turn, so a new one cuts off the oldest.
	public void SoundPlay( int id, float volume = 1f ) {
		AudioSource s = channels[channel];
		channel = (channel+1) % channels.Length;
		s.clip = Resources.Load( "Sound/se" + id.ToString( "00" ), typeof(AudioClip) ) as AudioClip;
		s.volume = volume;
		s.Play();
	}

	public void SoundPlay( uint id, float volume ) {
		SoundPlay( (int)id, volume );
	}

	public void MusicPlay( uint id, bool loop, float volume ) {
		musicIndex = (int)id;
		music.clip = Resources.Load( "Sound/bgm" + id.ToString( "00" ), typeof(AudioClip) ) as AudioClip;
		music.loop = loop;
		music.volume = volume;
		music.Play();
		musicTime = 0;
		musicPaused = false;
	}

	public void MusicStop() {
		music.Stop();
		musicIndex = -1;
	}

	public void MusicPause( bool pause ) {
		if ( pause ) {
			music.Pause();
		} else {
			music.UnPause();
		}
		musicPaused = pause;
	}

	// Seconds since MusicPlay, not counting pauses; still counting after the clip ends.
	public float MusicTime() {
		return (float)musicTime;
	}
}
