/*
 * Builds and runs the tile grid of a stage: each area's chip codes come either from a bitmap asset
 * (CreateStageMaps → Create → InitByBitmap) or from user stage data (CreateUserMap →
 * InitByStageData), and areas are laid side by side along x through offsetX and the shared static
 * mapWidthTotal. Every frame Update streams whole columns in and out around the camera;
 * CreateMapBlock turns chip codes into blocks, pipes, traps and characters, and DeleteMapLine
 * removes the recorded ones again. Collision and CollisionSphere test positions against solid
 * chips and remember the hit cell in lastHitX/lastHitY, which GetLastBlock, DestroyLastBlock and
 * CreateLastHiddenCube then act on, so a hit test must come first. The static maps list holds the
 * areas of the current stage and is cleared whenever a new stage is built.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public class Map : MonoBehaviour
{
    // Inspector 指定
    public TextAsset[] bitMaps;      // ワールドごとの各エリア(map1...3)の bitMap
    public GameObject prefabMapEnv;  // ワールドごとの背景 環境
    /// <summary>
    /// Right edge in world units of the widest area so far; it is reset to 0 before a stage is
    /// built and grown by each area, so it also serves as the x offset of the next area.
    /// </summary>
    public static float mapWidthTotal;

    // Mapチップのサイズ(各マップチップのサイズ)
    public const float blockSize = 16;
    // Mapチップのサイズ ハーフ
    public const float blockSize05 = blockSize / 2f;

    // マップ表示範囲の半径
    public float viewRadius = 120f;

    /// <summary>
    /// Index into bitMaps of the bitmap this instance was built from; 0 for user maps.
    /// </summary>
    public int areaIndex;
    /// <summary>
    /// Chip code per cell, indexed [x, y] with y growing upward; cell (ix, iy) is centered at
    /// (offsetX + ix * blockSize, iy * blockSize).
    /// </summary>
    private Chip[,] mapChips;
    /// <summary>
    /// One flag per column, true while Update has that column's objects created.
    /// </summary>
    private bool[] mapLineX;
    /// <summary>
    /// Objects created for a cell and parented to this map; characters and multi-cell objects that
    /// CreateMapBlock creates without assigning obj are not stored here.
    /// </summary>
    private GameObject[,] mapBlock;
    public int mapVersion;
    private Envs mapEnvs;

    /// <summary>
    /// Cell of the last solid hit from Collision or CollisionSphere, or -1 after a test that hit
    /// nothing; the last-block methods index the arrays with these directly.
    /// </summary>
    private int lastHitX = -1;
    private int lastHitY = -1;

    /// <summary>
    /// World x of column 0's center for this area; added when placing objects and subtracted when
    /// turning positions into cells.
    /// </summary>
    public float offsetX { get; private set; }
    public int wide { get; private set; }
    public int high { get; private set; }
    /// <summary>
    /// Local position of the start chip found in user stage data.
    /// </summary>
    public Vector2 editStartP { get; private set; }

    public static List<Map> maps = new List<Map>();
    public static string[] worlds = new string[]
    {
        "R", "1", "2", "3", "4", "5", "6", "7", "8", "9", "256", "0"
    };
    // ユーザーマップの背景環境 Prefab 名 (Envs の順)
    public static string[] envsPrefabs = new string[]
    {
        "MapEnv", "MapEnvRocky", "MapEnvAqua", "MapEnvStone", "MapEnvPurple", "MapEnvRed", "MapEnvChina", "MapEnvIce"
    };

    // Mapチップの定義
    public enum Chip {
        /// <summary>
        /// Values are the raw bytes read from bitmap pixels or stage data, so each must fit in a
        /// byte; IsBlock treats 0x01 to 0x7F as solid and IsCharacter treats 0x80 and above as
        /// characters, so HiddenCube counts as solid while spikes, warps, start and goal count as
        /// characters.
        /// </summary>
        None = 0,
        // --- Mapチップ ---
        Floor = 0x01,
        Block = 0x02,
        Cube,
        CubeMetal,
        ExBox,
        /// <summary>
        /// Cube, CubeMetal and ExBox auto-increment to 3, 4 and 5, so 0x06 continues the run;
        /// XXPipe is 7 and XXExBox0Coin to XXExBox7 are 0x08 to 0x0F, which CreateMapBlock turns
        /// into Item.Type 0 to 7 by offset.
        /// </summary>
        XXExBoxHop = 0x06,
        XXPipe,
        XXExBox0Coin,
        XXExBox1Banana,
        XXExBox2Berry,
        XXExBox3,
        XXExBox4,
        XXExBox5,
        XXExBox6,
        XXExBox7,
        HiddenCube,
        BreakFloor,
        BreakFloorSneak,
        FallCube,
        FallCubeSneak,
        PoleRunaway,
        PoleRolling,
        PoleCrash,
        ExBoxEmpty = 0x30,
        ExBoxHop,
        ReverseBox,
        FlipPipe,
        PipeEditL,
        PipeEditR,
        CubeBar4R,
        CubeBar4L,
        CubeBar4XR,
        CubeBar4XL,
        CubeBar1R,
        CubeBar1L,
        CubeBar2R,
        CubeBar2L,

        /// <summary>
        /// These three are turned into Item.Type 0, 1 and 2 by subtracting ExBox0Coin.
        /// </summary>
        ExBox0Coin = 0x60,
        ExBox1Banana,
        ExBox2Berry,
        // --- Mapキャラチップ ---
        Coin = 0x80,
        Pac,
        Slyme,
        Helmet,
        Mask,
        Ninja,
        Invador,
        Ghost,
        Galaga,
        Galaga2,
        Galaga3,
        PacDash,
        SlymeMetal,
        CloneJumper,
        NinjaKun,
        HelmetStand,
        MegaPac,
        MegaMask,
        MegaPacChaser,
        Dummy147,
        InvadorUfo,
        InvadorUfo2,
        InvadorBullet,
        InvadorBullets,
        GhostPuku,
        GhostPukuFeint,
        GhostArima,
        GalagaArray,
        GalagaArray2,
        GalagaCurve,
        GalagaReverse,
        InvadorDanmaku,
        CloneLinc,
        CloneGuyL,
        CloneTee,
        CloneDuctP,
        CloneNapoleon,
        CloneCaptain,
        Dummy166,
        Dummy167,
        GhostBullet,
        GhostRapid,

        /// <summary>
        /// No case in CreateMapBlock handles the values from here to xXMask, so a cell holding one
        /// reaches the default branch, which only logs it.
        /// </summary>
        x2Pac = 0x80 + 0x30, // 0xb0; // 176
        x4Pac,      // 177
        x6Pac,
        xXPac,
        x2Slyme,    // 180
        x4Slyme,
        x6Slyme,
        xXSlyme,
        x2Helmet,
        x4Helmet,
        x6Helmet,
        xXHelmet,
        x2Mask,
        x4Mask,
        x6Mask,
        xXMask,

        Spike = 0x80 + 0x40,    // 0xC0
        SpikeCycle,
        SpikeHide,
        SpikeMurio,
        SpikeFall,
        SpikeFallSneak,
        SpikeHideMega,
        Dummy199,

        CloudEnemy, // 0xC8
        CloudDrop,
        CloudThunder,
        PipeFlower,

        PipePaclion,
        PipePaclions,
        PipeInvadors,
        PipeShips,
        JumpBox,
        DummyJumpBoxRev,

        /// <summary>
        /// Warps are paired per letter: CreateMapBlock links each warp to the nearest chip of the
        /// same letter to its right.
        /// </summary>
        WarpA = 0x80 + 0x52,        // 0xd2
        WarpB,

        // --- Mapスタート・ゴールチップ ---
        StartPoint = 0x80 + 0x78,  // 0xf8
        GoalPoint,
        /// <summary>
        /// StartPoint and StartRun both mark where the player starts in user stage data and create
        /// nothing in CreateMapBlock; GoalPoint creates a goal pole.
        /// </summary>
        StartRun,
    }

    // 方向
    public enum Dir {
        /// <summary>
        /// Returned by CheckDirection from which neighbor is solid: solid below gives U, above
        /// gives D, left gives R, right gives L.
        /// </summary>
        U, D, R, L
    }

    // 背景環境
    public enum Envs {
        /// <summary>
        /// Cast from an int read from save or server data and used as an index into envsPrefabs, so
        /// the two must stay in the same order.
        /// </summary>
        Normal,
        Rock,
        UnderGround,
        DreamMachine,
        SunsetPurple,
        Red,
        China,
        Ice,
    }

    /// <summary>
    /// Filter passed to DestroyBlocks; it is only asked about chips that IsBlock already accepts.
    /// </summary>
    public delegate bool IsBreakable(Chip chip);

    /// <summary>
    /// Searched by IsUnfairChip.
    /// </summary>
    public static Chip[] unfairChips = new Chip[] {
        Chip.PipeShips, Chip.SpikeMurio, Chip.SpikeFallSneak, Chip.FallCubeSneak,
        Chip.HiddenCube, Chip.BreakFloorSneak,
        Chip.CloudEnemy, Chip.CloudDrop, Chip.CloudThunder, Chip.PoleRunaway, Chip.PoleRolling, Chip.PoleCrash,
    };

    // ステージのマップ(全エリア)を生成
    public static Map CreateStageMaps(int world) {
        // Area 0 is built first because its bitMaps length sets how many areas the stage has; each
        // later area is a new instance of the same world prefab that picks its own bitmap by
        // index. Each area gets the current mapWidthTotal as its offset, which InitByBitmap then
        // grows: if area 0 is 100 cells wide it ends at 1600, and area 1 starts at offsetX 1600.
        maps.RemoveAll(s => true);
        mapWidthTotal = 0f;
        Map first = Create(world, 0, mapWidthTotal);
        maps.Add(first);
        for (int count = first.bitMaps.Length, area = 1; area < count; area++) {
            maps.Add(Create(world, area, mapWidthTotal));
        }
        // Only the first area's environment prefab is instantiated, once for the whole stage.
        Instantiate(first.prefabMapEnv);
        return first;
    }

    private static Map Create(int world, int area, float ofsX) {
        // Indexed by world: world 0 loads Map0_Run and worlds 1 to 10 load Map1 to Map10, so world
        // must lie in 0..10.
        string[] prefabs = new string[] { "Map0_Run", "Map1", "Map2", "Map3", "Map4", "Map5", "Map6", "Map7", "Map8", "Map9", "Map10" };
        GameObject obj = Instantiate(Resources.Load("Prefab/" + prefabs[world], typeof(GameObject))) as GameObject;
        Map map = obj.GetComponent<Map>();
        map.InitByBitmap(area, ofsX);
        return map;
    }

    private void InitByBitmap(int areaIx, float ofsX) {
        Debug.Log("areaIndex=" + areaIx + " : ofs=" + ofsX);
        areaIndex = areaIx;
        offsetX = ofsX;
        // Reads a BMP file: offset 10 holds where the pixel array starts, followed by the info
        // header size, width and height. Each pixel is read as one byte, so the image must store
        // one byte per pixel, and that byte becomes the chip code.
        BinaryReader reader = new BinaryReader(new MemoryStream(bitMaps[areaIndex].bytes));
        reader.BaseStream.Seek(10, SeekOrigin.Begin);
        int pixelOffset = reader.ReadInt32();
        Debug.Log("pixelOffset = " + pixelOffset);
        int headerSize = reader.ReadInt32();
        wide = reader.ReadInt32();
        high = reader.ReadInt32();
        Debug.Log("pixelInfo = " + headerSize + "," + wide + "," + high);
        // Keeps the largest right edge seen, so after the last area mapWidthTotal is the stage's
        // full width.
        if (mapWidthTotal < offsetX + wide * blockSize) {
            mapWidthTotal = offsetX + wide * blockSize;
        }
        mapChips = new Chip[wide, high];
        reader.BaseStream.Seek(pixelOffset, SeekOrigin.Begin);
        // BMP rows with positive height are stored bottom-up, so the first row read is the bottom
        // of the image and iy grows upward, matching world y = iy * blockSize.
        for (int iy = 0; iy < high; iy++) {
            for (int ix = 0; ix < wide; ix++) {
                mapChips[ix, iy] = (Chip)reader.ReadByte();
            }
            // Each row of the bitmap is padded to a multiple of four bytes.
            reader.BaseStream.Seek((4 - wide % 4) % 4, SeekOrigin.Current);
        }
        // Starts with no column shown and no objects; Update fills these in.
        mapLineX = new bool[wide];
        mapBlock = new GameObject[wide, high];
    }

    // ユーザー作成ステージのマップを生成
    public static Map CreateUserMap(Runner runner) {
        // Clears the area list and width, then builds a single area at offset 0 from the same
        // prefab as world 0; the environment prefab is picked by the Envs value InitByStageData
        // reads.
        maps.RemoveAll(s => true);
        mapWidthTotal = 0f;
        GameObject obj = Instantiate(Resources.Load("Prefab/Map0_Run", typeof(GameObject))) as GameObject;
        Map map = obj.GetComponent<Map>();
        map.InitByStageData(runner);
        maps.Add(map);
        Instantiate(Resources.Load("Prefab/MapEnv/" + envsPrefabs[(int)map.mapEnvs], typeof(GameObject)));
        return map;
    }

    /// <summary>
    /// The edit world reads its data and environment from local save data; any other world reads
    /// them from the stage object held by SVStage.
    /// </summary>
    private bool InitByStageData(Runner runner) {
        areaIndex = 0;
        offsetX = 0f;
        int w = 0;
        int h = 0;
        Chip[,] chips = null;
        int version = 0;
        string data = null;
        if (Game.world == Game.worldEdit) {
            data = EJSaveData.GetString("editdata", "");
            mapEnvs = (Envs)EJSaveData.GetInt("editStageEnvs", 0);
        } else {
            data = (string)SVStage.I.Object()["stageData"];
            mapEnvs = (Envs)(int)(long)SVStage.I.Object()["stageEnvs"];
        }
        // LoadStageData fills width, height, chip grid and version through the ref arguments.
        EditMap.LoadStageData(data, ref w, ref h, ref chips, ref version);
        wide = w;
        high = h;
        mapChips = chips;
        mapVersion = version;
        mapLineX = new bool[wide];
        mapBlock = new GameObject[wide, high];
        // A user map is a single area, so its own width is the total.
        mapWidthTotal = wide * blockSize;
        // Scans rows from the bottom up and each row left to right, stopping at the first
        // StartPoint or StartRun: it moves the runner there when one is given and returns false. A
        // grid without a start chip logs a warning and returns true.
        for (int iy = 0; iy < high; iy++) {
            for (int ix = 0; ix < wide; ix++) {
                if (mapChips[ix, iy] == Chip.StartPoint || mapChips[ix, iy] == Chip.StartRun) {
                    editStartP = new Vector2(ix * blockSize, iy * blockSize);
                    if (runner != null) {
                        runner.SetTransformP(editStartP.x, editStartP.y);
                    }
                    // The key passed on is computed from the start position; with no start chip
                    // only the constant is used.
                    Game.SetOneGameKey(91424613 * (int)editStartP.x / 16 + (int)editStartP.y / 16);
                    return false;
                }
            }
        }
        Debug.LogWarning("There is no StartPoint/StartRun Chip in the StageData");
        Game.SetOneGameKey(91424613);
        return true;
    }

    /// <summary>
    /// Returns false outside user worlds; otherwise it reads the same data source as
    /// InitByStageData and lets EditMap decide.
    /// </summary>
    public static bool IsUserStageAutoRun() {
        if (!Game.IsUsersWorld()) {
            return false;
        }
        string data = null;
        if (Game.world == Game.worldEdit) {
            data = EJSaveData.GetString("editdata", "");
        }
        if (Game.world == Game.worldUsers) {
            data = (string)SVStage.I.Object()["stageData"];
        }
        return EditMap.IsAutoRunStageData(data);
    }

    /// <summary>
    /// Works in this area's local x. When the camera is more than 240 units beyond either end of
    /// the area the method returns early and leaves the column flags as they are.
    /// </summary>
    private void Update() {
        Vector2 p = (Vector2)CameraUtil.mainP;
        p.x -= offsetX;
        if (p.x + 240f < 0f || p.x - 240f > wide * blockSize) {
            return;
        }
        for (int ix = 0; ix < wide; ix++) {
            float lineX = ix * blockSize;
            // A column is shown while its center lies from viewRadius + blockSize left of the
            // camera to viewRadius + blockSize05 right of it. With viewRadius 120 and local camera
            // x 300, lineX must be in 164..428, so columns 11 to 26 are shown, while column 10
            // (160) and column 27 (432) are not.
            if (lineX >= p.x - viewRadius - blockSize && lineX <= p.x + viewRadius + blockSize05) {
                // The flag makes creation and deletion happen once on entry and once on exit
                // instead of every frame.
                if (!mapLineX[ix]) {
                    mapLineX[ix] = true;
                    CreateMapLine(ix);
                }
            } else if (mapLineX[ix]) {
                mapLineX[ix] = false;
                DeleteMapLine(ix);
            }
        }
    }

    private void CreateMapLine(int x) {
        for (int iy = 0; iy < high; iy++) {
            // Creates every cell of the column from bottom to top.
            CreateMapBlock(x, iy, mapChips[x, iy]);
        }
    }

    private void CreateMapBlock(int x, int y, Chip pixel) {
        // Turns the local cell into a world position: cell (3, 2) in an area with offsetX 1600
        // sits at (1648, 32).
        Vector3 pos = new Vector3(x * blockSize + offsetX, y * blockSize, 0f);
        Quaternion rot = Quaternion.identity;
        GameObject obj = null;
        switch (pixel) {
        // These chips produce nothing here; HiddenCube stays invisible but still counts as solid
        // for collision until CreateLastHiddenCube shows it.
        case Chip.None:
        case Chip.HiddenCube:
        case Chip.GalagaArray2:
        case Chip.StartPoint:
        case Chip.StartRun:
            break;
        case Chip.Floor:
            // With floorType 0, the top chip of a vertical floor stack (no floor at y + 1) gets
            // prefabFloor and the chips under it get prefabFloorB.
            if (MapEnv.This.floorType == 0) {
                if (GetChip(x, y + 1) != pixel) {
                    obj = Instantiate(MapEnv.This.prefabFloor, pos, rot);
                } else {
                    obj = Instantiate(MapEnv.This.prefabFloorB, pos, rot);
                }
            } else {
                // Otherwise floorCount counts this chip plus the floor chips stacked above it, and
                // odd counts get prefabFloor, so the two prefabs alternate from the top: in a
                // stack at y = 2..4, y = 4 counts 1, y = 3 counts 2, y = 2 counts 3.
                int floorCount = 1;
                while (GetChip(x, y + floorCount) == pixel) {
                    floorCount++;
                }
                if ((floorCount & 1) != 0) {
                    obj = Instantiate(MapEnv.This.prefabFloor, pos, rot);
                } else {
                    obj = Instantiate(MapEnv.This.prefabFloorB, pos, rot);
                }
            }
            break;
        case Chip.Block:
            // The top block of a stack gets prefabBlock and lower ones prefabBlockB.
            if (GetChip(x, y + 1) != pixel) {
                obj = Instantiate(MapEnv.This.prefabBlock, pos, rot);
            } else {
                obj = Instantiate(MapEnv.This.prefabBlockB, pos, rot);
            }
            break;
        case Chip.Cube:
            obj = Instantiate(MapEnv.This.prefabCube, pos, rot);
            break;
        case Chip.CubeMetal:
            obj = Instantiate(MapEnv.This.prefabCubeMetal, pos, rot);
            break;
        case Chip.ExBox:
            // A plain ExBox is given Item.Type.Total as its item type.
            obj = ExBox.Create(pos.x, pos.y, Item.Type.Total).gameObject;
            break;
        case Chip.XXExBoxHop:
        case Chip.ExBoxHop:
            obj = ExBoxHop.Create(pos.x, pos.y).gameObject;
            break;
        case Chip.XXPipe: {
                // A pipe is two columns wide: leftCount counts this chip plus the pipe chips
                // directly left of it, so lr is 0 for the first column of a run and then
                // alternates 1, 0, 1 to the right.
                string[] pipeNames = new string[] { "PipeHeadL", "PipeHeadR", "PipeBodyL", "PipeBodyR", "PipeFootL", "PipeFootR" };
                int leftCount = 1;
                while (GetChip(x - leftCount, y) == pixel) {
                    leftCount++;
                }
                int lr = (leftCount - 1) & 1;
                // row picks the head (0) when no pipe is above, the foot (4) when the cell below
                // and the cell diagonally below toward the partner column are both empty, and the
                // body (2) otherwise. For the right column of a two-cell pipe over empty cells,
                // the upper cell becomes pipeNames[1] and the lower one pipeNames[5].
                int row = 2;
                if (GetChip(x, y + 1) != pixel) {
                    row = 0;
                } else if (y > 0 && GetChip(x, y - 1) == Chip.None) {
                    if (GetChip(x + (lr == 0 ? 1 : -1), y - 1) == Chip.None) {
                        row = 4;
                    }
                }
                obj = Instantiate(Resources.Load("Prefab/Chip/" + pipeNames[row + lr], typeof(GameObject)), pos, rot) as GameObject;
            }
            break;
        case Chip.XXExBox0Coin:
        case Chip.XXExBox1Banana:
        case Chip.XXExBox2Berry:
        case Chip.XXExBox3:
        case Chip.XXExBox4:
        case Chip.XXExBox5:
        case Chip.XXExBox6:
        case Chip.XXExBox7:
            // The offset from XXExBox0Coin gives the item type, for example XXExBox3 gives 3.
            obj = ExBox.Create(pos.x, pos.y, (Item.Type)((int)pixel - (int)Chip.XXExBox0Coin)).gameObject;
            break;
        case Chip.BreakFloor:
        case Chip.BreakFloorSneak:
            // Only the cell with no same chip to its left and none above creates the object: from
            // that corner it measures right and down and creates one BreakFloor of breakW by
            // breakH cells. The other cells create nothing, and the object is not recorded in
            // mapBlock; the bool tells the plain chip from the Sneak one.
            if (GetChip(x - 1, y) != pixel && GetChip(x, y + 1) != pixel) {
                int breakW = 1;
                int breakH = 1;
                while (GetChip(x + breakW, y) == pixel) {
                    breakW++;
                }
                while (GetChip(x, y - breakH) == pixel) {
                    breakH++;
                }
                BreakFloor.Create(pos.x, pos.y, breakW, breakH, pixel == Chip.BreakFloor, this);
            }
            break;
        case Chip.FallCube:
        case Chip.FallCubeSneak:
            // Same leftmost-cell rule as BreakFloor, measuring only the horizontal run, so each
            // run gets one FallCube.
            if (GetChip(x - 1, y) != pixel) {
                int fallW = 1;
                while (GetChip(x + fallW, y) == pixel) {
                    fallW++;
                }
                FallCube.Create(pos.x, pos.y, fallW, pixel == Chip.FallCube, 32f, this);
            }
            break;
        case Chip.PoleRunaway:
        case Chip.PoleRolling:
            // PoleRolling passes true and PoleRunaway false.
            PoleRunaway.Create(this, pos.x, pos.y, pixel == Chip.PoleRolling);
            break;
        case Chip.PoleCrash:
            PoleCrash.Create(pos.x, pos.y);
            break;
        case Chip.PipeEditL:
        case Chip.PipeEditR: {
                string[] editPipeNames = new string[] { "PipeHeadL", "PipeHeadR", "PipeBodyL", "PipeBodyR", "PipeFootL", "PipeFootR" };
                // Unlike XXPipe, the side comes from the chip itself (PipeEditL gives 0, PipeEditR
                // gives 1); the row choice is the same.
                int editLr = (int)pixel - (int)Chip.PipeEditL;
                int editRow = 2;
                if (GetChip(x, y + 1) != pixel) {
                    editRow = 0;
                } else if (y > 0 && GetChip(x, y - 1) == Chip.None) {
                    if (GetChip(x + (editLr == 0 ? 1 : -1), y - 1) == Chip.None) {
                        editRow = 4;
                    }
                }
                obj = Instantiate(Resources.Load("Prefab/Chip/" + editPipeNames[editRow + editLr], typeof(GameObject)), pos, rot) as GameObject;
            }
            break;
        case Chip.CubeBar4R:
            // In the CrossRollBar cases the first bool is true for the L variants, the second for
            // the X variants, and the count is the 4, 1 or 2 in the chip name.
            obj = CrossRollBar.Create(pos.x, pos.y, false, false, 4).gameObject;
            break;
        case Chip.CubeBar4L:
            obj = CrossRollBar.Create(pos.x, pos.y, true, false, 4).gameObject;
            break;
        case Chip.CubeBar4XR:
            obj = CrossRollBar.Create(pos.x, pos.y, false, true, 4).gameObject;
            break;
        case Chip.CubeBar4XL:
            obj = CrossRollBar.Create(pos.x, pos.y, true, true, 4).gameObject;
            break;
        case Chip.CubeBar1R:
            obj = CrossRollBar.Create(pos.x, pos.y, false, false, 1).gameObject;
            break;
        case Chip.CubeBar1L:
            obj = CrossRollBar.Create(pos.x, pos.y, true, false, 1).gameObject;
            break;
        case Chip.CubeBar2R:
            obj = CrossRollBar.Create(pos.x, pos.y, false, false, 2).gameObject;
            break;
        case Chip.CubeBar2L:
            obj = CrossRollBar.Create(pos.x, pos.y, true, false, 2).gameObject;
            break;
        case Chip.ExBox0Coin:
        case Chip.ExBox1Banana:
        case Chip.ExBox2Berry:
            obj = ExBox.Create(pos.x, pos.y, (Item.Type)((int)pixel - (int)Chip.ExBox0Coin)).gameObject;
            break;
        case Chip.Coin:
            Coin.Create(pos.x, pos.y);
            break;
        case Chip.Pac:
            Pac.Create(pos.x, pos.y, 1f);
            break;
        case Chip.Slyme:
            Slyme.Create(pos.x, pos.y);
            break;
        case Chip.Helmet:
            Helmet.Create(pos.x, pos.y);
            break;
        case Chip.Mask:
            Mask.Create(pos.x, pos.y, 1f);
            break;
        case Chip.Ninja:
            // Ninja is told whether the cell above (y + 1) is solid.
            Ninja.Create(pos.x, pos.y, IsBlock(GetChip(x, y + 1)), false);
            break;
        case Chip.Invador:
            Invador.Create(pos.x, pos.y);
            break;
        case Chip.Ghost:
            Ghost.Create(pos.x, pos.y);
            break;
        case Chip.Galaga:
            // The Galaga chips differ only in the value passed: -1, -1.75 and -3 here, 4 for
            // GalagaReverse, and -2 with ShipCurve for GalagaCurve.
            Ship.Create(pos.x, pos.y, -1f);
            break;
        case Chip.Galaga2:
            Ship.Create(pos.x, pos.y, -1.75f);
            break;
        case Chip.Galaga3:
            Ship.Create(pos.x, pos.y, -3f);
            break;
        case Chip.PacDash:
            PacDash.Create(pos.x, pos.y);
            break;
        case Chip.SlymeMetal:
            SlymeMetal.Create(pos.x, pos.y);
            break;
        case Chip.CloneJumper:
            CloneJumper.Create(pos.x, pos.y);
            break;
        case Chip.NinjaKun:
            Ninja.Create(pos.x, pos.y, IsBlock(GetChip(x, y + 1)), true);
            break;
        case Chip.MegaPac:
            Pac.Create(pos.x, pos.y, 6f);
            break;
        case Chip.MegaMask:
            Mask.Create(pos.x, pos.y, 6f);
            break;
        case Chip.MegaPacChaser:
            MegaPacChaser.Create(pos.x, pos.y);
            break;
        case Chip.InvadorUfo:
            InvadorUfo.Create(pos.x, pos.y, true);
            break;
        case Chip.InvadorUfo2:
            InvadorUfo.Create(pos.x, pos.y, false);
            break;
        case Chip.InvadorBullet:
            InvadorBullet.Create(pos.x, pos.y, InvadorBullet.BulletType.Shot);
            break;
        case Chip.InvadorBullets:
            InvadorBullet.Create(pos.x, pos.y, InvadorBullet.BulletType.Ways);
            break;
        case Chip.GhostPuku:
            GhostPuku.Create(pos.x, pos.y, false);
            break;
        case Chip.GhostPukuFeint:
            GhostPuku.Create(pos.x, pos.y, true);
            break;
        case Chip.GhostArima:
            GhostArima.Create(pos.x, pos.y);
            break;
        case Chip.GalagaArray:
            // GalagaArray ignores the cell position and passes only 4.
            GalagaArray.Create(4);
            break;
        case Chip.GalagaCurve:
            ShipCurve.Create(pos.x, pos.y, -2f);
            break;
        case Chip.GalagaReverse:
            Ship.Create(pos.x, pos.y, 4f);
            break;
        case Chip.InvadorDanmaku:
            InvadorBullet.Create(pos.x, pos.y, InvadorBullet.BulletType.Radiate);
            break;
        case Chip.CloneLinc:
            // CloneLinc creates the same object as CloneJumper.
            CloneJumper.Create(pos.x, pos.y);
            break;
        case Chip.CloneGuyL:
            CloneGuyL.Create(pos.x, pos.y);
            break;
        case Chip.CloneTee:
            CloneTee.Create(pos.x, pos.y);
            break;
        case Chip.CloneDuctP:
            CloneDuctP.Create(pos.x, pos.y);
            break;
        case Chip.CloneNapoleon:
            CloneNapoleon.Create(pos.x, pos.y);
            break;
        case Chip.CloneCaptain:
            CloneCaptain.Create(pos.x, pos.y);
            break;
        case Chip.GhostBullet:
            GhostRed.Create(pos.x, pos.y, GhostRed.BulletType.Speed);
            break;
        case Chip.GhostRapid:
            GhostRed.Create(pos.x, pos.y, GhostRed.BulletType.Rapid);
            break;
        case Chip.Spike:
            // Each spike takes its orientation from the first solid neighbor found by
            // CheckDirection.
            Spike.Create(pos.x, pos.y, CheckDirection(x, y));
            break;
        case Chip.SpikeCycle:
            SpikeCycle.Create(pos.x, pos.y, CheckDirection(x, y));
            break;
        case Chip.SpikeHide:
            SpikeHide.Create(pos.x, pos.y, CheckDirection(x, y), false);
            break;
        case Chip.SpikeMurio:
            SpikeMurio.Create(pos.x, pos.y, CheckDirection(x, y));
            break;
        case Chip.SpikeFall:
        case Chip.SpikeFallSneak:
            // Same leftmost-cell run rule as FallCube.
            if (GetChip(x - 1, y) != pixel) {
                int spikeW = 1;
                while (GetChip(x + spikeW, y) == pixel) {
                    spikeW++;
                }
                SpikeFall.Create(pos.x, pos.y, spikeW, pixel == Chip.SpikeFall, 32f, this);
            }
            break;
        case Chip.SpikeHideMega:
            SpikeHide.Create(pos.x, pos.y, CheckDirection(x, y), true);
            break;
        case Chip.CloudEnemy:
            CloudEnemy.Create(pos.x, pos.y);
            break;
        case Chip.CloudDrop:
            CloudDrop.Create(pos.x, pos.y);
            break;
        case Chip.CloudThunder:
            CloudThunder.Create(pos.x, pos.y);
            break;
        case Chip.PipeFlower:
        case Chip.PipePaclion:
            PipeFlower.Create(pos.x, pos.y, pixel == Chip.PipePaclion);
            break;
        case Chip.PipePaclions:
        case Chip.PipeInvadors:
        case Chip.PipeShips:
            // PipeGenerator receives the chip itself to tell the three kinds apart.
            obj = PipeGenerator.Create(pos.x, pos.y, pixel).gameObject;
            break;
        case Chip.JumpBox:
            obj = JumpBox.Create(pos.x, pos.y).gameObject;
            break;
        case Chip.WarpA:
        case Chip.WarpB: {
                int warpIx, warpIy;
                // warpIy equals y, since IndexByPosition removes offsetX and the half-cell
                // rounding lands on the same cell.
                IndexByPosition(out warpIx, out warpIy, pos);
                int targetX = 0;
                int targetY = -1;
                // Searches up to 8 columns to the right, stopping at wide, for a chip of the same
                // letter; in the first column that has any it keeps the row nearest this warp's
                // row, and ties go to the lower row because the comparison is strict. A warp at
                // (5, 3) with partners at (9, 0) and (9, 7) picks (9, 0), and one at (12, 3) is
                // never looked at.
                for (int tx = x + 1; tx < ExMath.ClampMax<int>(x + 9, wide); tx++) {
                    for (int ty = 0; ty < high; ty++) {
                        if (mapChips[tx, ty] == pixel) {
                            if (targetY == -1 || Mathf.Abs(targetY - warpIy) > Mathf.Abs(ty - warpIy)) {
                                targetX = tx;
                                targetY = ty;
                            }
                        }
                    }
                    if (targetY != -1) {
                        break;
                    }
                }
                // If no partner is found, targetY stays -1, so the target is (0, -16): an x of 0
                // means no target.
                Vector2 target = targetY == -1 ? new Vector2(0, -blockSize) : PositionByIndex(targetX, targetY);
                // The last argument is 0 for WarpA and 1 for WarpB.
                Warp.Create(pos, target, (int)pixel - (int)Chip.WarpA);
            }
            break;
        case Chip.GoalPoint:
            PoleGoal.Create(pos.x, pos.y);
            break;
        default:
            Debug.LogError("bitMap Chip " + pixel + " " + (int)pixel);
            break;
        }
        // Only objects assigned to obj are recorded and parented to this map, so only they are
        // removed by DeleteMapLine.
        if (obj) {
            mapBlock[x, y] = obj;
            obj.transform.parent = gameObject.transform;
        }
    }

    /// <summary>
    /// Destroys the recorded objects of a column but keeps mapChips, so the column can be created
    /// again later.
    /// </summary>
    private void DeleteMapLine(int x) {
        for (int iy = 0; iy < high; iy++) {
            if (mapBlock[x, iy]) {
                Destroy(mapBlock[x, iy]);
                mapBlock[x, iy] = null;
            }
        }
    }

    /// <summary>
    /// Cells outside the grid read as None, which lets neighbor checks at the edges run without
    /// bounds tests.
    /// </summary>
    public Chip GetChip(int ix, int iy) {
        if (ix < 0 || ix >= wide) {
            return Chip.None;
        }
        if (iy < 0 || iy >= high) {
            return Chip.None;
        }
        return mapChips[ix, iy];
    }

    /// <summary>
    /// Checks below, above, left and right in that order and answers for the first solid one, so a
    /// chip with solid below and to its left gets U; with no solid neighbor it also returns U.
    /// </summary>
    private Dir CheckDirection(int ix, int iy) {
        if (IsBlock(GetChip(ix, iy - 1))) {
            return Dir.U;
        }
        if (IsBlock(GetChip(ix, iy + 1))) {
            return Dir.D;
        }
        if (IsBlock(GetChip(ix - 1, iy))) {
            return Dir.R;
        }
        if (IsBlock(GetChip(ix + 1, iy))) {
            return Dir.L;
        }
        return Dir.U;
    }

    /// <summary>
    /// Moves a chip and its recorded object within the arrays, destroying any object already at the
    /// target; the moved object's transform is not touched, and all indices must lie inside the
    /// grid.
    /// </summary>
    public void MoveChip(int x, int y, int x2, int y2) {
        if (mapBlock[x2, y2]) {
            Destroy(mapBlock[x2, y2]);
        }
        mapChips[x2, y2] = mapChips[x, y];
        mapBlock[x2, y2] = mapBlock[x, y];
        mapChips[x, y] = Chip.None;
        mapBlock[x, y] = null;
    }

    /// <summary>
    /// Overwrites the cell without destroying any object recorded there.
    /// </summary>
    public void WriteChip(int x, int y, Chip chip, GameObject o = null) {
        mapChips[x, y] = chip;
        mapBlock[x, y] = o;
    }

    /// <summary>
    /// Clears the cell without destroying its object.
    /// </summary>
    public void EraseChip(int x, int y) {
        mapChips[x, y] = Chip.None;
        mapBlock[x, y] = null;
    }

    public static bool IsBlock(Chip chip) {
        return (int)chip > 0 && (int)chip < 0x80;
    }

    public static bool IsCharacter(Chip chip) {
        return (int)chip >= 0x80;
    }

    /// <summary>
    /// Returns a cell's world center: with offsetX 0, cell (2, 3) is at (32, 48).
    /// </summary>
    public Vector2 PositionByIndex(int ix, int iy) {
        return new Vector2(offsetX + ix * blockSize, iy * blockSize);
    }

    /// <summary>
    /// Adding blockSize05 before dividing rounds to the nearest cell center: local x 23.9 gives
    /// cell 1 and 24 gives cell 2. The int cast truncates toward zero, so local values above -24
    /// and below 8 all give 0.
    /// </summary>
    public void IndexByPosition(out int ix, out int iy, Vector2 p) {
        ix = (int)((p.x + blockSize05 - offsetX) / blockSize);
        iy = (int)((p.y + blockSize05) / blockSize);
    }

    /// <summary>
    /// Point test: only solid chips count, and lastHitX/lastHitY are set only on a hit, otherwise
    /// they stay -1.
    /// </summary>
    public Chip Collision(Vector2 P) {
        lastHitX = lastHitY = -1;
        int ix, iy;
        IndexByPosition(out ix, out iy, P);
        Chip chip = GetChip(ix, iy);
        if (IsBlock(chip)) {
            lastHitX = ix;
            lastHitY = iy;
            return chip;
        }
        return Chip.None;
    }

    public Chip CollisionSphere(Vector2 P, float R, Vector2 V, out Vector2 AdjustV, out Vector2 ReflectV, out Vector2 NormalV, float climbingPower = 1f) {
        lastHitX = lastHitY = -1;
        // From here on the math is local; the returned vectors are directions and lengths, so no
        // offset is added back.
        P.x -= offsetX;
        AdjustV = Vector2.zero;
        ReflectV = Vector2.zero;
        NormalV = Vector2.zero;
        // The range covers the circle's bounding square, clamped to the grid; the check below
        // returns when that square lies wholly off the grid.
        int ixl = ExMath.ClampMin<int>((int)((P.x - R + blockSize05) / blockSize), 0);
        int ixr = ExMath.ClampMax<int>((int)((P.x + R + blockSize05) / blockSize), wide - 1);
        int iyd = ExMath.ClampMin<int>((int)((P.y - R + blockSize05) / blockSize), 0);
        int iyu = ExMath.ClampMax<int>((int)((P.y + R + blockSize05) / blockSize), high - 1);
        if (ixl >= wide || ixr < 0 || iyd >= high || iyu < 0) {
            return Chip.None;
        }
        // Solid flags are collected first, then each solid cell is tested; dd starts at R squared,
        // so only cells nearer than R count and the nearest one wins.
        bool[,] blocks = new bool[ixr - ixl + 1, iyu - iyd + 1];
        for (int ix = ixl; ix <= ixr; ix++) {
            for (int iy = iyd; iy <= iyu; iy++) {
                blocks[ix - ixl, iy - iyd] = IsBlock(mapChips[ix, iy]);
            }
        }
        int hitX = -1;
        int hitY = -1;
        float dd = ExMath.Sqr(R);
        Vector2 normal = Vector2.zero;
        for (int ix = ixl; ix <= ixr; ix++) {
            for (int iy = iyd; iy <= iyu; iy++) {
                if (blocks[ix - ixl, iy - iyd] && CollisionSphereOneBlock(P, R, (uint)ix, (uint)iy, ref dd, ref normal)) {
                    hitX = ix;
                    hitY = iy;
                }
            }
        }
        if (hitX != -1) {
            lastHitX = hitX;
            lastHitY = hitY;
            Chip chip = mapChips[lastHitX, lastHitY];
            // climbingPower scales the vertical part of the normal before it is normalized, so a
            // value above 1 tilts contacts toward up or down. If the center lies inside the block
            // the difference is zero and Normalize leaves it zero, so all three outputs stay zero.
            normal.y *= climbingPower;
            normal.Normalize();
            // ReflectV is twice the velocity component going into the surface, reversed, so V +
            // ReflectV mirrors V about the surface; when moving away it stays zero.
            float dot = Vector2.Dot(V, normal);
            if (dot < 0f) {
                ReflectV = normal * -dot * 2f;
            }
            // Pushes the circle out by R minus the distance: with R = 8 and the nearest point 5
            // away, AdjustV is the normal times 3.
            AdjustV = normal * (R - Mathf.Sqrt(dd));
            NormalV = normal;
            return chip;
        }
        return Chip.None;
    }

    private bool CollisionSphereOneBlock(Vector2 P, float R, uint ix, uint iy, ref float dd, ref Vector2 normal) {
        // Clamping P's offset from the cell center to ±blockSize05 gives the point of the square
        // nearest to P; dd and normal change only when that point is strictly nearer than the best
        // so far.
        Vector2 nearest = new Vector2(ix * blockSize, iy * blockSize);
        nearest.x += ExMath.Clamp<float>(P.x - nearest.x, -blockSize05, blockSize05);
        nearest.y += ExMath.Clamp<float>(P.y - nearest.y, -blockSize05, blockSize05);
        Vector2 diff = P - nearest;
        float sqr = diff.sqrMagnitude;
        if (dd > sqr) {
            dd = sqr;
            normal = diff;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs a preceding hit from Collision or CollisionSphere; gives null when no object was
    /// recorded for that cell.
    /// </summary>
    public GameObject GetLastBlock() {
        return mapBlock[lastHitX, lastHitY];
    }

    /// <summary>
    /// Clears the last hit cell in both arrays and plays the break effects and sound, adding 20
    /// points, whatever chip was there.
    /// </summary>
    public void DestroyLastBlock() {
        Destroy(mapBlock[lastHitX, lastHitY]);
        mapBlock[lastHitX, lastHitY] = null;
        mapChips[lastHitX, lastHitY] = Chip.None;
        Vector2 p = new Vector2(offsetX + lastHitX * blockSize, lastHitY * blockSize);
        for (int i = 0; i < 6; i++) {
            EffectBlock.Create(p.x, p.y);
        }
        EffectFlash.Create(p.x, p.y, 48f);
        SoundManager.I.SoundPlay(7, 0.8f);
        Game.score += 20;
    }

    /// <summary>
    /// Util.Error is given the check that the last hit cell holds a HiddenCube. If no object is
    /// recorded yet, a cube is created and recorded while the chip stays HiddenCube, and an effect
    /// object is put at the same x and y with its prefab's own z and destroyed after 1/30 s; a
    /// later hit on the same cell finds the object and does nothing.
    /// </summary>
    public void CreateLastHiddenCube() {
        Chip chip = mapChips[lastHitX, lastHitY];
        Util.Error(chip != Chip.HiddenCube, "Create No Hidden Cube " + chip);
        if (mapBlock[lastHitX, lastHitY] == null) {
            Vector3 pos = new Vector3(lastHitX * blockSize + offsetX, lastHitY * blockSize, 0f);
            Quaternion rot = Quaternion.identity;
            GameObject obj = Instantiate(MapEnv.This.prefabCube, pos, rot);
            obj.transform.parent = gameObject.transform;
            mapBlock[lastHitX, lastHitY] = obj;
            obj = Instantiate(Resources.Load("Prefab/Chip/HiddenCubeEffect", typeof(GameObject))) as GameObject;
            obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);
            Destroy(obj, 1f / 30f);
        }
    }

    /// <summary>
    /// Turns the circle's bounding square into a clamped cell range like CollisionSphere does, then
    /// hands it to the index overload.
    /// </summary>
    public void DestroyBlocks(Vector2 P, float R, IsBreakable isBreak, int score = 10) {
        P.x -= offsetX;
        int ixl = ExMath.ClampMin<int>((int)((P.x - R + blockSize05) / blockSize), 0);
        int ixr = ExMath.ClampMax<int>((int)((P.x + R + blockSize05) / blockSize), wide - 1);
        int iyd = ExMath.ClampMin<int>((int)((P.y - R + blockSize05) / blockSize), 0);
        int iyu = ExMath.ClampMax<int>((int)((P.y + R + blockSize05) / blockSize), high - 1);
        if (ixl >= wide || ixr < 0 || iyd >= high || iyu < 0) {
            return;
        }
        DestroyBlocks(ixl, ixr, iyd, iyu, isBreak, score);
    }

    /// <summary>
    /// Expects a range inside the grid. Only cells that are solid and accepted by isBreak are
    /// cleared; effects, sound and score come only where an object was recorded, so a breakable
    /// cell whose column is not shown is cleared without them.
    /// </summary>
    public void DestroyBlocks(int ixl, int ixr, int iyd, int iyu, IsBreakable isBreak, int score = 10) {
        Debug.Log("DestroyBlocks " + ixl + " " + ixr + " " + iyd + " " + iyu + " " + isBreak);
        for (int ix = ixl; ix <= ixr; ix++) {
            for (int iy = iyd; iy <= iyu; iy++) {
                Chip chip = mapChips[ix, iy];
                if (IsBlock(chip) && isBreak(chip)) {
                    if (mapBlock[ix, iy] != null) {
                        Destroy(mapBlock[ix, iy]);
                        mapBlock[ix, iy] = null;
                        Vector2 p = new Vector2(offsetX + ix * blockSize, iy * blockSize);
                        for (int i = 0; i < 6; i++) {
                            EffectBlock.Create(p.x, p.y);
                        }
                        EffectFlash.Create(p.x, p.y, 48f);
                        SoundManager.I.SoundPlay(7, 0.8f);
                        Game.score += score;
                    }
                    mapChips[ix, iy] = Chip.None;
                }
            }
        }
    }

    /// <summary>
    /// Linear search of unfairChips.
    /// </summary>
    public static bool IsUnfairChip(Chip chip) {
        foreach (Chip c in unfairChips) {
            if (c == chip) {
                return true;
            }
        }
        return false;
    }
}
