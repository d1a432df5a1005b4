/*
 * A single persistent farm controller, created by Init and kept across scene loads, drives one
 * farm match. It fills avatar colour and clothes tables from config, and it spawns interactable
 * entities (plants, trees, minerals, furniture, buildings) onto match grids. It rolls treasure
 * drops, tracks houses and room unlocks, runs tutorials whose done flags live in PlayerPrefs, and
 * polls for announcements. InitOnMapLoaded and ResetOnQuiteMatch bracket each map: they set
 * IsInGame, set up or clear HouseList, and start or stop the day-time manager, exploration and the
 * announcement coroutine. Other methods rely on those steps having run.
 */
using System.Collections;
using System;
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using message;
using TsiU;
using Facebook.Unity;

namespace Winter
{
    public class FarmManager : MonoBehaviour
    {
        
        /// <summary>
        /// Backing value for a one-shot override. The getter resets it to 0 after each read.
        /// </summary>
        protected ulong mTargetUserIDOverride = 0;
        /// <summary>
        /// Each value set is consumed by exactly one read. Example: after setting 42, the first get
        /// returns 42 and the second returns 0 unless it is set again.
        /// </summary>
        public ulong TargetUserIDOverride {
            get {

                ulong ret = mTargetUserIDOverride;
                mTargetUserIDOverride = 0;

                return ret;
            }
            set {
                mTargetUserIDOverride = value;
            }
        }

        #region  Singleton
        /// <summary>
        /// Assigned only in Init, so instance returns null until Init has run.
        /// </summary>
        protected static FarmManager mInstance = null;

        public static FarmManager instance
        {
            get
            {
                return mInstance;
            }
        }
        /// <summary>
        /// Farm owner's user ID. It stays 0 until something sets it.
        /// </summary>
        protected ulong mOwnerUserID = 0;
        public ulong OwnerUserID {
            get {
                return mOwnerUserID;
            }
            set {
                mOwnerUserID = value;
            }
        }

        /// <summary>
        /// A null player is never the owner. Any other player is the owner when its UserID equals
        /// mOwnerUserID.
        /// </summary>
        public bool IsFarmOwner(Player p) {
            if (null == p) {
                return false;
            }
            return p.UserID == mOwnerUserID;

        }

        /// <summary>
        /// Scans the current match's players in dictionary order and returns the first owner found.
        /// Returns null when no player matches.
        /// </summary>
        public Player GetFarmOwnerPlayer() {
            var match = GameFacade.CurrentMatch();
            foreach(var kv in match.GetPlayers()) {
                if (IsFarmOwner(kv.Value)) {
                    return kv.Value;
                }
            }
            return null;
        }
        #endregion

        #region Time Controll
        /// <summary>
        /// Creates the host GameObject, attaches this component, and fills the avatar tables. It
        /// then creates an empty announcement list and marks the object to survive scene loads, so
        /// every later call through instance reaches this one object.
        /// </summary>
        public static void Init()
        {
            GameObject go = new GameObject("FarmManager");

            mInstance = go.AddComponent<FarmManager>();

            // ConfigDataManager must already hold AvatarData, because LoadAvatarLib reads it here.
            mInstance.LoadAvatarLib();         

            // The list must exist before AddAnnoucements or UnreadAnnouncementCount run, and only
            // Init creates it.
            mInstance.mAnnoucementQueue = new List<Announcement>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        public float WindForce = 0f;
        public Vector3 WindDir = Vector3.zero;
        /// <summary>
        /// Added in InitOnMapLoaded only on non-exploration maps with a day length of at least 60
        /// seconds. Otherwise it stays null, and ResetOnQuiteMatch checks for that.
        /// </summary>
        protected DayTimeManager mDayTimeMgr;
        public DayTimeManager DayTimeMgr
        {
            get
            {
                return mDayTimeMgr;
            }
        }

        /// <summary>
        /// Houses of the current map. InitOnMapLoaded creates the list if it is missing and
        /// ResetOnQuiteMatch clears it. CreateHouse uses its Count to choose the next house's
        /// height.
        /// </summary>
        public List<House> HouseList;
        /// <summary>
        /// Announcements in arrival order, with no two sharing a seq_id. ReadAnnouncement and
        /// mLastReadAnnouncementIndex address it by index.
        /// </summary>
        public List<Announcement> mAnnoucementQueue;

        /// <summary>
        /// Handle of the polling coroutine. It is kept so the coroutine can be stopped, and so
        /// InitOnMapLoaded starts a new one only when none is running.
        /// </summary>
        private IEnumerator mGetAnnouncementCoroutine;

        /// <summary>
        /// These four tables are keyed by the config SubID. The byte arguments of the getters widen
        /// to uint for lookup.
        /// </summary>
        protected Dictionary<uint, Color> mEyeColorLib;
        protected Dictionary<uint, Color> mSkinColorLib;
        protected Dictionary<uint, Color> mHairColorLib;
        protected Dictionary<uint, ResourceID> mClothesResLib;

        /// <summary>
        /// Unity calls this when the object is destroyed; it ends announcement polling if it is
        /// running.
        /// </summary>
        public void OnDestroy()
        {
            if (null != mGetAnnouncementCoroutine) {
                StopCoroutine(mGetAnnouncementCoroutine);
            }
        }

        /// <summary>
        /// Unknown ids return ResourceID.INVALID. LoadAvatarLib must have run first, or the
        /// dictionary is null.
        /// </summary>
        public ResourceID GetClothesMat(byte id) {
            if (mClothesResLib.ContainsKey(id)) {
                return mClothesResLib[id];
            }
            return ResourceID.INVALID;
        }

        /// <summary>
        /// Unknown ids fall back to Color.black, as they do in the skin and hair getters below.
        /// </summary>
        public Color GetEyeColor(byte id)
        {
            if(mEyeColorLib.ContainsKey(id))
            {
                return mEyeColorLib[id];
            }
            return Color.black;
        }

        public Color GetSkinColor(byte id)
        {
            if (mSkinColorLib.ContainsKey(id))
            {
                return mSkinColorLib[id];
            }
            return Color.black;
        }

        public Color GetHairColor(byte id)
        {
            if (mHairColorLib.ContainsKey(id))
            {
                return mHairColorLib[id];
            }
            return Color.black;
        }

        /// <summary>
        /// Rebuilds all four tables from the AvatarData config list, sorting entries by Part. When
        /// a SubID repeats within a part, the first entry in list order wins and later ones are
        /// ignored. Entries whose Part is none of these four are skipped.
        /// </summary>
        public void LoadAvatarLib()
        {
            mEyeColorLib = new Dictionary<uint, Color>();
            mSkinColorLib = new Dictionary<uint, Color>();
            mHairColorLib = new Dictionary<uint, Color>();
            mClothesResLib = new Dictionary<uint, ResourceID>();

            List<AvatarData> tempData = ConfigDataManager.instance.GetDataList<AvatarData>();
            foreach(AvatarData data in tempData)
            {
                switch (data.Part) {
                    case EAvatarPart.Eye:
                        if (!mEyeColorLib.ContainsKey(data.SubID))
                        {
                            mEyeColorLib.Add(data.SubID, data.PartColor);
                        }
                        break;
                    case EAvatarPart.Skin:
                        if (!mSkinColorLib.ContainsKey(data.SubID))
                        {
                            mSkinColorLib.Add(data.SubID, data.PartColor);
                        }
                        break;
                    case EAvatarPart.Hair:
                        if (!mHairColorLib.ContainsKey(data.SubID))
                        {
                            mHairColorLib.Add(data.SubID, data.PartColor);
                        }
                        break;
                    case EAvatarPart.Clothes:
                        if (!mClothesResLib.ContainsKey(data.SubID))
                        {
                            mClothesResLib.Add(data.SubID, data.ClothesMatRes);
                        }
                        break;
                }
            }
        }
        #endregion
        #region Interact Map Things (seed, pump well, mine, House, etc)
        /// <summary>
        /// Runs after a map loads. It marks the farm in game, ensures HouseList exists, registers
        /// the grid's box elements, and then either generates the exploration level or sets up the
        /// day-time cycle. After that it starts announcement polling when the online service flag
        /// is set.
        /// </summary>
        public void InitOnMapLoaded() {
            IsInGame = true;
            if (null == HouseList) {
                HouseList = new List<House>();
            }

            MatchGridManager.instance.CollectBoxElements();
            if (ExploreManager.instance.IsExploring()) {

                ExploreManager.instance.GenerateLevel();

            } else {
                // The component is added only while mDayTimeMgr is null. On later map loads the
                // existing component is kept as it is and this block is skipped.
                if (mDayTimeMgr == null && COW.GameFacade.GetGameConfig().DayLengthInSec >= 60) {
                    mDayTimeMgr = gameObject.AddComponent<DayTimeManager>();
                    // The component is disabled right after being added; ticking is started below
                    // through StartTicking.
                    mDayTimeMgr.enabled = false;

                    var mainLightObject = GameObject.FindGameObjectWithTag("MainLight");
                    if (mainLightObject != null) {
                        var light = mainLightObject.GetComponent<Light>();
                        // Ticking starts only when an object tagged MainLight exists. The second
                        // argument is the millisecond part of the current UTC time, from 0 to 999.
                        mDayTimeMgr.StartTicking(light, System.DateTime.UtcNow.Millisecond);

                    }
                }
            }

                // The handle is nulled in ResetOnQuiteMatch, so each new map after a reset starts
                // a fresh polling loop. Acknowledgement runs whether or not a new loop started.
                if (COW.GameFacade.HasOnlineServiceFlag) {
                if (null == mGetAnnouncementCoroutine) {
                    mGetAnnouncementCoroutine = RequestNewAnnouncements();
                    StartCoroutine(mGetAnnouncementCoroutine);
                }
                AcknowledgeUIAnnoucements();
            }

            // Set on every map load, whichever branch ran above.
            BarnManager.instance.NumAvailableBarnSlot = -1;
        }

        /// <summary>
        /// Reverses InitOnMapLoaded. An exploring player's info is saved to disk before exploration
        /// stops; otherwise any day-time ticking stops. Houses are cleared and polling ends, so the
        /// next InitOnMapLoaded starts from an empty list and a new coroutine.
        /// </summary>
        public void ResetOnQuiteMatch()
        {
            if (ExploreManager.instance.IsExploring())
            {
                SaveLoadManager.instance.SavePlayerInfoToDisk(GameFacade.CurrentLocalPlayer());
                ExploreManager.instance.StopExplore();
            }
            else if (mDayTimeMgr != null)
            {
                mDayTimeMgr.StopTicking();
            }

            if (HouseList != null)
            {
                HouseList.Clear();
            }

            if (GameFacade.HasOnlineServiceFlag) {
                if (null != mGetAnnouncementCoroutine) {
                    StopCoroutine(mGetAnnouncementCoroutine);
                    mGetAnnouncementCoroutine = null;
                }
            }
            IsInGame = false;
        }

        /// <summary>
        /// Lets code without its own MonoBehaviour run coroutines on this persistent object. To
        /// stop one, pass the same IEnumerator instance to StopChildCoroutine.
        /// </summary>
        public void StartChildCoroutine(IEnumerator corourtine)
        {
            StartCoroutine(corourtine);
        }

        public void StopChildCoroutine(IEnumerator coroutine)
        {
            StopCoroutine(coroutine);
        }      


        // 'Locally' 
        public InteractBuff CreateBuff(uint buffID, IInteractBuffCarrier owner, EInteractBuffSource source, float fValueOverride)
        {
            // An unknown buff id returns null before any GameObject is created.
            BuffData data = ConfigDataManager.instance.GetDataItemById<BuffData>(buffID);
            if (null == data)
            {
                return null;
            }

            // The buff sits on a child GameObject placed at the owner's local origin, so it
            // follows the owner and is destroyed along with it.
            GameObject newGO = new GameObject("buff_" + data.Name);
            newGO.transform.parent = owner.GetTransform();
            newGO.transform.localPosition = Vector3.zero;
            InteractBuff buff = newGO.AddComponent<InteractBuff>();
            buff.Init(data, owner, source, fValueOverride);
            return buff;
        }
   
       
        /// <summary>
        /// Looks up the grid at pos and the entity data for interactID, returning null if pos is
        /// off every grid or the id is unknown. Minerals and furniture are spawned without
        /// parentTF, so they parent to the grid. Plants and trees go through SpawnField at level 1
        /// with parentTF. Any other type returns null.
        /// </summary>
        public InteractEntity SpawnInteract(ushort uniqueID, Vector3 pos, EBoxRotType rotType, ushort interactID, int initialStage = -1, Transform parentTF = null) {

            MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(pos);
            if (null == grid) {
                return null;
            }
            Dictionary<ushort, InteractEntityData> _DataList = InteractEntityManager.Instance().GetData();
            if (!_DataList.ContainsKey(interactID)) {
                return null;
            }
            InteractEntityData tmpInstance = _DataList[interactID];
            switch (tmpInstance.type) {
                case EInteractEntityType.EMineral:
                {
                    return SpawnMineral(uniqueID, grid, pos, rotType, interactID, initialStage);
                }
                case EInteractEntityType.EFurniture:
                    {
                        return SpawnFurniture(uniqueID, grid, pos, rotType, interactID, initialStage);
                    }
                case EInteractEntityType.EPlant:
                case EInteractEntityType.ETree:       
                {
                        return SpawnField(uniqueID, pos, rotType, interactID, initialStage, 1, parentTF);
                    }
            }

            return null;
        }

        /// <summary>
        /// Repeats the grid and data checks, then builds only plants and trees; the two differ only
        /// in the isTree flag passed to SpawnPlant. Level and eliteItemID are forwarded.
        /// </summary>
        public InteractEntity SpawnField(ushort uniqueID, Vector3 pos, EBoxRotType rotType, ushort interactID, int initialStage = -1, byte level = 1, Transform parentTF = null, ushort eliteItemID = 0)
        {
            MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(pos);
            if (null == grid)
            {
                return null;
            }
            Dictionary<ushort, InteractEntityData> _DataList = InteractEntityManager.Instance().GetData();
            if (!_DataList.ContainsKey(interactID))
            {
                return null;
            }
            InteractEntityData tmpInstance = _DataList[interactID];
            switch (tmpInstance.type)
            {              
                case EInteractEntityType.EPlant:
                    {
                        return SpawnPlant(uniqueID, grid, pos, rotType, interactID, initialStage, false, level, parentTF, eliteItemID);
                    }
                case EInteractEntityType.ETree:
                    {
                        return SpawnPlant(uniqueID, grid, pos, rotType, interactID, initialStage, true, level, parentTF, eliteItemID);
                    }

            }

            return null;
        }



        /// <summary>
        /// A uniqueID of 0 means a new ID is drawn from the Field counter, while a nonzero ID is
        /// kept as given. A parent override is applied before SceneSpawn.
        /// </summary>
        protected InteractEntity SpawnPlant(ushort uniqueID, MatchGrid grid, Vector3 pos, EBoxRotType rotType, ushort interactID, int stageIndex, bool isTree, byte level, Transform parentTF = null, ushort eliteItemID = 0) {
            if (uniqueID == 0) {
                uniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Field);
            }
            Field field = Field.CreateField(uniqueID, grid, pos, isTree, false);
            field.Level = level;
            field.RotType = rotType;
            field.InteractID = interactID;
            field.InitStageIndex = stageIndex;

            if (null != parentTF) {
                field.CachedTransform.parent = parentTF;
            }
            return field.SceneSpawn(grid, eliteItemID);
        }

        /// <summary>
        /// Builds a bare GameObject carrying a BoxElement, parented to parentTF or else the grid,
        /// and gives it an ID from the Mineral counter when uniqueID is 0.
        /// </summary>
        protected InteractEntity SpawnMineral(ushort uniqueID, MatchGrid grid, Vector3 pos, EBoxRotType rotType, ushort interactID, int stageIndex, Transform parentTF = null) {
            if (uniqueID == 0) {
                uniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Mineral);
            }
            GameObject obj = new GameObject("Mineral");
            BoxElement mineral = obj.AddComponent<BoxElement>();
            if (null == parentTF) {
                parentTF = grid.CachedTransform;
            }
            mineral.CachedTransform.parent = parentTF;
            mineral.Position = pos;
            mineral.RotType = rotType;
            mineral.InteractID = interactID;
            mineral.InitStageIndex = stageIndex;
            mineral.GlobalUniqueID = uniqueID;
           
            return mineral.SceneSpawn(grid, 0);

        }

        /// <summary>
        /// Instantiates the furniture holder prefab under the parent. The prefab must carry a
        /// FurnitureHolder component, because the result of GetComponent is used without a check.
        /// </summary>
        protected InteractEntity SpawnFurniture(ushort uniqueID, MatchGrid grid, Vector3 pos, EBoxRotType rotType, ushort interactID, int stageIndex, Transform parentTF = null)
        {
            if (uniqueID == 0) {
                uniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Furniture);
            }

            if (null == parentTF) {
                parentTF = grid.CachedTransform;
            }

            GameObject prefab = TsiU.TSingleton<ResourceManager>.instance.CreateResInstance<GameObject>(ResourceIDDef.INGAME_FURNITURE_HOLDER, parentTF);
            FurnitureHolder holder = prefab.GetComponent<FurnitureHolder>();
            holder.Position = pos;
            holder.RotType = rotType;
            holder.InteractID = interactID;
            holder.InitStageIndex = stageIndex;
            holder.GlobalUniqueID = uniqueID;
            return holder.SceneSpawn(grid, 0);
        }



        /// <summary>
        /// Linear search of the BuildingData list by ID. Returns the first match, or null when none
        /// matches.
        /// </summary>
        public BuildingData GetBuildingData(int buildingDataID)
        {
            BuildingData buildingData = null;
            var list = ConfigDataManager.instance.GetDataList<BuildingData>();
            foreach(var data in list)
            {
                if(data.ID == buildingDataID)
                {
                    buildingData = data;
                    break;
                }
            }
            return buildingData;
        }

        /// <summary>
        /// The grid check comes before ID allocation, so an off-grid pos consumes no ID. The
        /// building-data check comes after it, so an unknown buildingDataID still draws one from
        /// the Building counter.
        /// </summary>
        public InteractEntity SpawnBuilding(ushort uniqueID, Vector3 pos, EBoxRotType rotType, ushort interactID, int stageIndex, int buildingDataID, Transform parentTF = null)
        {

            MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(pos);
            if (null == grid)
            {
                return null;
            }

            if (uniqueID == 0) {
                uniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Building);
            }
            Building building = null;
            var buildingData = GetBuildingData(buildingDataID);
            if(buildingData == null)
            {
                return null;
            }

            GameObject obj = new GameObject("building_"+buildingData.MapType.ToString());
            building = obj.AddComponent<Building>();
            if (null == parentTF) {
                parentTF = grid.CachedTransform;
            }
            building.CachedTransform.parent = parentTF;
            // SetData receives the config record before position, rotation and IDs are assigned
            // and before SceneSpawn.
            building.SetData(buildingData);
            building.Position = pos;
            building.RotType = rotType;
            building.BuildingDataID = buildingDataID;
            building.InteractID = interactID;
            building.InitStageIndex = stageIndex;
            building.GlobalUniqueID = uniqueID;
            return building.SceneSpawn(grid, 0);
        }

        public TreasureDropData GetTreasureDropData(uint ID) {
            TreasureDropData data = ConfigDataManager.instance.GetDataItemById<TreasureDropData>(ID);
            return data;
        }

        /// <summary>
        /// Only Exclusive tables yield a pickup; for other tables this returns null. The pickup is
        /// placed at pos but not thrown.
        /// </summary>
        public PickupEntity SpawnTreasurePickupLocal(uint treasureDropDataID, Vector3 pos, byte level) {
            TreasureDropData data = GetTreasureDropData(treasureDropDataID);
            if (null == data) {
                return null;
            }

            if (data.Exclusive) {
                // Roulette pick: ratios are summed until the running total exceeds rand. Example:
                // ratios {0.2, 0.5, 0.3} with rand 0.6 give totals 0.2 then 0.7, so index 1 is
                // chosen. If rand is never below the total, the index stays 0.
                float rand = UnityEngine.Random.Range(0f, 1f);
                float currentRatio = 0f;
                int currentIndex = 0;
                for (int i = 0; i < data.ItemIDs.Length; ++i) {
                    currentRatio += data.ItemRatios[i];
                    if (rand < currentRatio) {
                        currentIndex = i;
                        break;
                    }
                }

                uint itemCount = 0;
                bool isCrop = false;
                // Tools always count 1. Other items scale their configured count by a random
                // factor.
                if (ItemBase.IsToolID(data.ItemIDs[currentIndex])) {
                    itemCount = 1;
                } else {
                    // The factor is uniform in [1 − jitter, 1 + jitter], clamped at 0, and the
                    // product is truncated. Example: count 10, jitter 0.2, factor 0.87 gives 8.7,
                    // stored as 8. A result of 0 produces no pickup.
                    float countFactor = Mathf.Max(UnityEngine.Random.Range(1f - data.CountJitter, 1f + data.CountJitter), 0f);
                    itemCount = (uint)(data.ItemCounts[currentIndex] * countFactor);
                    ItemData itemData = ItemManager.instance.GetItemData(data.ItemIDs[currentIndex]);
                    // An item counts as a crop when its SubType lies from Farming_Veggies up to,
                    // but not including, Farming_Flower in the enum's order.
                    if (itemData.SubType >= EItemSubType.Farming_Veggies && itemData.SubType < EItemSubType.Farming_Flower) {
                        isCrop = true;
                    }
                }

                if (itemCount > 0) {
                    byte[] levelList = null;
                    byte[] countList = null;
                    // Only crops carry single-entry level and count arrays. Other items pass null
                    // for both.
                    if (isCrop) {

                        levelList =new byte[]{level};
                        countList = new byte[]{(byte)itemCount};
                    }

                    PickupEntity pickup = PickupEntity.CreatePickup(0, data.ItemIDs[currentIndex], itemCount, levelList, countList);
                    pickup.Position = pos;
                    return pickup;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the table is missing, and true even if every roll drops nothing.
        /// Exclusive tables drop at most one item; others roll each item on its own.
        /// </summary>
        public bool DropTreasuresLocal(uint treasureDropDataID, Vector3 pos,Vector3 dir, float minDegree, float maxDegree, GameObject ownerGO, Player p) {
            TreasureDropData data = GetTreasureDropData(treasureDropDataID);
            if (null == data) {
                return false;
            }

            if (data.Exclusive) {
                float rand = UnityEngine.Random.Range(0f, 1f);
                float currentRatio = 0f;
                int currentIndex = 0;
                for (int i = 0; i < data.ItemIDs.Length; ++i) {
                    currentRatio += data.ItemRatios[i];
                    if (rand < currentRatio) {
                        currentIndex = i;
                        break;
                    }
                }

                uint itemCount = 0;
                if (ItemBase.IsToolID(data.ItemIDs[currentIndex])) {
                    itemCount = 1;
                } else {
                    float countFactor = Mathf.Max(UnityEngine.Random.Range(1f - data.CountJitter, 1f + data.CountJitter), 0f);
                    itemCount = (uint)(data.ItemCounts[currentIndex] * countFactor);
                }

                if (itemCount > 0) {
                    PickupEntity pickup = PickupEntity.CreatePickup(0, data.ItemIDs[currentIndex], itemCount, null, null);
                    pickup.OwnerEntity = ownerGO;
                    pickup.AutoGatherer = p;
                    // The throw direction is dir turned about world up by a random angle between
                    // minDegree and maxDegree. Example: forward turned by 90 becomes +x.
                    Vector3 throwDir = Quaternion.AngleAxis(UnityEngine.Random.Range(minDegree, maxDegree), Vector3.up) * dir;
                    pickup.ThrowOut(pos, throwDir, PickupEntity.EFallingType.Drop);
                 }
            } else {
                // Each item drops when a fresh roll is below its own ratio. With ratios 0.5 and
                // 0.1, both, one or neither may drop, and the ratios need not sum to 1.
                for (int i = 0; i < data.ItemIDs.Length; ++i) {
                    float rand = UnityEngine.Random.Range(0f, 1f);
                    if (rand < data.ItemRatios[i])
                    {
                        uint itemCount = 0;
                        if (ItemBase.IsToolID(data.ItemIDs[i])) {
                            itemCount = 1;
                        } else {
                            float countFactor = Mathf.Max(UnityEngine.Random.Range(1f - data.CountJitter, 1f + data.CountJitter), 0f);
                            itemCount = (uint)(data.ItemCounts[i] * countFactor);
                        }

                        if (itemCount > 0) {
                            PickupEntity pickup = PickupEntity.CreatePickup(0, data.ItemIDs[i], itemCount, null, null);
                            pickup.OwnerEntity = ownerGO;
                            pickup.AutoGatherer = p;
                            Vector3 throwDir = Quaternion.AngleAxis(UnityEngine.Random.Range(minDegree, maxDegree), Vector3.up) * dir;
                            pickup.ThrowOut(pos, throwDir, PickupEntity.EFallingType.Drop);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Instantiates the building's MapRes prefab with no parent and places it at a height
        /// chosen from the current house count. It then initialises it with buildingID and adds it
        /// to HouseList. Returns null when the building data is unknown.
        /// </summary>
        public House CreateHouse(ushort buildingID, int buildingDataID) {
            var buildingData = GetBuildingData(buildingDataID);
            if (null != buildingData)
            {
                GameObject prefObj = TsiU.TSingleton<ResourceManager>.instance.CreateResInstance<GameObject>(buildingData.MapRes, null);
                House house = prefObj.GetComponent<House>();
                // Count is read before AddHouse, so the first house asks for slot 0 and the next
                // for slot 1.
                Vector3 housePos = new Vector3(0f, TsiU.TSingleton<MatchGridManager>.instance.GetNextHouseYPos(HouseList.Count), 0f);
                house.Init(buildingID, buildingDataID, 0, housePos);
                if (null != house) {
                    AddHouse(house);
                }
                return house;

            }
            return null;
        }
        public void AddHouse(House house)
        {
            HouseList.Add(house);
        }
        public void RemoveHouse(House house) {
            HouseList.Remove(house);
        }

        /// <summary>
        /// Returns the first house with a matching BuildingID, or null.
        /// </summary>
        public House GetHouse(ushort buildingID) {
            foreach (var house in HouseList) {
                if (house.BuildingID == buildingID) {
                    return house;
                }
            }

            return null;

        }

        /// <summary>
        /// Returns the first house whose ContainMap accepts mapID, or null.
        /// </summary>
        public House GetHouseByRoomMapID(byte mapID) {
            foreach (var house in HouseList) {
                if (house.ContainMap(mapID)) {
                    return house;

                }
            }
            return null;
        }

        /// <summary>
        /// Applies a room unlock directly. The floor is enabled first if needed, then the room
        /// receives mapID, and then HOUSE_EXPAND_COMPLETE is dispatched. A missing house or floor
        /// returns without the event.
        /// </summary>
        public void EnableHouseRoom_Local(ushort buildingID, int floorIndex, int roomIndex, byte mapID) {
            House house = GetHouse(buildingID);
            if (null == house) {
                return;
            }
                    
            Floor floor = house.GetFloor(floorIndex);
            if (null == floor)
            {
                return;
            }

            if (!floor.Enable) {
                house.EnableFloor(floorIndex);
            }
            
            house.EnableRoom(floorIndex, (uint)roomIndex, mapID, 0, 0);
            

            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.HOUSE_EXPAND_COMPLETE);
        }

        /// <summary>
        /// Online, this only sends a request and changes nothing locally. Offline, it applies the
        /// unlock at once using MatchGridManager's next room map ID. The online path needs
        /// roomIndex below the floor's room count and a non-null room cell.
        /// </summary>
        public void EnableHouseRoom(ushort buildingID, int floorIndex, int roomIndex) {
            House house = GetHouse(buildingID);
            if (null == house) {
                return;
            }
            if (GameFacade.IsOnlineGame()) {
                Floor floor = house.GetFloor(floorIndex);
                if (null != floor && roomIndex < floor.RoomList.Length) {
                    var cell = floor.RoomList[roomIndex];
                    if (null != cell) {
                        // The room centre comes from the room's local grid when it has one, and
                        // otherwise from the cell itself.
                        var roomCenter = cell.Position;
                        if (null != cell.LocalGrid) {
                            roomCenter = cell.LocalGrid.Position;
                        }
                        C2S_RUDP_Enable_HouseRoom_Req rpcBody = new C2S_RUDP_Enable_HouseRoom_Req {
                            BuildingID = buildingID,
                            FloorIndex = (sbyte)floorIndex,
                            RoomIndex = (byte)roomIndex,
                            RoomCenter = roomCenter.PackVector3(), 
                        };
                        GameFacade.Send((uint)MatchUDPMessageID.RUDP_ENABLE_HOUSE_ROOM, rpcBody);
                    }
                }
            } else {
                EnableHouseRoom_Local(buildingID, floorIndex, roomIndex, TsiU.TSingleton<MatchGridManager>.instance.NextRoomMapID);
            }

        }

        /// <summary>
        /// Indexes HouseList by position, checking only the upper bound.
        /// </summary>
        public bool IsHouseRoomEnabled(int houseIndex, int floorIndex, int roomID)
        {
            if(houseIndex >= HouseList.Count)
            {
                return false;
            }
            House house = HouseList[houseIndex];
            return house.IsRoomEnabled(floorIndex, (uint)roomID);
        }

        /// <summary>
        /// Only the first house whose map type is House is consulted. Returns false when there is
        /// none.
        /// </summary>
        public bool IsHomeRoomEnabled(int floorIndex, int roomID) {

            for(int i =0; i<HouseList.Count;i++)
            {
                var house = HouseList[i];
                if(house.GetMapType() == EMapType.House)
                {
                    return house.IsRoomEnabled(floorIndex, (uint)roomID);
                }
            }
            return false; 
        }

        /// <summary>
        /// Barn rooms are always checked on floor 0 of the first Barn-type house.
        /// </summary>
        public bool IsBarnRoomEnabled(int roomID) {

            for (int i = 0; i < HouseList.Count; i++) {
                var house = HouseList[i];
                if (house.GetMapType() == EMapType.Barn) {
                    return house.IsRoomEnabled(0, (uint)roomID);
                }
            }
            return false;
        }

        /// <summary>
        /// The config array is laid out flat: floor 0 uses indices 0–3, floor 1 uses 4–7, and floor
        /// −1 uses 8–11. Example: floor −1, room 2 reads index 10. Floors outside −1..1 or roomID
        /// above 3 return 0.
        /// </summary>
        public int GetHomeRoomPrice(int floorIndex, int roomID)
        {
            if(roomID >3 || floorIndex <-1 || floorIndex >1)
            {
                return 0;
            }
            int[] roomPrice = GameFacade.GetGameConfig().HouseRoomPrice;
            if (floorIndex == 0)
            {
                return roomPrice[roomID];
            }else if(floorIndex == -1)
            {
                return roomPrice[roomID + 8];
            }else
            {
                return roomPrice[roomID + 4];
            }
        }

        /// <summary>
        /// Rooms 0–2 read BarnRoomPrice directly; any other room ID returns 0.
        /// </summary>
        public int GetBarnRoomPrice(int roomID)
        {
            if (roomID<0 || roomID > 2)
            {
                return 0;
            }

            int[] roomPrice = GameFacade.GetGameConfig().BarnRoomPrice;
            return roomPrice[roomID];
        }


        /// <summary>
        ///  Tutorial
        /// </summary>
        #region Tutorial
        public static int IrrigateBuffID = 1;

        /// <summary>
        /// The running tutorial. While it is non-null, StartTutorial refuses to start another.
        /// </summary>
        private TutorialDirector mTutorialDirector;
        /// <summary>
        /// Loaded lazily from PlayerPrefs on the first IsNewTutorial or SetTutorialDone call, with
        /// one entry per tutorial type.
        /// </summary>
        private bool[] IsNewTutorialFlags = null;
        /// <summary>
        /// A tutorial queued before the match starts. OnMatchStart consumes it.
        /// </summary>
        public ETutorialType PendingTutorialType = ETutorialType.Invalid;

        public TutorialDirector GetCurrentTutorial() {
            return mTutorialDirector;
        }

        /// <summary>
        /// Resetting to Invalid after the start means a queued tutorial runs only once.
        /// </summary>
        public void OnMatchStart() {
            if (PendingTutorialType != ETutorialType.Invalid) {
                StartTutorial(PendingTutorialType);
                PendingTutorialType = ETutorialType.Invalid;
            }
        }

        /// <summary>
        /// The cave tutorial past level 1 is marked done without being shown. Newness is checked
        /// now, not when a delay ends, and StartTutorial still refuses if another tutorial is
        /// running by then.
        /// </summary>
        public void StartTutorialIfNew(ETutorialType tutorialType, float delaySec = 0) {
            if (IsNewTutorial(tutorialType)) {

                if (tutorialType == ETutorialType.Tutorial_Cave_ && ExploreManager.instance.CurrentLevel > 1) {
                    SetTutorialDone(tutorialType);
                    return;
                }

                if (delaySec > 0) {
                    StartCoroutine(DelayStartTutorial(tutorialType, delaySec));
                } else {
                    StartTutorial(tutorialType);
                }
            }
        }

        IEnumerator DelayStartTutorial(ETutorialType tutorialType, float delaySec) {
            yield return new WaitForSeconds(delaySec);
            StartTutorial(tutorialType);
        }


        /// <summary>
        /// Instantiates the tutorial prefab at the current grid's TutorialCenterPos child, falling
        /// back to the world origin. The director's type must be set before StartAction.
        /// </summary>
        public void StartTutorial(ETutorialType tutorialType) {
            if (null != mTutorialDirector) {
                return;
            }
            var ResID = TutorialDirector.GetTutorialResID(tutorialType);
            GameObject tutorialMainObject = TsiU.TSingleton<ResourceManager>.instance.CreateResInstance<GameObject>(ResID, null);
            Vector3 pos = Vector3.zero;
            MatchGrid grid = MatchGridManager.instance.CurrentGrid;
            if (null != grid) {
                var centerMarker = grid.GetComponentInChildren<TutorialCenterPos>();
                if (null != centerMarker) {
                    pos = centerMarker.transform.position;
                }
            }
            tutorialMainObject.transform.position = pos;
            mTutorialDirector = tutorialMainObject.GetComponent<TutorialDirector>();
            mTutorialDirector.TutorialType = tutorialType;
            mTutorialDirector.StartAction();
        }


        /// <summary>
        /// Only Tutorial_0 notifies the server, and only in online games. AcknowledgeUIAnnoucements
        /// suppresses announcements while Tutorial_0 is still new, so acknowledging here releases
        /// the ones that arrived during it.
        /// </summary>
        public void EndTutorial(ETutorialType tutorialType) {
            if (tutorialType == ETutorialType.Tutorial_0 && GameFacade.IsOnlineGame()) {
                C2S_RUDP_End_Tutorial_NTF rpcBody = new C2S_RUDP_End_Tutorial_NTF();
                GameFacade.Send((uint)MatchUDPMessageID.RUDP_END_TUTORIAL_NTF, rpcBody);
            }

            SetTutorialDone(tutorialType);
            mTutorialDirector = null;

            if (tutorialType == ETutorialType.Tutorial_0) {
                AcknowledgeUIAnnoucements();
            }
        }

        /// <summary>
        /// PlayerPrefs key for a tutorial's done flag, formed by appending the enum name to
        /// playerName. LoadTutorialState and SetTutorialDone must produce the same key.
        /// </summary>
        private string GetTutorialPrefsName(ETutorialType tutType) {
            var player = GameFacade.CurrentLocalPlayer();
            string playerName = string.Empty;
            return playerName + tutType.ToString();
        }

        /// <summary>
        /// A tutorial is new when its stored int is 0, which PlayerPrefs.GetInt also returns for a
        /// missing key. This assumes the enum values run 0..TUTORIAL_COUNT−1.
        /// </summary>
        private void LoadTutorialState() {
            IsNewTutorialFlags = new bool[(int)ETutorialType.TUTORIAL_COUNT];
            for (int i = 0; i < IsNewTutorialFlags.Length; i++) {
                ETutorialType type = (ETutorialType)i;
                string playerKey = GetTutorialPrefsName(type);

                IsNewTutorialFlags[i] = PlayerPrefs.GetInt(playerKey) == 0;
            }
        }


        /// <summary>
        /// The config can force the cave tutorial to count as new, ignoring its saved flag.
        /// </summary>
        public bool IsNewTutorial(ETutorialType tutorialType) {
            if (tutorialType == ETutorialType.Tutorial_Cave_ && GameFacade.GetGameConfig().AlwaysEnableCaveTutorial) {
                return true;
            }

            if (IsNewTutorialFlags == null) {
                LoadTutorialState();
            }

            return IsNewTutorialFlags[(int)tutorialType];
        }

        /// <summary>
        /// Stores 1 so later sessions load the tutorial as done, and also drops the director
        /// reference.
        /// </summary>
        public void SetTutorialDone(ETutorialType tutorialType) {
            if (IsNewTutorialFlags == null) {
                LoadTutorialState();
            }

            IsNewTutorialFlags[(int)tutorialType] = false;
            string playerKey = GetTutorialPrefsName(tutorialType);

            PlayerPrefs.SetInt(playerKey, 1);
            mTutorialDirector = null;
        }

        // Force stop cutscene tutorial if player try quit the scene
        public void ForceEndTutorial() {
            // The director reference is not cleared here; that happens when the tutorial ends.
            if (null != mTutorialDirector) {
                mTutorialDirector.ForceStop();
            }
        }
        #endregion

        #endregion



        #region UIModel
        /// <summary>
        /// Sums the available barn slots across every house in HouseList.
        /// </summary>
        public int GetTotalAvailableBarnSlot() {
            int totalAvaliableBarnSlotCount = 0;
            foreach (var house in HouseList) {
                totalAvaliableBarnSlotCount += house.GetAvailableBarnSlot();
            }
            return totalAvaliableBarnSlotCount;
        }

        /// <summary>
        /// Index of the last announcement read, or −1 for none. Example: with 5 queued and index 2,
        /// UnreadAnnouncementCount is 5 − 2 − 1 = 2. Reading an earlier index raises the count
        /// again, because ReadAnnouncement overwrites the index.
        /// </summary>
        public int mLastReadAnnouncementIndex = -1;
        public int UnreadAnnouncementCount {
            get {
                return mAnnoucementQueue.Count - mLastReadAnnouncementIndex - 1;
            }
        }

        /// <summary>
        /// True from InitOnMapLoaded until ResetOnQuiteMatch. AddAnnoucements uses it to decide
        /// whether to notify the UI.
        /// </summary>
        public bool IsInGame { get; set; }

        public bool IsInCave(){
            return GameMapsManager.instance.GetSelectedGameMapModeType() == EGameModeType.Cave;
        }

        public bool IsInBigMarket() {
            return GameMapsManager.instance.GetSelectedGameMapModeType() == EGameModeType.BigMarket;
        }

        /// <summary>
        /// Linear scan on seq_id. A duplicate is rejected and returns false.
        /// </summary>
        protected bool AddAnnoucement(Announcement annoucement) {

            for (int i = 0; i < mAnnoucementQueue.Count; i++) {  // avoid duplicate one
                if (mAnnoucementQueue[i].seq_id == annoucement.seq_id) {
                    return false;
                }
            }

            mAnnoucementQueue.Add(annoucement);
            return true;
        }

        /// <summary>
        /// Does nothing without the online service flag or while Tutorial_0 is new. Otherwise it
        /// passes the last read index and the queue length with the event.
        /// </summary>
        public void AcknowledgeUIAnnoucements() {

            if (!GameFacade.HasOnlineServiceFlag) {
                return;
            }

            if (!IsNewTutorial(ETutorialType.Tutorial_0)) {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ANNOUNCEMENT_FETCHED, mLastReadAnnouncementIndex, mAnnoucementQueue.Count);
            }
        }

        /// <summary>
        /// The UI is notified at most once per batch, and only if at least one announcement was new
        /// and a map is loaded.
        /// </summary>
        public void AddAnnoucements(Announcement[] annoucements) {

            bool hasNewRecord = false;
            for (int i = 0; i < annoucements.Length; i++) {
                if (AddAnnoucement(annoucements[i])) {
                    hasNewRecord = true;
                }
            }

            if (IsInGame && hasNewRecord) {
                AcknowledgeUIAnnoucements();
            }
        }

        /// <summary>
        /// An out-of-range index returns null and leaves the read index unchanged.
        /// </summary>
        public Announcement ReadAnnouncement(int index) {
            if (index < 0 || index >= mAnnoucementQueue.Count)
                return null;

            mLastReadAnnouncementIndex = index;
            return mAnnoucementQueue[index];
        }

        /// <summary>
        /// Runs until stopped from outside. Each pass requests announcements from the messaging
        /// model's current offset, logs, and then waits. The first request goes out immediately,
        /// and the interval is read from config only once.
        /// </summary>
        private IEnumerator RequestNewAnnouncements() {
            WaitForSeconds waitForInteraval = new WaitForSeconds(GameFacade.GetGameConfig().RequestAnnouncementInterval);
            while (true) {
                UIModelMessaging uiModel = SingletonModule<UIModelManager>.instance.GetModel<UIModelMessaging>();
                uiModel.GetAnnouncements((int)uiModel.currentAnnouncementOffset);

                BSLog.GeneralLog("[RequestNewAnnouncements]");
                yield return waitForInteraval;
            }
        }

        #endregion
    }

}
