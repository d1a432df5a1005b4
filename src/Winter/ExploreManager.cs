/*
 * Tracks one cave-exploration session: whether exploring is active, the current level, the highest
 * level reached, and the layout values for the current level. ExploreToLevel saves the player,
 * sets the level and the exploring flag, then loads a single-player game on the cave map.
 * ExploreForward steps the level counter. GenerateLevel does nothing unless exploring. It copies
 * the current level's CaveSpawnData into the fields, finds or builds a MatchGrid sized from them,
 * and passes the layout values to ExploreMapGenerator. Init must run first, because it creates the
 * generator.
 */
using System;
using UnityEngine;

using TsiU;
using SolneZa;
using COW;

namespace Winter
{
    public class ExploreManager : TSingleton<ExploreManager>
    {
        /// <summary>
        /// Set by ExploreForward and ExploreToLevel, cleared by StopExplore; GenerateLevel returns
        /// false while it is false.
        /// </summary>
        protected bool mExploring = false;

        protected ExploreMapGenerator mGenerator;

        protected uint mLevel;
        protected uint mWidth;
        protected uint mHeight;
        protected uint mMainPathLength;
        protected uint mMinBranchCount;
        protected uint mMaxBranchCount;

        protected uint mCurLevelCellSize;
        protected uint mCurLevelLinkLength;

        protected MatchGrid mCurLevelMatchGrid;

        /// <summary>
        /// Highest level reached. Inside this class it is only raised by ExploreForward;
        /// StopExplore leaves it unchanged.
        /// </summary>
        protected uint mLastExploreLevel = 1;

        public uint LastExploreLevel { 
            get { return mLastExploreLevel; } 
            set { mLastExploreLevel = value; }         
        }

        public uint CurrentLevel { 
            get { return mLevel; }
        }

        protected ResourceID mCurLevelCellRes = ResourceID.INVALID;
        protected ResourceID mCurLevelLinkRes = ResourceID.INVALID;

        public uint CurLevelCellSize { get { return mCurLevelCellSize; } }
        public uint CurLevelLinkLength { get { return mCurLevelLinkLength; } }

        public ResourceID CurLevelCellRes { get { return mCurLevelCellRes; } }
        public ResourceID CurLevelLinkRes { get { return mCurLevelLinkRes; } }

        public bool IsExploring()
        {
            return mExploring;
        }

        public MatchGrid CurLevelMatchGrid { get { return mCurLevelMatchGrid; } }

        /// <summary>
        /// Defaults only: GenerateLevel overwrites the size, path, branch, cell, link and resource
        /// fields from the level config each time it runs.
        /// </summary>
        public void Init()
        {
            mGenerator = new ExploreMapGenerator();

            mWidth = mHeight = 4;
            mMainPathLength = 7;
            mMinBranchCount = 2;
            mMaxBranchCount = 5;

            mCurLevelCellSize = 10U;
            mCurLevelLinkLength = 10U;

            mCurLevelCellRes = ResourceIDDef.INGAME_EXCELL_12_12;
            mCurLevelLinkRes = ResourceIDDef.INGAME_EXLINK_8_6;
        }

        /// <summary>
        /// Stores one less than the requested level, so the increment in a following ExploreForward
        /// lands on it: SetNextLevel(3) gives 2, then ExploreForward gives 3. Both 0 and 1 give 0,
        /// which keeps the unsigned subtraction from wrapping.
        /// </summary>
        public void SetNextLevel(uint level)
        {
            if(level <= 1)
            {
                mLevel = 0U;
            }
            else
            {
                mLevel = level - 1;
            }
        }

        /// <summary>
        /// GenerateLevel replaces all five values from the config before it calls the generator, so
        /// values set here do not reach it through that path.
        /// </summary>
        public void SetParams(uint width, uint height, uint length, uint minBranchCount, uint maxBranchCount)
        {
            mWidth = width;
            mHeight = height;
            mMainPathLength = length;
            mMinBranchCount = minBranchCount;
            mMaxBranchCount = maxBranchCount;
        }

        public bool GenerateLevel()
        {
            if(!IsExploring())
            {
                return false;
            }

            CaveSpawnData spawnData = GetCurLevelConfig();
            mWidth = spawnData.Width;
            mHeight = spawnData.Height;
            mMainPathLength = spawnData.MainPathLength;
            mMinBranchCount = spawnData.MinBranchCount;
            mMaxBranchCount = spawnData.MaxBranchCount;
            mCurLevelCellSize = spawnData.CellSize;
            mCurLevelLinkLength = spawnData.LinkSize;

            mCurLevelCellRes = spawnData.CellRes;
            mCurLevelLinkRes = spawnData.LinkRes;

            // The lookup uses a fixed map ID, so once a grid exists it is reused for every level
            // and only its parent object is renamed.
            mCurLevelMatchGrid = MatchGridManager.instance.FindMatchGridByMapID(GetCurrentExploreMapID());
            if (mCurLevelMatchGrid == null)
            {
                GameObject gameObject = new GameObject("Level_" + mLevel.ToString());

                GameObject grid = new GameObject("Grid");
                mCurLevelMatchGrid = grid.AddComponent<MatchGrid>();

                mCurLevelMatchGrid.CachedTransform.parent = gameObject.transform;

                mCurLevelMatchGrid.MapType = EMapType.Cave;
                mCurLevelMatchGrid.MapID = GetCurrentExploreMapID();

                // The grid spans the cells plus the links between them. With width 4, cell size 10
                // and link 10: 40 + 10 * 3 = 70, so XHalf is 35. The half is rounded down for odd
                // totals.
                int gridW = (int)(mCurLevelCellSize * mWidth) + (int)mCurLevelLinkLength * ((int)mWidth - 1);
                int gridH = (int)(mCurLevelCellSize * mHeight) + (int)mCurLevelLinkLength * ((int)mHeight - 1);

                mCurLevelMatchGrid.XHalf = gridW / 2;
                mCurLevelMatchGrid.ZHalf = gridH / 2;

                mCurLevelMatchGrid.XOdd = mCurLevelMatchGrid.ZOdd = false;

                GrassManager grassManager = grid.AddComponent<GrassManager>();
                mCurLevelMatchGrid.Init(true);
            }
            else
            {
                if(mCurLevelMatchGrid.CachedTransform.parent != null)
                {
                    GameObject gameObject = mCurLevelMatchGrid.CachedTransform.parent.gameObject;
                    gameObject.name = "Level_" + mLevel.ToString();
                }
                
            }

            // The generator's result becomes this method's result; the grid built above stays in
            // place even when generation fails.
            if(!mGenerator.GenerateLevel(mLevel, mWidth, mHeight, mMainPathLength, mMinBranchCount, mMaxBranchCount))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Also switches exploring on, so it can start a session from level 0. The level is logged
        /// as a byte, so levels above 255 wrap in the log.
        /// </summary>
        public void ExploreForward()
        {
            if (!mExploring)
            {
                mExploring = true;
            }

            ++mLevel;

            if (mLastExploreLevel < mLevel)
            {
                mLastExploreLevel = mLevel;
            }

            GameEventLogger.LogExplore((byte) mLevel, false);
        }

        /// <summary>
        /// Resets the current level to 0; the highest level reached is kept.
        /// </summary>
        public void StopExplore()
        {
            mExploring = false;
            mLevel = 0U;
        }

        /// <summary>
        /// Every map and spawner getter below returns a fixed value, so next and current map are
        /// both CaveA.
        /// </summary>
        public int GetNextExploreMapID()
        {
            return (int)(EMapID.CaveA);
        }

        public int GetCurrentExploreMapID()
        {
            return (int)(EMapID.CaveA);
        }

        public int GetBackHomeMapID()
        {
            return (int)EMapID.Normal;
        }

        public int GetNextExploreSpawnerID()
        {
            return (int)(ESpawnerID.CaveA_Entrance);
        }

        public int GetBackHomeSpawnerID()
        {
            return (int)ESpawnerID.CaveA_ToCaveA;
        }

        /// <summary>
        /// Falls back to config entry 1 when no entry matches the level, for example level 0 after
        /// StopExplore. Same lookup as GetCurrentLevelConfig.
        /// </summary>
        public CaveSpawnData GetCurLevelConfig()
        {
            CaveSpawnData cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(mLevel);
            if(cfg == null)
            {
                cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(1);
            }

            return cfg;
        }

        /// <summary>
        /// Looks one level ahead, with the same fallback to entry 1.
        /// </summary>
        public CaveSpawnData GetNextLevelConfig()
        {
            CaveSpawnData cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(mLevel + 1);
            if (cfg == null)
            {
                cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(1);
            }

            return cfg;
        }

        public CaveSpawnData GetCurrentLevelConfig()
        {
            CaveSpawnData cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(mLevel);
            if (cfg == null)
            {
                cfg = ConfigDataManager.instance.GetDataItemById<CaveSpawnData>(1);
            }

            return cfg;
        }

        /// <summary>
        /// Sets the level directly rather than incrementing it, and does not update the highest
        /// level reached. InfoVersion is bumped before the save, so the saved info carries the new
        /// version.
        /// </summary>
        public void ExploreToLevel(uint level)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            player.InfoVersion++;
            SaveLoadManager.instance.SavePlayerInfoToDisk(player, false);
            if (GameFacade.IsOnlineGame())
            {
                BarnManager.instance.UpdateNumAvailableBarnSlot();
            }

            // Moves the player one step back along its facing direction.
            player.TeleportTo(player.Position - player.Forward, player.Rotation);
            FarmManager.instance.ResetOnQuiteMatch();

            MatchGameInitParam joinparam = new MatchGameInitParam();
            joinparam.PrecacheHeroIDs.Add(GameFacade.CurrentLocalPlayer().HeroID);
            joinparam.SpawnerID = GetNextExploreSpawnerID();

            mLevel = level;
            mExploring = true;

            GameEventLogger.LogExplore((byte)level, true);

            System.Type type = typeof(SingleplayerGame); 

            // The map must be selected before the load starts, because the load uses the selected
            // map.
            GameMapsManager.instance.SetSelectedMapByID(GetCurrentExploreMapID());
            GameFacade.CutInAndLoad(type, joinparam);
        }
    }
}
