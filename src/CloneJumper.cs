/*
 * A walking enemy that leaps with upward speed 3.75 when the runner is ahead of it within 64 in
 * its direction of travel. It gets extra lift while rising and goes back to running once it has
 * landed after the peak.
 */
using UnityEngine;

public class CloneJumper : EnemyWalkBase
{
    const float jumpRange = 64f;

    float jumpPower;
    float liftPower;

    public static CloneJumper Create(float x, float y)
    {
        CloneJumper instance = (Instantiate(Resources.Load("Prefab/CloneJumper", typeof(GameObject))) as GameObject).GetComponent<CloneJumper>();
        instance.Init(x, y);

        return instance;
    }


    protected void Init(float x, float y)
    {
        base.Init(x, y);
        this.jumpPower = 375 * 0.01f;
        this.liftPower = 0.1875f;
        this.gravityCo = 0.682f;
        stateMethod = StateRun;
    }

    protected void StateRun()
    {
        float range = Runner.Position().x - transP.x;
        // && binds tighter than ||, so it triggers only when the runner is 0 to 64 away on the
        // side the enemy is moving toward.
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
        // The 0.1875 lift is added only while vertical speed is positive, so it lengthens the
        // climb but not the fall.
        if (transV.y > 0f)
            transV.y += liftPower;

        StateMove();

        // The transV.y test keeps the take-off update, which is still flagged as landed, from
        // ending the jump at once.
        if (transV.y <= 0f && landing)
        {
            stateMethod = StateRun;
        }

        Util.SetSX(transform, -transform.localScale.x);
        animator.SetBool("landing", landing);
    }
}
