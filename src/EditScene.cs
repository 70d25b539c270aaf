/*
 * Sets up the editor scene. Awake fixes the frame rate at 60, stops the music, starts the game
 * state for the edit world, creates EditMap (which loads the saved grid) and leaves the scene
 * unpaused. Pause toggles the game pause and its panel. Play and Save both write the grid with
 * Save before leaving for their scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EditScene : MonoBehaviour
{
    // Inspector
    public GameObject panelPause;

    void Awake()
    {
        Application.targetFrameRate = 60;
        SoundManager.Create();
        SoundManager.I.MusicStop();
        Game.PlayStartInit(Runner.Type.ABE, Game.worldEdit);
        EditMap.Create();
        UITouch.Create();
        // This adds a 32 by 32 touch area at (-111, 71) with priority 99.
        UITouch.This.AddTouchArea(new Vector2(-111, 71), 32, 32, 99);
        GameBehaviour.SetPause(false);
    }
    void OnDestroy()
    {
        // Unpausing here means a paused editor does not leave later scenes paused.
        GameBehaviour.SetPause(false);
    }
    void Update()
    {
    }

    public void OnClickPause()
    {
        bool pause = !GameBehaviour.pause;
        GameBehaviour.SetPause(pause);
        panelPause.SetActive(pause);
    }
    public void OnClickPlay()
    {
        EditMap.I.Save();
        GameBehaviour.SetPause(false);
        Game.PlayStartInit(Runner.Type.ABE, Game.worldEdit);
        SceneManager.LoadScene("PlayScene");
    }
    public void OnClickSave()
    {
        EditMap.I.Save();
        GameBehaviour.SetPause(false);
        ShareStageScene.LoadScenePanel(ShareStageScene.Panel.Make);
    }
    public void OnClickPixel()
    {
    }
    public void OnClickShare()
    {
    }
}
