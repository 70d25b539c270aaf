/*
 * An energy particle attached to a parent that flies in toward the parent's origin. It starts at
 * -20 updates' worth of a random velocity and shrinks that offset by coef each update. It fades in
 * by step and is destroyed at step 20.
 */
using UnityEngine;

public class EffectEnergy : GameBehaviour
{
    const float frames = 20f;

    SpriteRenderer spRender;
    float scale;
    float coef;
    Vector3 localP;

    public static EffectEnergy Create(Transform parent, float scale = 1f, float co = 0.92f)
    {
        EffectEnergy instance = (Instantiate(Resources.Load("Prefab/EffectEnergy", typeof(GameObject))) as GameObject).GetComponent<EffectEnergy>();
        instance.Init(parent, scale, co);

        return instance;
    }

    void Init(Transform parent, float scale, float co)
    {
        // Because it is parented, the particle follows the parent; localPosition is relative to
        // it.
        transform.parent = parent;

        spRender = GetComponent<SpriteRenderer>();
        spRender.color = new Color(1f, 1f, 1f, 0.05f);

        this.scale = scale;
        this.coef = co;

        // The angle is Rand.FS() times π. Speed grows with the scale argument.
        float direction = Rand.FS() * Mathf.PI;
        float speed = (0.25f + Rand.FU()) * 2.56f * scale;

        Vector2 v = new Vector2(Mathf.Cos(direction) * speed, Mathf.Sin(direction) * speed);

        // Starts the particle 20 updates' worth of travel away, on the side opposite v.
        localP = new Vector3(-v.x * frames, -v.y * frames, 0.5f);
        transform.localPosition = localP;

        Util.SetS(transform, transform.localScale.x * scale);
    }

    public override void GameUpdate()
    {
        // Offset shrinks geometrically. With 0.92, after 20 updates about 0.19 of the start
        // remains.
        localP *= coef;
        transform.localPosition = localP;

        ++step;
        // Alpha rises 0.075 per step, passing 1 after step 13.
        spRender.color = new Color(1f, 1f, 1f, step * 0.075f);
        if (step >= 20)
            Destroy(gameObject);
    }
}
