/*
 * A confetti piece placed near y 160 with a random x, colour, spin and size. Each update it drifts
 * under weak gravity and random jitter, slowed by drag. It is removed below y -8.
 */
using UnityEngine;

public class EffectConfetti : GameBehaviour
{

    Vector3 transP;
    Vector2 v;

    Vector3 rv;

    public static EffectConfetti Create()
    {
        EffectConfetti instance = (Instantiate(Resources.Load("Prefab/EffectConfetti", typeof(GameObject))) as GameObject).GetComponent<EffectConfetti>();
        instance.Init();

        return instance;
    }

    void Init()
    {
        Color[] colors = { new Color(1f, 0f, 0.1f, 1f), new Color(0f, 0.8f, 1f, 1f), new Color(1f, 1f, 0.1f, 1f), new Color(1f, 1f, 1f, 1f) };
        GetComponent<Renderer>().GetComponent<SpriteRenderer>().color = colors[Rand.I() % colors.Length];
        transP = new Vector3(Rand.FS() * 120f, 160f + Rand.FU() * 16f, transform.position.z);
        transform.position = transP;

        rv = new Vector3(Rand.FS() * 10f, Rand.FS() * 10f, Rand.FS() * 10f);

        Util.SetS(transform, transform.localScale.x * (0.5f + Rand.FU()));
    }

    public override void GameUpdate()
    {
        // Gravity here is 0.0128 per update, with jitter then added on both axes.
        v.y -= 0.4f * 0.032f;
        v.x += Rand.FS() * 0.1f;
        v.y += Rand.FS() * 0.1f;
        // Drag of 0.97 bounds the fall. With gravity alone, speed settles where v = 0.97(v -
        // 0.0128), which is about -0.41 per update.
        v *= 0.97f;
        transP += (Vector3)v;
        transform.position = transP;
        // rv spins it on all three axes, so the flat sprite appears to tumble.
        transform.Rotate(rv);

        if (transP.y < -8f)
        {
            Destroy(gameObject);
        }
    }
}
