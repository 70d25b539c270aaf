/*
 * Builds a breakable floor out of xcount by ycount tile sprites grouped under one object. Each
 * update it waits for the runner to come close. When that happens, it clears the matching cells
 * from the map, plays a flash, a sound and six debris pieces per tile, and then destroys itself.
 * Create loads the prefab and runs Init, which sets every field GameUpdate reads. The floor also
 * removes itself once its right edge falls 120 units behind the camera.
 */
using UnityEngine;

public class BreakFloor : GameBehaviour
{
    Vector3 baseP;
    Vector3 transP;

    Map map;

    int xcount;
    int ycount;

    bool looks;
    Color color;

    float range;

    GameObject[,] childs;

    public static BreakFloor Create(float x, float y, int xc, int yc, bool looks, Map map)
    {
        BreakFloor instance = (Instantiate(Resources.Load("Prefab/Chip/BreakFloor", typeof(GameObject))) as GameObject).GetComponent<BreakFloor>();
        instance.Init(x, y, xc, yc, looks, map);

        return instance;
    }

    protected void Init(float x, float y, int xc, int yc, bool lk, Map m)
    {
        this.map = m;

        this.xcount = xc;
        this.ycount = yc;
        this.looks = lk;
        this.color = looks ? new Color(0.95f, 0.75f, 0.75f, 1f) : new Color(0.97f, 0.97f, 0.97f, 1f);
        // Sets the trigger distance from the floor's width. For example, xcount 5 gives 5*8-16 =
        // 24, and ClampMin is passed 8 as its floor.
        this.range = ExMath.ClampMin((xcount * 8f) - 16f, 8f);
        childs = new GameObject[xcount, ycount];

        // Tile centres are 16 apart, so this is half the span from the first to the last centre.
        // For example, xcount 3 gives 16.
        float xHalf = (xcount - 1) * 0.5f * 16f;

        baseP = new Vector3(x, y, transform.position.z);

        // transP is the horizontal centre of the top row, 8 above it. baseP stays at the top-left
        // tile, because the map lookup in GameUpdate indexes from that corner.
        transP = new Vector3(x + xHalf, y + 8f, transform.position.z);
        transform.position = transP;

        for (int x2 = 0; x2 < xcount; x2 ++)
        {
            for (int y2 = 0; y2 < ycount; y2 ++)
            {
                GameObject block;
                // Row 0 is the top surface and uses prefabFloor. Deeper rows use prefabFloorB and
                // stack 16 lower each.
                if (y2 == 0)
                    block = Instantiate(MapEnv.This.prefabFloor);
                else
                    block = Instantiate(MapEnv.This.prefabFloorB);

                block.transform.position = new Vector3(x + x2 * 16f, y - y2 * 16f, block.transform.position.z);
                block.transform.parent = transform;
                block.GetComponent<SpriteRenderer>().color = color;

                childs[x2, y2] = block;
            }
        }
    }

    public override void GameUpdate()
    {
        float sqrRange = ExMath.Sqr(Runner.Radius() + range);
        Vector2 checkP = (Vector2)transP - (Vector2)Runner.Position();
        // Fires when the runner is within range plus its own radius of the centre, and no more
        // than radius+16 above transP.y, since checkP.y is centre minus runner.
        if (checkP.sqrMagnitude <= sqrRange && checkP.y >= -Runner.Radius() - 16f)
        {
            int ix, iy;
            map.IndexByPosition(out ix, out iy, (Vector2)baseP);
            // Clears columns ix to ix+xcount-1 and rows iy-(ycount-1) to iy, so the grid reaches
            // downward from the top-left cell. The predicate accepts every chip in that box.
            map.DestroyBlocks(ix, ix + (xcount - 1), iy - (ycount - 1), iy,
                (Map.Chip chip) => 
                {
                    return true;
                }, 10);

            EffectFlash.Create(transP.x, transP.y, 64f + xcount * 16f);
            SoundManager.I.SoundPlay(7, 0.8f);

            for (int x = 0; x < xcount; x ++)
            {
                for (int y = 0; y < ycount; y ++)
                {
                    Vector3 p = childs[x, y].transform.position;
                    for (int i = 0; i < 6; i ++)
                        EffectBlock.Create(p.x, p.y);
                }
            }

            // Returning here keeps the off-screen test below from running on an object that is
            // already destroyed.
            Destroy(gameObject);
            return;
        }

        // Compares the right edge, baseP.x + xcount*16, with the camera x.
        if ((baseP.x + xcount * 16f) - CameraUtil.mainP.x <= -120f)
        {
            Destroy(gameObject);
        }
    }
}
