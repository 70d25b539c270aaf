/*
 * Holds the prefabs and settings for the scene's current map. On Awake it registers itself in the
 * static This, creates the sky, instantiates whichever cloud layers are set, and fills
 * EffectBlock.prefabs. Other code such as BreakFloor reads the floor prefabs through This, so it
 * relies on this Awake having run.
 */
using UnityEngine;

public class MapEnv : MonoBehaviour
{
    public GameObject prefabFloor;
    public GameObject prefabFloorB;
    public GameObject prefabBlock;
    public GameObject prefabBlockB;
    public GameObject prefabCube;
    public GameObject prefabCubeMetal;
    public GameObject prefabExBox;
    public GameObject prefabEffectBlock0;
    public GameObject prefabEffectBlock1;
    public GameObject prefabEffectBlock2;
    public GameObject prefabSky;
    public GameObject prefabSkyLast;
    public GameObject prefabBGCloud1;
    public GameObject prefabBGCloud2;
    public GameObject prefabBGCloud3;
    public int musicID;
    public int floorType;

    /// <summary>
    /// Set in Awake. If a second MapEnv awakes later, it replaces this reference.
    /// </summary>
    public static MapEnv This
    {
        get; private set;
    }

    // Use this for initialization
    void Awake()
    {
        MapEnv.This = this;

        // Uses the last-sky variant when Game.rest is at most 1 and that prefab exists; otherwise
        // it falls back to the normal sky.
        if (Game.rest <= 1 && prefabSkyLast != null)
            BGSky.Create(prefabSkyLast);
        else
            BGSky.Create(prefabSky);

        // Unity's object-to-bool conversion skips cloud layers that are left empty.
        if (prefabBGCloud1)
            Instantiate(prefabBGCloud1);

        if (prefabBGCloud2)
            Instantiate(prefabBGCloud2);

        if (prefabBGCloud3)
            Instantiate(prefabBGCloud3);

        // Must run before any EffectBlock.Create(x, y), which instantiates from these slots.
        EffectBlock.prefabs[0] = prefabEffectBlock0;
        EffectBlock.prefabs[1] = prefabEffectBlock1;
        EffectBlock.prefabs[2] = prefabEffectBlock2;
    }
}
