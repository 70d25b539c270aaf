/*
 * Fills the intro labels with the stage number, showing the area counted from 1, and the Game.rest
 * count, finding each label by object name. ExecuteInEditMode makes Start run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameStartUI : MonoBehaviour
{
    void Start()
    {
        GameObject.Find("Label StageStart").GetComponent<UILabel>().text = "STAGE " + Map.worlds[Game.world] + "-" + (Game.area + 1) + " START";
        GameObject.Find("Label xRest").GetComponent<UILabel>().text = "x " + Game.rest;
    }
}
