/*
 * A sweat droplet thrown with a random velocity. It falls under gravity, fades out, and is
 * destroyed when step reaches 30. The scale argument enlarges the sprite, the throw and the
 * gravity together.
 */
using UnityEngine;

public class EffectSweat : GameBehaviour
{

    SpriteRenderer spRender;

    float scale;

    Vector3 transP;
    Vector2 transV;

    public static EffectSweat Create(float x, float y, float scale = 1f)
    {
        EffectSweat instance = (Instantiate(Resources.Load("Prefab/EffectSweat", typeof(GameObject))) as GameObject).GetComponent<EffectSweat>();
        instance.Init(x, y, scale);

        return instance;
    }

    void Init(float x, float y, float scale)
    {
        spRender = GetComponent<SpriteRenderer>();

        this.scale = scale;

        transP = new Vector3(x, y, transform.position.z);
        transV = new Vector2(Rand.FS() * 1.7f, Rand.FU() * 3f + 0.5f);
        // Scaling both velocity and gravity by the same factor makes the arc grow in proportion
        // with the droplet's size.
        transV *= scale;
        transform.position = transP;

        Util.SetS(transform, transform.localScale.x * scale);
    }

    public override void GameUpdate()
    {
        transV.y -= 0.24f * scale;
        transP += (Vector3)transV;
        transform.position = transP;

        // Alpha is (30-step)/30*2. It is 1 at step 15, above 1 before that, and about 0.07 at step
        // 29.
        spRender.color = new Color(1f, 1f, 1f, ((30 - step) / 30f) * 2f);

        if (++step >= 30)
            Destroy(gameObject);
    }
}
