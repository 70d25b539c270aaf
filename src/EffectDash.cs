/*
 * A short speed streak that moves at a constant velocity. Its width is size/4 and its height one
 * eighth of that. Each update it flattens its height by half, and it is destroyed a few updates
 * later.
 */
using UnityEngine;

public class EffectDash : GameBehaviour
{

    Vector3 transP;
    Vector2 transV;

    public static EffectDash Create(Vector2 p, Vector2 v, float size = 32f)
    {
        EffectDash instance = (Instantiate(Resources.Load("Prefab/EffectDash", typeof(GameObject))) as GameObject).GetComponent<EffectDash>();
        instance.Init(p, v, size);

        return instance;
    }

    void Init(Vector2 p, Vector2 v, float size)
    {
        this.transP = new Vector3(p.x, p.y, transform.position.z);
        this.transV = v;
        transform.position = new Vector3(p.x, p.y, transform.position.z);

        // For example, the default size of 32 gives x scale 8 and y scale 1.
        float scale = size * 0.25f;
        transform.localScale = new Vector3(scale, scale * 0.125f, 1f);
    }

    public override void GameUpdate()
    {
        transP += (Vector3)transV;
        transform.position = transP;

        // Updates with step at most 1 halve the height. The first update after that destroys the
        // streak, so it lives only a few updates from the starting step.
        if (step <= 1)
        {
            Vector3 localScale = transform.localScale;
            localScale.y *= 0.5f;
            transform.localScale = localScale;
        }

        else
        {
            Destroy(gameObject);
        }

        step++;
    }
}
