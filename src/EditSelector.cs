/*
 * A scrolling palette of chips. Start sets the singleton and adds an icon for each list entry
 * except None, spaced 20 down the scroller. Update selects a chip when a press lands near the
 * center line and otherwise scrolls: the strip follows a drag and keeps moving after release with
 * decaying speed. When scrolled past either end, the strip eases back into range. EditMap gets its
 * cell prefabs from ChipPrefab.
 */
using UnityEngine;

public class EditSelector : MonoBehaviour
{
    /// <summary>
    /// The order sets the palette layout: entry i sits at y = -i * 20, and the cursor uses the same
    /// spacing. Index 0 is None and has no icon, and selecting it places empty cells.
    /// </summary>
    public static Map.Chip[] chipList = new Map.Chip[] {
        Map.Chip.None,
        Map.Chip.Floor,
        Map.Chip.Block,
        Map.Chip.Cube,
        Map.Chip.CubeMetal,
        Map.Chip.Coin,
        Map.Chip.ExBox,
        Map.Chip.ExBox0Coin,
        Map.Chip.ExBox1Banana,
        Map.Chip.ExBox2Berry,
        Map.Chip.Pac,
        Map.Chip.PacDash,
        Map.Chip.Slyme,
        Map.Chip.SlymeMetal,
        Map.Chip.Helmet,
        Map.Chip.Mask,
        Map.Chip.Ninja,
        Map.Chip.NinjaKun,
        Map.Chip.Invador,
        Map.Chip.InvadorUfo2,
        Map.Chip.InvadorUfo,
        Map.Chip.InvadorBullet,
        Map.Chip.InvadorBullets,
        Map.Chip.InvadorDanmaku,
        Map.Chip.Ghost,
        Map.Chip.GhostPuku,
        Map.Chip.GhostPukuFeint,
        Map.Chip.GhostBullet,
        Map.Chip.GhostRapid,
        Map.Chip.Galaga,
        Map.Chip.Galaga2,
        Map.Chip.Galaga3,
        Map.Chip.GalagaCurve,
        Map.Chip.GalagaReverse,
        Map.Chip.PipeEditL,
        Map.Chip.PipeFlower,
        Map.Chip.PipePaclion,
        Map.Chip.PipePaclions,
        Map.Chip.PipeInvadors,
        Map.Chip.PipeShips,
        Map.Chip.Spike,
        Map.Chip.SpikeCycle,
        Map.Chip.SpikeHide,
        Map.Chip.SpikeMurio,
        Map.Chip.SpikeFall,
        Map.Chip.SpikeFallSneak,
        Map.Chip.JumpBox,
        Map.Chip.WarpA,
        Map.Chip.ExBoxHop,
        Map.Chip.FallCube,
        Map.Chip.FallCubeSneak,
        Map.Chip.HiddenCube,
        Map.Chip.BreakFloor,
        Map.Chip.BreakFloorSneak,
        Map.Chip.MegaPac,
        Map.Chip.MegaMask,
        Map.Chip.CloneLinc,
        Map.Chip.CloneGuyL,
        Map.Chip.CloneTee,
        Map.Chip.CloneDuctP,
        Map.Chip.CloneNapoleon,
        Map.Chip.CloneCaptain,
        Map.Chip.CloudEnemy,
        Map.Chip.CloudDrop,
        Map.Chip.CloudThunder,
        Map.Chip.PoleRunaway,
        Map.Chip.PoleRolling,
        Map.Chip.CubeBar1R,
        Map.Chip.CubeBar1L,
        Map.Chip.CubeBar2R,
        Map.Chip.CubeBar2L,
        Map.Chip.CubeBar4R,
        Map.Chip.CubeBar4L,
        Map.Chip.CubeBar4XR,
        Map.Chip.CubeBar4XL,
        Map.Chip.StartPoint,
        Map.Chip.StartRun,
        Map.Chip.GoalPoint,
    };
    // Link
    public SpriteRenderer baseSprite;
    public GameObject scroller;
    public GameObject cursor;
    // Singleton
    public static EditSelector I { get; private set; }
    // Parameter
    private const int prio = 99;
    private const float scrollerDistance = 20;
    private const float scrollerDefaultY = 70;
    // Const
    private float wide;
    private float high;
    // In/Out
    private UITouch.TouchArea area;
    /// <summary>
    /// This is the index into chipList and starts at 0, which is None.
    /// </summary>
    private int chipIndex;

    /// <summary>
    /// pressP.x == 0 marks that no drag is in progress.
    /// </summary>
    private Vector2 pressP;
    private float pressScrollY;
    private float scrollSpeed;
    private float scrollY;

    void Start()
    {
        EditSelector.I = this;
        UITouch.Create();
        wide = baseSprite.bounds.size.x + 16;
        high = baseSprite.bounds.size.y + 16;
        area = UITouch.This.AddTouchArea(transform.localPosition, wide, high, prio);

        scrollY = scrollerDefaultY;
        for (int i = 1; i < chipList.Length; i++) {
            GameObject prefab = Instantiate(ChipPrefabSelector(chipList[i]));
            prefab.transform.SetParent(scroller.transform, false);
            prefab.transform.localPosition = new Vector3(0, -i * scrollerDistance, 0);
        }
    }
    void Update()
    {
        if (GameBehaviour.pause) {
            return;
        }

        if (area.Touch()) {
            // A gesture begins only on the frame of a press. Later frames of the same touch scroll
            // the strip.
            if (pressP.x == 0) {
                if (area.Press()) {
                    pressP = area.touchP;
                    pressScrollY = scrollY;
                    // While dragging, the area is twice as wide, so the finger can stray sideways
                    // without the touch being lost. Release restores it.
                    area.w05 = wide * 0.5f * 2f;
                    // A press within 9 pixels of the strip's center line selects a chip. With
                    // scrollY = 70, a press at y = 10 gives (10 - 70 - 10) / -20 = 3.5, which
                    // truncates to index 3. A press past either end of the list picks that end.
                    if (ExMath.Sqr(pressP.x - area.center.x) <= ExMath.Sqr(9f)) {
                        chipIndex = ((int)((pressP.y - scrollY - (scrollerDistance * 0.5f)) / -scrollerDistance)).Clamp(0, chipList.Length - 1);
                        Util.SetLP2(cursor.transform, 0, chipIndex * -scrollerDistance);
                        SoundManager.I.SoundPlay(4, 0.8f);
                    }
                }
            } else {
                // The strip follows the finger one to one from where it was at the press.
                // scrollSpeed keeps the touch velocity so the strip moves on after release.
                scrollY = pressScrollY + area.touchP.y - pressP.y;
                scrollSpeed = area.touchV.y;
            }
        } else {
            if (pressP.x != 0) {
                pressP = Vector2.zero;
                pressScrollY = 0;
                area.w05 = wide * 0.5f;
            }

            // Speed fades by 0.92 each frame, so 10 becomes 9.2 and then about 8.46.
            scrollSpeed *= 0.92f;
            scrollY += scrollSpeed;
        }
        // The valid range is 70 to (Length - 1) * 20 - 70, which is 70 to 1470 for the 78 entries
        // here. Past either end, the strip moves a quarter of the way back each frame and its
        // speed is halved.
        float scrollOver = Mathf.Clamp(scrollY, scrollerDefaultY, (chipList.Length - 1) * scrollerDistance - scrollerDefaultY) - scrollY;
        if (scrollOver != 0) {
            scrollY += scrollOver * 0.25f;
            scrollSpeed *= 0.5f;
        }
        // The scroller covers 75% of the remaining gap each frame, which smooths out jumps in
        // scrollY.
        scroller.transform.localPosition += (new Vector3(0, scrollY, 0) - scroller.transform.localPosition) * 0.75f;
    }

    /// <summary>
    /// This returns false and changes nothing when the chip is not in the list. Otherwise it
    /// selects the chip and scrolls to it. For example, index 5 sets scrollY to 110.
    /// </summary>
    public bool SetPickedChip(Map.Chip chip)
    {
        for (int i = 0; i < chipList.Length; i++) {
            if (chipList[i] == chip) {
                chipIndex = i;
                SoundManager.I.SoundPlay(4, 0.8f);
                scrollY = chipIndex * scrollerDistance + (scrollerDistance * 0.5f);
                Util.SetLP2(cursor.transform, 0, chipIndex * -scrollerDistance);
                return true;
            }
        }
        return false;
    }
    public Map.Chip Chip()
    {
        return chipList[chipIndex];
    }

    public GameObject ChipPrefabSelector(Map.Chip chip)
    {
        return Resources.Load("Prefab/EditChip/EditChip" + chip) as GameObject;
    }
    /// <summary>
    /// On the map, GoalPoint loads a prefab whose name ends in "_". The palette icon comes from
    /// ChipPrefabSelector, which uses the plain name.
    /// </summary>
    public GameObject ChipPrefab(Map.Chip chip)
    {
        if (chip == Map.Chip.GoalPoint) {
            return Resources.Load("Prefab/EditChip/EditChip" + chip + "_") as GameObject;
        } else {
            return Resources.Load("Prefab/EditChip/EditChip" + chip) as GameObject;
        }
    }

}
