/*
 * Ties one InteractEntity (the content) to a MatchGrid and stands in for it on the cells it
 * covers. SpawnInteract creates the content, sets Content through PreContentSpawn, and then calls
 * OnContentSpawn, which subscribes to the content's death and interaction events. Offline,
 * OnContentSpawn then registers the box through OnCreationDone and RegisterGrid. RegisterGrid
 * snaps the box to a cell, registers every covered cell, and records the box with the save
 * manager. In save-load or online mode it also indexes the box by GlobalUniqueID. When the content
 * dies, Die detaches the box from its triggers, unregisters the cells and destroys the GameObject.
 * Scene-placed boxes use StartSceneSpawn to either destroy themselves or spawn a replacement box
 * that takes over their triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using Object = UnityEngine.Object;
using Winter;
using TsiU;

namespace COW
{
    public class BoxElement : Entity, IInteractBuffCarrier, IInteractEntityHolder, ITipInfoProvider_UseTip
    {
        /// <summary>
        /// GetFlags ORs this in unconditionally, so with the default value of 1 GetFlags returns 1.
        /// </summary>
        public static int FlagCanRespawn = 1;
        /// <summary>
        /// Key for MatchGridManager.GetBoxElement/AddBoxElement, for online interaction messages
        /// and for trigger target ID lists; ushort.MaxValue until assigned.
        /// </summary>
        public ushort GlobalUniqueID = ushort.MaxValue;
        /// <summary>
        /// The dominant horizontal axis of forward picks the rotation, and y is ignored; ties go to
        /// the z branch. Example: (0.8, 0, -0.5) gives Rot_90, while (0.5, 0, -0.5) ties and, since
        /// z is not above 0, gives Rot_180.
        /// </summary>
        public static EBoxRotType GetRotTypeByForward(Vector3 forward)
        {
            if (Mathf.Abs(forward.x) > Mathf.Abs(forward.z))
                return forward.x > 0 ? EBoxRotType.Rot_90 : EBoxRotType.Rot_270;
            else
                return forward.z > 0 ? EBoxRotType.Rot_0 : EBoxRotType.Rot_180;
        }

        public ushort GetGlobalUniqueID()
        {
            return GlobalUniqueID;
        }

        protected EBoxElementLayer mLayer = EBoxElementLayer.Normal;
        public EBoxElementLayer Layer
        {
            get
            {
                return mLayer;
            }
            set
            {
                mLayer = value;
            }
        }

        public EBoxRotType mRotType;
        /// <summary>
        /// The stored mRotType is returned only when content data exists and fixRotation is false.
        /// Without content, or with fixed rotation, Rot_0 is returned whatever was set, and
        /// SnapToGrid and every cell-footprint lookup use that value.
        /// </summary>
        public EBoxRotType RotType
        {
            get
            {
                InteractEntityData data = GetInteractEntityData();
                if (data != null)
                {
                    if (!data.fixRotation)
                    {
                        return mRotType;
                    }
                }
                
                return EBoxRotType.Rot_0;
            }
            set
            {
                mRotType = value;
            }
        }
        protected EBoxElementType mType;
        public EBoxElementType BoxType
        {
            get
            {
                return mType;
            }
        }
        /// <summary>
        /// Writes made through SetIsBlocker also notify the owner grid's cells; a direct write to
        /// this field does not.
        /// </summary>
        public bool IsBlocker = true;
        /// <summary>
        /// Content ID for scene-placed boxes; StartSceneSpawn spawns only when this is above 0 and
        /// AutoSceneSpawn is set.
        /// </summary>
        public ushort InteractID = ushort.MaxValue;
        public int InitStageIndex;
        /// <summary>
        /// Set by SnapToGrid and left at MatchGrid.INVALID if no cell is found; OnContentInteracted
        /// and the house room lookup read these coordinates.
        /// </summary>
        public int mGridX = MatchGrid.INVALID;
        public int mGridZ = MatchGrid.INVALID;
        protected MatchGrid mOwnerGrid;
        public MatchGrid OwnerGrid
        {
            get
            {
                return mOwnerGrid;
            }
        }
        protected InteractEntity mContent;
        public InteractEntity Content
        {
            get { return mContent; }
            set { mContent = value; }
        }
        public bool AutoSceneSpawn = false;
        public float GrowSpeed = 1;
        public InteractTrigger Trigger;
        /// <summary>
        /// Triggers that target this box, created lazily. Die unlinks from them, and
        /// BoxElementSceneSpawn hands them to the replacement box.
        /// </summary>
        protected List<InteractTrigger> mTriggerSource;

        protected InteractBuffCarrierImp BuffCarrierImp;
        /// <summary>
        /// Adds each trigger at most once.
        /// </summary>
        public void LinkTriggerSource(InteractTrigger trigger)
        {
            if (mTriggerSource == null)
            {
                mTriggerSource = new List<InteractTrigger>();
            }
            if (!mTriggerSource.Contains(trigger))
            {
                mTriggerSource.Add(trigger);
            }

        }
        /// <summary>
        /// Uses the first InteractTrigger among the children. Only box triggers receive the online
        /// target ID list. With LinkSelfBox the box's own GlobalUniqueID is appended, so that ID
        /// must already be assigned.
        /// </summary>
        public void InitBoxTrigger(ushort[] triggerTargets)
        {
            Trigger = GetComponentInChildren<InteractTrigger>();
            if (Trigger == null)
            {
                return;
            }
            if (Trigger.BoxTrigger)
            {
                Trigger.InitOnlineTargets(true, triggerTargets);
                
                if (Trigger.LinkSelfBox)
                {
                    Trigger.AddTarget(GlobalUniqueID);
                }
            }
        }
        public virtual void InitElementType()
        {
            mType = EBoxElementType.Dummy;
        }
        public override void OnUpdate(float gameTime, float deltaTime)
        {
            
        }
        protected override void OnAwake()
        {
            // The buff carrier is created before InitElementType so that virtual overrides can
            // already use it; InitElementType lets subclasses choose mType.
            BuffCarrierImp = new InteractBuffCarrierImp(this);
            mContent = null;
            InitElementType();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public void StartSceneSpawn()
        {
            // InteractID 0 means no content to spawn.
            if (InteractID > 0 && AutoSceneSpawn)
            {
                BoxElementSceneSpawn();
            }
        }

        protected override void OnOnDestroy()
        {
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.BOX_ELEMENT_DESTROYED, this);
        }

        /// <summary>
        /// Recomputes the covered cells from position, rotation and content data and reports each
        /// one to the grid. Without an owner grid only the flag is stored, which is the case when
        /// OnContentSpawn calls this before registration.
        /// </summary>
        public void SetIsBlocker(bool _IsBlocker)
        {
            IsBlocker = _IsBlocker;
            if (mOwnerGrid != null)
            {
                InteractEntityData data = Content == null ? null : Content.GetData();
                List<Vector3> possessCellPoses = mOwnerGrid.GetPossessCellPositions(this.Position, this.RotType, data);
                for (int i = 0; i < possessCellPoses.Count; i++)
                {
                    Vector3 cellPos = possessCellPoses[i];
                    MatchGrid.Cell cell = mOwnerGrid.GetCellByPosition(cellPos);
                    mOwnerGrid.OnBoxElementBlockInfoChanged(this, cell);
                }
            }
        }

        /// <summary>
        /// Returns true at once if a grid is already owned. Otherwise it uses the given grid or the
        /// grid found at Position, and returns false if there is none. Snapping comes first so the
        /// footprint is computed from a cell-aligned position and mGridX/mGridZ are set. mOwnerGrid
        /// is set only if the footprint has at least one cell; an empty footprint leaves the box
        /// unregistered and returns false.
        /// </summary>
        public virtual bool RegisterGrid(MatchGrid ownerGrid = null)
        {
            if (mOwnerGrid != null)
            {
                return true;
            }
            MatchGrid grid = ownerGrid;
            if (ownerGrid == null)
            {
                grid = MatchGridManager.instance.GetMatchGridByPos(Position);
            }
            if (grid != null)
            {
                SnapToGrid(grid);
                bool hasRegistered = false;
                InteractEntityData data = Content == null ? null : Content.GetData();
                if (data != null)
                {
                    Layer = data.layer;
                }
                List<Vector3> possessCellPoses = grid.GetPossessCellPositions(Position, RotType, data);
                for (int i = 0; i < possessCellPoses.Count; i++)
                {


                    Vector3 cellPos = possessCellPoses[i];
                    MatchGrid.Cell cell = grid.GetCellByPosition(cellPos);
                    grid.RegisterBoxElement(this, cell);
                    mOwnerGrid = grid;
                    hasRegistered = true;
                }
                if (hasRegistered)
                {
                    // In save-load or online mode a duplicate GlobalUniqueID is only logged; the
                    // box already indexed keeps the ID and this one is not indexed.
                    Winter.SaveLoadManager.instance.AddBoxElement(mOwnerGrid.MapID, this);
                    if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame())
                    {
                        if (MatchGridManager.instance.GetBoxElement(GlobalUniqueID) == null)
                        {

                            MatchGridManager.instance.AddBoxElement(this);
                        }
                        else
                        {
                            BSLog.GeneralError("same id: {0}", GlobalUniqueID);
                        }

                    }

                    // The map ID is narrowed to byte for the house lookup. If the stored grid
                    // coordinates fall in a room (index not -1), the box is parented under that
                    // room's transform.
                    var house = Winter.FarmManager.instance.GetHouseByRoomMapID((byte)mOwnerGrid.MapID);
                    if (house != null && house.GetData().RoomZones != null)
                    {
						var floorIndex =0 ;
						var roomIndex = house.GetRoomByCellCoordinate((byte)mOwnerGrid.MapID,mGridX,mGridZ,out floorIndex);
                        if (roomIndex != -1)
                        {
							var Room = house.FloorList[floorIndex].RoomList[roomIndex];
                            this.CachedTransform.parent = Room.CachedTransform;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors RegisterGrid. The cells are recomputed rather than stored, so they match the
        /// registered ones only if position, rotation and content data are unchanged since
        /// registering.
        /// </summary>
        public virtual void UnregisterGrid()
        {
            if (mOwnerGrid == null)
            {
                return;
            }
            Winter.SaveLoadManager.instance.RemoveBoxElement(mOwnerGrid.MapID, this);
            if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame())
            {
                MatchGridManager.instance.RemoveBoxElement(this);
            }
            InteractEntityData data = Content == null ? null : Content.GetData();
            List<Vector3> possessCellPoses = mOwnerGrid.GetPossessCellPositions(Position, RotType, data);
            for (int i = 0; i < possessCellPoses.Count; i++)
            {
                Vector3 cellPos = possessCellPoses[i];
                MatchGrid.Cell cell = mOwnerGrid.GetCellByPosition(cellPos);
                mOwnerGrid.UnregisterBoxElement(this, cell);
            }
            mOwnerGrid = null;
        }
        /// <summary>
        /// Falls back to the owner grid and logs an error if there is still none; spriteName is
        /// passed to GrassMgr for every covered cell.
        /// </summary>
        public virtual void UpdateCellsRoad(string spriteName, MatchGrid grid=null)
        {
            if (grid == null)
            {
                grid = mOwnerGrid;
            }
            if (grid == null)
            {
                BSLog.GeneralError("[UpdateCellsRoad]grid is null!");
                return;
            }
            InteractEntityData data = Content == null ? null : Content.GetData();
            List<Vector3> possessCellPoses = grid.GetPossessCellPositions(Position, RotType, data);
            for (int i = 0; i < possessCellPoses.Count; i++)
            {
                Vector3 cellPos = possessCellPoses[i];
                MatchGrid.Cell cell = grid.GetCellByPosition(cellPos);
                grid.GrassMgr.CellRoadChange(cell.x, cell.z, spriteName);
            }
        }
        /// <summary>
        /// Only drops the reference; no cells are unregistered and nothing is removed from the save
        /// manager.
        /// </summary>
        public void OnOwnerGridDestroyed()
        {
            mOwnerGrid = null;
        }

        public InteractEntityData GetInteractEntityData()
        {
            InteractEntityData data = null;
            if (Content != null)
            {
                data = Content.GetData();
            }
            return data;
        }


        //移动到格子中心
        public void SnapToGrid(MatchGrid grid)
        {
            // Uses the cell under the current transform position; outside the grid nothing changes
            // and mGridX/mGridZ keep their old values.
            MatchGrid.Cell cell = grid.GetCellByPosition(transform.position);
            if (cell == null)
            {
                return;
            }
            mGridX = cell.x;
            mGridZ = cell.z;
            InteractEntityData data = GetInteractEntityData();
            if (data != null)
            {
                Vector3 center = grid.GetCellCenter(cell.x, cell.z);
                float x = center.x;
                float z = center.z;
                bool centerAtCrossX = data.CenterAtCrossX();
                bool centerAtCrossZ = data.CenterAtCrossZ();
                // A 90 or 270 degree turn swaps the footprint axes, so the cross-centering flags
                // swap. Example: data centered on a cross along X only, rotated to Rot_90, snaps z
                // to the nearest cross and x to the cell center.
                if (RotType == EBoxRotType.Rot_90 || RotType == EBoxRotType.Rot_270)
                {
                    bool t = centerAtCrossX;
                    centerAtCrossX = centerAtCrossZ;
                    centerAtCrossZ = t;
                }
                if (centerAtCrossX)
                {
                    x = grid.GetNearestCrossAtX(transform.position);
                }
                if (centerAtCrossZ)
                {
                    z = grid.GetNearestCrossAtZ(transform.position);
                }
                // Height always comes from the cell center.
                transform.position = new Vector3(x, center.y, z);

                //rotation
                float angle = 0;
                // Rot_0 and any other value keep angle 0.
                switch (RotType)
                {
                    case EBoxRotType.Rot_90:
                        angle = 90;
                        break;
                    case EBoxRotType.Rot_180:
                        angle = 180;
                        break;
                    case EBoxRotType.Rot_270:
                        angle = 270;
                        break;
                }
                Rotation = Quaternion.AngleAxis(angle, Vector3.up);
            }
            else
            {
                // Without content data the box is centered on the cell and its rotation is left as
                // is.
                transform.position = grid.GetCellCenter(cell.x, cell.z);
            }
        }

        public int GetFlags()
        {
            int flag1 = 0;
            flag1 |= FlagCanRespawn;
            return flag1;
        }

        /// <summary>
        /// Content is set before InteractEntity.Spawn runs in SpawnInteract, while the event
        /// listeners and grid registration wait for OnContentSpawn.
        /// </summary>
        public virtual void PreContentSpawn(InteractEntity interactEntity)
        {
            mContent = interactEntity;
        }
        /// <summary>
        /// Offline, a PlantField box is not registered here; online, nothing is registered in this
        /// method.
        /// </summary>
        public virtual void OnContentSpawn(InteractEntity interactEntity)
        {
            mContent = interactEntity;
            mContent.AddEventListener(EInteractEventType.EOnDead, OnContentDead);
            mContent.AddEventListener(EInteractEventType.EOnInteracted, OnContentInteracted);
            SetIsBlocker(interactEntity.IsBlocker);
            if (mContent.GetInteractEntityType() == EInteractEntityType.EMineral)
            {
                mType = EBoxElementType.Mineral;
            }

            if (!GameFacade.IsOnlineGame())
            {
                //non-online game registers itself here
                if (BoxType != EBoxElementType.PlantField)
                {
                    OnCreationDone();
                }
                return;
            }
        }

        public virtual void OnCreationDone()
        {
            RegisterGrid();
        }

        /// <summary>
        /// Listeners are removed before Die, which destroys the GameObject; mContent is cleared
        /// afterwards.
        /// </summary>
        public virtual void OnContentDead(InteractEntity interactEntity, params object[] data)
        {
            mContent.RemoveEventListener(EInteractEventType.EOnInteracted, OnContentInteracted);
            mContent.RemoveEventListener(EInteractEventType.EOnDead, OnContentDead);
            Die();
            mContent = null;
        }

        public virtual bool OnInteract(EInteractType interaction, Player p, ItemBase item = null)
        {
            if (mContent != null)
            {
                return mContent.OnInteract(interaction, p, item);
            }
            return false;
        }

        /// <summary>
        /// data[0] is cast to EInteractType and forwarded to the cell at mGridX/mGridZ; if no cell
        /// is there, nothing happens.
        /// </summary>
        public virtual void OnContentInteracted(InteractEntity interactEntity, params object[] data)
        {
            EInteractType interaction = (EInteractType)data[0];
            MatchGrid.Cell cell = mOwnerGrid.GetCellWithGridCoord(mGridX, mGridZ);
            if (cell != null)
            {
                cell.InvokeEvent(interaction);
            }
        }

        //本地生成
        public InteractEntity SpawnInteract(ushort interactID, int initStageIndex, bool triggerSpawn, ushort eliteItemID = 0)
        {
            // An unknown interactID returns null before any GameObject is created. Otherwise the
            // content is named from its data, made a child of this box at the box position, and
            // gets this box as its holder.
            InteractEntityData data = InteractEntityManager.Instance().GetData(interactID);
            if (data == null)
            {
                return null;
            }
            GameObject go = new GameObject(data.name);
            InteractEntity interactEntity = go.AddComponent<InteractEntity>();
            interactEntity.EntityHolder = this;
            PreContentSpawn(interactEntity);
            interactEntity.Spawn(data, Position, CachedTransform, initStageIndex, triggerSpawn, eliteItemID);
            OnContentSpawn(interactEntity);
            return interactEntity;
        }

        /// <summary>
        /// Each trigger source unlinks this box, which leaves a 0 or null slot in that trigger's
        /// targets. Then the cells are unregistered and the GameObject is destroyed.
        /// </summary>
        public virtual void Die()
        {
            if (mContent != null)
            {
                mContent.RemoveEventListener(EInteractEventType.EOnDead, OnContentDead);
            }
            if (mTriggerSource != null)
            {
                for (int i = 0; i < mTriggerSource.Count; i++)
                {
                    if (mTriggerSource[i] != null)
                    {
                        mTriggerSource[i].UnlinkTarget(this);
                    }
                }
                mTriggerSource.Clear();
                mTriggerSource = null;
            }

            UnregisterGrid();
            Object.Destroy(gameObject);
        }

        protected virtual bool BoxElementSceneSpawn()
        {
            // In save-load or online mode the scene placeholder is destroyed without spawning
            // anything.
            if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame())
            {//当配置文件启用时，单机下的加载地图通过存盘进行
                Object.Destroy(this.gameObject);
            }
            else
            {
                // FarmManager spawns a new entity with this placeholder's position, rotation, ID,
                // stage and parent; the new entity's holder becomes the real box.
                InteractEntity interactEntity = FarmManager.instance.SpawnInteract(0, Position, RotType, InteractID, InitStageIndex, CachedTransform.parent);

                if (interactEntity != null)
                {
                    BoxElement boxElement = interactEntity.EntityHolder as BoxElement;

                    // The scene Trigger is moved into the new box in place of the trigger the new
                    // box made, which is destroyed. With LinkSelfBox the new box is added to the
                    // trigger's real targets.
                    if (Trigger != null)
                    {
                        InteractTrigger trigger = boxElement.GetComponentInChildren<InteractTrigger>();
                        if (trigger != null)
                        {
                            Trigger.CachedTransform.parent = trigger.CachedTransform.parent;
                            boxElement.Trigger = Trigger;
                            Trigger.UpdateBoxTriggerAction();
                            Object.Destroy(trigger.gameObject);
                        }

                        if (Trigger.LinkSelfBox)
                        {
                            Trigger.FillBoxElement(boxElement);
                        }

                    }

                    // Triggers linked to the placeholder now target the new box. The placeholder
                    // is destroyed only if the spawn succeeded, yet the method returns true either
                    // way.
                    if (mTriggerSource != null)
                    {
                        for (int i = 0; i < mTriggerSource.Count; i++)
                        {
                            if (mTriggerSource[i] != null)
                            {
                                mTriggerSource[i].FillBoxElement(boxElement);
                            }
                        }
                        mTriggerSource.Clear();
                        mTriggerSource = null;
                    }
                    Object.Destroy(gameObject);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null when Position is off the grid or InteractID is not in the data table;
        /// otherwise the content is spawned with triggerSpawn false.
        /// </summary>
        public virtual InteractEntity SceneSpawn(MatchGrid grid, ushort eliteItemID = 0)
        {
            MatchGrid.Cell cell = grid.GetCellByPosition(Position);
            if (cell == null)
            {
                return null;
            }
            Dictionary<ushort, InteractEntityData> dicData = InteractEntityManager.Instance().GetData();
            if (!dicData.ContainsKey(InteractID))
            {
                return null;
            }
            SpawnInteract(InteractID, InitStageIndex, false, eliteItemID);
            if (mContent.GetInteractEntityType() == EInteractEntityType.EMineral)
            {
                mType = EBoxElementType.Mineral;
            }


            return mContent;
        }
        /// <summary>
        /// The player, the item and showTip are ignored in this base version.
        /// </summary>
        public virtual bool CanCollect(Player p, ItemBase itemInHand, bool showTip = false)
        {
            return CanCollect();
        }
        protected virtual bool CanCollect()
        {
            // A HarvestItemID of -1 means nothing can be harvested.
            return mContent != null && mContent.HarvestItemID != -1;
        }
        public virtual void HighlightContent(bool enable)
        {
            if (mContent != null)
            {
                mContent.EnableOutline(enable);
            }
        }

        public float GetRaiseDifficulty()
        {
            if (mContent != null)
            {
                return mContent.RaiseDifficulty;
            }

            return 0.0f;
        }
        /// <summary>
        /// Reads mContent.HarvestItemID, so content must be present, and tests whether that item's
        /// subtype is Furniture_Crib.
        /// </summary>
        public bool IsFeedingTrough()
        {
            ItemData itemData = ItemManager.instance.GetItemData((uint)mContent.HarvestItemID);
            return itemData != null && itemData.SubType == EItemSubType.Furniture_Crib;
        }
        /// <summary>
        /// Only UseTip can be valid. It requires a Mineral box, an existing local player who has
        /// been idle long, and that player's focus on this box.
        /// </summary>
        public virtual bool TipIsValid(ETipType tipType)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            if (tipType == ETipType.UseTip)
            {
                return mType == EBoxElementType.Mineral && player && player.IsIdleLong() && player.IsFocusedOn(this);
            }

            return false;
        }
        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            return GameFacade.GetLocalCamera().WorldToScreenPoint(Position);
        }

        /// <summary>
        /// When the current stage accepts both, the axe wins over the pickaxe. A Mineral box falls
        /// back to the pickaxe even without content.
        /// </summary>
        public virtual EToolType TipGetToolDataID()
        {
            if (Content != null)
            {
                if (Content.CurrentStage.CanBeInteracted(EInteractType.OnAxe))
                {
                    return EToolType.ETool_Axe;
                }
                else if (Content.CurrentStage.CanBeInteracted(EInteractType.OnPickaxe))
                {
                    return EToolType.ETool_Pickaxe;
                }
            }
            if (mType == EBoxElementType.Mineral)
            {
                return EToolType.ETool_Pickaxe;
            }
            return EToolType.ETool_Invalid;
        }

        public List<InteractBuff> GetInteractBuffList()
        {
            return BuffCarrierImp.GetInteractBuffList();
        }

        public virtual void AddInteractBuff(uint buffID, EInteractBuffSource source, float fValueOverride = 0.0f)
        {
            BuffCarrierImp.AddInteractBuff(buffID, source, fValueOverride);
        }

        public virtual void RemoveInteractBuff(InteractBuff buff)
        {
            BuffCarrierImp.RemoveInteractBuff(buff);
        }

        /// <summary>
        /// A matching buff is ended through BuffStop rather than RemoveInteractBuff; if nothing
        /// matches, nothing happens.
        /// </summary>
        public virtual void RemoveInteractBuff(ushort buffDataID, EInteractBuffSource source)
        {
            InteractBuff buff = BuffCarrierImp.TryGetBuff(buffDataID, source);
            if (buff != null)
            {
                buff.BuffStop();
            }
        }

        public virtual void OnBuffStarted(InteractBuff buff)
        {
        }

        public virtual void OnBuffStopped(InteractBuff buff)
        {
        }

        public virtual InteractBuff TryGetBuff(ushort buffDataID)
        {
            // Looks the buff up with source NotSet.
            return BuffCarrierImp.TryGetBuff(buffDataID, EInteractBuffSource.NotSet);
        }

        public virtual Transform GetTransform()
        {
            return CachedTransform;
        }

        public float GetGrowSpeed()
        {
            return GrowSpeed;
        }

        public InteractEntity GetHoldingInteractEntity()
        {
            return mContent;
        }

        public MatchGrid GetMatchGrid()
        {
            return mOwnerGrid;
        }

        public void OnTakeDamage(int damage)
        {
        }
        /// <summary>
        /// Only stored and returned here.
        /// </summary>
        Player.EFireType BoxTriggerActionType = Player.EFireType.None;
        public virtual Player.EFireType GetTriggerBoxActionType()
        {
            return BoxTriggerActionType;
        }
        public virtual void SetBoxTriggerAction(Player.EFireType fireType)
        {
            BoxTriggerActionType = fireType;
        }

    }
}
