/*
 * Models one owned tool: a ToolData definition plus per-instance durability, a water amount
 * (mSize) and a GameObject parented under the owner's ToolSlot. Its use hooks split the work:
 * CanUse gates by farm ownership, repeated use on the same cell and stamina; OnUse plays the
 * animation and effects; OnAffectTarget runs DoInteraction over the focused cells; OnUseDone
 * spends durability or breaks the tool. Offline, DoInteractionForCells changes grass and fields
 * locally, while online it sends requests to the server. Unless a branch returns early, both paths
 * then call OnInteract on each cell's box element. Reach, width, angle, damage and stamina cost
 * come from arrays indexed by the owner's charge level.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolneZa;
using COW;

namespace Winter
{
    public class ToolEntity : ItemBase
    {
        private AudioSource mAS;
        protected ToolData mData;
        /// <summary>
        /// Values of 255 or more are never decremented by OnUseDone.
        /// </summary>
        protected uint mDurability;
        /// <summary>
        /// Water left in a watering can: set to Capacity by RecoverSizeToCapacity and lowered by
        /// the number of watered cells.
        /// </summary>
        protected uint mSize;
        protected GameObject mToolGO;
        protected CommonEffect mEffect;
        protected IEnumerator mToolCDCoroutine;
        /// <summary>
        /// Set by DestroyAfterUseDone; the next OnUseDone then breaks the tool whatever its
        /// durability.
        /// </summary>
        private bool mDestroyAfterUse = false;

        public ToolEntity(ToolData toolData, Player owner, GameObject toolObj, uint durablity = 0, uint size = 0)
        {
            mOwner = owner;
            mData = toolData;
            // A durability of 0 means use the definition's full Durability, so a passed 0 is never
            // kept.
            mDurability = durablity>0 ? durablity : (uint)toolData.Durability;
            mSize = size;
            mToolGO = toolObj;
            // The true argument lets the search also find effects on inactive children.
            mEffect = mToolGO.GetComponentInChildren<CommonEffect>(true);
            // Must follow the mToolGO assignment, since OnOwnerSet reparents that object; the
            // object then stays hidden until it is selected.
            OnOwnerSet();
            mToolGO.SetActive(false);
        }

        public override Player Owner
        {
            get
            {
                return mOwner;
            }
        }

        public override void SetOwner(Player p)
        {
            mOwner = p;
            OnOwnerSet();
        }

        public override EItemType GetItemType()
        {
            return EItemType.EItem_Tool;
        }

        public ToolData GetData()
        {
            return mData;
        }

        public override ItemDataBase GetDataBase()
        {
            return GetData();
        }

        public override string GetName()
        {
            return mData.Name;
        }

        public override string GetLocalizedName()
        {
            return mData.GetLocalizedName();
        }

        public override string GetLocalizedDesc()
        {
            return mData.GetLocalizedDesc();
        }

        public override int GetDataID()
        {
            return (int)mData.ID;
        }

        public float AttackDistance
        {
            get {
                int level = Owner.GetUseChargeLevel();
                // The charge-level arrays need an entry for every level that GetUseChargeLevel can
                // return.
                return mData.AttackDistance[level];
            }
        }

        public float AttackWidth
        {
            get {
                int level = Owner.GetUseChargeLevel();
                return mData.AttackWidth[level];
            }
        }

        public float AttackAngle
        {
            get {
                int level = Owner.GetUseChargeLevel();
                return mData.AttackAngle[level];
            }
        }

        public int GetDamage()
        {
            int level = Owner.GetUseChargeLevel();
            // Unity's integer Random.Range excludes the maximum, so MinStrenth 3 and MaxStrenth 6
            // give 3, 4 or 5.
            return UnityEngine.Random.Range(mData.MinStrenth[level], mData.MaxStrenth[level]);
        }

        public uint Durability
        {
            get
            {
                return mDurability;
            }
            set
            {
                mDurability = value;
            }
        }

        public uint Size
        {
            get
            {
                return mSize;
            }
        }

        public GameObject ToolGO
        {
            get
            {
                return mToolGO;
            }
        }

        public override string GetIcon()
        {
            return mData.Icon;
        }

        public int GetLevel()
        {
            return mData.Level;
        }

        /// <summary>
        /// Resets local position, rotation and scale so the tool sits exactly on the owner's
        /// ToolSlot; a null owner leaves the object where it is.
        /// </summary>
        private void OnOwnerSet()
        {
            if (mOwner != null)
            {
                Transform trans = mToolGO.transform;
                trans.parent = Owner.ToolSlot;
                trans.localPosition = Vector3.zero;
                trans.localRotation = Quaternion.identity;
                trans.localScale = Vector3.one;
            }

        }

        public override void OnSelect()
        {
            base.OnSelect();
            SetActive(true);
            mOwner.SetAnimHand(mData.ToolHand);
        }

        public override void OnUnselect()
        {
            SetActive(false);
        }

        public void SetActive(bool enable)
        {
            mToolGO.SetActive(enable);
            // Showing the tool sets the hand pose from the definition; hiding it returns the pose
            // to Tool_0H.
            if (enable)
                mOwner.SetAnimHand(mData.ToolHand);
            else
                mOwner.SetAnimHand(EToolHand.Tool_0H);
        }

        public override bool CanUse()
        {
            if (mOwner == null)
                return false;
            // Outside their own farm and outside a friend zone, a player may only use a watering
            // can, and may not use the ID 6 tool on an animal that can give milk.
            if (!FarmManager.instance.IsFarmOwner(mOwner))
            {
                if (!mOwner.IsInFriendZone)
                {
                    if (mData.ToolType == EToolType.ETool_WaterCan)
                    {
                        Animal targetAnimal = Owner.TargetAnimal;
                        if (mData.ID == 6 && targetAnimal != null && !targetAnimal.IsMonster && targetAnimal.CanGetMilk())
                        {
                            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_USE_NOTHOST"));
                            return false;
                        }
                    }
                    else
                    {

                        GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_USE_NOTHOST"));
                        return false;
                    }
                }
            }

            // A second use on the cell last worked is allowed only if IsTargetOperable_Double says
            // so.
            if (mOwner.GetLastOperatedCell() == mOwner.FocusedCell)
            {
                if (!IsTargetOperable_Double(mOwner.FocusedCell))
                    return false;
            }
            // Checked before stamina is spent, so a tool already in use costs nothing.
            if (mIsBeingUsed)
                return false;
            int chargeLevel = Owner.GetUseChargeLevel();
            // ConsumeSp spends stamina as a side effect, so a true result from CanUse has already
            // charged the Weight cost for the current charge level.
            if (!mOwner.ConsumeSp((int)mData.Weight[chargeLevel]))
            {
                GameFacade.OnNotEnoughSp();
                return false;
            }
            return !mIsBeingUsed;
        }

        int GetChargeLevel()
        {
            return Owner.GetUseChargeLevel();
        }

        public override void OnUse()
        {
            float speed = mData.Speed;
            // A zero or negative Speed is treated as 1, which also keeps the later division by
            // speed valid.
            if (speed <= 0)
                speed = 1.0f;
            string animName = mData.Anim;
            int level = Owner.GetUseChargeLevel();
            if (mData.ToolType == EToolType.ETool_WaterCan)
            {
                MatchGrid.Cell cell = null;
                // The local host uses its focused cell; for other players, the cell one cell size
                // ahead of their position is used.
                if (Owner.IsLocalHosted)
                    cell = Owner.FocusedCell;
                else
                {
                    MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(Owner.Position);
                    cell = Owner.CurrentMatchGrid.GetCellByPosition(Owner.Position + Owner.Forward * grid.CellSize);
                }
                   
                // Pointing at water without charging plays the _1 animation variant and a pour
                // effect at the focus position.
                if (cell.groundType == EGroundType.EWater && !mOwner.IsChargingStarted)
                {
                    animName = animName + "_1";
                    GameObject o = ResourceManager.instance.PoolGetRes(ResourceIDDef.EFFECT_POURWATER, false) as GameObject;
                    o.transform.position = Owner.mFocusPosition;
                    CommonEffect e = o.GetComponent<SolneZa.CommonEffect>();
                    e.Play();
                }
            }
            Owner.StartInventoryAnim(animName, mData.Duration[level], mData.CDDruation,
                mData.QueueDuration, speed);
            // ResourceID.INVALID marks a charge level that has no tool effect.
            if (mData.ToolEffect[level] != ResourceID.INVALID)
            {
                GameObject o = ResourceManager.instance.PoolGetRes(mData.ToolEffect[level], false) as GameObject;
                o.transform.position = Owner.Position;
                o.transform.forward = Owner.Forward;
                CommonEffect e = o.GetComponent<SolneZa.CommonEffect>();
                e.Play();
            }
            if (Owner.IsLocalHosted)
            {
                if (mData.ToolType == EToolType.ETool_Hoe || mData.ToolType == EToolType.ETool_WaterCan)
                {
                    MatchGrid.Cell cell = Owner.FocusedCell;
                    if (cell != null && IsTargetOperable(cell))
                    {
                        // Only the local host snaps to the cell centre, over 80% of the cooldown
                        // scaled by speed: CDDruation 1.0 and speed 2 give 0.4 seconds.
                        Owner.TweakToCellCenter(mData.CDDruation / speed * 0.8f);
                    }
                }
            }
            base.OnUse();
        }

        public override bool IsTargetOperable(MatchGrid.Cell cell)
        {
            // Any tool except the pickaxe is accepted at once if the box content can take this
            // tool's interaction type; otherwise the per-type rules below apply.
            BoxElement box = cell.boxElement;
            if (box != null && mData.ToolType != EToolType.ETool_Pickaxe)
            {
                InteractEntity entity = box.Content;
                EInteractType interType = FromToolTypeToInteractType(mData.ToolType);
                if (entity != null && entity.CanBeInteracted(interType))
                {
                    return true;
                }
            }
            switch (mData.ToolType)
            {
                case EToolType.ETool_Hoe:
                    // A hoe needs an empty cell without long grass whose ground is neither water
                    // nor empty.
                    return box == null && cell.curGrassType != EGrassType.ELong && cell.groundType != EGroundType.EWater && cell.groundType !=  EGroundType.EEmpty;
                case EToolType.ETool_WaterCan:
                    // A watering can works on any non-dummy plant field or on bare water.
                    if (box != null && box.BoxType == EBoxElementType.PlantField )
                    {
                        Field field = box as Field;
                        return !field.IsDummy;
                    }
                    else if (box == null && cell.groundType == EGroundType.EWater) //浇水
                    {
                        return true;
                    }
                    return false;
                case EToolType.ETool_Pickaxe:
                    if (box != null && box.Content != null && box.Content.GetInteractEntityType() == EInteractEntityType.EMineral && box.Content.CanBeInteracted(EInteractType.OnPickaxe))
                    {
                        return true;
                    }
                    else
                        return false;
                case EToolType.ETool_Axe:
                    return box != null && box.Content != null && box.Content.GetInteractEntityType() == EInteractEntityType.ETree;
                case EToolType.ETool_FishPole:
                // Fishing poles and sickles need water ground; tool types not listed here are
                // always allowed.
                case EToolType.ETool_Sickle:
                    return cell.groundType == EGroundType.EWater;

            }
            return true;
        }

        /// <summary>
        /// Decides a repeated use on the same cell: a hoe is always refused, and a watering can is
        /// refused only on a plant field that is already watered, unless the cell is water or the
        /// can is empty.
        /// </summary>
        public override bool IsTargetOperable_Double(MatchGrid.Cell cell)
        {
            if (mData.ToolType == EToolType.ETool_Hoe)
            {
                return false;
            }

            if (mData.ToolType == EToolType.ETool_WaterCan)
            {
                if (cell.IsWater() || mSize <= 0)
                {
                    return true;
                }
                BoxElement box = cell.boxElements[(int)EBoxElementLayer.Normal];
                if (box == null || box.BoxType != EBoxElementType.PlantField)
                {
                    return true;
                }
                Field field = box as Field;
                if (field.IsWatered())
                {
                    return false;
                }
            }
            return true;
        }

        public override void OnAffectTarget()
        {
            base.OnAffectTarget();
            DoInteraction();
            // Cleared after the interaction so the charge used here does not carry into the next
            // use.
            Owner.ClearUseChargeLevel();
        }

        public override void OnUseDone()
        {
            // Nothing is spent unless a use is in progress, and base.OnUseDone runs only in that
            // case.
            if (!IsBeingUsed())
                return;
            base.OnUseDone();
            if (mDestroyAfterUse)
            {
                mDurability = 0;
                BreakTool();
            }
            else
            {
                // Durability of 255 or more never wears; otherwise, for example, 3 drops to 2 and
                // the new value is reported to the owner through ReduceDurability.
                if (mDurability < 255)
                {
                    if (mDurability == 0)
                    {
                        // Reaching zero is only logged as an error online; offline, the tool
                        // breaks.
                        if (GameFacade.IsOnlineGame())
                        {
                            BSLog.GeneralError("[ToolEntity.OnUseDone]wrong durability!");
                        }
                        else
                        {
                            //离线状态下用来测试的
                            BreakTool();
                        }
                    }
                    else
                    {
                        mDurability--;
                        Owner.ReduceDurability(this, mDurability);
                    }
                }       
            }
        }

        public void BreakTool()
        {
            // Shows the exhausted message, takes the tool out of the owner's inventory, then
            // destroys its GameObject through Remove.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_ITEM_DURABILITY_EXHAUSTED"));
            mOwner.RemoveItem(this);
            Remove();
        }


        public override void Remove()
        {
            GameObject.Destroy(mToolGO);
        }

        public void DoInteractionForCells(MatchGrid grid, List<MatchGrid.Cell> cellList, EInteractType interaction)
        {
            // Offline, changes are applied locally by tool type; online, requests go to the server
            // instead.
            if (!GameFacade.IsOnlineGame())
            {
                switch (mData.ToolType)
                {
                    case EToolType.ETool_Hoe:
                        OnHoe(grid, cellList);
                        break;
                    case EToolType.ETool_Sickle:
                        Animal targetAnimal = Owner.TargetAnimal;
                        // The ID 21 tool on a non-monster animal that can give wool interacts with
                        // the animal and skips the cells.
                        if (mData.ID == 21 && targetAnimal != null && !targetAnimal.IsMonster && targetAnimal.CanGetWool())
                        {
                            targetAnimal.GetInteractEntity().OnInteract(EInteractType.OnGeneral, Owner, this);
                            return;
                        }
                        OnSickle(grid, cellList);
                        break;
                    case EToolType.ETool_Pickaxe:
                        OnPickaxe(grid, cellList);
                        break;
                    case EToolType.ETool_WaterCan:
                        targetAnimal = Owner.TargetAnimal;
                        if (mData.ID == 6 && targetAnimal != null && !targetAnimal.IsMonster && targetAnimal.CanGetMilk())
                        {
                            targetAnimal.GetInteractEntity().OnInteract(EInteractType.OnGeneral, Owner, this);
                            return;
                        }
                        // Offline, a fillable focused cell refills the can instead of watering,
                        // unless a charge has started.
                        if (Owner.FocusedCell.CanFillWaterCan() && !Owner.IsChargingStarted)
                        {
                            RecoverSizeToCapacity();
                            return;
                        }
                        // An empty can shows a message and waters nothing.
                        if (mSize == 0)
                        {
                            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_WATERCAN_EMPTY"));
                            return;
                        }
                        break;
                }
            }
            else
            {
                //农场外只能浇钓鱼不能锄草移除篱笆。
                if (!FarmManager.instance.IsFarmOwner(mOwner) && !mOwner.IsInFriendZone && mData.ToolType != EToolType.ETool_WaterCan)
                    return;
                // Past the check above, a player outside their farm and friend zone can only be
                // holding a watering can.
                switch (mData.ToolType)
                {
                    case EToolType.ETool_WaterCan:
                        {
                            Animal targetAnimal = Owner.TargetAnimal;
                            if (mData.ID == 6 && targetAnimal != null && !targetAnimal.IsMonster && targetAnimal.CanGetMilk())
                            {
                                // Only the farm owner can send milking to the server; others stop
                                // here.
                                if (!FarmManager.instance.IsFarmOwner(mOwner))
                                {
                                    return;
                                }
                                message.C2S_RUDP_Interaction_Item_Req req = new message.C2S_RUDP_Interaction_Item_Req();
                                req.UniqueID = targetAnimal.GlobalUniqueID;
                                req.OperatorID = (byte)Owner.PlayerID;
                                req.InteractionType = (byte)1;
                                req.ItemDataID = (ushort)mData.ID;
                                req.ItemCount = 1;
                                // The item interaction is sent first and then played locally at
                                // once.
                                GameFacade.Send((UInt32)message.MatchUDPMessageID.RUDP_INTERACTION_ITEM, req);
                                targetAnimal.GetInteractEntity().OnInteract(EInteractType.OnGeneral, Owner, this);
                                return;
                            }
                            // Online, a fillable cell is not refilled here; only an empty can away
                            // from fillable cells stops with a message.
                            if (!Owner.FocusedCell.CanFillWaterCan())
                            {
                                if (mSize == 0)
                                {
                                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_WATERCAN_EMPTY"));
                                    return;
                                }
                            }
                        }
                        break;
                    case EToolType.ETool_Sickle:
                        Animal targetAnimal2 = Owner.TargetAnimal;
                        if (mData.ID == 21 && targetAnimal2 != null && !targetAnimal2.IsMonster && targetAnimal2.CanGetWool())
                        {
                            message.C2S_RUDP_Interaction_Item_Req req = new message.C2S_RUDP_Interaction_Item_Req();
                            req.UniqueID = targetAnimal2.GlobalUniqueID;
                            req.OperatorID = (byte)Owner.PlayerID;
                            req.InteractionType = (byte)1;
                            req.ItemDataID = (ushort)mData.ID;
                            req.ItemCount = 1;
                            GameFacade.Send((UInt32)message.MatchUDPMessageID.RUDP_INTERACTION_ITEM, req);
                            targetAnimal2.GetInteractEntity().OnInteract(EInteractType.OnGeneral, Owner, this);
                        }
                        // Unlike milking, shearing does not return after its request, so the cells
                        // are still processed below.
                        break;
                }
                // Called for every online use that gets this far.
                NotifyServerUseAffectList(grid, cellList);
            }

            if (mData.ToolType == EToolType.ETool_WaterCan)
            {
                // Lowered by the cell count and clamped at zero through an int cast: 2 water and 3
                // cells leave 0.
                mSize = (uint)Mathf.Max(0, (int)mSize - cellList.Count); 
                // Passes the unchanged durability, as RecoverSizeToCapacity also does.
                Owner.ReduceDurability(this, mDurability);
                AudioManager.instance.Play3DShot(ResourceIDDef.SFX_WATERING, mOwner.Position);
            }
            // The box IDs go out in one request before the local OnInteract calls;
            // SendInteractionReq sends only when online.
            List<ushort> uniqueIDs = new List<ushort>();
            foreach (MatchGrid.Cell cell in cellList)
            {
                if (cell.boxElement != null)
                    uniqueIDs.Add(cell.boxElement.GlobalUniqueID);
            }
            SendInteractionReq(uniqueIDs.ToArray());

            // InteractIdxInGroup counts the successful interactions so far, giving each box its
            // position within this batch; it is reset before and after.
            Owner.InteractIdxInGroup = 0;
            foreach (MatchGrid.Cell cell in cellList)
            {
                if (cell.boxElement != null)
                {
                    var ret = cell.boxElement.OnInteract(interaction, Owner, this);
                    if (ret)
                        ++Owner.InteractIdxInGroup;
                }
            }
            Owner.InteractIdxInGroup = 0;
        }

        public void DoInteraction()
        {
            MatchGrid grid = MatchGridManager.instance.CurrentGrid;
            List<MatchGrid.Cell> cellList = Owner.FocusedCellList;
            // With no focused cell list, the single focused cell is added to the list that
            // FocusedCellList returned.
            if (cellList.Count == 0)
            {
                cellList.Add(Owner.FocusedCell);
            }
            EInteractType interaction = FromToolTypeToInteractType(mData.ToolType);
            DoInteractionForCells(grid, cellList, interaction);
            // A targeted pickup receives the same interaction after the cells.
            if (Owner.TargetPickup != null)
            {
                Owner.TargetPickup.OnInteract(interaction, Owner, this);
            }
        }

        void SendInteractionReq(ushort unqiueID)
        {
            if (GameFacade.IsOnlineGame())
            {
                message.C2S_RUDP_Interaction_Player_Req req = new message.C2S_RUDP_Interaction_Player_Req();
                req.UniqueID = unqiueID;
                req.InventorySlotID = (byte)Owner.GetInventory().CurrentSelect;
                GameFacade.Send((UInt32)message.MatchUDPMessageID.RUDP_INTERACTION_PLAYER, req);
            }
        }

        void SendInteractionReq(ushort[] unqiueIDs)
        {
            if (GameFacade.IsOnlineGame())
            {
                message.C2S_RUDP_Interaction_PlayerList_Req req = new message.C2S_RUDP_Interaction_PlayerList_Req();
                req.UniqueIDs = unqiueIDs;
                req.InventorySlotID = (byte)Owner.GetInventory().CurrentSelect;
                GameFacade.Send((UInt32)message.MatchUDPMessageID.RUDP_INTERACTION_PLAYER_LIST, req);
            }
        }

        /// <summary>
        /// Fishing poles and any other unlisted tool type map to EInteractType.None.
        /// </summary>
        public static EInteractType FromToolTypeToInteractType(EToolType toolType)
        {
            switch (toolType)
            {
                case EToolType.ETool_Hoe:
                    return EInteractType.OnHoe;
                case EToolType.ETool_WaterCan:
                    return EInteractType.OnIrrigate;
                case EToolType.ETool_Axe:
                    return EInteractType.OnAxe;
                case EToolType.ETool_Sickle:
                    return EInteractType.OnSickle;
                case EToolType.ETool_Pickaxe:
                    return EInteractType.OnPickaxe;
            }
            return EInteractType.None;
        }


        protected bool OnHoe(MatchGrid grid, List<MatchGrid.Cell> cells)
        {
            // Hoeing changes the grid only in the InsidePlayerHouse map type.
            if (grid.MapType != EMapType.InsidePlayerHouse)
                return false;
            int count = 0;
            foreach (MatchGrid.Cell cell in cells)
            {
                // Uses the same cell rules as the hoe case of IsTargetOperable; each matching cell
                // loses its grass, gets a new field at its centre and fires OnHoe.
                if (cell.boxElement == null && cell.curGrassType != EGrassType.ELong && cell.groundType != EGroundType.EWater && cell.groundType != EGroundType.EEmpty)
                {
                    grid.GrassMgr.CellGrassRemove(cell.x, cell.z);
                    Vector3 center = grid.GetCellCenter(cell.x, cell.z);
                    Field field = Field.CreateField(0, grid, center);
                    if (field != null)
                        ++count;
                    cell.InvokeEvent(EInteractType.OnHoe);
                }
            }
            // Skill experience is granted once per call, however many fields were created.
            if (count > 0)
            {
                Owner.SkillSet.AddSkillExp((int)EPlayerSkillType.Character, GameFacade.GetGameConfig().CharSkillGain_Hoe);
                return true;
            }

            return false;
        }

        protected bool OnSickle(MatchGrid grid, List<MatchGrid.Cell> cells)
        {
            if (grid.GrassMgr == null || grid.MapType != EMapType.InsidePlayerHouse)
                return false;
            // Every cell is cut without a check, and experience is granted even if nothing was
            // cut.
            foreach (MatchGrid.Cell cell in cells)
            {
                grid.GrassMgr.CellGrassCut(cell.x, cell.z);
            }
            
            Owner.SkillSet.AddSkillExp((int)EPlayerSkillType.Character, GameFacade.GetGameConfig().CharSkillGain_Sickle);
            return true;
        }

        protected bool OnPickaxe(MatchGrid grid, List<MatchGrid.Cell> cells)
        {
            if (grid.MapType != EMapType.InsidePlayerHouse)
                return false;
            int count = 0;
            foreach (MatchGrid.Cell cell in cells)
            {
                // Only grass ground with no grass growing and no box becomes ENoGrass; no
                // experience is granted.
                if (cell.boxElement == null && cell.curGrassType == EGrassType.ENone && cell.groundType == EGroundType.EGrass)
                {
                    grid.GrassMgr.CellGroundChange(cell, EGroundType.ENoGrass, EServerGroundChangeReason.Operated);
                    ++count;
                }
            }
            return count > 0;
        }

        public void RecoverSizeToCapacity()
        {
            // Refills to full and reports the unchanged durability; the sound plays only for a
            // watering can.
            mSize = (uint)mData.Capacity;
            Owner.ReduceDurability(this, mDurability);
            if (mData.ToolType == EToolType.ETool_WaterCan)
                AudioManager.instance.Play3DShot(ResourceIDDef.SFX_POURWATER, mOwner.Position);
        }

        public override void DestroyAfterUseDone()
        {
            mDestroyAfterUse = true;
        }

        public override int GetSellPrice_All()
        {
            // The full sell price is the definition's fixed price, whatever the durability.
            return mData.PriceForSelling;
        }

        public void PlayEffect()
        {
            if (mEffect != null)
            {
                // An empty watering can plays no effect.
                if (mData.ToolType == EToolType.ETool_WaterCan && mSize <= 0)
                    return;
                mEffect.Play();
            }
        }
    }
}
