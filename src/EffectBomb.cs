/*
 * An explosion sprite driven by an Animator, with its animation speed set from the argument. Scale
 * is size/16, so a size of 32 gives 2. A positive "more" spawns that many smaller bursts, one
 * every five frames, around the first. It uses Update rather than GameUpdate and removes itself
 * when its animation finishes.
 */
using UnityEngine;

public class EffectBomb : MonoBehaviour
{

    Animator spAnimator;

    float ctxSize;
    float ctxSpeed;
    int ctxMore;

    int frame;

    public static EffectBomb Create(float x, float y, float size, float speed = 1f, int more = 0)
    {
        EffectBomb instance = (Instantiate(Resources.Load("Prefab/EffectBomb", typeof(GameObject))) as GameObject).GetComponent<EffectBomb>();
        instance.Init(x, y, size, speed, more);

        return instance;
    }

    void Init(float x, float y, float size, float speed, int more)
    {

        spAnimator = GetComponent<Animator>();
        spAnimator.speed = speed;
        transform.position = new Vector3(x, y, transform.position.z);

        Util.SetS(transform, size * (1f / 16f));

        ctxSize = size;
        ctxSpeed = speed;
        ctxMore = more;
    }

    void Update()
    {
        // frame counts only while bursts remain. For example, more 3 spawns children at frames 5,
        // 10 and 15. Children get the default more of 0, so they do not spawn further bursts.
        if (ctxMore > 0 && ++frame == 5)
        {
            ctxMore --;
            frame = 0;
            EffectBomb.Create(transform.position.x + (Rand.FS() * ctxSize * 0.5f), transform.position.y + (Rand.FS() * ctxSize * 0.5f), ctxSize * (0.4f + Rand.FS() * 0.15f), ctxSpeed);
        }

        AnimatorStateInfo info = spAnimator.GetCurrentAnimatorStateInfo(0);
        // normalizedTime of layer 0 reaches 1 at the end of the first play of the animation.
        if (info.normalizedTime >= 1f)
            Destroy(gameObject);
    }
}
