/*
 * Sets up a play session. Awake publishes the instance, clears the pause, fixes 60 fps, creates
 * shared managers, spawns the runner for Game.runnerType, builds the preset stage maps or a user
 * map, and drops equipped boost items at the runner. Start then runs as a coroutine. For user
 * stages it first places the camera and holds the game suspended for one second, then it picks and
 * starts the music.
 */
using System.Collections;
using UnityEngine;

/**************************************/
public class PlayScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Transform() reads it, so callers must run after this scene's Awake.
    /// </summary>
    public static PlayScene This { get; private set; }

    /**************************************/
    public static Transform Transform()
    {
        return This.gameObject.transform;
    }

    /**************************************/
    void Awake()
    {
        This = this;

        GameBehaviour.SetPause(false);
        Application.targetFrameRate = 60;
        SoundManager.Create();
        UITouch.Create();
        AttackManager.Initialize ();

        Game.userStageAutoRun = Map.IsUserStageAutoRun();

        // The runner is created before the map because CreateUserMap takes it as an argument.
        var runner = Runner.Create(Game.runnerType);
        if (Game.IsUsersWorld() == false)
        {
            Map.CreateStageMaps(Game.world);    // ステージ全部
        }
        else
        {
            Map.CreateUserMap(runner); // ユーザーステージ
        }

        // The position is read after the map is built, and each equipped boost item spawns there.
        var pos = Runner.Position();

        // 装備
        if (Game.equips[(int)Game.Boost.SinkJump]) { Item.Create(pos.x, pos.y, Item.Type.Cherry); }
        if (Game.equips[(int)Game.Boost.WallJump]) { Item.Create(pos.x, pos.y, Item.Type.Melon); }
        if (Game.equips[(int)Game.Boost.Candy]) { Item.Create(pos.x, pos.y, Item.Type.Candy); }
    }
    
    /**************************************/
    IEnumerator Start()
    {
        if (Game.IsUsersWorld() == true)
        {
            Runner.This.ProcessCamera();

            GameBehaviour.SetSuspend(true);
            yield return new WaitForSeconds(1);
            GameBehaviour.SetSuspend(false);
        }

        // 音楽再生開始
        var aryMusic = new int[]{ (int)Wave.Evil0, (int)Wave.Frog, (int)Wave.Dog };

        // A negative musicID means the map names no track, so the area picks one of three in turn;
        // area 4 gives index 1, Frog. Playback restarts only when the track differs from the one
        // already playing.
        var musicID = MapEnv.This.musicID;
        if(musicID < 0) {
            musicID = aryMusic[Game.area % aryMusic.Length];
        }
        if(musicID != SoundManager.I.musicIndex)
        {
            SoundManager.I.MusicPlay((uint)musicID, true, 0.7f);
        }
    }
}
