/*
 * A projectile that each update moves by a fixed velocity, spins 30 degrees, hurts the runner on
 * contact, and disappears on map solids or outside the camera box. A static counter limits how
 * many exist at once: Create returns null at 1500, and OnDestroy gives the slot back.
 */
using UnityEngine;

public class Bullet : GameBehaviour
{
    Vector3 transP;
    Vector2 transV;

    int ix;
    int iy;

    /// <summary>
    /// Incremented only in Create and decremented in OnDestroy, so it tracks live bullets. Callers
    /// of Create must expect null once it reaches totalMax.
    /// </summary>
    public static int total;
    const int totalMax = 1500;

    public static Bullet Create(Vector2 p, Vector2 v, float s = 1f)
    {
        if (total >= totalMax)
        {
            return null;
        }
        total ++;

        Bullet instance = (Instantiate(Resources.Load("Prefab/Bullet", typeof(GameObject))) as GameObject).GetComponent<Bullet>();
        instance.Init(p, v, s);

        return instance;
    }

    protected void Init(Vector2 p, Vector2 v, float s)
    {
        transP.Set(p.x, p.y, transform.position.z);
        transform.position = transP;
        transV = v;
        // A scale of exactly 1 leaves the prefab's own scale untouched.
        if (s != 1f)
            Util.SetS(transform, s);

        stateMethod = StateMove;
    }

    void OnDestroy()
    {
        total --;
    }

    public override void GameUpdate()
    {
        stateMethod();
    }

    void StateMove()
    {
        transP += (Vector3)transV;
        transform.position = transP;
        transform.Rotate(new Vector3(0f, 0f, 30f));

        if (((Vector2)Runner.Position() - (Vector2)transP).sqrMagnitude <= ExMath.Sqr(Runner.Radius()))
        {
            Runner.This.SetDamage();
            // After a hit, the bullet is removed on the next update through StateDestroy rather
            // than at once.
            stateMethod = StateDestroy;
            return;
        }

        int tix, tiy;
        // Cells are computed from the first map only. The map collision test runs only when the
        // bullet enters a new cell, not on every update.
        Map.maps[0].IndexByPosition(out tix, out tiy, (Vector2)transP);

        if (ix != tix || iy != tiy)
        {
            ix = tix;
            iy = tiy;

            foreach (Map map in Map.maps)
            {
                if (map.Collision((Vector2)transP) != Map.Chip.None)
                {
                    Destroy(gameObject);
                    EffectFlash.Create(transP.x, transP.y, 16f);
                }
            }
        }

        // The margin grows with scale, 6 per unit. The bullet is removed when it is more than
        // 120+margin from the camera horizontally or 80+margin vertically; both are squared
        // comparisons.
        float scale = 6f * transform.localScale.x;
        if (ExMath.Sqr(CameraUtil.mainP.x - transP.x) > ExMath.Sqr(120f + scale) ||
            ExMath.Sqr(CameraUtil.mainP.y - transP.y) > ExMath.Sqr(80f + scale))
        {
            Destroy(gameObject);
        }
    }

    void StateDestroy()
    {
        Destroy(gameObject);
    }
}
