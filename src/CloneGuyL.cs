/*
 * A walking enemy that starts a kick when the runner is ahead of it within 64 in its direction of
 * travel. For 40 updates it eases toward a height 48 above its start and rotates toward -150
 * degrees. During the first 30 of those it emits sonic rings and damages the runner near a point 8
 * to its left. It then keeps turning toward -360 while falling, and returns to running on landing.
 */
using UnityEngine;

public class CloneGuyL : EnemyWalkBase
{
    const float jumpRange = 64f;

    float angleZ;
    float jumpYTarget;

    public static CloneGuyL Create(float x, float y)
    {
        CloneGuyL instance = (Instantiate(Resources.Load("Prefab/CloneGuyL", typeof(GameObject))) as GameObject).GetComponent<CloneGuyL>();
        instance.Init(x, y);

        return instance;
    }

    protected void Init(float x, float y)
    {
        base.Init(x, y);
        this.gravityCo = 0.75f;
        stateMethod = StateRun;
    }

    protected void StateRun()
    {
        float range = Runner.Position().x - transP.x;
        if (transV.x < 0f && range < 0f && range >= -jumpRange || transV.x > 0f && range > 0f && range <= jumpRange)
        {
            stateMethod = StateKick;
            step = 0;
            angleZ = 0;
            // The target height is fixed once, when the kick starts, from the current y.
            jumpYTarget = transP.y + 48f;

            SoundManager.I.SoundPlay(19, 0.8f);
        }

        StateMove();

        Util.SetSX(transform, -transform.localScale.x);
        animator.SetBool("landing", landing);
        animator.speed = 3f;
    }

    protected void StateKick()
    {
        if (++step <= 40)
        {
            // Each update closes one eighth of the gap to -150. For example, 0 becomes -18.75,
            // then -35.16.
            angleZ += ((-150f) - angleZ) * 0.125f;
            transform.rotation = Quaternion.Euler(0, 0, angleZ);

            // Vertical speed is set to a quarter of the remaining gap before StateMove. A gap of
            // 48 gives 12, so the rise slows as the target nears.
            transV.y = (jumpYTarget - transP.y) * 0.25f;

            // The hit check uses runner radius plus 16 around the kick point. A ring appears every
            // fourth update.
            if (step <= 30)
            {
                Vector2 pos = new Vector2(transP.x - 8f, transP.y);
                if (step % 4 == 0)
                    EffectSonic.Create(pos.x, pos.y, 40f, 2);

                if (((Vector2)Runner.Position() - pos).sqrMagnitude <= ExMath.Sqr(Runner.Radius() + 16f))
                    Runner.This.SetDamage();
            }
        }

        else
        {
            // After the kick it closes one sixteenth of the gap to -360 per update, finishing a
            // full turn.
            angleZ += ((-360f) - angleZ) * 0.0625f;
            transform.rotation = Quaternion.Euler(0f, 0f, angleZ);

            if (transV.y <= 0f && landing)
            {
                stateMethod = StateRun;
                // Resets the angle so the next kick starts its easing from 0.
                angleZ = 0f;
                transform.rotation = Quaternion.Euler(0f, 0f, angleZ);
            }
        }

        StateMove();

        Util.SetSX(transform, -transform.localScale.x);
        animator.SetBool("landing", landing);
    }
}
