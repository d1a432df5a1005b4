/*
 * Holds one loaded stage of an interactive entity. Load builds the stage's mesh, pickup slots,
 * road sprites and interaction handlers from stage data, and Unload tears them down so the stage
 * can be loaded again. Player actions enter through OnInteract, which runs the handler stored for
 * that action type and then follows whatever action type the handler returns. Pickups hang in
 * fixed slots, and attaching, removing and dropping them all go through mPickupList; a removal
 * that frees a slot in a full set tells the owner to restart its tick. Init must run before Load,
 * because Load fails without an owner.
 */
using UnityEngine;
using System.Collections.Generic;
using COW;
using TsiU;
using SolneZa;
using System;

namespace Winter
{
    public class InteractStage : MonoBehaviour, IPolicyOwner
    {
        /// <summary>
        /// Set by Load. The stat properties below read straight from it, so they need a successful
        /// Load first.
        /// </summary>
        public StageData mStageDefData;
        //entity,gameobj & worldTransform
        protected bool mLoaded;
        protected Transform mMeshTF;
        protected InteractEntity mOwner;
        protected Animator mAnimator;
        protected Renderer mRenderer;
        /// <summary>
        /// Anchor transform for each slot, found by child names "p0", "p1" and so on. An entry
        /// stays null when the mesh has no child with that name.
        /// </summary>
        protected Transform[] mPickupHolder;
        /// <summary>
        /// The pickup hanging in each slot, or null when the slot is free. Load allocates this
        /// array and mPickupHolder from the same capacity, so their lengths match.
        /// </summary>
        protected PickupEntity[] mPickupList;
        protected bool mOutline;
        protected Shader mOutlineShader;
        protected Shader mNormalShader;

        /// <summary>
        /// Stays -1 until Init assigns the index given by the owner.
        /// </summary>
        protected int mIndex = -1;
        /// <summary>
        /// Handlers indexed by the integer value of EInteractType, so an action type maps straight
        /// to its slot. A null entry means the stage ignores that action.
        /// </summary>
        protected Interaction[] mInteractions = new Interaction[19];

        public bool IsLoaded() { return mLoaded; }
        public Renderer MyRenderer{ get { return mRenderer; } }
        public int Index { get{ return mIndex; } }
        public InteractEntity Owner { get{ return mOwner; } }

        //stage properties
        public int HP { get{ return mHP; } set{ mHP = value; } }
        public int HarvestItemID { get{ return mStageDefData.HarvestID; } }
        public float RaiseDifficulty { get { return mStageDefData.RaiseDifficulty; } }
        public bool CollectManually { get { return mStageDefData.CollectManually; } }
        public bool IsBlocker { get { return mStageDefData.IsBlocker; } }
        public float Speed { get { return mStageDefData.Speed; } }
        public int Damage { get { return mStageDefData.Damage; } }
        public int Defense { get { return mStageDefData.Defense; } }

        protected int mHP;

        /// <summary>
        /// Returns null when the stage has no slots or when slot is past the end.
        /// </summary>
        public Transform GetPickupHolder(int slot)
        {
            if (mPickupHolder == null || mPickupHolder.Length <= slot)
            {
                return null;
            }
            return mPickupHolder[slot];
        }

        /// <summary>
        /// Slot -1 picks the first free slot. If the chosen slot is occupied, its pickup is removed
        /// and killed before the new one takes its place. The new pickup is placed at the slot's
        /// anchor, or at the stage's own transform when the slot has no anchor, and is bound to the
        /// owner's box element.
        /// </summary>
        public void AttachPickupToHolder(int slot, PickupEntity pickup, bool playSpawn = true)
        {
            if (mPickupList == null || slot >= mPickupList.Length)
            {
                BSLog.GeneralError("[AttachPickupToHolder]slot is not allowed to put pickup!");
                return;
            }

            // Example: with slots [A, null, B], slot -1 becomes 1.
            if (slot == -1)
            {
                for (int i = 0; i < mPickupList.Length; i ++)
                {
                    if (mPickupList[i] == null)
                    {
                        slot = i;
                        break;
                    }
                }
            }
            // A slot still at -1 here means every slot was full.
            if(slot == -1)
            {
                BSLog.GeneralError("[AttachPickupToHolder]slot is not allowed to put pickup!");
                return;
            }

            if (mPickupList[slot] != null)
            {
                // Going through RemoveHoldingPickup also clears the pickup's grid entry and may
                // restart the owner's tick.
                var pickupInHolder = RemoveHoldingPickup(slot);
                if (pickupInHolder != null)
                {
                    pickupInHolder.Die();
                }
            }
            mPickupList[slot] = pickup;

            Transform theHolder = this.gameObject.transform;
            if (mPickupHolder[slot] != null)
            {
                theHolder = mPickupHolder[slot];
            }

            pickup.Position = theHolder.position;
            pickup.Rotation = theHolder.rotation;
            pickup.AttachingHolder = mOwner.EntityHolder as BoxElement;
        }

        /// <summary>
        /// Picks uniformly among the occupied slots and drops that pickup; Random.Range with int
        /// bounds excludes the upper bound, so every index in ids can be chosen. Returns null when
        /// all slots are empty.
        /// </summary>
        public PickupEntity RandomDeattachOnePickup(Player p, int angle, bool autoGather)
        {
            List<int> ids = new List<int>();
            for (int i = 0; i < mPickupList.Length; i++)
            {
                if (mPickupList[i] != null)
                {
                    ids.Add(i);
                }
            }
            if (ids.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, ids.Count);
                int slot = ids[randomIndex];
                return DropAttachedPickup(slot, p, angle, autoGather);
            }
            return null;
        }

        /// <summary>
        /// Removes the pickup from its slot, then throws it out from its current position. The
        /// throw direction is the player's forward rotated by angle degrees about the up axis; with
        /// no player, world forward is rotated instead. For example, angle 90 turns forward (0,0,1)
        /// into (1,0,0).
        /// </summary>
        public PickupEntity DropAttachedPickup(int slot, Player p, int angle, bool autoGather)
        {
            var pickup = RemoveHoldingPickup(slot);
            if (pickup == null)
            {
                BSLog.GeneralError("[DropAttachedPickup]slot {0} is null", slot);
                return null;
            }

            Vector3 targetPos = Vector3.forward;
            if (p != null)
            {
                targetPos = Quaternion.AngleAxis(angle, Vector3.up) * p.Forward;
            }
            else
            {
                BSLog.GeneralError("[CreatePickupDynamic]player is null!");
                targetPos = Quaternion.AngleAxis(angle, Vector3.up) * targetPos;
            }

            pickup.OwnerEntity = mOwner.CachedTransform.parent.gameObject;
            pickup.OwnerPlayer = p;
            // The player becomes the auto gatherer only when autoGather is set.
            if (autoGather)
            {
                pickup.AutoGatherer = p;
            }
            pickup.ThrowOut(pickup.Position, targetPos, PickupEntity.EFallingType.Drop);

            return pickup;
        }

        /// <summary>
        /// Slots past the end, or a stage with no slots, give null instead of throwing.
        /// </summary>
        public PickupEntity GetHoldingPickup(int slot)
        {
            if (mPickupList == null || slot >= mPickupList.Length)
            {
                return null;
            }

            return this.mPickupList[slot];
        }

        /// <summary>
        /// Frees a slot and returns its pickup, or returns null if the slot was empty or out of
        /// range. The returned pickup is detached and removed from its grid but not destroyed, so
        /// the caller decides what happens to it.
        /// </summary>
        public PickupEntity RemoveHoldingPickup(int slot)
        {
            if (mPickupList == null || slot >= mPickupList.Length)
            {
                return null;
            }

            if (mPickupList[slot] == null)
            {
                return null;
            }
            // This must be read before the slot is cleared. Only when no slot was free beforehand
            // does this removal open space, and only then is the owner's tick restarted. Example:
            // with two slots both filled this gives false, so the restart runs.
            var wasHavingEmptyHolder = CanHangAnotherPickup();
            var pickup = this.mPickupList[slot];
            pickup.AttachingHolder = null;
            this.mPickupList[slot] = null;
            pickup.OwnerGrid.RemovePickup(pickup);
            if (!wasHavingEmptyHolder)
            {
                mOwner.RestartTickAfterTreeGrowTreasure();
            }

            return pickup;
        }

        /// <summary>
        /// Sets identity only; the stage stays unloaded until Load succeeds.
        /// </summary>
        public void Init(int index, InteractEntity owner)
        {
            mIndex = index;
            mOwner = owner;
            mLoaded = false;
        }

        /// <summary>
        /// Runs the handler for the given action, then recurses with the action type it returns, so
        /// handlers can chain further actions. The chain ends at None, which is also the result
        /// when no handler exists for a type.
        /// </summary>
        public void OnInteract(EInteractType interaction, Player p, ItemBase item = null)
        {
            if (interaction == EInteractType.None)
            {
                return;
            }
            EInteractType nextActionType = EInteractType.None;

            //优先执行interaction
            if (mInteractions[(int)interaction] != null)
            {
                nextActionType = mInteractions[(int)interaction].Execute(p, item);
            }

            OnInteract(nextActionType, p, item);
        }

        public void CollisionEnter(UnityEngine.Collision collision)
        {
            Owner.CollisionEnter(collision);
        }

        public void CollisionExit(UnityEngine.Collision collision)
        {
            Owner.CollisionExit(collision);
        }

        public void TriggerEnter(UnityEngine.Collider other)
        {
            Owner.TriggerEnter(other);
        }

        public void TriggerExit(UnityEngine.Collider other)
        {
            Owner.TriggerExit(other);
        }

        /// <summary>
        /// Returns false when there is no owner or when any interaction fails to load. In those
        /// cases mLoaded stays false and the object is not activated, but fields set before the
        /// failure keep their new values. meshOverride is used unless it is INVALID.
        /// </summary>
        public bool Load(StageData stageData, ResourceID meshOverride, bool loadMesh = true)
        {
            if (mOwner == null)
            {
                return false;
            }
            this.mStageDefData = stageData;
            // A capacity of 0 leaves both arrays as they were.
            if (mStageDefData.PickUpHolderCapacity > 0)
            {
                mPickupHolder = new Transform[mStageDefData.PickUpHolderCapacity];
                mPickupList = new PickupEntity[mStageDefData.PickUpHolderCapacity];
            }

            if (loadMesh)
            {
                ResourceID resId = meshOverride;
                // The mesh is resolved by name only when no override was given.
                if (resId == ResourceID.INVALID && string.IsNullOrEmpty(stageData.Mesh) == false)
                {
                    resId = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), stageData.Mesh, true);
                }
                GameObject go = ResourceManager.instance.CreateResInstance<GameObject>(resId, this.transform);
                if (go != null)
                {
                    mMeshTF = go.transform;
                    mMeshTF.localPosition = Vector3.zero;
                    // The stage is still inactive while it loads, so inactive objects are searched too.
                    mRenderer = go.GetComponentInChildren<Renderer>(true);
                    go.AddComponent<InteractCollisionPasser>();

                    // Searches from the stage object, not only from the mesh instance.
                    mAnimator = GetComponentInChildren<Animator>(true);
                    //search pickup holders
                    for (int i = 0; i < stageData.PickUpHolderCapacity; i++)
                    {
                        // Slot 2, for example, looks for a child named "p2".
                        var tf = Entity.FindTransformByName(go, "p" + i);
                        if (tf != null)
                        {
                            this.mPickupHolder[i] = tf;
                        }
                    }
                }
                if (string.IsNullOrEmpty(stageData.RoadSpriteName) == false)
                {
                    // Road sprites apply only when the owner sits in a box element. Its own grid
                    // is used, or the grid found at the owner's position when it has none.
                    var boxParent = mOwner.EntityHolder as BoxElement;
                    if (boxParent != null)
                    {
                        MatchGrid grid = boxParent.OwnerGrid;
                        if (grid == null)
                        {
                            grid = MatchGridManager.instance.GetMatchGridByPos(mOwner.Position);
                        }
                        boxParent.UpdateCellsRoad(stageData.RoadSpriteName, grid);
                    }
                }
            }
            mHP = stageData.HP;

            // Each key names an EInteractType. An unknown name makes Enum.Parse throw, while a
            // numeric key outside the enum reaches the else branch and fails the load.
            foreach (var intdata in stageData.interactions)
            {
                EInteractType interactionType = (EInteractType)Enum.Parse(typeof(EInteractType), intdata.Key);
                if (Enum.IsDefined(typeof(EInteractType), interactionType))
                {
                    Interaction usage = new Interaction(this);
                    if (usage.Load(interactionType, intdata.Value) == false)
                    {
                        BSLog.GeneralError("InteractState: Interaction Load() error!");
                        return false;
                    }
                    // A later entry with the same type replaces the earlier handler.
                    mInteractions[(int)interactionType] = usage;
                }
                else
                {
                    BSLog.GeneralError("InteractState: Stage Load() error!");
                    return false;
                }
            }
            BSLog.GeneralLog("InteractState: {0} Load() done!", mStageDefData.name);
            // The stage is activated only after every handler has loaded.
            this.gameObject.SetActive(true);
            mLoaded = true;
            return true;
        }

        /// <summary>
        /// Destroys the mesh and unloads every handler. Pickups are cleared and killed only for
        /// furniture owners; other owners keep their pickup arrays and contents across the unload.
        /// The stage ends inactive with mLoaded false.
        /// </summary>
        public void Unload()
        {
            if (mMeshTF != null)
            {
                UnityEngine.Object.Destroy(mMeshTF.gameObject);
                mMeshTF = null;
            }
            // Clears every entry of the handler array.
            for (int i = 0; i < mInteractions.Length; i++)
            {
                if (mInteractions[i] != null)
                {
                    mInteractions[i].Unload();
                    mInteractions[i] = null;
                }
            }
            if (mPickupList != null && mOwner.GetInteractEntityType () == EInteractEntityType.EFurniture) {
                for(int i = 0; i < mPickupList.Length; ++i)
                {
                    if(mPickupList[i] != null)
                    {
                        // Each pickup is first detached through RemoveHoldingPickup, which also
                        // updates its grid.
                        var pickupInHolder = RemoveHoldingPickup(i);
                        if (pickupInHolder != null)
                        {
                            pickupInHolder.Die();
                        }
                    }
                }

                mPickupList = null;
                mPickupHolder = null;
            }
            BSLog.GeneralLog("InteractState: {0} Unload()", mStageDefData.name);
            this.gameObject.SetActive(false);
            mLoaded = false;
        }

        public void Die()
        {
            mOwner.Die();
        }

        public void OnDestroy()
        {
            this.mOwner = null;
            this.mMeshTF = null;
        }

        /// <summary>
        /// The trigger is ignored when the stage has no animator.
        /// </summary>
        public void PlayAnimation(string anim)
        {
            if (mAnimator == null)
            {
                return;
            }
            mAnimator.SetTrigger(anim);
        }

        public Animator GetAnimator()
        {
            return mAnimator;
        }

        /// <summary>
        /// True when a handler was loaded for that action type.
        /// </summary>
        public bool CanBeInteracted(EInteractType interaction)
        {
            return mInteractions[(int)interaction] != null;
        }

        public void EnableOutline(bool enable)
        {
        }

        /// <summary>
        /// True when at least one slot is free; a stage with no slots gives false.
        /// </summary>
        public bool CanHangAnotherPickup()
        {
            if (mPickupList == null || mPickupList.Length <= 0)
            {
                return false;
            }

            for (var i = 0; i < mPickupList.Length; i++)
            {
                if (mPickupList[i] == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the first GotoStagePolicy in the tap handler and turns its param0 stage name into
        /// an index through the owner's data. Returns -1 when there is no tap handler or no such
        /// policy.
        /// </summary>
        public int GetGrowTargetStageIndex()
        {
            Interaction usage = mInteractions[(int)EInteractType.ETap];
            if (usage == null)
            {
                return -1;
            }
            foreach (var policy in usage.Policies)
            {
                GotoStagePolicy gotoPolicy = policy as GotoStagePolicy;
                if (gotoPolicy != null)
                {
                    string stageName = gotoPolicy.param0;
                    InteractEntityData data = Owner.GetData();
                    return data.GetStageIndex(stageName);
                }
            }
            return -1;
        }

        /// <summary>
        /// True when the tap handler has an AttachOneTreasurePolicy.
        /// </summary>
        public bool CanGrowTreasure()
        {
            Interaction usage = mInteractions[(int)EInteractType.ETap];
            if (usage == null)
            {
                return false;
            }

            foreach (var policy in usage.Policies)
            {
                AttachOneTreasurePolicy attachPolicy = policy as AttachOneTreasurePolicy;
           
                if (attachPolicy != null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
