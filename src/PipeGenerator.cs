/*
 * Pipe that spawns a limited series of Paclions, invaders or ships. Init picks the interval, count
 * and starting state from the map chip. StateCycle counts frames in step and spawns at each
 * interval until the count runs out. Ships wait in StateWatch until the runner is close, then
 * switch to StateCycle.
 */
using UnityEngine;

public class PipeGenerator : GameBehaviour {
	public GameObject[] prefabs;
	Vector3 transP;
	Map.Chip type;
	int genFrame;
	int genCount;

	// 生成 //
	public static PipeGenerator Create( float x, float y, Map.Chip chip ) {
		GameObject prefab = Resources.Load("Prefab/PipeGenerator", typeof(GameObject)) as GameObject;
		PipeGenerator com = Instantiate(prefab).GetComponent<PipeGenerator>();
		com.Init( x, y, chip );
		return com;
	}

	void Init( float x, float y, Map.Chip chip ) {
		// Spawn point sits 8 units right of and 16 below the chip's position.
		transP = new Vector3( x + 8, y - 16, transform.position.z );
		transform.position = transP;
		type = chip;

		// Paclions: 8 every 45 frames. Invaders: 8 every 60 frames. Ships: 3 every 10 frames, but
		// only after the runner arrives.
		switch ( type ) {
		case Map.Chip.PipePaclions:
			stateMethod = StateCycle;
			genFrame = 45;
			genCount = 8;
			break;
		case Map.Chip.PipeInvadors:
			stateMethod = StateCycle;
			genFrame = 60;
			genCount = 8;
			break;
		case Map.Chip.PipeShips:
			stateMethod = StateWatch;
			genFrame = 10;
			genCount = 3;
			break;
		default:
			Debug.LogError( "NOT PIPE GENERATOR TYPE "+ type );
			break;
		}
	}

	//-- GameUpdate --//
	public override void GameUpdate() {
		stateMethod();
	}

	void StateCycle() {
		// Once genCount reaches 0, spawning stops, but the generator stays until it leaves the
		// screen.
		if ( ++step >= genFrame ) {
			step = 0;
			if ( genCount > 0 ) {
				--genCount;
				switch ( type ) {
				case Map.Chip.PipePaclions:
					// The Paclion drifts 0.5 units per frame toward the runner's side and starts
					// with an upward speed of 3.
					Vector2 v = new Vector2( Runner.Position().x - transP.x > 0 ? 0.5f : -0.5f, 3 );
					PacLion.Create( transP.x, transP.y, v );
					SoundManager.I.SoundPlay((int)SoundManager.Se.PacLion,0.5f);
					break;
				case Map.Chip.PipeInvadors:
					PipeGenInvador.Create( transP.x, transP.y );
					SoundManager.I.SoundPlay(18,0.8f);
					break;
				case Map.Chip.PipeShips:
					PipeGenShip.Create( transP.x, transP.y );
					SoundManager.I.SoundPlay(19,0.8f);
					break;
				}
			}
		}
		CheckScreenOut();
	}

	void StateWatch() {
		// Triggers when the runner's x is within its radius plus 18 of the pipe. Setting step to
		// genFrame makes the first ship spawn on the very next frame. Screen-out removal runs only
		// in StateCycle, so it starts after this switch.
		if ( ExMath.Sqr(Runner.Position().x - transP.x) <= ExMath.Sqr(Runner.Radius() + 18) ) {
			stateMethod = StateCycle;
			step = genFrame;
		}
	}


	// 画面外 //
	bool CheckScreenOut() {
		// Only the distance behind the camera counts: a pipe more than 240 units left of the
		// camera is removed.
		if( CameraUtil.mainP.x - transP.x > 240 ){
			Destroy( gameObject );
			return true;
		}
		return false;
	}


}
