/*
 * A debris chunk thrown with a random velocity. Each update it falls under 0.4 gravity, spins by a
 * fixed random rate, and is destroyed once it drops below y -8. One Create picks among three
 * prefabs that MapEnv.Awake stores; the other loads a single resource and tints it.
 */
using UnityEngine;

public class EffectBlock : GameBehaviour
{
    /// <summary>
    /// Filled by MapEnv.Awake. Create(x, y) needs these slots set first.
    /// </summary>
    public static GameObject[] prefabs = new GameObject[3];

    Vector3 transP;
    Vector2 v;
    float rv;

    public static EffectBlock Create(float x, float y)
    {
        // The prefab is chosen from the slots by Rand.I() modulo 3.
        EffectBlock instance = (Instantiate(prefabs[Rand.I() % 3]) as GameObject).GetComponent<EffectBlock>();
        instance.Init(x, y);

        return instance;
    }

    public static EffectBlock Create(float x, float y, Color color)
    {
        EffectBlock instance = (Instantiate(Resources.Load("Prefab/Chip/EffectBlock0", typeof(GameObject))) as GameObject).GetComponent<EffectBlock>();
        instance.GetComponent<Renderer>().GetComponent<SpriteRenderer>().color = color;
        instance.Init(x, y);

        return instance;
    }

    void Init(float x, float y)
    {
        this.transP = new Vector3(x, y, transform.position.z);
        transform.position = this.transP;

        this.rv = Rand.FS() * 40f;
        // Scales the prefab's own x scale by Rand.FU()*2.1+1.4, uniformly on both axes.
        Util.SetS(transform, transform.localScale.x * (Rand.FU() * 2.1f + 1.4f));

        this.v = new Vector2(Rand.FS() * 6f + 2f, Rand.FS() * 6f + 2f);
    }

    public override void GameUpdate()
    {
        v.y -= 0.4f;
        transP += (Vector3)v;
        transform.position = transP;
        transform.Rotate(new Vector3(0f, 0f, rv));

        // The cutoff is a fixed world y, not relative to the camera.
        if (transP.y < -8f)
            Destroy(gameObject);
    }
}
