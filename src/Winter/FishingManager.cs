/*
 * Keeps a scene-persistent singleton that owns the wild-fish list and the fish probability tables.
 * It maps water ground types to fish types and creates pooled wild fish. It also routes fishing
 * input (withdrawing, struggle clicks, fisherman assignment) to the fish found by global unique
 * ID. Offline, it picks which fish reacts to a cast. Init must be called once before instance is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    class FishingManager : MonoBehaviour
    {
        /// <summary>
        /// Pool templates indexed by the fish type's integer value in CreateWildFish.
        /// </summary>
        private static ResourceID[] WildFishTemplateIDs = 
        {
            ResourceIDDef.INGAME_WILD_FISH_SMALL,
            ResourceIDDef.INGAME_WILD_FISH_MEDIUM,
            ResourceIDDef.INGAME_WILD_FISH_BIG
        };

        protected static FishingManager mInstance = null;
        public static FishingManager instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Creates the GameObject that holds the manager, keeps it across scene loads, and builds
        /// the probability tables.
        /// </summary>
        public static void Init()
        {
            GameObject fishingManagerGO = new GameObject("FishingManager");
            mInstance = fishingManagerGO.AddComponent<FishingManager>();
            GameObject.DontDestroyOnLoad(fishingManagerGO);
            mInstance.InitInstance();
        }

        private FishProbabilities mFishProbabilities;

        #region 野生鱼 management
        public List<WildFish> mWildFishes = new List<WildFish>();

        public void InitInstance()
        {
            mFishProbabilities = new FishProbabilities();
            mFishProbabilities.Init();
        }

        /// <summary>
        /// Each of the three water ground types maps to one fish size; every other ground type
        /// gives Invalid.
        /// </summary>
        public message.EFishType GetFishTypeBySvrGroundType(EServerGroundType svrGroundType)
        {
            switch(svrGroundType)
            {
                case EServerGroundType.EWater:
                    return message.EFishType.Small;
                case EServerGroundType.EWater2:
                    return message.EFishType.Medium;
                case EServerGroundType.EWater3:
                    return message.EFishType.Big;
                default:
                    return message.EFishType.Invalid;
            }
        }
        /// <summary>
        /// Returns uint.MaxValue for ground that is not water, instead of a fish ID.
        /// </summary>
        public uint GenerateFishID(EServerGroundType svrGroundType)
        {
            message.EFishType fishType = GetFishTypeBySvrGroundType(svrGroundType);
            if(fishType == message.EFishType.Invalid)
            {
                return uint.MaxValue;
            }
            return mFishProbabilities.GenerateRandomFish(fishType);
        }

        /// <summary>
        /// Takes a pooled fish of the matching size, parents it beside the grid found at pos,
        /// initializes it with the given grid and registers it in mWildFishes.
        /// </summary>
        public WildFish CreateWildFish(ushort globalUniqueID, message.EFishType fishType, MatchGrid matchGrid, Vector3 pos)
        {
            int idx = (int)fishType;

            GameObject go = ResourceManager.instance.PoolGetRes(WildFishTemplateIDs[idx], false) as GameObject;
            MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(pos);
            go.transform.parent = grid.gameObject.transform.parent;

            WildFish wildFish = go.GetComponent<WildFish>();
            wildFish.Init(globalUniqueID, fishType, matchGrid, pos);

            mWildFishes.Add(wildFish);

            return wildFish;
        }

        /// <summary>
        /// Removes only the first matching entry; an untracked fish is ignored.
        /// </summary>
        public void RemoveWildFish(WildFish wildFish)
        {
            if(mWildFishes.Contains(wildFish))
            {
                mWildFishes.Remove(wildFish);
            }
        }
        #endregion

        #region 钓鱼业务相关
        /// <summary>
        /// Returns after the first fish with the ID, so a missing ID simply returns false.
        /// </summary>
        public bool RemoveWildFishLocally(ushort uniqueID)
        {
            foreach(var fish in mWildFishes)
            {
                if(fish.GlobalUniqueID == uniqueID)
                {
                    fish.RemoveLocally();
                    return true;
                }
            }

            return false;
        }

        public void OnWithdrawPole(Player fisherman)
        {
            WildFish fish = GetFishByGlobalUniqueID(fisherman.HookFishGlobalID);
            if(fish != null)
            {
                fish.OnWithdrawPole(fisherman);
            }
        }

        public void OnStruggleFishpoleClick(Player fisherman)
        {
            WildFish fish = GetFishByGlobalUniqueID(fisherman.HookFishGlobalID);
            if(fish != null)
            {
                fish.OnStruggleFishpoleClick(fisherman);
            }
        }

        private WildFish GetFishByGlobalUniqueID(ushort globalUniqueID)
        {
            for(int i=0; i<mWildFishes.Count; i++)
            {
                if(mWildFishes[i].GlobalUniqueID == globalUniqueID)
                {
                    return mWildFishes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the fish by global ID and passes on the fisherman and the number of fake bites.
        /// </summary>
        public void SetFishermanInfo(ushort fishID, PlayerID fishermanID, int fakeBiteTimes)
        {
            BSLog.GeneralLog("Setting fisherman info: {0} - {1}", fishID, fishermanID);
            
            // 根据鱼ID 寻找node
            WildFish fish = GetFishByGlobalUniqueID(fishID);
            fish.SetFishermanInfo(fishermanID, fakeBiteTimes);    
        }

        /// <summary>
        /// Offline, what the game server does on a cast: the nearest wild fish whose detect radius
        /// (FarmFishDetectRadius of its type) reaches the bait comes to it, after 0 to 2 fake bites.
        /// </summary>
        public void OnPoleCastOffline(Player fisherman)
        {
            WildFish nearest = null;
            float nearestSq = float.MaxValue;
            foreach (WildFish fish in mWildFishes)
            {
                // Each fish's detect radius is read from the config array by its fish type.
                float radius = GameFacade.GetGameConfig().FarmFishDetectRadius[(int)fish.mFishType];
                Vector3 offset = fish.Position - fisherman.BaitPosition;
                // Height is ignored, so the range is measured on the horizontal plane. For
                // example, an offset of (2, 5, 1) with radius 3 gives 5, which is within 9.
                offset.y = 0f;
                if (offset.sqrMagnitude <= radius * radius && offset.sqrMagnitude < nearestSq)
                {
                    nearest = fish;
                    nearestSq = offset.sqrMagnitude;
                }
            }
            if (nearest != null)
            {
                // Random.Range on ints excludes the upper bound, so the fake-bite count is 0, 1 or
                // 2.
                SetFishermanInfo(nearest.GlobalUniqueID, fisherman.PlayerID, Random.Range(0, 3));
            }
        }

        public void SimSetFishState(ushort fishID, EWildFishState state)
        {
            WildFish fish = GetFishByGlobalUniqueID(fishID);
            fish.SimSetFishState(state);
        }

        /// <summary>
        /// Maps a level of 0 to 255 linearly onto the fish's length range, and returns 0 for an
        /// unknown fish ID. For example, level 128 with lengths 10 to 30 gives about 20.04.
        /// </summary>
        public float GetFishLength(uint fishID, byte level)
        {
            FishData fishData = ConfigDataManager.instance.GetDataItemById<FishData>(fishID);
            if(fishData == null)
            {
                return 0;
            }

            float length = Mathf.Lerp(fishData.MinLength, fishData.MaxLength, level / (float)byte.MaxValue);
            return length;
        }
        #endregion
    }
}
