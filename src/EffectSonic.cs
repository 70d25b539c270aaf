/*
 * An expanding ring that starts at alpha 0.75 and scale size/14. Each update it grows by 1.125 and
 * loses 0.5/frame of alpha. It is destroyed once alpha falls below 0.25.
 */
using UnityEngine;

public class EffectSonic : GameBehaviour
{

    SpriteRenderer spRender;

    float alphaD;

    public static EffectSonic Create(float x, float y, float size = 48f, int frame = 2)
    {
        EffectSonic instance = (Instantiate(Resources.Load("Prefab/EffectSonic", typeof(GameObject))) as GameObject).GetComponent<EffectSonic>();
        instance.Init(x, y, size, frame);

        return instance;
    }

    void Init(float x, float y, float size, int frame)
    {

        spRender = GetComponent<SpriteRenderer>();

        // For example, frame 2 gives -0.25 per update. Alpha goes 0.75 → 0.5 → 0.25 → 0, and since
        // 0.25 is not below 0.25, it is removed on the third update.
        this.alphaD = -0.5f / frame;

        spRender.color = new Color(1f, 1f, 1f, 0.75f);

        transform.position = new Vector3(x, y, transform.position.z);

        float scale = size * (1f / 14f);
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    public override void GameUpdate()
    {
        // Growth is uniform, based on the current x scale.
        float scaleX = transform.localScale.x * 1.125f;
        transform.localScale = new Vector3(scaleX, scaleX, 1f);
        spRender.color = new Color(1f, 1f, 1f, spRender.color.a + alphaD);

        if (spRender.color.a < 0.25f)
        {
            Destroy(gameObject);
        }
    }
}
