/*
 * Goal pole. Init places it and writes a Cube chip into map 0 at its cell. StateStand waits for
 * the runner to touch the pole, then freezes play, shows the finish UI, records edit-test results
 * and adds a time bonus. FinishScene runs 4 seconds later, resumes play and loads the next scene
 * for the current world.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PoleGoal : EnemyWalkBase {
	public static PoleGoal Create( float x, float y )
	{
		GameObject obj = Instantiate( Resources.Load( "Prefab/PoleGoal", typeof(GameObject ) )) as GameObject;
		PoleGoal inst = obj.GetComponent< PoleGoal >();
		inst.Init( x, y );
		return inst;
	}
	protected void Init( float x, float y )
	{
		transP.Set( x, y, transform.position.z );
		transform.position = transP;
		// The cast binds before the division, so x = 40.5 gives 40/16 = 2.
		Map.maps[0].WriteChip( (int)x/16, (int)y/16, Map.Chip.Cube, null );
		stateMethod = StateStand;
	}
	void StateStand()
	{
		Vector2 test = Runner.Position();
		Vector2 sub = test - (Vector2)transP;
		// Measures distance to the nearest point of a vertical segment from the base up to 112
		// above it. A runner 200 above gets sub.y = 200 - 112 = 88.
		sub.y = test.y - (transP.y + Mathf.Clamp( sub.y, 0f, 112f ) );
		if( sub.sqrMagnitude <= ExMath.Sqr( Runner.Radius() ) ){
			stateMethod = StateFinish;
			// The suspend is lifted in FinishScene.
			SetSuspend( true );
			PlaySceneUI.This.ShowFinish( true );
			Runner.This.SetJumpPose( test.x, test.y );
			SoundManager.I.MusicPlay( 8, false, 1f );

			if( Game.IsUsersWorld() ){
				Game.finished = true;
			}
			if( Game.world == Game.worldEdit ){			// EditTest
				int stageHash = EditMap.GetStageHash();
				// Stored as "x,y,milliseconds,hash", with the runner position truncated to ints.
				EJSaveData.SetString( "editTestClear", string.Format( "{0},{1},{2},{3}", (int)test.x, (int)test.y, (int)(Game.playSec * 1000), stageHash ) );
				EJSaveData.Save();
			}

			// Score bonus.
			int frame = Game.playFrame;
			int fs = (int)(Game.playSec*60f);
			// Elapsed seconds * 60 replace playFrame when frame * 1.5 is at or below it. For
			// example, frame 100 and playSec 3 give fs 180, which is at least 150, so frame
			// becomes 180.
			if( (frame*1.5f) <= fs ) frame = fs;
			// The bonus is the total map width minus the frame count, never below 0.
			int bonus = ExMath.ClampMin( (int)Map.mapWidthTotal - frame, 0 );
			Game.score += bonus;
			Debug.Log( "Time Bonus=" + bonus );

			// Invoke finds the method by its name string, so renaming FinishScene breaks this
			// call.
			Invoke( "FinishScene", 4f );
		} else {
			CheckScreenOut();
		}
	}
	void StateFinish()
	{
	}
	void FinishScene()
	{
		GameBehaviour.SetSuspend( false );
		if( Game.world == Game.worldEdit ){
			ShareStageScene.LoadScenePanel( ShareStageScene.Panel.Make );
		}
		if( Game.world == Game.worldUsers ){
			StagePreviewScene.needIncClears = true;
			SceneManager.LoadScene( "StagePreviewScene" );
		}
	}
}
