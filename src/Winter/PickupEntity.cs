/*
 * Models an item lying in or flying through the world. CreatePickup spawns it from item data,
 * ThrowOut launches it, and OnFixedUpdate moves it each tick under gravity and damping. When its
 * trigger reports a flat ground hit, PlaceOnGround settles it onto a MatchGrid. While flying,
 * OnTriggerEnter may offer the stack to a furniture holder, animal, building or field through
 * OnTouchOtherTransform; Count shrinks by whatever the target took, and a locally hosted thrower
 * in an online game reports that amount to the server. A landed pickup with an AutoGatherer then
 * flies to that player and is collected through the player's PickupImmediately, while a static map
 * keyed by GlobalUniqueID lets online code find live pickups until Die removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using COW;
using SolneZa;
using message;

namespace Winter
{
    /// <summary>
    /// Implements the tip provider interfaces so tip UI can read the item ID, count and screen
    /// position while the local player targets this pickup.
    /// </summary>
    public class PickupEntity : SolneZa.Entity, ITipInfoProvider_Pickup, ITipInfoProvider_Common
    {
        /// <summary>
        /// Network identity: CreatePickup draws a fresh one from SaveLoadManager when given 0. It
        /// is also the key into sPickupEntities and the ID carried by every pickup message sent
        /// here.
        /// </summary>
        public ushort GlobalUniqueID;
        /// <summary>
        /// Filled by CreatePickup and emptied by Die, in both cases only in online games, so
        /// GetPickup returns null for offline pickups. Dictionary.Add throws if the same ID is
        /// registered twice.
        /// </summary>
        static Dictionary<ushort, PickupEntity> sPickupEntities = new Dictionary<ushort, PickupEntity>();
        protected EPickupType mPickupType;
        protected uint mItemID;
        /// <summary>
        /// Total stack size; each OnTouch handler overwrites it with what is left in the temporary
        /// ItemEntity after a target takes its share.
        /// </summary>
        public uint Count { get; set; }
        public bool CanPickup = true;
        public bool IsInventoryItemDisplay = false;
        public COW.BoxElement AttachingHolder = null;
        public int SlotInInventory = -1;
        public EFallingClass FallingClass = EFallingClass.General;
        private MatchGrid mOwnerGrid;
        private int mGridX;
        private int mGridZ;
        protected Player mOwnerPlayer;
        private bool mIsAutoGathering;
        /// <summary>
        /// Reused by ref for every line check in OnTriggerEnter; its contents only mean something
        /// right after a check that returned true.
        /// </summary>
        private HitObjectInfo mHitDropHitInfo;
        private bool mIsMoving;
        /// <summary>
        /// Reset to 0 by ThrowOut. The first steep hit bounces and increments it; any later steep
        /// hit zeroes the velocity instead.
        /// </summary>
        private int mBounceCount;
        /// <summary>
        /// Set when a flat hit lands on the water layer, which makes PlaceOnGround send a die
        /// request instead of a landed notice. Nothing in this class clears it.
        /// </summary>
        private bool mInWater;
        /// <summary>
        /// Position at the start of the current tick, recorded before moving; OnTriggerEnter steps
        /// it back by one frame of velocity to get a ray origin.
        /// </summary>
        private Vector3 vThrowLastPos = Vector3.zero;
        private Vector3 mThrowVelocity = default(Vector3);
        private Vector3 mThrowStartPos = Vector3.zero;
        /// <summary>
        /// Parallel to mCountList: entry i is a level, and the same entry there is how many of the
        /// stack have that level. With no breakdown given, both hold a single entry: level 1 with
        /// the whole Count cast to byte, so a count of 300 is stored as 44.
        /// </summary>
        protected List<Byte> mLevelList = new List<Byte>();
        public uint ItemID
        {
            get { return mItemID; }
        }
        public List<Byte> LevelList
        {
            get { return mLevelList; }
        }
        protected List<Byte> mCountList = new List<Byte>();
        public List<Byte> CountList
        {
            get { return mCountList; }
        }
        public EPickupType PickupType
        {
            get { return mPickupType; }
            set { mPickupType = value; }
        }

        /// <summary>
        /// Returns null until SetGridInfo has supplied a grid; otherwise looks up the stored
        /// coordinates in that grid.
        /// </summary>
        public MatchGrid.Cell GetParentCell()
        {
            if (mOwnerGrid == null)
                return null;

            MatchGrid.Cell result = mOwnerGrid.GetCellWithGridCoord(mGridX, mGridZ);
            return result;
        }

        #region 抛物线相关参数
        /// <summary>
        /// Selects which parameter set LocalGravity and LocalDamping read; ThrowOut sets it at
        /// every launch.
        /// </summary>
        private EFallingType FallingType;
        /// <summary>
        /// ThrowOut multiplies the launch direction by this for Drop launches.
        /// UpdateFallingAttributes overwrites these initializers for each of the three listed
        /// falling classes.
        /// </summary>
        private float DropSpeedH = 3;
        private float DropSpeedV;
        private float DropGravity = -14.0f;
        private float DropDamping = 0.95f;
        private float ThrowSpeedH = 15;
        private float ThrowSpeedV;
        private float ThrowGravity = -14.0f;
        private float ThrowDamping = 0.96f;

        /// <summary>
        /// Any value other than Throw falls back to the drop gravity.
        /// </summary>
        private float LocalGravity
        {
            get
            {
                switch (this.FallingType)
                {
                    case EFallingType.Drop:
                        return this.DropGravity;
                    case EFallingType.Throw:
                        return this.ThrowGravity;
                    default:
                        return this.DropGravity;
                }
            }
        }

        private float LocalDamping
        {
            get
            {
                switch (this.FallingType)
                {
                    case EFallingType.Drop:
                        return this.DropDamping;
                    case EFallingType.Throw:
                        return this.ThrowDamping;
                    default:
                        return this.DropDamping;
                }
            }
        }
        #endregion

        public Player OwnerPlayer
        {
            get { return mOwnerPlayer; }
            set { mOwnerPlayer = value; }
        }

        public bool IsAutoGathering
        {
            get { return mIsAutoGathering; }
        }

        /// <summary>
        /// Player the pickup flies to after landing; PlaceOnGround turns auto gathering on when
        /// this is set. If it becomes null during gathering, UpdateAutoGather zeroes the velocity
        /// on every tick instead.
        /// </summary>
        public Player AutoGatherer { get; set; }

        /// <summary>
        /// Collisions with this object or any of its children are ignored by OnTriggerEnter.
        /// OnTouchAnimal sets it to a fed animal so later contacts with that animal are skipped,
        /// and PlaceOnGround clears it.
        /// </summary>
        public GameObject OwnerEntity { get; set; }

        public MatchGrid OwnerGrid
        {
            get { return mOwnerGrid; }
        }

        public int GridX
        {
            get { return mGridX; }
        }

        public int GridZ
        {
            get { return mGridZ; }
        }

        /// <summary>
        /// Stores the grid coordinates and reparents under the grid's pickup parent; a null grid
        /// clears the link but leaves the transform parent unchanged.
        /// </summary>
        public void SetGridInfo(MatchGrid grid, int x, int z)
        {
            mOwnerGrid = grid;
            mGridX = x;
            mGridZ = z;
            if (mOwnerGrid != null)
            {
                CachedTransform.parent = mOwnerGrid.PickupParentTF;
            }
        }

        // Use this for initialization
        #region override
        protected override void OnAwake()
        {
            NeedUpdate = true;

            // Kept so that a gather which leaves part of the stack behind can restore full size
            // before the pickup is dropped again.
            mOriginScale = CachedTransform.localScale;

            // Called only here, so FallingClass must already be set when the component wakes;
            // later changes to FallingClass leave the speeds as they are.
            UpdateFallingAttributes();
        }
        #endregion

        public override void OnFixedUpdate(float gameTime, float deltaTime)
        {
            // Captured before this tick's movement so OnTriggerEnter can trace from the position
            // the pickup started the tick at.
            vThrowLastPos = Position;

            if (mIsMoving)
                UpdateMoving(deltaTime);

            if (mIsAutoGathering)
            {
                // Refreshed from the current scale every tick, so the shrink in UpdateAutoGather
                // compounds. For example, a factor of 0.9 on two ticks leaves about 0.81 of the
                // size.
                mBaseScale = CachedTransform.localScale;
                UpdateAutoGather(deltaTime);
            }
        }

        /// <summary>
        /// Gravity first changes vertical speed, then damping scales the whole velocity, then
        /// position advances. Drop values with deltaTime 0.02: vy 2.5 becomes 2.22, is damped to
        /// 2.109, and the pickup rises about 0.042. Damping is applied once per tick, not per
        /// second.
        /// </summary>
        private void UpdateMoving(float deltaTime)
        {
            mThrowVelocity.y += this.LocalGravity * deltaTime;
            mThrowVelocity = mThrowVelocity * this.LocalDamping;
            Position = Position + mThrowVelocity * deltaTime;
        }
        /// <summary>
        /// Counts down only while gathering runs; the pickup holds its place until this goes
        /// negative, and the amount below zero then drives the shrink.
        /// </summary>
        private float mAutoGatherDelay = 0.6f;
        private Vector3 mBaseScale;
        private Vector3 mOriginScale;

        private void UpdateAutoGather(float deltaTime)
        {
            mAutoGatherDelay -= deltaTime;
            if (AutoGatherer == null)
            {
                FallDown();
                return;
            }
            if (mAutoGatherDelay < 0)
            {
                Vector3 v3Target = AutoGatherer.Position;
                // Aims one unit above the gatherer's position.
                v3Target.y += 1;
                Vector3 v3Distance = Position - v3Target;

                // 0.36 is a squared distance, so collection happens within 0.6 units of the target
                // point.
                if (v3Distance.sqrMagnitude < 0.36f)
                {
                    mIsAutoGathering = false;
                    // Temporarily points the gatherer at this pickup so PickupImmediately acts on
                    // it, then restores the player's previous target.
                    PickupEntity p = AutoGatherer.TargetPickup;
                    AutoGatherer.TargetPickup = this;
                    AutoGatherer.PickupImmediately();
                    AutoGatherer.TargetPickup = p;

                    // A remaining Count means the player did not take the whole stack. The pickup
                    // regains its original scale, detaches from the gatherer and grid, and is
                    // dropped again; v3Distance points from the target toward the pickup, so it is
                    // dropped away from the player.
                    if (Count > 0)
                    {
                        CachedTransform.localScale = mOriginScale;
                        AutoGatherer = null;
                        if (mOwnerGrid != null)
                        {
                            mOwnerGrid.RemovePickup(this);
                        }

                        ThrowOut(this.Position, v3Distance.normalized, EFallingType.Drop);
                    }
                }
                else
                {
                    // Closes a quarter of the remaining gap each tick, so a gap of 1 unit becomes
                    // 0.75, then 0.5625.
                    Position = Vector3.Lerp(Position, v3Target, 0.25f);
                    // zoom grows with time past the delay and is capped at 1, so the per-tick
                    // scale factor falls from 1 to 0.5; 0.2 s past the delay gives a factor of
                    // 0.9.
                    float zoom = Mathf.Clamp(Mathf.Abs(mAutoGatherDelay), 0, 1.0f);
                    float scalefactor = Mathf.Lerp(1.0f, 0.5f, zoom / 1.0f);
                    CachedTransform.localScale = mBaseScale * scalefactor;
                }
            }
        }

        bool mIsDead = false;
        public bool IsDead()
        {
            return mIsDead;
        }

        /// <summary>
        /// Unregisters when online, leaves the grid, fires ON_PICKUP_DESTORY with this pickup as
        /// the payload, marks itself dead, then destroys the GameObject. Because the event fires
        /// before mIsDead is set, listeners still see IsDead() return false.
        /// </summary>
        public void Die()
        {
            if (GameFacade.IsOnlineGame())
            {
                BSLog.GeneralLog("[Destory]{0}", GlobalUniqueID);
                PickupEntity.sPickupEntities.Remove(GlobalUniqueID);
            }
            if (mOwnerGrid != null)
            {
                BSLog.Assert(mOwnerGrid != null, "20080510001");
                mOwnerGrid.RemovePickup(this);
            }

            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ON_PICKUP_DESTORY, this);
            mIsDead = true;
            GameObject.Destroy(base.gameObject);
        }

        /// <summary>
        /// Heavy pickups drop with no upward speed and a horizontal speed of 3 instead of 4, so
        /// they leave flatter than Light or General ones. Any other class keeps the field
        /// initializers.
        /// </summary>
        private void UpdateFallingAttributes()
        {
            switch (FallingClass)
            {
                case EFallingClass.Light:
                    DropSpeedH = 4;
                    DropSpeedV = 2.5f;
                    DropGravity = -14.0f;
                    DropDamping = 0.95f;
                    ThrowSpeedH = 15;
                    ThrowSpeedV = 0.0f;
                    ThrowGravity = -14.0f;
                    ThrowDamping = 0.96f;
                    break;
                case EFallingClass.General:
                    DropSpeedH = 4;
                    DropSpeedV = 2.5f;
                    DropGravity = -14.0f;
                    DropDamping = 0.95f;
                    ThrowSpeedH = 15;
                    ThrowSpeedV = 0.0f;
                    ThrowGravity = -14.0f;
                    ThrowDamping = 0.96f;
                    break;
                case EFallingClass.Heavy:
                    DropSpeedH = 3;
                    DropSpeedV = 0f;
                    DropGravity = -14.0f;
                    DropDamping = 0.95f;
                    ThrowSpeedH = 15;
                    ThrowSpeedV = 0.0f;
                    ThrowGravity = -14.0f;
                    ThrowDamping = 0.96f;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Contacts are handled in this order: ignore the owner's colliders, other pickups and
        /// trigger volumes; offer the stack to the touched object; otherwise cast a ray along the
        /// velocity to classify the surface.
        /// </summary>
        void OnTriggerEnter(Collider c)
        {
            // Landed or dead pickups ignore contacts.
            if (!mIsMoving || mIsDead)
                return;

            if (OwnerEntity != null)
            {
                // Walks up the collider's hierarchy so that a child of OwnerEntity is skipped as
                // well.
                for (Transform t = c.gameObject.transform; t != null; t = t.parent)
                {
                    if (t.gameObject == OwnerEntity)
                    {
                        return;
                    }
                }
            }

            if (Layers.IsPickup(c.gameObject.layer))
                return;

            TriggerBase trigger = c.GetComponent<TriggerBase>();
            if (trigger != null)
            {
                return;
            }

            BSLog.GeneralLog("Touched: " + c.gameObject.name);

            // 撞到了其他东西, 一般是建筑, 判断一下父对象
            InteractCollisionPasser hitObject = c.gameObject.GetComponent<InteractCollisionPasser>();
            if (hitObject != null && hitObject.Owner != null)
            {
                // Goes two Owner levels up from the passer and passes that object's transform
                // parent on to be checked for furniture, animal, building or field components.
                Transform parent = hitObject.Owner.Owner.CachedTransform.parent;
                if (parent != null)
                {
                    if (OnTouchOtherTransform(parent))
                    {
                        // Offline, a pickup whose whole stack was taken dies here; online it
                        // continues to the ray check.
                        if (GameFacade.IsOnlineGame() == false)
                        {
                            Die();
                            return;
                        }
                    }
                }
            }



            // Starts the ray one frame of velocity behind the recorded start position and casts it
            // 2 units along the velocity.
            Vector3 originOnLastFrame = vThrowLastPos - mThrowVelocity * Time.deltaTime;
            bool hit = PhysicsUtil.SingleLineCheck(originOnLastFrame, mThrowVelocity, 2.0f, PhysicsUtil.TraceFlag_PickupCollide, ref mHitDropHitInfo);
            BSLog.GeneralLog("Ray:" + originOnLastFrame + " " + (originOnLastFrame + mThrowVelocity.normalized * 2.0f) + (hit ? " Hit" : " NotHit"));
            if (hit)
            {
                BSLog.GeneralLog("HitObject:" + mHitDropHitInfo.HitObject.name);
                BSLog.GeneralLog("HitLayer:" + mHitDropHitInfo.ActorLayer);
            }

            // With no surface on the path, only the velocity is zeroed; the pickup keeps falling
            // under gravity on later ticks.
            if (!hit)
            {
                FallDown();
                return;
            }

            // Surfaces less than 30 degrees from straight up count as floors. Ground-like layers
            // place the pickup; water plays a splash and sets mInWater; any other floor just
            // zeroes the velocity.
            if (Vector3.Angle(mHitDropHitInfo.HitNormal, Vector3.up) < 30)
            {
                if (Layers.IsGroundLike(mHitDropHitInfo.ActorLayer))
                {
                    PlaceOnGround(mHitDropHitInfo.HitLocation);
                }
                else
                {
                    if (mHitDropHitInfo.ActorLayer == Layers.Water)
                    {
                        GameObject goSplash = ResourceManager.instance.PoolGetRes(ResourceIDDef.EFFECT_POURWATER, false) as GameObject;
                        goSplash.transform.position = Position;
                        CommonEffect ce = goSplash.GetComponent<CommonEffect>();
                        ce.Play();
                        mInWater = true;
                    }
                    FallDown();
                }
                return;
            }

            // Steeper surfaces are treated as walls.
            if (mBounceCount == 0)
            {
                ++mBounceCount;
                Vector3 vReflected = Vector3.Reflect(mThrowVelocity, mHitDropHitInfo.HitNormal);
                Bounce(vReflected);
            }
            else
            {
                FallDown();
            }
        }

        /// <summary>
        /// Builds a temporary ItemEntity from this stack and offers it to the first matching
        /// component on target, checked as furniture, then animal, then building, then dummy field.
        /// Returns true only when the chosen target took the whole stack.
        /// </summary>
        public bool OnTouchOtherTransform(Transform target)
        {
            // Only EItem pickups with a real item and a positive count can be handed to a target,
            // and never while flying to a gatherer.
            if (PickupType != EPickupType.EItem || mItemID == 0 || Count <= 0 || AutoGatherer != null)
                return false;

            // Count is narrowed to short for CreateItem.
            ItemEntity item = ItemManager.instance.CreateItem(ItemID, OwnerPlayer, (short)Count);
            item.SetLevelCountList(mLevelList.ToArray(), mCountList.ToArray());

            FurnitureHolder f = target.GetComponent<FurnitureHolder>();
            if (f != null)
            {
                return OnTouchFurniture(f, OwnerPlayer, item);
            }

            Animal a = target.GetComponent<Animal>();
            // Furniture is offered the item whatever GetCount(0) returns; the other targets need
            // it to be positive.
            if (a != null && item.GetCount(0) > 0)
            {
                return OnTouchAnimal(a, OwnerPlayer, item);
            }

            Building b = target.GetComponent<Building>();
            if (b != null && item.GetCount(0) > 0)
            {
                return OnTouchBuilding(b, OwnerPlayer, item);
            }

            Field fr = target.GetComponent<Field>();
            if (fr != null && fr.IsDummy && item.GetCount(0) > 0)
            {
                return OnTouchTree(fr, OwnerPlayer, item);
            }
            return false;
        }

        /// <summary>
        /// All four OnTouch handlers follow the same pattern. After OnInteract, the difference
        /// between Count and the item's count is sent as ConsumeCount when the locally hosted
        /// thrower is in an online game. The remaining count and level breakdown are then copied
        /// back into this pickup.
        /// </summary>
        protected bool OnTouchTree(Field tree, Player p, ItemEntity item)
        {
            if (tree.Content == null || !tree.Content.CanBeInteracted(EInteractType.OnThrowItem))
                return false;

            tree.OnInteract(EInteractType.OnThrowItem, p, item);
            if (COW.GameFacade.IsOnlineGame() && p != null && p.IsLocalHosted) //只有scene扔出物品所产生的shell交互才需要处理
            {
                //发送扔出物品交互消息
                message.C2S_RUDP_Pickup_Touch_Interact_Req req = new message.C2S_RUDP_Pickup_Touch_Interact_Req();
                req.PickupUniqueID = GlobalUniqueID;
                // Count 5 with 2 left after the interaction sends ConsumeCount 3; the result is
                // cast to byte.
                req.ConsumeCount = (byte)(Count - item.GetCount(0));
                // Converts through the string form; ushort.Parse throws if the value does not fit
                // in a ushort.
                req.InteractUniqueID = ushort.Parse(tree.GlobalUniqueID.ToString());
                req.SlotDropOn = (byte)255; //扔在地图目标用255占位
                COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_TOUCH_INTERACT_NTF, req);
            }
            // Must come after the request is built, because ConsumeCount is computed from the old
            // Count.
            Count = item.GetCount(0);
            SetLevelCountList(item.LevelList.ToArray(), item.CountList.ToArray());
            return item.GetCount(0) == 0;
        }

        /// <summary>
        /// Accepts only items whose data type is building or wallpaper, and does not ask the
        /// building's CanBeInteracted first.
        /// </summary>
        public bool OnTouchBuilding(Building target, Player p, ItemEntity item)
        {
            ItemData data = ItemManager.instance.GetItemData(ItemID);
            if (data == null || (data.ItemType != EItemType.EItem_Building && data.ItemType != EItemType.EItem_WallPaper))
                return false;

            target.OnInteract(EInteractType.OnThrowItem, p, item);
            if (COW.GameFacade.IsOnlineGame() && p != null && p.IsLocalHosted) //只有scene扔出物品所产生的shell交互才需要处理
            {
                //发送扔出物品交互消息
                message.C2S_RUDP_Pickup_Touch_Interact_Req req = new message.C2S_RUDP_Pickup_Touch_Interact_Req();
                req.PickupUniqueID = GlobalUniqueID;
                req.ConsumeCount = (byte)(Count - item.GetCount(0));
                req.InteractUniqueID = ushort.Parse(target.GlobalUniqueID.ToString());
                req.SlotDropOn = (byte)255; //扔在地图目标用255占位
                COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_TOUCH_INTERACT_NTF, req);
            }
            Count = item.GetCount(0);
            SetLevelCountList(item.LevelList.ToArray(), item.CountList.ToArray());
            return item.GetCount(0) == 0;
        }

        public bool OnTouchFurniture(FurnitureHolder target, Player p, ItemEntity item)
        {
            if (target.Content == null || !target.Content.CanBeInteracted(EInteractType.OnThrowItem))
                return false;

            // Set only around OnInteract so the holder can read where the item arrived from, then
            // reset to zero.
            target.PickupPosBeforeCollected = Position;
            target.OnInteract(EInteractType.OnThrowItem, p, item);
            target.PickupPosBeforeCollected = Vector3.zero;

           
                // Marks the throw-to-furniture tutorial done when the target is a storage box or
                // its content has data ID 30013.
                if (FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_ThrowToFurniture_))
                {
                    if (target.IsStorageBox() || (target.Content != null && target.Content.DataID == 30013))
                    {
                        FarmManager.instance.SetTutorialDone(ETutorialType.Tutorial_ThrowToFurniture_);
                    }
                }
           

            if (COW.GameFacade.IsOnlineGame() && p != null && p.IsLocalHosted) //只有scene扔出物品所产生的shell交互才需要处理
            {
                //发送扔出物品交互消息
                message.C2S_RUDP_Pickup_Touch_Interact_Req req = new message.C2S_RUDP_Pickup_Touch_Interact_Req();
                req.PickupUniqueID = GlobalUniqueID;
                req.ConsumeCount = (byte)(Count - item.GetCount(0));
                req.InteractUniqueID = ushort.Parse(target.GlobalUniqueID.ToString());
                req.SlotDropOn = (byte)255; //扔在地图目标用255占位
                // Holders that show an inventory report the slot nearest the pickup; otherwise, or
                // when no slot is found, the 255 marker stays.
                if (target.ShouldShowInventory)
                {
                    int slotIndex = target.GetNearbyInventorySlot(Position);
                    if (slotIndex != -1)
                        req.SlotDropOn = (byte)slotIndex;
                }
                COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_TOUCH_INTERACT_NTF, req);
            }

            Count = item.GetCount(0);
            SetLevelCountList(item.LevelList.ToArray(), item.CountList.ToArray());
            return item.GetCount(0) == 0;
        }

        public bool OnTouchAnimal(Animal targetAnimal, Player p, ItemEntity item)
        {
            InteractEntity ie = targetAnimal.GetInteractEntity();
            if (ie == null || !ie.CanBeInteracted(EInteractType.OnThrowItem))
                return false;

            // A change in count means the animal took something; it then becomes OwnerEntity and
            // stands by for 0.5.
            ie.OnInteract(EInteractType.OnThrowItem, p, item);
            //喂食有效, 成功添加
            if (Count != item.GetCount(0))
            {
                OwnerEntity = targetAnimal.gameObject;
                targetAnimal.StandByForAWhile(0.5f);
            }

            if (COW.GameFacade.IsOnlineGame() && p != null && p.IsLocalHosted) //只有scene扔出物品所产生的shell交互才需要处理
            {
                //发送扔出物品交互消息
                message.C2S_RUDP_Pickup_Touch_Interact_Req req = new message.C2S_RUDP_Pickup_Touch_Interact_Req();
                req.PickupUniqueID = GlobalUniqueID;
                req.ConsumeCount = (byte)(Count - item.GetCount(0));
                // Unlike the other handlers, this leaves SlotDropOn at its default.
                req.InteractUniqueID = ushort.Parse(targetAnimal.GlobalUniqueID.ToString());
                COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_TOUCH_INTERACT_NTF, req); //发送动物的GlobalUniqueID到服务器
            }

            Count = item.GetCount(0);
            SetLevelCountList(item.LevelList.ToArray(), item.CountList.ToArray());
            return item.GetCount(0) == 0;
        }

        /// <summary>
        /// Returns whether any grid was found. position is passed by ref so GetNearestGrid can
        /// change it before PlaceOnGround looks the grid up again at that point.
        /// </summary>
        protected bool TryTeleportToNearbyCell(ref Vector3 position)
        {
            MatchGrid grid = MatchGridManager.instance.GetNearestGrid(ref position);
            if (grid != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no grid given, looks one up by position and then near it. Position is applied and
        /// movement stopped even when no grid is found or the grid refuses the drop; in those cases
        /// the notifications, auto gathering and owner clearing are skipped.
        /// </summary>
        public void PlaceOnGround(Vector3 position, MatchGrid grid = null, bool notify = true)
        {
            if (grid == null)
            {
                grid = MatchGridManager.instance.GetMatchGridByPos(position);
                if (grid == null && TryTeleportToNearbyCell(ref position))
                    grid = MatchGridManager.instance.GetMatchGridByPos(position);
            }

            BSLog.GeneralLog("Placed On Ground @ " + position);
            Position = position;
            mThrowStartPos = Position;
            mIsMoving = false;

            if (grid == null)
            {
                BSLog.GeneralError("[PlaceOnGround]grid is null");
                return;
            }

            bool landed = grid.DropPickup(this, Position);
            if (!landed)
            {
                BSLog.GeneralError("[PlaceOnGround]pickup is not landed on a matchgrid!");
                return;
            }

            // Only a locally hosted thrower reports, and only when notify is true; a pickup that
            // hit water asks the server to delete it instead of reporting a landing.
            if (mOwnerPlayer != null && mOwnerPlayer.IsLocalHosted && notify)
            {
                if (!mInWater)
                {
                    C2S_RUDP_Pickup_Landed_NTF ntf = new C2S_RUDP_Pickup_Landed_NTF();
                    ntf.MapID = (byte)grid.MapID;
                    ntf.UniqueID = GlobalUniqueID;
                    ntf.Position = ProtoUtil.PackVector3(position);
                    COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_LANDED_NTF, ntf);
                }
                else
                {
                    C2S_RUDP_Pickup_Die_Req ntf = new C2S_RUDP_Pickup_Die_Req();
                    ntf.UniqueID = GlobalUniqueID;
                    COW.GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PICKUP_DIE, ntf);
                }
            }

            // A pickup with a gatherer starts flying to it on the next tick.
            if (AutoGatherer != null)
            {
                mIsAutoGathering = true;
            }

            // Ownership ends on landing, so later messages and collision filtering no longer refer
            // to the thrower.
            mOwnerPlayer = null;
            OwnerEntity = null;
        }

        public enum EFallingType
        {
            Drop,
            Throw
        }

        /// <summary>
        /// Resets bounces, selects the parameter set, and builds the velocity as direction times
        /// horizontal speed, then overwrites y with the vertical speed. A Throw along (1,0,0) gives
        /// (15,0,0); a General Drop along (0.6,0.8,0) gives (2.4,2.5,0), discarding the direction's
        /// y. The direction is not normalized here, so its length scales the speed.
        /// </summary>
        public void ThrowOut(Vector3 vStartPos, Vector3 vStartDirection, EFallingType fallingType)
        {
            BSLog.GeneralLog("Throw out started");

            mBounceCount = 0;
            mIsMoving = true;
            FallingType = fallingType;
            float speedH = 0;
            float speedV = 0;

            switch (FallingType)
            {
                case EFallingType.Drop:
                    speedH = DropSpeedH;
                    speedV = DropSpeedV;
                    break;
                case EFallingType.Throw:
                    speedH = ThrowSpeedH;
                    speedV = ThrowSpeedV;
                    break;
                default:
                    break;
            }

            Position = vStartPos;
            mThrowStartPos = vStartPos;
            mThrowVelocity = vStartDirection * speedH;
            mThrowVelocity.y = speedV;
        }

        /// <summary>
        /// Keeps the direction of vDirection but halves the current speed, so a speed of 10 leaves
        /// at 5.
        /// </summary>
        public void Bounce(Vector3 vDirection)
        {
            BSLog.GeneralLog("Bounce started");
            mThrowVelocity = vDirection.normalized * mThrowVelocity.magnitude * 0.5f;
        }

        /// <summary>
        /// Only zeroes the velocity; mIsMoving stays true, so gravity pulls the pickup down again
        /// from rest until a floor hit calls PlaceOnGround.
        /// </summary>
        public void FallDown()
        {
            BSLog.GeneralLog("Fall down started");
            mThrowVelocity = Vector3.zero;
        }



        /// <summary>
        /// Forwards the interaction only for animal or monster pickups that have an Animal
        /// component with an InteractEntity; returns false in every other case.
        /// </summary>
        public bool OnInteract(EInteractType interaction, Player p, ItemBase item = null)
        {
            InteractEntity pEntity = null;
            if (PickupType == EPickupType.EAnimal ||
                PickupType == EPickupType.EMonster)
            {
                Animal animalComponent = gameObject.GetComponent<Animal>();
                if (animalComponent != null)
                {
                    pEntity = animalComponent.GetInteractEntity();
                }
            }

            if (pEntity != null)
            {
                pEntity.OnInteract(interaction, p, item);
                return true;
            }
            return false;
        }

        public bool IsAttackAble(Player p)
        {
            // The player argument is unused; only monster pickups can be attacked.
            return IsMonster;
        }

        public Animal GetAnimal()
        {
            if (IsBarnAnimal || IsMonster)
            {
                return gameObject.GetComponent<Animal>();
            }
            return null;
        }

        public bool IsBarnAnimal
        {
            get { return this.PickupType == EPickupType.EAnimal; }
        }

        public bool IsMonster
        {
            get { return this.PickupType == EPickupType.EMonster; }
        }

        public static void ClearPickupMap()
        {
            sPickupEntities.Clear();
        }
        /// <summary>
        /// Chooses the drop prefab from tool or item data, instantiates it, adds this component if
        /// missing, fills identity and breakdown, scales the mesh of non-tools, and registers it
        /// when online. Returns null when the prefab cannot be instantiated.
        /// </summary>
        public static PickupEntity CreatePickup(ushort globalUniqueID, UInt32 itemID, UInt32 count, byte[] levelList, byte[] countList)
        {
            if (globalUniqueID == 0)
                globalUniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Pickup);

            SolneZa.ResourceID pickupID = SolneZa.ResourceID.INVALID;
            ItemDataBase data = null;
            if (ItemBase.IsToolID(itemID))
            {
                ToolData toolData = ItemManager.instance.GetToolData(itemID);
                data = toolData;
                pickupID = toolData.DropID;
            }
            else
            {
                ItemData itemData = ItemManager.instance.GetItemData(itemID);
                data = itemData;
                pickupID = itemData.DropID;
            }
            GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(pickupID);

            if (go == null)
                return null;

            PickupEntity pe = go.GetComponent<PickupEntity>();
            if (pe == null)
            {
                pe = go.AddComponent<PickupEntity>();
            }

            pe.GlobalUniqueID = globalUniqueID;
            pe.Count = count;
            pe.mItemID = itemID;
            if (levelList == null || levelList.Length == 0)
            {
                pe.LevelList.Add(1);
                pe.CountList.Add((byte)count);
            }
            else
            {
                // countList is read at the same indexes, so it must be at least as long as
                // levelList.
                for (int i = 0; i < levelList.Length; ++i)
                {
                    pe.LevelList.Add(levelList[i]);
                    pe.CountList.Add(countList[i]);
                }
            }

            Transform meshtarget = TransformComponent.GetMeshContainer(go);
            if (meshtarget != null && !ItemBase.IsToolID(data.ID))
            {
                ItemData itemData = data as ItemData;
                // Uses the last listed level: with levels [1,3], the mesh takes the spawn scale
                // for level 3.
                int level = pe.LevelList[pe.LevelList.Count - 1];
                float spawnScale = itemData.GetSpawnScale(level);
                meshtarget.localScale *= spawnScale;
            }
            if (GameFacade.IsOnlineGame())
                PickupEntity.sPickupEntities.Add(globalUniqueID, pe);

            return pe;
        }

        public static PickupEntity GetPickup(ushort globalUniqueID)
        {
            PickupEntity pe = null;
            if (sPickupEntities.TryGetValue(globalUniqueID, out pe))
                return pe;
            else
                return null;
        }

        /// <summary>
        /// An empty or null levelList resets the breakdown to a single level 1 entry holding the
        /// current Count, so Count must be set first, as the OnTouch handlers do.
        /// </summary>
        public void SetLevelCountList(byte[] levelList, byte[] countList)
        {
            mLevelList.Clear();
            mCountList.Clear();
            if (levelList == null || levelList.Length == 0)
            {
                mLevelList.Add(1);
                mCountList.Add((byte)this.Count);
            }
            else
            {
                for (int i = 0; i < levelList.Length; ++i)
                {
                    mLevelList.Add(levelList[i]);
                    mCountList.Add(countList[i]);
                }
            }
        }

        #region ITipInfoProvider_xxx

        /// <summary>
        /// Valid only for the Pickup tip type, and only while the local player targets this pickup.
        /// </summary>
        public virtual bool TipIsValid(ETipType tipType)
        {
            Player player = GameFacade.CurrentLocalPlayer();
            if (tipType == ETipType.Pickup)
                return player != null && player.TargetPickup == this;
            else
                return false;
        }

        public Vector3 GetScreenSpacePosition(ETipType tipType)
        {
            Vector3 screenPos = GameFacade.GetLocalCamera().WorldToScreenPoint(Position);
            return screenPos;
        }

        public uint TipGetItemDataID()
        {
            return ItemID;
        }

        public uint TipGetItemCount()
        {
            return Count;
        }

        #endregion
    }

}
