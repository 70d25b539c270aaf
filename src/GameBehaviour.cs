using UnityEngine;

/// <summary>
/// Base of the game objects: GameUpdate runs every frame unless the game is paused or suspended.
/// </summary>
public class GameBehaviour : MonoBehaviour {
	static bool paused;
	static bool suspended;

	// True while the player pauses (with the panel) or the game is suspended (no panel).
	public static bool pause { get { return paused || suspended; } }

	// Leaving the pause also ends a suspension.
	public static void SetPause( bool p ) {
		paused = p;
		if ( !p ) {
			suspended = false;
		}
	}

	// Freezes the game logic only; time keeps running.
	public static void SetSuspend( bool s ) {
		suspended = s;
	}

	protected delegate void StateMethod();
	protected StateMethod stateMethod;
	protected int step;

	// Starts idle, so a GameUpdate that calls stateMethod before a state is set (a plain ExBox)
	// does nothing.
	protected GameBehaviour() {
		stateMethod = StateNone;
	}

	protected void StateNone() {
	}

	public virtual void GameUpdate() {
	}

	void Update() {
		if ( !pause ) {
			GameUpdate();
		}
	}
}
