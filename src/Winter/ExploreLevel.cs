/*
 * Builds a random cave level on a grid of cells and turns it into scene objects. Generate picks a
 * main direction and carves a main path by backtracking search, from an entrance on one edge to an
 * exit a fixed number of cells later. It then grows side branches off the path's interior cells.
 * Every step records matching exits on both cells it joins. Spawning walks each non-block cell: it
 * instantiates the cell prefab and link pieces, copies their local grids into the shared map grid,
 * opens doors, and scatters minerals, monster spawners and treasure. mCells, mMainPath and
 * mMainDir are shared by these steps, so the main path must exist before branches and spawning
 * run.
 */
using System;
using COW;
using SolneZa;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Object = UnityEngine.Object;

namespace Winter
{
    public partial class ExploreLevel
    {
        protected uint mLevel;

        protected uint mWidth;

        protected uint mHeight;

        /// <summary>
        /// Number of cells on the main path, counting both the entrance and the exit cell.
        /// </summary>
        protected uint mPathLength;

        protected uint mMinBranchCount;

        /// <summary>
        /// Upper bound on branches; GenerateBranches caps it further by free cells and path length.
        /// </summary>
        protected uint mMaxBranchCount;

        /// <summary>
        /// Indexed [x, y] with x in 0..mWidth-1 and y in 0..mHeight-1; y grows upward, since
        /// GetDirCell adds 1 to y for EED_Up.
        /// </summary>
        protected ExploreCell[,] mCells;

        /// <summary>
        /// Cells of the main path in walk order; after a successful search, index 0 is the entrance
        /// and the last entry the exit.
        /// </summary>
        protected List<ExploreCell> mMainPath;

        /// <summary>
        /// Direction the main path advances in; set in Generate and read by PickEntrance,
        /// IsCellLastSlice and FindMainPathToMainDir.
        /// </summary>
        protected EExploreDirection mMainDir = EExploreDirection.EED_Invalide;

        /// <summary>
        /// Maps a cell's four-character exit code from GetDirCode to a box-drawing glyph; only
        /// OutputMapToFile reads it.
        /// </summary>
        protected Dictionary<string, string> DirCode2Char = new Dictionary<string, string>();

        /// <summary>
        /// Set in Generate for the first level of the cave tutorial; it forces an upward main
        /// direction, a straight first step and the tutorial entrance prefab.
        /// </summary>
        protected bool mIsTutorial;

        /// <summary>
        /// Branch target drawn in GenerateBranches; GenerateBranches stops making branches once
        /// this many exist.
        /// </summary>
        protected uint mBranchCount;

        public ExploreLevel(uint level, uint width, uint height, uint pathLength,
            uint minBranchCount, uint maxBranchCount)
        {
            // All sixteen codes made of four zeros and ones have an entry, so OutputMapToFile
            // finds a glyph for any such code.
            DirCode2Char.Add("0000", "0");
            DirCode2Char.Add("0001", "─");
            DirCode2Char.Add("0010", "│");
            DirCode2Char.Add("0011", "┐");
            DirCode2Char.Add("0100", "─");
            DirCode2Char.Add("0101", "─");
            DirCode2Char.Add("0110", "┌");
            DirCode2Char.Add("0111", "┬");
            DirCode2Char.Add("1000", "│");
            DirCode2Char.Add("1001", "┘");
            DirCode2Char.Add("1010", "│");
            DirCode2Char.Add("1011", "┤");
            DirCode2Char.Add("1100", "└");
            DirCode2Char.Add("1101", "┴");
            DirCode2Char.Add("1110", "├");
            DirCode2Char.Add("1111", "┼");

            mLevel = level;
            mWidth = width;
            mHeight = height;
            mPathLength = pathLength;
            mMinBranchCount = minBranchCount;
            mMaxBranchCount = maxBranchCount;

            mCells = new ExploreCell[width, height];
            for (uint i = 0; i < width; ++i)
            {
                for (uint j = 0; j < height; ++j)
                {
                    // Each cell keeps its own (x, y), so later code can map it back to grid
                    // indices and scene positions.
                    ExploreCell cell = new ExploreCell(i, j);
                    mCells[i, j] = cell;
                }
            }
            mMainPath = new List<ExploreCell>();
        }

        public uint Level
        {
            get { return mLevel; }
        }

        public uint Width
        {
            get { return mWidth; }
        }

        public uint Height
        {
            get { return mHeight; }
        }

        public uint PathLength
        {
            get { return mPathLength; }
        }

        /// <summary>
        /// Returns false only when the path cannot fit the grid or no main path is found. Branch
        /// and spawn results do not affect the return value, so a level without branches still
        /// counts as generated.
        /// </summary>
        public bool Generate()
        {
            // Example: a 4 by 4 grid holds at most 16 cells, so a path length of 17 is refused
            // here.
            if (mPathLength > (mWidth * mHeight))
            {
                BSLog.GeneralError("[ExploreLevel.Generate]path length too long for [width, height]!");
                return false;
            }

            if(FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_Cave_) && mLevel <= 1) {
                mIsTutorial = true;
            }

            if(mIsTutorial) {
                mMainDir = EExploreDirection.EED_Up;
            } else {
                // Integer Random.Range excludes its upper bound, so this yields a direction value
                // from 0 to EED_Count - 1.
                mMainDir = (EExploreDirection)UnityEngine.Random.Range(0, (int) EExploreDirection.EED_Count);
            }

            bool bRet = GenerateMainPath();
            if (!bRet)
            {
                BSLog.GeneralError("[ExploreLevel.Generate]failed!");
                return false;
            }

            // Spawning runs whether or not any branch was grown.
            bRet = GenerateBranches();
            SpawnLevelSceneObject();
            return true;
        }

        /// <summary>
        /// Walks rows from top to bottom and, within each row, columns from left to right, skipping
        /// block cells. Always returns true. A cell whose prefab setup fails is only logged and
        /// still receives its contents.
        /// </summary>
        protected bool SpawnLevelSceneObject()
        {
            for (int j = (int)mHeight - 1; j >= 0; --j)
            {
                for (uint i = 0; i < mWidth; ++i)
                {
                    ExploreCell cell = mCells[i, j];
                    if (cell.CellType == EExploreCellType.EECT_Block)
                    {
                        continue;
                    }

                    if (!SpawnSceneObjectsForCell(cell))
                    {
                        BSLog.GeneralError("[SpawnLevelSceneObject]spawn cell ({0},{1}) scene wrong", i, j);
                    }

                    // Entrance and exit cells get only their prefab. Other cells get minerals and
                    // maybe a spawner, and branch ends may also get one treasure.
                    if (cell.CellType != EExploreCellType.EECT_Entrance && cell.CellType != EExploreCellType.EECT_Exit)
                    {
                        SpawnBoxElementsForCell(cell);
                        SpawnMonsterSpawnerForCell(cell);

                        if (cell.CellType == EExploreCellType.EECT_BranchEnd)
                        {
                            SpawnTreasureForCell(cell);
                        }
                    }
                }
            }
            return true;
        }

        protected bool SpawnTreasureForCell(ExploreCell cell)
        {
            // Spawns at most one treasure: a roll against TreasureSpawnRatio first, then a
            // weighted pick of which treasure.
            CaveSpawnData config = ExploreManager.instance.GetCurLevelConfig();
            if (config == null || config.TreasureIDs == null || config.TreasureIDs.Length <= 0)
            {
                BSLog.GeneralError("[SpawnTreasureForCell]data is null!");
                return false;
            }

            // A ratio of 0.25 lets about one roll in four through; a ratio of 0 or below never
            // spawns.
            if (UnityEngine.Random.Range(0f, 1f) >= config.TreasureSpawnRatio)
            {
                // don't spawn treasure
                return false;
            }

            // Cumulative weighted pick. With ratios 0.5, 0.3 and 0.2 and a roll of 0.6, the
            // running sum goes 0.5 then 0.8, so index 1 wins. TreasureRatios needs at least as
            // many entries as TreasureIDs, and the first ID stays chosen if the ratios never pass
            // the roll.
            float chosenRatio = UnityEngine.Random.Range(0f, 1f);
            float ratio = 0f;
            ushort chosenId = config.TreasureIDs[0];
            for (int i = 0; i < config.TreasureIDs.Length; ++i)
            {
                ratio += config.TreasureRatios[i];
                if (chosenRatio < ratio)
                {
                    chosenId = config.TreasureIDs[i];
                    break;
                }
            }

            // Placement can fail on occupied or unusable ground, yet this method still reports
            // true.
            SpawnOneBoxElementForCell(cell, chosenId);

            return true;
        }

        protected bool SpawnMonsterSpawnerForCell(ExploreCell cell)
        {
            // Places one MonsterSpawner on a free walkable grid square inside this map cell.
            // Returns false when the chance roll fails or the scan finds no free square.
            CaveSpawnData config = ExploreManager.instance.GetCurLevelConfig();
            if (config == null || config.MonsterIDs == null || config.MonsterIDs.Length <= 0)
            {
                BSLog.GeneralError("[SpawnMonsterSpawnerForCell]data is null!");
                return false;
            }

            // 是否该cell放spawner？
            if (UnityEngine.Random.Range(0f, 1f) >= config.MonsterSpawnRatio)
            {
                return false;
            }

            MatchGrid grid = ExploreManager.instance.CurLevelMatchGrid;
            // scene坐标转换成格子坐标
            int gridX = (int)(cell.CellX * (ExploreManager.instance.CurLevelCellSize + ExploreManager.instance.CurLevelLinkLength)) - grid.XHalf;
            int gridZ = (int)(cell.CellY * (ExploreManager.instance.CurLevelCellSize + ExploreManager.instance.CurLevelLinkLength)) - grid.ZHalf;

            // cell中随机挑一个可摆放的位置
            int sx = UnityEngine.Random.Range(1, (int)ExploreManager.instance.CurLevelCellSize - 1);
            int sz = UnityEngine.Random.Range(1, (int)ExploreManager.instance.CurLevelCellSize - 1);
            // Scans forward from the random start along x up to CellSize-2, then moves to the next
            // row, whose scan starts at x 0. Rows below sz are never visited, so the search can
            // fail even when those rows have room.
            for (int iz = sz; iz < ExploreManager.instance.CurLevelCellSize - 1; ++iz)
            {
                for (; ; )
                {
                    int x = sx + gridX;
                    int z = iz + gridZ;
                    MatchGrid.Cell c = grid.GetCellWithGridCoord(x, z);
                    // A usable square exists in the grid, is neither water nor empty ground, and
                    // holds no box element.
                    if (c != null && c.groundType != EGroundType.EWater && c.groundType != EGroundType.EEmpty && c.boxElement == null)
                    {
                        Vector3 cellPos = grid.GetCellCenter(x, z);
                        GameObject spawnerobj = new GameObject(string.Format("monster_spawner_{0}_{1}", cell.CellX, cell.CellY));

                        MonsterSpawner spawner = spawnerobj.AddComponent<MonsterSpawner>();
                        // Parented under the map grid so the spawner belongs to the level's grid
                        // object.
                        spawner.CachedTransform.parent = grid.CachedTransform;
                        spawner.Position = cellPos;

                        spawner.AddMonsters(config.MonsterIDs, config.MonsterRatios);
                        spawner.MinCount = (int)config.MinMonsterCount;
                        spawner.MaxCount = (int)config.MaxMonsterCount;
                        return true;
                    }
                    else
                    {
                        if (sx == ExploreManager.instance.CurLevelCellSize - 2)
                        {
                            sx = 0;
                            break;
                        }
                        else
                            ++sx;
                    }
                }
            }
            return false;
        }

        protected bool SpawnBoxElementsForCell(ExploreCell cell)
        {
            // Spawns between MinMineralCount and MaxMineralCount minerals inclusive, since the +1
            // offsets the exclusive integer bound; min 2 and max 4 draw 2, 3 or 4. Each placement
            // can fail quietly, so fewer may appear.
            CaveSpawnData config = ExploreManager.instance.GetCurLevelConfig();
            if (config == null || config.MineralIDs.Length <= 0)
            {
                BSLog.GeneralError("[SpawnBoxElementsForCell]data is null!");
                return false;
            }

            int num = UnityEngine.Random.Range((int) config.MinMineralCount, (int) config.MaxMineralCount + 1);
            for (int i = 0; i < num; ++i)
            {
                float chosenRatio = UnityEngine.Random.Range(0f, 1f);
                float ratio = 0f;
                ushort chosenId = config.MineralIDs[0];
                // Same cumulative pick as for treasure, but the loop runs over MineralRatios, so
                // that array must not be longer than MineralIDs.
                for (int j = 0; j < config.MineralRatios.Length; ++j)
                {
                    ratio += config.MineralRatios[j];
                    if (chosenRatio < ratio)
                    {
                        chosenId = config.MineralIDs[j];
                        break;
                    }
                }

                SpawnOneBoxElementForCell(cell, chosenId);
            }

            return true;
        }

        protected bool SpawnOneBoxElementForCell(ExploreCell cell, ushort interactID)
        {
            // Returns false for an unknown interact ID or when no place is found. Objects made of
            // box parts are tried only at the one random spot, with every grid square they would
            // cover checked; other objects scan forward the same way as the spawner search.
            InteractEntityData interactData = InteractEntityManager.Instance().GetData(interactID);
            if (interactData == null)
            {
                return false;
            }

            MatchGrid grid = ExploreManager.instance.CurLevelMatchGrid;
            // scene坐标转换成格子坐标
            int gridX = (int)(cell.CellX * (ExploreManager.instance.CurLevelCellSize + ExploreManager.instance.CurLevelLinkLength)) - grid.XHalf;
            int gridZ = (int)(cell.CellY * (ExploreManager.instance.CurLevelCellSize + ExploreManager.instance.CurLevelLinkLength)) - grid.ZHalf;

            // cell中随机挑一个可摆放的位置
            int sx = UnityEngine.Random.Range(1, (int)ExploreManager.instance.CurLevelCellSize - 1);
            int sz = UnityEngine.Random.Range(1, (int)ExploreManager.instance.CurLevelCellSize - 1);

            bool suc = false;
            int x = sx + gridX;
            int z = sz + gridZ;

            // Computed from the random spot before either branch. The box branch snaps it, and the
            // other branch replaces it with the found square's center.
            Vector3 cellCenter = grid.GetCellCenter(x, z);
            EBoxRotType rotType = EBoxRotType.Rot_0;

            if (interactData.GetBoxCount() > 0) //只有BoxElement
            {
                bool foundBad = false;
                // Snaps the center to the object's footprint before listing the squares it covers;
                // a single bad square rejects the spot.
                cellCenter = SnapPosToCell(ref cellCenter, rotType, interactData);
                List<Vector3> pList = grid.GetPossessCellPositions(cellCenter, rotType, interactData);
                for (int i = 0; i < pList.Count; ++i )
                {
                    Vector3 pos = pList[i];
                    MatchGrid.Cell c = grid.GetCellByPosition(pos);
                    if (c == null || c.groundType == EGroundType.EWater || c.groundType == EGroundType.EEmpty || c.boxElement != null)
                    {
                        foundBad = true;
                        break;
                    }
                }
                suc = !foundBad;
            }
            else //otherwise
            {
                // Same forward scan as SpawnMonsterSpawnerForCell; the inner loop breaks with suc
                // set, and the check below then ends the row loop.
                for (int iz = sz; iz < ExploreManager.instance.CurLevelCellSize - 1; ++iz)
                {
                    for (; ; )
                    {
                        x = sx + gridX;
                        z = iz + gridZ;
                        MatchGrid.Cell c = grid.GetCellWithGridCoord(x, z);
                        if (c != null && c.groundType != EGroundType.EWater && c.groundType != EGroundType.EEmpty && c.boxElement == null)
                        {
                            suc = true;
                            break;
                        }
                        else
                        {
                            if (sx == ExploreManager.instance.CurLevelCellSize - 2)
                            {
                                sx = 0;
                                break;
                            }
                            else
                                ++sx;
                        }
                    }

                    if (suc)
                    {
                        // Uses the scanned sx and iz rather than the random start, so the object
                        // lands on the square that passed the check.
                        cellCenter = grid.GetCellCenter(sx + gridX, iz + gridZ);
                        break;
                    }
                }
            }
            

            if (suc)
            {
                // Every object is spawned unrotated, matching the Rot_0 used for the footprint
                // check.
                FarmManager.instance.SpawnInteract(0, cellCenter, rotType, interactID, -1);
            }

            return suc;
        }

        /// 暂时还不支持旋转cell
        /// 步骤：
        /// 1.如果全满，则这个mapcell对应grid区域置block
        /// 2.显示cell里对应的gameobject
        /// 3.如果cell是开门状态，则打开局部grid的门
        /// 4.如果cell是开门状态，则生成link cell（doubleface的part2）
        protected bool SpawnSceneObjectsForCell(ExploreCell cell)
        {
            // Returns false when the prefab lacks an ExploreLevelCell, has fewer door transforms
            // than directions, or a link prefab lacks ExploreLevelLink. Objects created before
            // that point stay in the scene.
            int curCellSize = (int)ExploreManager.instance.CurLevelCellSize;
            int curLinkLength = (int) ExploreManager.instance.CurLevelLinkLength;
            MatchGrid grid = ExploreManager.instance.CurLevelMatchGrid;
            Vector3 gridBottomLeft = grid.GetGridBottomLeft();
            // Scene center of the cell in grid-square units: half a cell in, plus the whole cells
            // and links before it. Example: cell x 2, size 12 and link 3 give 2.5 * 12 + 2 * 3 =
            // 36 squares from the grid's bottom-left edge.
            gridBottomLeft.x += ((cell.CellX + 0.5f) * curCellSize + cell.CellX * curLinkLength) * grid.CellSize;
            gridBottomLeft.z += ((cell.CellY + 0.5f) * curCellSize + cell.CellY * curLinkLength) * grid.CellSize;
            gridBottomLeft.y = grid.Position.y;

            SolneZa.ResourceID resId = ExploreManager.instance.CurLevelCellRes;
            // The first cell of the tutorial level uses its own prefab in place of the level's
            // usual cell resource.
            if (mIsTutorial && cell.CellType == EExploreCellType.EECT_Entrance)
            {
                resId = ResourceIDDef.INGAME_EXCELL_TUTORIAL_12_12;
            }
            GameObject cellObj = ResourceManager.instance.CreateResInstance<GameObject>(resId, grid.CachedTransform);
            cellObj.name = "cell_" + cell.CellX.ToString() + "_" + cell.CellY.ToString();

            ExploreLevelCell cellComp = cellObj.GetComponent<ExploreLevelCell>();
            if (cellComp == null)
            {
                return false;
            }
            cellComp.Position = gridBottomLeft;
            // Only the entrance or exit marker matching the cell type is shown, and only if the
            // prefab has one.
            if (cell.CellType == EExploreCellType.EECT_Entrance && cellComp.EntranceTF != null)
            {
                cellComp.EntranceTF.gameObject.SetActive(true);
            }
            else if (cell.CellType == EExploreCellType.EECT_Exit && cellComp.ExitTF != null)
            {
                cellComp.ExitTF.gameObject.SetActive(true);
            }
            if (cellComp.DoorTFs.Length < (int)EExploreDirection.EED_Count)
            {
                return false;
            }

            // 计算本地格子的起始索引
            int gridStartX = (int)(cell.CellX) * (curCellSize + curLinkLength);
            int gridStartZ = (int)(cell.CellY) * (curCellSize + curLinkLength);

            // 填充本地格子的block状态
            MatchGrid localGrid = cellComp.LocalGrid;
            // The prefab's block, ground and spawn data are copied in before any door opens, so
            // the door squares cleared below are not overwritten by this copy.
            if (localGrid != null)
            {
                RefreshMapGridForCellGrid(localGrid, grid, gridStartX, gridStartZ, false);
            }

            // An even cell size gets a 4-square door and an odd size a 5-square door, which keeps
            // the door centered: size 12 leaves 4 squares on each side, and size 11 leaves 3.
            int doorLength = curCellSize % 2 == 0 ? 4 : 5;
            for (int i = 0; i < (int)EExploreDirection.EED_Count; ++i)
            {
                if (cell.Exits[i])
                {
                    OpenDoor(cellComp, (EExploreDirection)i, gridStartX, gridStartZ, curCellSize, grid, true);

                    // Only the cell with the up or right exit builds the link between two cells.
                    // Its neighbour holds the matching down or left exit and only opens its door,
                    // so each link is spawned once.
                    if (i >= (int)EExploreDirection.EED_Down)
                    {
                        continue;
                    }

                    cellObj = ResourceManager.instance.CreateResInstance<GameObject>(ExploreManager.instance.CurLevelLinkRes,
                        grid.CachedTransform);
                    ExploreLevelLink linkComp = cellObj.GetComponent<ExploreLevelLink>();
                    if (linkComp == null)
                    {
                        return false;
                    }

                    int linkGridStartX = 0;
                    int linkGridStartZ = 0;

                    if (i == (int)EExploreDirection.EED_Up)
                    {
                        cellObj.name = "link_up_" + cell.CellX.ToString() + "_" + cell.CellY.ToString();

                        // Vertical links are rotated 90 degrees, which is why their local grid is
                        // copied with x and z swapped below.
                        linkComp.CachedTransform.Rotate(0, 90, 0);
                        Vector3 linkPos = Vector3.zero;
                        // Half of one cell-plus-link stride from the cell center lands in the
                        // middle of the gap; size 12 and link 3 place it 7.5 squares above the
                        // center.
                        linkPos.z += (curLinkLength + curCellSize) * grid.CellSize * 0.5f;
                        linkComp.Position = gridBottomLeft + linkPos;

                        // Starts one square before the door. Size 12 puts the door at x 4..7, so
                        // the link grid begins at x 3 and at z 12, just past the cell's top row.
                        linkGridStartX = gridStartX + (curCellSize - doorLength) / 2 - 1;
                        linkGridStartZ = gridStartZ + curCellSize;
                    }
                    else if (i == (int)EExploreDirection.EED_Right)
                    {
                        cellObj.name = "link_right_" + cell.CellX.ToString() + "_" + cell.CellY.ToString();

                        Vector3 linkPos = Vector3.zero;
                        linkPos.x += (curLinkLength + curCellSize) * grid.CellSize * 0.5f;
                        linkComp.Position = gridBottomLeft + linkPos;

                        // Mirror of the up case: x starts just past the cell's right column, and z
                        // starts one square before the door.
                        linkGridStartX = gridStartX + curCellSize;
                        linkGridStartZ = gridStartZ + (curCellSize - doorLength) / 2 - 1;
                    }

                    localGrid = linkComp.LocalGrid;
                    if (localGrid != null)
                    {
                        // Only the up link passes rotated as true, matching the rotation applied
                        // to its prefab.
                        RefreshMapGridForCellGrid(localGrid, grid, linkGridStartX, linkGridStartZ, i == (int)EExploreDirection.EED_Up);
                    }
                }
            }

            return true;
        }

        protected void RefreshMapGridForCellGrid(MatchGrid localGrid, MatchGrid mapGrid,
            int gridStartX, int gridStartZ, bool rotated)
        {
            // Merges a prefab's local grid into the map grid at an array offset, then destroys the
            // local grid's GameObject, so each local grid is merged once. When rotated, local (i,
            // j) is written to map (j, i) relative to the offset.
            int xCellCount = localGrid.GetXCellCount();
            int zCellCount = localGrid.GetZCellCount();

            // 填充本地格子的block状态
            if (localGrid.BlockerInfo != null)
            {
                for (int i = 0; i < xCellCount; ++i)
                {
                    for (int j = 0; j < zCellCount; ++j)
                    {
                        // BlockerInfo is stored x-major: with 5 z cells, local (2, 3) is entry 13.
                        int index = i * zCellCount + j;
                        bool bBlock = localGrid.BlockerInfo[index];
                        if (rotated)
                        {
                            mapGrid.SetCellBlock_ArrayIndex(gridStartX + j, gridStartZ + i, bBlock);
                        }
                        else
                        {
                            mapGrid.SetCellBlock_ArrayIndex(gridStartX + i, gridStartZ + j, bBlock);
                        }
                    }
                }
            }

            GrassManager localGm = localGrid.GetComponent<GrassManager>();
            if (localGm != null)
            {
                localGm.OwnerMatchGrid = localGrid;
                // LoadConfig fills buf through the ref parameter; the map grid receives it with
                // the same offset, size and rotation as the block data.
                byte[] buf = null;
                localGm.LoadConfig(ref buf);
                mapGrid.RefreshPartialGroundInfo(buf, gridStartX, gridStartZ, xCellCount, zCellCount, rotated);
            }

            // Scene spawns start while the local grid still exists, before the Destroy call below.
            InteractTrigger[] localTriggers = localGrid.GetComponentsInChildren<InteractTrigger>();
            for (int i = 0; i < localTriggers.Length; ++i )
            {
                localTriggers[i].StartSceneSpawn();
            }

            BoxElement[] localElements = localGrid.GetComponentsInChildren<BoxElement>();
            for (int i = 0; i < localElements.Length; ++i)
            {
                localElements[i].StartSceneSpawn();
            }

            // Unity's Object.Destroy takes effect after the current frame's update rather than
            // immediately.
            Object.Destroy(localGrid.gameObject);
        }

        protected void OpenDoor(ExploreLevelCell levelCellComp, EExploreDirection dir,
            int cellStartX, int cellStartZ, int cellSize, MatchGrid grid, bool open)
        {
            // Sets the block flag on a door-wide strip of the cell's outer row or column, cleared
            // when open is true and set when false, then has the cell component show the same
            // state.
            int doorLength = cellSize % 2 == 0 ? 4 : 5;

            int xIndexMin = 0;
            int xIndexMax = 0;
            int zIndexMin = 0;
            int zIndexMax = 0;
            switch (dir)
            {
                case EExploreDirection.EED_Up:
                    {
                        // Example for up with size 12: door length 4 spans x 4 to 7 on row z 11,
                        // the cell's top row.
                        xIndexMin = (cellSize - doorLength) / 2;
                        xIndexMax = xIndexMin + doorLength - 1;

                        zIndexMax = zIndexMin = cellSize - 1;

                        break;
                    }
                case EExploreDirection.EED_Right:
                    {
                        zIndexMin = (cellSize - doorLength) / 2;
                        zIndexMax = zIndexMin + doorLength - 1;

                        xIndexMax = xIndexMin = cellSize - 1;

                        break;
                    }
                case EExploreDirection.EED_Down:
                    {
                        xIndexMin = (cellSize - doorLength) / 2;
                        xIndexMax = xIndexMin + doorLength - 1;

                        zIndexMax = zIndexMin = 0;

                        break;
                    }
                case EExploreDirection.EED_Left:
                    {
                        zIndexMin = (cellSize - doorLength) / 2;
                        zIndexMax = zIndexMin + doorLength - 1;

                        xIndexMax = xIndexMin = 0;

                        break;
                    }
            }
            // For the four handled directions one range is a single index, giving a strip one
            // square deep; any other direction leaves all bounds at 0 and touches only the corner
            // square.
            for (int i = zIndexMin; i <= zIndexMax; ++i)
            {
                for (int j = xIndexMin; j <= xIndexMax; ++j)
                {
                    grid.SetCellBlock_ArrayIndex(cellStartX + j, cellStartZ + i, !open);
                }
            }

            levelCellComp.OpenDoor((int)dir, open);
        }

        public void OutputMapToFile()
        {
            // Writes two text grids to level<N>.txt in the save folder, replacing an existing
            // file: exit glyphs first, then cell-type letters. Rows run from top to bottom, each
            // ending in a carriage return, with one more between the blocks.
            string gameSaveFolder = SaveLoadManager.GetSaveDataFolder();
            string filePath = Path.Combine(gameSaveFolder, "level" + mLevel.ToString() + ".txt");

            string mapStr = string.Empty;
            for (int j = (int)mHeight - 1; j >= 0; --j)
            {
                for (uint i = 0; i < mWidth; ++i)
                {
                    ExploreCell cell = mCells[i, j];
                    // The Dictionary indexer throws KeyNotFoundException for a code that has no
                    // entry.
                    mapStr += DirCode2Char[cell.GetDirCode()];
                }
                mapStr += "\r";
            }
            mapStr += "\r";
            for (int j = (int)mHeight - 1; j >= 0; --j)
            {
                for (uint i = 0; i < mWidth; ++i)
                {
                    EExploreCellType cellType = mCells[i, j].CellType;
                    if (cellType == EExploreCellType.EECT_Path)
                    {
                        mapStr += "1";
                    }
                    else if (cellType == EExploreCellType.EECT_BranchEnd)
                    {
                        mapStr += "2";
                    }
                    else if (cellType == EExploreCellType.EECT_Entrance)
                    {
                        mapStr += "i";
                    }
                    else if (cellType == EExploreCellType.EECT_Exit)
                    {
                        mapStr += "o";
                    }
                    else
                    {
                        // Block cells and any type not listed above print as an asterisk.
                        mapStr += "*";
                    }
                }
                mapStr += "\r";
            }

            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                using (StreamWriter w = new StreamWriter(stream))
                {
                    w.Write(mapStr);
                }
            }
        }

        protected EExploreDirection GetOppositeDir(EExploreDirection dir)
        {
            // Any value other than the four directions maps to EED_Invalide.
            switch (dir)
            {
                case EExploreDirection.EED_Up:
                    return EExploreDirection.EED_Down;
                case EExploreDirection.EED_Down:
                    return EExploreDirection.EED_Up;
                case EExploreDirection.EED_Left:
                    return EExploreDirection.EED_Right;
                case EExploreDirection.EED_Right:
                    return EExploreDirection.EED_Left;
                default:
                    return EExploreDirection.EED_Invalide;
            }
        }

        protected void Reset()
        {
            // Puts every cell back to EECT_Block and empties the main path; exit flags already set
            // on cells stay as they are.
            for (uint i = 0; i < mWidth; ++i)
            {
                for (uint j = 0; j < mHeight; ++j)
                {
                    ExploreCell cell = mCells[i, j];
                    cell.CellType = EExploreCellType.EECT_Block;
                }
            }
            mMainPath.Clear();
        }

        protected bool GenerateMainPath()
        {
            // Tries entrances along the start edge until one yields a full path. A failed index is
            // removed, so no index is tried twice and there is at most one attempt per edge cell.
            // Example: main direction up on a 6-wide grid offers x 0 to 5 on the bottom row.
            List<uint> entranceIndexList = new List<uint>();
            uint entranceIndexMax = mHeight;
            if (mMainDir == EExploreDirection.EED_Down || mMainDir == EExploreDirection.EED_Up)
            {
                entranceIndexMax = mWidth;
            }
            for (uint entranceIndex = 0; entranceIndex < entranceIndexMax; ++entranceIndex)
            {
                entranceIndexList.Add(entranceIndex);
            }

            bool bRet = false;
            for (uint i = 0; i < entranceIndexMax; ++i)
            {
                uint entranceIndex = 0;
                bRet = GenerateMainPath_Imp(entranceIndexList, out entranceIndex);
                if (!bRet)
                {
                    entranceIndexList.Remove(entranceIndex);
                    continue;
                }

                bRet = true;
                break;
            }

            // Success also requires the path to hold exactly mPathLength cells.
            if (mMainPath.Count != mPathLength)
            {
                BSLog.GeneralError("[GenerateMainPath]mMainPath.Count != mPathLength!");
                bRet = false;
            }

            return bRet;
        }

        protected bool GenerateMainPath_Imp(List<uint> entranceIndices, out uint entranceIndex)
        {
            // Clears the path, marks a random entrance and searches from it. On failure the search
            // has already undone its cells, the entrance goes back to EECT_Block, and its index is
            // handed back for removal.
            entranceIndex = 0;
            mMainPath.Clear();

            ExploreCell entranceCell = PickEntrance(entranceIndices, out entranceIndex);
            if (entranceCell == null)
            {
                return false;
            }

            entranceCell.CellType = EExploreCellType.EECT_Entrance;
            mMainPath.Add(entranceCell);

            if (!FindMainPathToMainDir(entranceCell))
            {
                entranceCell.CellType = EExploreCellType.EECT_Block;
                return false;
            }
            return true;
        }

        /// 先选定一侧入口，然后纵向或横向搜索不同方向上的子节点，递归搜索对应子图
        protected ExploreCell PickEntrance(List<uint> entranceIndices, out uint entranceIndex)
        {
            // Picks uniformly among the remaining indices and puts the entrance on the edge
            // opposite the main direction: row y 0 for up, row mHeight - 1 for down, column mWidth
            // - 1 for left and column 0 for right.
            entranceIndex = 0;
            int count = entranceIndices.Count;
            if (count == 0)
            {
                BSLog.GeneralError("[PickEntrance]entranceIndices.Count is 0!");
                return null;
            }

            int pickId = UnityEngine.Random.Range(0, count);

            uint x = 0;
            uint y = 0;
            switch (mMainDir)
            {
                case EExploreDirection.EED_Up:
                    {
                        entranceIndex = x = entranceIndices[pickId];
                        y = 0;
                        break;
                    }
                case EExploreDirection.EED_Down:
                    {
                        entranceIndex = x = entranceIndices[pickId];
                        y = mHeight - 1;
                        break;
                    }
                case EExploreDirection.EED_Left:
                    {
                        x = mWidth - 1;
                        entranceIndex = y = entranceIndices[pickId];
                        break;
                    }
                case EExploreDirection.EED_Right:
                    {
                        x = 0;
                        entranceIndex = y = entranceIndices[pickId];
                        break;
                    }
            }

            return mCells[x, y];
        }

        /// <summary>
        /// 是否是主方向的最后一列
        /// </summary>
        protected bool IsCellLastSlice(ExploreCell cell)
        {
            // On this edge no forward step is left, and FindMainPathToMainDir hands over to
            // FindMainPathAnyDir.
            switch (mMainDir)
            {
                case EExploreDirection.EED_Up:
                    {
                        return cell.CellY == mHeight - 1;
                    }
                case EExploreDirection.EED_Down:
                    {
                        return cell.CellY == 0;
                    }
                case EExploreDirection.EED_Left:
                    {
                        return cell.CellX == 0;
                    }
                case EExploreDirection.EED_Right:
                    {
                        return cell.CellX == mWidth - 1;
                    }
            }
            return false;
        }

        protected bool FindMainPathToMainDir(ExploreCell from)
        {
            // Depth-first search with backtracking that grows mMainPath one cell at a time and
            // never steps against mMainDir. The cell reached when the path holds mPathLength cells
            // becomes the exit. With length 3, the path is the entrance, one path cell, and a
            // third cell turned into the exit; with length 1 the entrance itself becomes the exit.
            if (mMainPath.Count >= mPathLength)
            {
                from.CellType = EExploreCellType.EECT_Exit;
                return true;
            }

            bool bRet = false;

            List<EExploreDirection> dirSet = new List<EExploreDirection>();
            // On the far edge the rest of the length may be filled in any direction, including
            // backward.
            if(IsCellLastSlice(from)) {
                return FindMainPathAnyDir(from);
            } else {
                // In the tutorial the first step from the entrance goes straight ahead; later
                // steps follow the normal rule.
                if(mIsTutorial && from.CellType == EExploreCellType.EECT_Entrance) {
                    dirSet.Add(mMainDir);
                } else {
                    EExploreDirection backDir = GetOppositeDir(mMainDir);
                    for (EExploreDirection dir = EExploreDirection.EED_Up; dir < EExploreDirection.EED_Count; ++dir)
                    {
                        if (dir == backDir)
                        {
                            continue;
                        }
                        dirSet.Add(dir);
                    }
                }
                

            }

            int dirCount = dirSet.Count;
            for (int i = 0; i < dirCount; ++i)
            {
                // dirSet loses one entry each pass, so this picks uniformly among the directions
                // not yet tried.
                int randomPick = UnityEngine.Random.Range(0, dirCount - i);
                EExploreDirection dir = dirSet[randomPick];

                ExploreCell dirCell = GetDirCell(from, dir);
                if (dirCell != null)
                {
                    // Only untouched block cells are entered, so the path never crosses itself.
                    if (dirCell.CellType == EExploreCellType.EECT_Block)
                    {
                        EExploreDirection oppDir = GetOppositeDir(dir);
                        dirCell.CellType = EExploreCellType.EECT_Path;
                        // Exits are set on both cells so each side of the step sees the opening.
                        dirCell.SetExit(oppDir, true);
                        from.SetExit(dir, true);

                        mMainPath.Add(dirCell);

                        if (FindMainPathToMainDir(dirCell))
                        {
                            bRet = true;
                            break;
                        }
                        else
                        {
                            // Undoes every change of this step so the next direction starts from
                            // the same state.
                            dirCell.CellType = EExploreCellType.EECT_Block;
                            dirCell.SetExit(oppDir, false);
                            from.SetExit(dir, false);

                            mMainPath.Remove(dirCell);
                        }
                    }
                }

                dirSet.Remove(dir);
            }

            return bRet;
        }

        protected bool FindMainPathAnyDir(ExploreCell from)
        {
            // Same backtracking as FindMainPathToMainDir with all four directions allowed. The
            // search enters it on reaching the far edge and stays in it for the rest of the path.
            if (mMainPath.Count >= mPathLength)
            {
                from.CellType = EExploreCellType.EECT_Exit;
                return true;
            }

            bool bRet = false;

            List<EExploreDirection> dirSet = new List<EExploreDirection>();
            for (EExploreDirection dir = EExploreDirection.EED_Up; dir < EExploreDirection.EED_Count; ++dir)
            {
                dirSet.Add(dir);
            }

            int dirCount = dirSet.Count;
            for (int i = 0; i < dirCount; ++i)
            {
                int randomPick = UnityEngine.Random.Range(0, dirCount - i);
                EExploreDirection dir = dirSet[randomPick];

                ExploreCell dirCell = GetDirCell(from, dir);
                if (dirCell != null)
                {
                    if (dirCell.CellType == EExploreCellType.EECT_Block)
                    {
                        EExploreDirection oppDir = GetOppositeDir(dir);
                        dirCell.CellType = EExploreCellType.EECT_Path;
                        dirCell.SetExit(oppDir, true);
                        from.SetExit(dir, true);

                        mMainPath.Add(dirCell);

                        if (FindMainPathAnyDir(dirCell))
                        {
                            bRet = true;
                            break;
                        }
                        else
                        {
                            dirCell.CellType = EExploreCellType.EECT_Block;
                            dirCell.SetExit(oppDir, false);
                            from.SetExit(dir, false);

                            mMainPath.Remove(dirCell);
                        }
                    }
                }

                dirSet.Remove(dir);
            }

            return bRet;
        }

        protected ExploreCell GetDirCell(ExploreCell startCell, EExploreDirection dir)
        {
            // Up is y + 1 and right is x + 1. A step off the grid returns null, and a direction
            // outside the four cases keeps both offsets at 0 and returns startCell itself.
            int xOffset = 0;
            int yOffset = 0;
            switch (dir)
            {
                case EExploreDirection.EED_Up:
                    {
                        xOffset = 0;
                        yOffset = 1;
                        break;
                    }
                case EExploreDirection.EED_Down:
                    {
                        xOffset = 0;
                        yOffset = -1;
                        break;
                    }
                case EExploreDirection.EED_Left:
                    {
                        xOffset = -1;
                        yOffset = 0;
                        break;
                    }
                case EExploreDirection.EED_Right:
                    {
                        xOffset = 1;
                        yOffset = 0;
                        break;
                    }
            }

            int x = (int)startCell.CellX + xOffset;
            int y = (int)startCell.CellY + yOffset;
            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                return null;
            }
            return mCells[x, y];
        }

        protected bool DirSetRefresh(ExploreCell startCell, List<EExploreDirection> dirSet, EExploreDirection dirCheck)
        {
            // Drops dirCheck when the neighbour in that direction is off the grid or already
            // carved; returns true only when the direction stays usable.
            ExploreCell dirCell = GetDirCell(startCell, dirCheck);
            if (dirCell == null)
            {
                dirSet.Remove(dirCheck);
                return false;
            }
            else if (dirCell.CellType != EExploreCellType.EECT_Block)
            {
                dirSet.Remove(dirCheck);
                return false;
            }

            return true;
        }

        protected void DirSetRefresh(ExploreCell startCell, List<EExploreDirection> dirSet)
        {
            DirSetRefresh(startCell, dirSet, EExploreDirection.EED_Up);
            DirSetRefresh(startCell, dirSet, EExploreDirection.EED_Down);
            DirSetRefresh(startCell, dirSet, EExploreDirection.EED_Left);
            DirSetRefresh(startCell, dirSet, EExploreDirection.EED_Right);
        }

        protected bool GenerateBranches()
        {
            // Caps the branch target by the free cells, by two fewer than the path length and by
            // mMaxBranchCount. Example: 5 by 5 grid, path 10, max 6 gives 25 - 10 - 2 = 13, then
            // 8, then 6.
            uint maxBranchCount = mWidth * mHeight - mPathLength - 2;
            maxBranchCount = (uint)Mathf.Min(maxBranchCount, (float)(mPathLength - 2));
            maxBranchCount = (uint)Mathf.Min(maxBranchCount, mMaxBranchCount);
            // Float Random.Range includes both ends and the cast truncates, so the target falls
            // between mMinBranchCount and the cap.
            mBranchCount = (uint)UnityEngine.Random.Range(mMinBranchCount, (float)maxBranchCount);
            var dirSet = new List<EExploreDirection>();
            uint curBranchCount = 0;
            var branch = new List<ExploreCell>();
            // Only interior path cells grow branches; index 0 is the entrance and mPathLength - 1
            // the exit.
            for (int i = 1; i < mPathLength - 1; ++i)
            {
                dirSet.Clear();
                dirSet.Add(EExploreDirection.EED_Up);
                dirSet.Add(EExploreDirection.EED_Right);
                dirSet.Add(EExploreDirection.EED_Down);
                dirSet.Add(EExploreDirection.EED_Left);

                // A path cell without an untouched neighbour cannot grow a branch and is skipped.
                DirSetRefresh(mMainPath[i], dirSet);
                if (dirSet.Count <= 0)
                {
                    continue;
                }

                // Example: path 10 at index 3 with 2 branches still wanted gives (10 - 3 - 2) / 2
                // = 2.5.
                float chanceToGenBranch = (mPathLength - i - 2) / (float)(mBranchCount - curBranchCount);
                bool bGenBranch = UnityEngine.Random.Range(0, 1) <= chanceToGenBranch;
                if (bGenBranch)
                {
                    branch.Clear();

                    // Branch length limit: a float from 1 to mWidth, truncated. Width 5 gives 1 to
                    // 5, with 5 only on an exact maximum draw.
                    uint maxSearchLength = (uint)UnityEngine.Random.Range(1f, (float)mWidth);
                    // The shared branch list was cleared above, so its count measures only this
                    // branch.
                    if (FindBranchNodeAnyDir(branch, mMainPath[i], maxSearchLength))
                    {
                        ++curBranchCount;
                        if (curBranchCount >= mBranchCount)
                            break;
                    }
                }
            }

            BSLog.GeneralLog("[GenerateBranches]generate branch count:{0}", curBranchCount);
            // True when at least one branch was made; Generate does not act on this result.
            return curBranchCount != 0;
        }

        protected bool FindBranchNodeAnyDir(List<ExploreCell> branch, ExploreCell from, uint maxLength)
        {
            // Grows one branch depth-first from from, appending carved cells to branch. It ends in
            // a branch end on reaching maxLength; at a dead end it keeps what it built. Returns
            // false only when from has no untouched neighbour. Example: maxLength 3 from path cell
            // M carves A, B and C, and C becomes the branch end.
            if (branch.Count >= maxLength)
            {
                from.CellType = EExploreCellType.EECT_BranchEnd; //弯道伸展超过长度限制
                return true;
            }

            var dirSet = new List<EExploreDirection>();
            dirSet.Add(EExploreDirection.EED_Up);
            dirSet.Add(EExploreDirection.EED_Right);
            dirSet.Add(EExploreDirection.EED_Down);
            dirSet.Add(EExploreDirection.EED_Left);

            // Filters out off-grid and carved neighbours, so dirCount counts only real choices.
            DirSetRefresh(from, dirSet);

            bool bRet = false;

            int dirCount = dirSet.Count;
            for (int i = 0; i < dirCount; ++i)
            {
                int randomPick = UnityEngine.Random.Range(0, dirCount - i);
                EExploreDirection dir = dirSet[randomPick];

                ExploreCell dirCell = GetDirCell(from, dir);
                if (dirCell != null && dirCell.CellType == EExploreCellType.EECT_Block)
                {
                    EExploreDirection oppDir = GetOppositeDir(dir);
                    // Carves the step and opens both sides, as in the main path search.
                    dirCell.CellType = EExploreCellType.EECT_Path;
                    dirCell.SetExit(oppDir, true);
                    from.SetExit(dir, true);

                    branch.Add(dirCell);

                    if (FindBranchNodeAnyDir(branch, dirCell, maxLength))
                    {
                        bRet = true;
                        break;
                    }
                    else if (branch.Count >= 1)
                    {
                        // A dead end reached after carving still counts as a finished branch.
                        bRet = true;

                        // A one-cell branch stays a plain path cell, so SpawnLevelSceneObject
                        // gives it no treasure roll.
                        if (branch.Count >= 2)
                        {
                            dirCell.CellType = EExploreCellType.EECT_BranchEnd; //可以生成BranchEnd的节点是弯道末端 或 累积超出长度限制
                        }

                        break;
                    }
                    else
                    {
                        dirCell.CellType = EExploreCellType.EECT_Block;
                        dirCell.SetExit(oppDir, false);
                        from.SetExit(dir, false);

                        branch.Remove(dirCell);
                    }
                }

                dirSet.Remove(dir);
            }

            return bRet;
        }
    }
}
