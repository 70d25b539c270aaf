/*
 * A charge ring that shrinks toward its centre while fading in. It starts at scale size/14 with
 * alpha 0.1. Each update it multiplies its scale by scaleCo and adds alpha until alpha passes
 * 0.75, then it is destroyed.
 */
using UnityEngine;

public class EffectCharge : GameBehaviour
{

    SpriteRenderer spRender;

    float scale;
    float scaleCo;
    float alphaD;

    public static EffectCharge Create(float x, float y, float size = 48f, int frame = 3, float scaleCo = 0.75f)
    {
        EffectCharge instance = (Instantiate(Resources.Load("Prefab/EffectCharge", typeof(GameObject))) as GameObject).GetComponent<EffectCharge>();
        instance.Init(x, y, size, frame, scaleCo);

        return instance;
    }

    void Init(float x, float y, float size, int frame, float scaleCo)
    {
        spRender = GetComponent<SpriteRenderer>();
        transform.position = new Vector3(x, y, transform.position.z);

        float frameInv = 1f / frame;

        scale = size * (1f / 14f);
        transform.localScale = new Vector3(scale, scale, 1f);
        this.scaleCo = scaleCo;

        // Spreads 0.65 of alpha over frame updates. For example, frame 3 gives ≈0.217 per update,
        // so alpha reaches about 0.75 after three updates. Because the test is strict, float
        // rounding decides whether removal comes then or one update later.
        alphaD = 0.65f * frameInv;

        spRender.color = new Color(1f, 1f, 1f, 0.1f);
    }

    public override void GameUpdate()
    {
        // The shrink is geometric. With the default 0.75, a size of 48 starts at ≈3.43 and becomes
        // ≈2.57, then ≈1.93.
        scale *= scaleCo;
        transform.localScale = new Vector3(scale, scale, 1f);

        spRender.color = new Color(1f, 1f, 1f, spRender.color.a + alphaD);
        if (spRender.color.a > 0.75f)
        {
            Destroy(gameObject);
        }
    }
}
