/*
 * A walking enemy that jumps when the runner is ahead of it within 112 in its direction of travel.
 * While airborne it can get one extra boost when the runner comes within 56. After that boost it
 * spins and plays a sound every six updates until it lands, and then it runs again.
 */
using UnityEngine;

public class CloneDuctP : EnemyWalkBase
{
    const float jumpRange = 112f;

    float jumpPower;
    float liftPower;

    public static CloneDuctP Create(float x, float y)
    {
        CloneDuctP instance = (Instantiate(Resources.Load("Prefab/CloneDuctP", typeof(GameObject))) as GameObject).GetComponent<CloneDuctP>();
        instance.Init(x, y);

        return instance;
    }

    protected void Init(float x, float y)
    {
        base.Init(x, y);
        // Gives 4.45 as the starting upward speed of a jump.
        this.jumpPower = 445 * 0.01f;
        this.liftPower = 0.1875f;
        this.gravityCo = 0.835f;
        stateMethod = StateRun;
    }

    protected void StateRun()
    {
        float range = Runner.Position().x - transP.x;
        // && binds tighter than ||, so there are two cases. Either it is moving left with the
        // runner 0 to 112 to its left, or it is moving right with the runner 0 to 112 to its
        // right.
        if (transV.x < 0f && range < 0f && range >= -jumpRange || transV.x > 0f && range > 0f && range <= jumpRange)
        {
            stateMethod = StateJump;
            step = 0;

            transV.y = jumpPower;

            SoundManager.I.SoundPlay(25, 0.8f);
        }

        StateMove();

        Util.SetSX(transform, -transform.localScale.x);
        animator.SetBool("landing", landing);
        animator.speed = 3f;
    }

    protected void StateJump()
    {
        // step 0 means the mid-air boost has not been used yet. Setting step to 1 makes it happen
        // once, resetting vertical speed to 0.875*4.45 ≈ 3.89.
        if (step == 0)
        {
            if (ExMath.Sqr(Runner.Position().x - transP.x) <= ExMath.Sqr(jumpRange * 0.5f))
            {
                step = 1;
                transV.y = jumpPower * 0.875f;
            }
        }

        else
        {
            // The spin is -2160 degrees per second, with its sign taken from the horizontal
            // direction. At 60 updates per second that is 36 degrees per update.
            float checkRV = -2160f * Time.deltaTime * (transV.x > 0 ? 1 : -1);
            transform.Rotate(new Vector3(0f, 0f, checkRV));

            // step goes from 1 to 2 on the first spinning update, so the sound plays then and
            // every six updates after (2, 8, 14…).
            if (++step % 6 == 2)
                SoundManager.I.SoundPlay(18, 0.5f);
        }

        {
            // This block runs every update whatever the step. The lift makes the climb longer only
            // while the enemy is still rising.
            if (transV.y > 0f)
                transV.y += liftPower;

            StateMove();

            // Landing after the peak ends the jump and clears the spin so the runner pose is
            // upright.
            if (transV.y <= 0f && landing)
            {
                stateMethod = StateRun;
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }

            Util.SetSX(transform, -transform.localScale.x);
            animator.SetBool("landing", landing);
        }
    }
}
