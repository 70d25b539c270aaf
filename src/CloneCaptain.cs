/*
 * A walking enemy that runs until the runner is within 128 horizontally. It then hops with
 * vertical speed 4, waits six updates, and dashes left at 6 per update, tilted 45 degrees and
 * leaving dash trails. Movement, landing and the animator come from EnemyWalkBase through
 * StateMove.
 */
using UnityEngine;

public class CloneCaptain : EnemyWalkBase
{
    const float range = 128f;

    public static CloneCaptain Create(float x, float y)
    {
        CloneCaptain instance = (Instantiate(Resources.Load("Prefab/CloneCaptain", typeof(GameObject))) as GameObject).GetComponent<CloneCaptain>();
        instance.Init(x, y);

        return instance;
    }

    protected void Init(float x, float y)
    {
        base.Init(x, y);
        stateMethod = StateRun;
    }

    protected void StateRun()
    {
        // Comparing squares means the trigger works on either side: |dx| <= 128.
        if (ExMath.Sqr(Runner.Position().x - transP.x) <= ExMath.Sqr(range))
        {
            stateMethod = StateDash;
            step = 0;
            SoundManager.I.SoundPlay(8, 0.25f);
            transV.y = 4f;
        }

        StateMove();

        // The x scale is negated after the base move on every running update.
        Util.SetSX(transform, -transform.localScale.x);
        animator.SetBool("landing", landing);
        animator.speed = 3f;
    }

    protected void StateDash()
    {
        // Updates 1 to 6 are a wind-up that only moves under StateMove, with a sound on the sixth.
        if (++step <= 6)
        {
            if (step == 6)
                SoundManager.I.SoundPlay(19, 0.8f);
        }

        else
        {
            // The trail is created from the previous velocity times -3 before transV is replaced
            // with the dash velocity.
            EffectDash.Create(new Vector2(transP.x + Rand.FU() * 32f, transP.y + Rand.FS() * 16f), transV * -3f, 40f + Rand.FS() * 16f);
            transV = new Vector2(-6f, 0f);
            // This extra step is added on top of the move StateMove makes.
            transP += (Vector3)transV;
            transform.rotation = Quaternion.Euler(0f, 0f, 45f);
        }

        StateMove();

        // Forces a negative x scale for as long as the dash lasts.
        Util.SetSX(transform, -ExMath.Abs(transform.localScale.x));
        animator.SetBool("landing", landing);
    }
}
