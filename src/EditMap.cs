/*
 * Keeps the level editor's grid of chips, builds and removes the editor objects for it as the
 * camera scrolls, enforces the placement rules for start, goal and pipe chips, and converts the
 * grid to and from its saved text form. Create sets the singleton and loads the grid at once, so
 * other code can use it straight away. Update keeps a window of columns around the camera built,
 * with one flag per column in mapLineX. Edits go through SetChipBlock, which changes mapChips and,
 * if the column is on screen, its object too. Save writes only the used area of the grid, and
 * LoadStageData reads the same format and compares any trailing clear record with the goal
 * position and a hash of the chip list.
 */
using UnityEngine;

public class EditMap : MonoBehaviour
{
    public static bool flagCheatStageData;
    // const
    private const int maxWide = 256;
    /// <summary>
    /// 176 pixels of 16-pixel rows gives 11 rows.
    /// </summary>
    private const int maxHigh = 176 / 16;
    public BGSky bgSky;
    /// <summary>
    /// Indexed [x, y]. Row 0 sits at world y 0 and rows go up as y grows, so y + 1 is the cell
    /// above.
    /// </summary>
    private Map.Chip[,] mapChips;
    /// <summary>
    /// One flag per column, true while that column's block and grid objects exist.
    /// </summary>
    private bool[] mapLineX;
    /// <summary>
    /// The object for each cell that has a chip, or null where there is none; this is filled only
    /// for columns that are on screen.
    /// </summary>
    private GameObject[,] mapBlock;
    private GameObject[,] mapGrid;
    private int wide;
    private int high;
    private Map.Envs mapEnvs;

    // singleton
    public static EditMap I { get; private set; }

    /// <summary>
    /// Replaces any earlier instance in I.
    /// </summary>
    public static EditMap Create()
    {
        I = new GameObject("EditMap").AddComponent<EditMap>();
        I.InitEditMap();
        return I;
    }
    /// <summary>
    /// LoadEditData must run first, because it sets wide and high, which give the size of these
    /// arrays.
    /// </summary>
    private void InitEditMap()
    {
        LoadEditData();
        mapLineX = new bool[wide];
        mapBlock = new GameObject[wide,high];
        mapGrid = new GameObject[wide,high];
    }

    void Update()
    {
        if (GameBehaviour.pause) {
            return;
        }

        float mainX = CameraUtil.mainP.x;
        for (int x = 0; x < wide; x++) {
            float targetX = x * 16f + 0f;
            // Column x is shown while x * 16 lies in [mainX - 136, mainX + 128]. For example, with
            // mainX = 200 the range is 64..328, so columns 4 to 20 are built and all others are
            // removed.
            if (targetX >= mainX - 120f - 16 && targetX <= mainX + 120f + 8) {
                if (!mapLineX[x]) {
                    mapLineX[x] = true;
                    ProduceMapLine(x);
                }
            } else {
                if (mapLineX[x]) {
                    mapLineX[x] = false;
                    DisposeMapLine(x);
                }
            }
        }
    }
    /// <summary>
    /// Each cell gets its chip object, if any, and a grid tile made from the None prefab at depth
    /// 20, while blocks sit at depth 0.
    /// </summary>
    void ProduceMapLine(int x)
    {
        for (int y = 0; y < high; y++) {
            ProduceMapBlock(x, y, mapChips[x,y]);
            mapGrid[x,y] = Instantiate(EditSelector.I.ChipPrefab(Map.Chip.None), transform);
            mapGrid[x,y].transform.position = new Vector3(x * 16, y * 16, 20);
        }
    }
    void ProduceMapBlock(int x, int y, Map.Chip pixel)
    {
        // Empty cells get no block object, only the grid tile from ProduceMapLine.
        if (pixel == Map.Chip.None) {
            return;
        }
        // A pipe half does not build itself here. ProduceMapBlockPipe rebuilds it and the pipe
        // cells around it, because each part's look depends on its neighbours.
        if (pixel == Map.Chip.PipeEditL || pixel == Map.Chip.PipeEditR) {
            ProduceMapBlockPipe(x, y);
            return;
        }

        GameObject prefab;
        mapBlock[x, y] = Instantiate(EditSelector.I.ChipPrefab(pixel), transform);
        prefab = mapBlock[x, y];
        // This adds to the prefab's own position instead of setting it, so any offset built into
        // the prefab is kept.
        prefab.transform.position += new Vector3(x * 16, y * 16, 0f);
        switch (pixel) {
            case Map.Chip.Ninja:
            case Map.Chip.NinjaKun:
                // If the cell above is a block, a ninja is turned upside down and mirrored.
                if (Map.IsBlock(GetChip(x, y + 1))) {
                    prefab.transform.rotation = Quaternion.Euler(0, 0, 180);
                    prefab.transform.localScale = new Vector3(-1, 1, 1);
                }
                break;
            case Map.Chip.Spike:
            case Map.Chip.SpikeCycle:
            case Map.Chip.SpikeHide:
            case Map.Chip.SpikeMurio:
            case Map.Chip.SpikeHideMega:
                // The spike faces away from the first neighbouring block that CheckDirection
                // finds. Down flips it vertically, right turns it -90°, and left flips it and then
                // turns it.
                switch (CheckDirection(x, y)) {
                    case Map.Dir.U:
                        break;
                    case Map.Dir.D:
                        Util.SetSY(prefab.transform, -1);
                        break;
                    case Map.Dir.R:
                        prefab.transform.Rotate(new Vector3(0, 0, -90f));
                        break;
                    case Map.Dir.L:
                        Util.SetSY(prefab.transform, -1);
                        prefab.transform.Rotate(new Vector3(0, 0, -90f));
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// This covers the cell itself and all eight neighbours. Cells that hold no pipe are skipped in
    /// ProduceIfMapBlockPipeOne.
    /// </summary>
    void ProduceMapBlockPipe(int x, int y)
    {
        ProduceIfMapBlockPipeOne(x + 0, y + 0);
        ProduceIfMapBlockPipeOne(x - 1, y + 1);
        ProduceIfMapBlockPipeOne(x + 0, y + 1);
        ProduceIfMapBlockPipeOne(x + 1, y + 1);
        ProduceIfMapBlockPipeOne(x - 1, y + 0);
        ProduceIfMapBlockPipeOne(x + 1, y + 0);
        ProduceIfMapBlockPipeOne(x - 1, y - 1);
        ProduceIfMapBlockPipeOne(x + 0, y - 1);
        ProduceIfMapBlockPipeOne(x + 1, y - 1);
    }
    /// <summary>
    /// This rebuilds one pipe cell. Its part is a body by default, a head when the cell above is
    /// not the same half, and a foot when the cell below and the cell below the other half are both
    /// empty. A cell in row 0 cannot be a foot.
    /// </summary>
    void ProduceIfMapBlockPipeOne(int x, int y)
    {
        Map.Chip chip = GetChip(x, y);
        if (chip == Map.Chip.PipeEditL || chip == Map.Chip.PipeEditR) {
            Destroy(mapBlock[x, y]);
            string[] part = { "PipeHeadL", "PipeHeadR", "PipeBodyL", "PipeBodyR", "PipeFootL", "PipeFootR" };
            // dir is the enum offset from PipeEditL, which is 0 for the left half, and it is added
            // to index to choose from part.
            int dir = chip - Map.Chip.PipeEditL;
            int index = 2;
            if (GetChip(x, y + 1) != chip) {
                index = 0;
            } else {
                if (y > 0 && GetChip(x, y - 1) == Map.Chip.None) {
                    int nextC = dir == 0 ? 1 : -1;
                    // nextC points at the other half of the pair: +1 for a left half and -1 for a
                    // right half.
                    if (GetChip(x + nextC, y - 1) == Map.Chip.None) {
                        index = 4;
                    }
                }
            }
            GameObject prefab;
            // For example, a left half with no matching pipe above gets index 0 + 0, which is
            // "PipeHeadL".
            mapBlock[x, y] = prefab = Instantiate(Resources.Load("Prefab/Chip/" + part[index + dir],
                    typeof(GameObject)), transform) as GameObject;
            prefab.transform.position = new Vector3(x * 16, y * 16, 0);
        }
    }
    void DisposeMapLine(int x)
    {
        for (int y = 0; y < high; y++) {
            if (mapBlock[x, y]) {
                Destroy(mapBlock[x, y]);
                mapBlock[x, y] = null;
            }
            // Every cell of a built column has a grid tile, so the tile is destroyed without a
            // check.
            Destroy(mapGrid[x, y]);
            mapGrid[x, y] = null;
        }
    }

    public Map.Chip GetChip(int ix, int iy)
    {
        // The cast to uint turns a negative index into a very large value, so one comparison
        // rejects both ends. For example, -1 becomes 4294967295, which is at least 256. Cells off
        // the map read as None.
        if ((uint)ix >= wide) {
            return Map.Chip.None;
        }
        if ((uint)iy >= high) {
            return Map.Chip.None;
        }
        return mapChips[ix, iy];
    }

    /// <summary>
    /// Placing the chip the cell already holds does nothing. A start cell can only be overwritten
    /// by a start chip, and a goal cell cannot be overwritten at all. Each rejected placement plays
    /// sound 12 and changes nothing.
    /// </summary>
    public void SetChipBlock(int ix, int iy, Map.Chip chip)
    {
        if (mapChips[ix, iy] == chip) {
            return;
        }

        switch (mapChips[ix, iy]) {
            case Map.Chip.StartPoint:
            case Map.Chip.StartRun:
                if (chip != Map.Chip.StartPoint && chip != Map.Chip.StartRun) {
                    SoundManager.I.SoundPlay(12, 0.8f);
                    return;
                }
                break;
            case Map.Chip.GoalPoint:
                SoundManager.I.SoundPlay(12, 0.8f);
                return;
        }

        switch (chip) {
            case Map.Chip.PipeEditL:
                // Its right half may not replace a start or goal either.
                switch (GetChip(ix + 1, iy)) {
                    case Map.Chip.StartPoint:
                    case Map.Chip.StartRun:
                    case Map.Chip.GoalPoint:
                        SoundManager.I.SoundPlay(12, 0.8f);
                        return;
                }
                // The right half goes at ix + 1. SetChipBlockOne skips it when that cell is off
                // the map.
                SetChipBlockOne(ix + 0, iy, chip);
                SetChipBlockOne(ix + 1, iy, Map.Chip.PipeEditR);
                break;
            case Map.Chip.StartPoint:
            case Map.Chip.StartRun:
                // A start chip is allowed only in columns 0 to 12 and never in row 0. For example,
                // a start at ix = 13 is rejected.
                if (ix > 12 || iy == 0) {
                    SoundManager.I.SoundPlay(12, 0.8f);
                    return;
                }
                // Both start kinds are cleared first, so the map holds at most one start of either
                // kind.
                DeleteOneKindOfChipInMap(Map.Chip.StartPoint);
                DeleteOneKindOfChipInMap(Map.Chip.StartRun);
                SetChipBlockOne(ix, iy, chip);
                break;
            case Map.Chip.GoalPoint:
                // Placing a goal removes the old one, so there is never more than one goal and the
                // goal can only be moved, never erased.
                DeleteOneKindOfChipInMap(chip);
                SetChipBlockOne(ix, iy, chip);
                break;
            default:
                SetChipBlockOne(ix, iy, chip);
                break;
        }
    }
    /// <summary>
    /// Positions off the map are ignored. If the cell held either half of a pipe, the other half is
    /// cleared as well, so no lone half remains.
    /// </summary>
    private void SetChipBlockOne(int ix, int iy, Map.Chip chip)
    {
        if ((uint)ix >= wide || (uint)iy >= high) {
            return;
        }
        Map.Chip old = mapChips[ix, iy];
        if (old == Map.Chip.PipeEditL) {
            DeleteChipBlockOne(ix + 1, iy);
        } else if (old == Map.Chip.PipeEditR) {
            DeleteChipBlockOne(ix - 1, iy);
        }
        DeleteChipBlockOne(ix, iy);
        mapChips[ix, iy] = chip;
        // Columns that are off screen get no object now. ProduceMapLine builds them from mapChips
        // when they scroll into view.
        if (mapLineX[ix]) {
            ProduceMapBlock(ix, iy, chip);
            // The pipe cells around a removed pipe take their new look.
            if (old == Map.Chip.PipeEditL || old == Map.Chip.PipeEditR) {
                ProduceMapBlockPipe(ix, iy);
                ProduceMapBlockPipe(old == Map.Chip.PipeEditL ? ix + 1 : ix - 1, iy);
            }
        }
    }
    /// <summary>
    /// This clears a cell's chip and destroys its object, and it ignores positions off the map.
    /// </summary>
    private void DeleteChipBlockOne(int ix, int iy)
    {
        if ((uint)ix >= wide || (uint)iy >= high) {
            return;
        }
        mapChips[ix, iy] = Map.Chip.None;
        Destroy(mapBlock[ix, iy]);
        mapBlock[ix, iy] = null;
    }
    /// <summary>
    /// This scans the whole grid and clears every cell that holds this chip, together with its
    /// object.
    /// </summary>
    private void DeleteOneKindOfChipInMap(Map.Chip chip)
    {
        for (int y = 0; y < high; y++) {
            for (int x = 0; x < wide; x++) {
                if (mapChips[x, y] == chip) {
                    mapChips[x, y] = Map.Chip.None;
                    Destroy(mapBlock[x, y]);
                    mapBlock[x, y] = null;
                }
            }
        }
    }
    /// <summary>
    /// Neighbours are checked in a fixed order: below, above, left, right. The first block found
    /// wins, and with no block nearby the result is U. For example, a spike whose only neighbouring
    /// block is on its left gets R.
    /// </summary>
    private Map.Dir CheckDirection(int ix, int iy)
    {
        if (Map.IsBlock(GetChip(ix, iy - 1))) {
            return Map.Dir.U;
        }
        if (Map.IsBlock(GetChip(ix, iy + 1))) {
            return Map.Dir.D;
        }
        if (Map.IsBlock(GetChip(ix - 1, iy))) {
            return Map.Dir.R;
        }
        if (Map.IsBlock(GetChip(ix + 1, iy))) {
            return Map.Dir.L;
        }
        return Map.Dir.U;
    }

    /// "EV2;256;16;1,2,3,...,255,256;0,0,0(x,y,time)"
    public bool Save()
    {
        // Fields are version; width; height; chips; then four zeros. Chips are written row by row
        // from y = 0, each followed by a comma. The list therefore ends with a comma and splits
        // into dw * dh + 1 pieces, which is the count LoadStageData checks for.
        string ver = ((int)SVVersionChecker.AppVersion10()).ToString();
        // These give the used bounding area, so trailing empty columns and rows are not written.
        int dw = CheckDataWide();
        int dh = CheckDataHigh();
        string db = "";
        for (int iy = 0; iy < dh; iy++) {
            for (int ix = 0; ix < dw; ix++) {
                db += ((int)mapChips[ix, iy]).ToString() + ",";
            }
        }
        string editData = string.Format("{0};{1};{2};{3};{4};{5};{6};{7}",
            ver, dw, dh, db, 0, 0, 0, 0);
        Debug.Log(editData);
        EJSaveData.SetString("editdata", editData);
        // Saving any edit resets the stored editTestClear value.
        EJSaveData.SetString("editTestClear", null);
        EJSaveData.Save();
        return false;
    }
    /// <summary>
    /// This returns the rightmost column that holds any chip, plus 1, or 1 for an empty map. For
    /// example, if the last chip is in column 63 the result is 64. The scan uses maxWide and
    /// maxHigh, which is the size LoadEditData gives mapChips.
    /// </summary>
    int CheckDataWide()
    {
        for (int ix = maxWide - 1; ix >= 0; ix--) {
            for (int iy = 0; iy < maxHigh; iy++) {
                if (mapChips[ix, iy] != Map.Chip.None) {
                    return ix + 1;
                }
            }
        }
        return 1;
    }
    int CheckDataHigh()
    {
        for (int iy = maxHigh - 1; iy >= 0; iy--) {
            for (int ix = 0; ix < maxWide; ix++) {
                if (mapChips[ix, iy] != Map.Chip.None) {
                    return iy + 1;
                }
            }
        }
        return 1;
    }
    /// <summary>
    /// The grid always gets the full maximum size, and chips is not null when it is passed on.
    /// LoadStageData therefore fills only the stored area and keeps wide and high at their maximum.
    /// The result is true only when LoadStageData rejects the data.
    /// </summary>
    public bool LoadEditData()
    {
        string stageData = EJSaveData.GetString("editdata", "");
        Debug.Log("LoadEditData() editData=" + stageData);
        wide = maxWide;
        high = maxHigh;
        mapChips = new Map.Chip[wide, high];
        int version;

        if (string.IsNullOrEmpty(stageData)) {
            Debug.Log("Load Default data");
            // With no save, two rows of floor span columns 0 to 63, with a start at (3, 3) and a
            // goal at (60, 2).
            for (int iy = 0; iy < 2; iy++) {
                for (int ix = 0; ix < 64; ix++) {
                    mapChips[ix, iy] = Map.Chip.Floor;
                }
            }
            mapChips[3, 3] = Map.Chip.StartPoint;
            mapChips[60, 2] = Map.Chip.GoalPoint;
            return false;
        }
        version = 0;
        return LoadStageData(stageData, ref wide, ref high, ref mapChips, ref version);
    }

    /// "EV2;256;16;1,2,3,...,255,256;...
    public static bool LoadStageData(string data, ref int w, ref int h, ref Map.Chip[,] chips, ref int version)
    {
        // When chips is null, this allocates an array of exactly the stored size and sets w, h and
        // version. Otherwise it fills the caller's array from [0, 0] and leaves w, h and version
        // as they were. It returns true when it rejects the size or length and false otherwise. A
        // field that is not a number makes int.Parse throw.
        flagCheatStageData = false;
        string[] p = data.Split(';');
        int ver = int.Parse(p[0]);
        int dw = int.Parse(p[1]);
        int dh = int.Parse(p[2]);
        string[] rle = p[3].Split(',');

        if (dw < 0 || dh < 0 ||
            (chips != null && (dw > chips.GetLength(0) || dh > chips.GetLength(1)))) {
            Debug.LogError("Stage size out of range dw=" + dw + " dh=" + dh);
            return true;
        }
        // The product is computed as a long so that a very large width and height cannot overflow
        // int. The -1 allows for the trailing comma.
        if (rle.Length - 1 != (long)dw * dh) {
            Debug.LogError("CSV length=" + rle.Length + " != dw=" + dw + " * dh=" + dh);
            return true;
        }
        if (chips == null) {
            w = dw;
            h = dh;
            chips = new Map.Chip[w, h];
            version = ver;
        }
        int index = 0;
        for (int iy = 0; iy < dh; iy++) {
            for (int ix = 0; ix < dw; ix++) {
                chips[ix, iy] = (Map.Chip)int.Parse(rle[index++]);
            }
        }

        // The ninth field holds "x,y,msec" and, from version 153, a hash.
        if (p.Length >= 9) {
            string[] detail = p[8].Split(',');
            int clearPX = int.Parse(detail[0]);
            int clearPY = int.Parse(detail[1]);
            int playMsec = int.Parse(detail[2]);
            int goalPX = -1;
            int goalPY = -1;
            bool goalFound = false;
            for (int iy = 0; iy < dh && !goalFound; iy++) {
                for (int ix = 0; ix < dw; ix++) {
                    if (chips[ix, iy] == Map.Chip.GoalPoint) {
                        goalPX = ix * 16;
                        goalPY = iy * 16;
                        goalFound = true;
                        break;
                    }
                }
            }
            Debug.Log("Stage clearP=" + clearPX + "," + clearPY + " msec=" + playMsec);
            Debug.Log("Stage goal P=" + goalPX + "," + goalPY);
            // Only the x distance is checked. For example, a goal in column 60 is at x 960, so a
            // clear x of 1200 gives 240, which is over 192, and sets the cheat flag. With no goal,
            // goalPX stays -1.
            float distance = clearPX - goalPX;
            if (ExMath.Sqr(distance) > ExMath.Sqr(192f)) {
                Debug.Log("Too far clear position! Suspected of cheating. clearX-goalX=" + distance);
                flagCheatStageData = true;
            }

            // The data is flagged when the stored hash differs from the hash of the chip list
            // field as it was stored.
            if (ver >= 153) {
                int reqHash = int.Parse(detail[3]);
                int hash = GetStageHash(p[3]);
                if (reqHash != hash) {
                    flagCheatStageData = true;
                }
            }
        }
        return false;
    }

    public static int GetStageHash()
    {
        // This hashes the chip field of the saved edit data.
        string csvData = EJSaveData.GetString("editdata", "").Split(';')[3];
        return GetStageHash(csvData);
    }
    /// <summary>
    /// The last split piece is dropped because of the trailing comma. One pass goes backwards
    /// multiplying by 9, and one goes forwards multiplying by 5. Whenever h turns negative it is
    /// XORed with a constant, and overflow wraps in C#'s default unchecked context. For example,
    /// "1,2," gives 2, then 19 going backwards, then 96 and 482 going forwards.
    /// </summary>
    public static int GetStageHash(string stageChipsCsvData)
    {
        int h = 0;
        string[] ss = stageChipsCsvData.Split(',');
        int[] a = new int[ss.Length - 1];
        for (int i = 0; i < a.Length; i++) {
            a[i] = int.Parse(ss[i]);
        }

        for (int i = a.Length - 1; i >= 0; i--) {
            h = h * 9 + a[i];
            if (h < 0) {
                h ^= unchecked((int)0x8CA9215F);
            }
        }
        for (int i = 0; i < a.Length; i++) {
            h = h * 5 + a[i];
            if (h < 0) {
                h ^= unchecked((int)0x8CA9215F);
            }
        }
        Debug.Log("GetStageHash() Hash=" + h + " stageChipsCsvData=" + stageChipsCsvData);
        return h;
    }

    /// <summary>
    /// The result is false as soon as any chip counts as unfair under Map.IsUnfairChip. Empty
    /// pieces, such as the one after the trailing comma, are skipped.
    /// </summary>
    public static bool IsFairStageData(string data)
    {
        string[] ss = data.Split(';');
        string[] rle = ss[3].Split(',');
        foreach (string s in rle) {
            if (!string.IsNullOrEmpty(s) && Map.IsUnfairChip((Map.Chip)int.Parse(s))) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// The first start chip in row order decides the result: StartRun gives true, and StartPoint or
    /// no start gives false.
    /// </summary>
    public static bool IsAutoRunStageData(string data)
    {
        string[] ss = data.Split(';');
        string[] rle = ss[3].Split(',');
        foreach (string s in rle) {
            if (!string.IsNullOrEmpty(s)) {
                var chip = (Map.Chip)int.Parse(s);
                if (chip == Map.Chip.StartRun) {
                    return true;
                } else if (chip == Map.Chip.StartPoint) {
                    return false;
                }
            }
        }
        return false;
    }

    public int Wide()
    {
        return wide;
    }
    public int High()
    {
        return high;
    }
}
