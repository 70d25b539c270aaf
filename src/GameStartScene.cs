using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStartScene : MonoBehaviour
{
    /// <summary>
    /// Stage intro: plays music 0, creates the runner in a jump pose, suspends game behaviours and
    /// records an analytics event with the world-stage label. Update loads PlayScene once the music
    /// passes 3 seconds.
    /// </summary>
    void Start()
    {
        SoundManager.Create();
        SoundManager.I.MusicPlay(0, false, 0.7f);
        Runner.Create(Game.runnerType).SetJumpPose(-18f, -8f);
        GameBehaviour.SetSuspend(true);
        UnityEngine.Analytics.Analytics.CustomEvent("StageStart2", new System.Collections.Generic.Dictionary<string, object> {
            { "world-stage", Map.worlds[Game.world] + "-" + (Game.area + 1) }
        });
    }

    void Update()
    {
        if (SoundManager.I.MusicTime() >= 3) {
            SceneManager.LoadScene("PlayScene");
        }
    }
}
