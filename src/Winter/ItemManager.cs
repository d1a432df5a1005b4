/*
 * Models a stack of game items whose copies carry individual quality levels, and provides a
 * persistent singleton that builds such stacks and tools from config data. Each ItemEntity keeps
 * two parallel lists, levels in ascending order and the count at each level, plus a running total
 * that AddLevel and RemoveLevel keep in step. Operations named "Front" take from the lowest levels
 * first. Using an item runs CanUse, then OnUse, which calls OnAffectTarget directly when the item
 * has no animation; OnAffectTarget calls DoInteraction, which sows or fertilizes and finally calls
 * OnConsume. Online play hands the effect to server or barn calls, and local consumption is
 * skipped unless requested.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SolneZa;
using COW;
using TsiU;

namespace Winter
{
    /// <summary>
    /// Stack of one item type; its mData config is shared, while the level and count lists belong
    /// to this instance only.
    /// </summary>
    public class ItemEntity :ItemBase
    {

        /// <summary>
        /// Total units across all levels; kept equal to the sum of mCountList by AddLevel and
        /// RemoveLevel, so direct writes elsewhere must keep that sum true.
        /// </summary>
        protected short mCount;
        protected ItemData mData;

        protected IEnumerator mItemAnimCoroutine = null;

		/// <summary>
		/// Distinct levels in ascending order, parallel to mCountList index by index; entries whose
		/// count reaches zero are removed rather than kept.
		/// </summary>
		protected List<byte> mLevelList = new List<byte>();
		protected List<byte> mCountList = new List<byte>();
		/// <summary>
		/// -1 means no override, so GetMaxFoldCount falls back to the config value.
		/// </summary>
		protected int mMaxFoldCountOverride = -1;

        protected ItemEntity()
        {
        }

        /// <summary>
        /// mCount starts at zero because AddLevel adds the count to it; count is narrowed to a
        /// byte, so one level entry holds at most 255 units.
        /// </summary>
        public ItemEntity(ItemData data,short count,Player owner,byte initLevel)
        {
            mOwner = owner;
            mData = data;
            mCount = 0;
			AddLevel (initLevel, (byte)count);
        }

		/// <summary>
		/// Copies only the config data: the new stack has no levels, a zero total and no owner, and
		/// callers such as CloneItem and SeperateLevelCount fill those in afterwards.
		/// </summary>
		public ItemEntity(ItemEntity item)
		{
			mData = item.GetData ();
			mCount = 0;
		}

		public List<byte> LevelList
		{
			get{return mLevelList;}
		}

		public List<byte> CountList
		{
			get{return mCountList;}
		}

		/// <summary>
		/// Merges units into the entry for level, or inserts a new entry before the first higher
		/// level so the list stays sorted; for example, levels [1,3] plus level 2 become [1,2,3]
		/// with the new count at index 1. Byte sums past 255 wrap around, because the cast is
		/// unchecked.
		/// </summary>
		protected void AddLevel(byte level,byte count)
		{
			int index = mLevelList.IndexOf (level);
			if (index >= 0) {
				mCountList [index] = (byte)(mCountList [index] + count);
			} else 
			{
				bool inserted = false;
				for (int i = 0; i < mLevelList.Count; i++) {
					if (mLevelList [i] > level) {
						mLevelList.Insert (i, level);
						mCountList.Insert (i, count);
						inserted = true;
						break;
					}
				}
				if (!inserted) {
					mLevelList.Add (level);
					mCountList.Add (count);
				}

			}
			mCount = (short)(mCount + count);
		}

		/// <summary>
		/// An unknown level changes nothing; a request larger than the entry is logged and ignored;
		/// an exact match drops the entry so no zero counts remain, and the total drops only when
		/// units were actually removed.
		/// </summary>
		protected void RemoveLevel(byte level,byte count)
		{
			int index = mLevelList.IndexOf (level);
			if (index >= 0) {
				if (mCountList [index] < count) {
					SolneZa.BSLog.GeneralError ("[RemoveLevel]");
					return;
				}else if (mCountList [index] == count) {
					mLevelList.RemoveAt (index);
					mCountList.RemoveAt (index);
				} else {
					mCountList [index] = (byte)(mCountList [index] - count);
				}
				mCount = (short)(mCount - count);
			}
		}
        /// <summary>
        /// Replaces the whole level breakdown; counts must be at least as long as levels. A
        /// supplied count that differs from the summed total is only logged, and the summed total
        /// is kept.
        /// </summary>
        public void SetLevelCountList(byte[] levels,byte[] counts, int count = -1)
        {
            mLevelList.Clear();
            mCountList.Clear();
            if (levels != null && levels.Length > 0)
            {
                // Reset so the AddLevel calls below rebuild the total from scratch.
                mCount = 0;
                for (int i = 0; i < levels.Length; ++i)
                {
                    AddLevel(levels[i], counts[i]);
                }
                if (count > -1 && mCount != count)
                {
                    SolneZa.BSLog.GeneralError("[SetLevelCountList]wrong count");
                }
            }
            else
            {
                // With no levels given, the total is either the supplied count or the previous
                // mCount, and every unit is placed at level 1.
                if (count > -1)
                {
                    mCount = (short)count;
                }
                mLevelList.Add(1);
                mCountList.Add((byte)mCount);
            }
        }
        public ItemData GetData()
        {
            return mData;
        }

        /// <summary>
        /// Passing -1 removes the override.
        /// </summary>
        public void OverrideMaxFoldCount(int count)
        {
            mMaxFoldCountOverride = count;
        }

        public override ItemDataBase GetDataBase()
		{
			return GetData ();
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

		public override EItemType GetItemType()
		{
			return mData.ItemType;
		}

		public override int GetDataID()
		{
			return (int)mData.ID;
		}

		/// <summary>
		/// Zero returns the stored total; any other value sums entries at or above it, so levels
		/// [1,2,3] with counts [5,2,1] give 3 for GetCount(2).
		/// </summary>
		public override uint GetCount(byte levelInclusive=0)
		{
			if (levelInclusive == 0) {
				return (uint)mCount;
			}
			uint count = 0;
			for(int i=0;i<LevelList.Count;i++)
			{
				if (this.LevelList [i] >= levelInclusive) {
					count += CountList[i];
				}
			}
			return count;
		}

		public override uint GetMaxFoldCount()
		{
			if (mMaxFoldCountOverride != -1) {
				return (uint)mMaxFoldCountOverride;
			} else {
				return (uint)mData.MaxFoldCount;
			}
		}

        public void Clear()
        {
            mCount = 0;
			mLevelList.Clear();
			mCountList.Clear();
        }

        public override string GetIcon()
        {
            return mData.Icon;
        }

		/// <summary>
		/// Count-weighted mean level with integer division, so levels [1,3] with counts [2,1] give
		/// (2+3)/3 = 1.
		/// </summary>
		public override int GetAverageLevel()
		{
			int totalCount = 0;
			int levelSum = 0;
			for (int i = 0; i < mLevelList.Count; i++) {
				int count = mCountList [i];
				totalCount += count;
				levelSum += mLevelList [i] * count;
			}
			return levelSum/totalCount;
		}

		/// <summary>
		/// A stack limit of 1 means the item cannot share a slot with others.
		/// </summary>
		public override bool IsFoldable()
		{
			return mData.MaxFoldCount > 1;
		}

        /// <summary>
        /// Switches the owner to the empty-hand tool pose while this item is selected.
        /// </summary>
        public override void OnSelect()
        {
            base.OnSelect();
            if (mOwner != null)
            {
                mOwner.SetAnimHand(EToolHand.Tool_0H);
            }
        }

        public override void OnUnselect()
        {
            base.OnUnselect();
        }

        /// <summary>
        /// Tree seeds need bare ground with no other tree in range, while every other seed needs an
        /// empty plant field. Returns false when the spawn entity config is missing.
        /// </summary>
        public bool CanPlant(MatchGrid.Cell cell)
        {
            BoxElement boxElement = cell.boxElement;
            InteractEntityData data = InteractEntityManager.Instance().GetData(mData.SpawnID);
            if (data == null) return false;
            if (data.type == EInteractEntityType.ETree)
            {
                // With an offset of 1 the scan covers the 3x3 block centred on the cell, including
                // the cell itself.
                int treeExtend = GameFacade.GetGameConfig().TreeZoneOffset;
                for (int i = -treeExtend; i <= treeExtend; i++)
                {
                    for (int j = -treeExtend; j <= treeExtend; j++)
                    {
                        var c = mOwner.CurrentMatchGrid.GetCellWithGridCoord(cell.x + i, cell.z + j);
                        if (c != null && c.boxElement != null && c.boxElement.Content != null && c.boxElement.Content.GetInteractEntityType() == EInteractEntityType.ETree)
                        {
                            return false;
                        }
                    }
                }
                // Bare ground here means no box element, no grass, no water and a non-empty server
                // ground type.
                if (boxElement != null || cell.curGrassType != 0 || cell.IsWater() || cell.svrgroundType == EServerGroundType.EEmpty)
                {
                    return false;
                }
            }
            else
            {
                if (boxElement == null || boxElement.BoxType != EBoxElementType.PlantField || boxElement.Content != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks run in order: an owner is required, the item must not already be in use and must
        /// be consumable, then type rules apply. Refusals that should explain themselves to the
        /// player post a localized floating text.
        /// </summary>
        public override bool CanUse()
        {
            if (mOwner == null)
            {
                return false;
            }
            if (mIsBeingUsed)
            {
                return false;
            }
            if (!mData.Consumable)
            {
                return false;
            }

            bool isOwner = FarmManager.instance.IsFarmOwner(mOwner);
            MatchGrid currentGrid = mOwner.CurrentMatchGrid;
            switch (GetItemType())
            {
                case EItemType.EItem_Fertilizer:
                case EItemType.EItem_Seed:
                    {
                        // Seeds and fertilizer are usable only by the farm owner or inside a
                        // friend zone; when that passes they break out of the switch to the
                        // per-cell check below.
                        if (!isOwner && !mOwner.IsInFriendZone)
                        {
                            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TSingleton<LocManager>.instance.DoLoc("WTXT_USE_NOTHOST"));
                            return false;
                        }
                    }
                    break;
                case EItemType.EItem_Egg:
                    {
                        // Eggs hatch only for the farm owner standing in a barn grid.
                        if (!isOwner || currentGrid == null || currentGrid.MapType != EMapType.Barn)
                        {
                            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TSingleton<LocManager>.instance.DoLoc("WTXT_CANNOT_HATCH_EEGS"));
                            return false;
                        }
                        var currentCell = mOwner.FocusedCell;
                        // The Normal layer slot of the focused cell must be empty for an egg to be used.
                        if (currentCell.boxElements[(int)EBoxElementLayer.Normal] != null)
                        {
                            return false;
                        }
                        return true;
                    }
                case EItemType.EItem_WallPaper:
                    {
                        if (!isOwner || currentGrid == null || currentGrid.MapType != EMapType.House)
                        {
                            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TSingleton<LocManager>.instance.DoLoc("WTXT_CANNOT_USE"));
                            return false;
                        }
                        return true;
                    }
                // Other types need nothing beyond the consumable and in-use checks above.
                default:
                    return true;
            }


            // Reached only by seeds and fertilizer: one focused cell that accepts the item is
            // enough.
            List<MatchGrid.Cell> focusCellList = Owner.FocusedCellList;
            foreach (var cell in focusCellList)
            {
                if (IsTargetOperable(cell))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Edible means the item restores health or stamina.
        /// </summary>
        public override bool CanEat()
        {
            return mData.AddHP > 0 || mData.AddStamina > 0;
        }

		/// <summary>
		/// Decides per item type whether a single cell can receive the item; types without a case
		/// return false.
		/// </summary>
		public override bool IsTargetOperable(MatchGrid.Cell cell)
		{
			BoxElement boxElement = cell.boxElement;
			switch(mData.ItemType)
            {
                case EItemType.EItem_Seed:
                {
                    if (CanPlant(cell))
                    {
                        return true;
                    }
                    break;
                }
                case EItemType.EItem_WallPaper:
				{
					// Wallpaper applies anywhere the current grid's MapID, narrowed to a byte,
					// maps to a house.
					if (Owner != null && Owner.CurrentMatchGrid != null)
					{
                        House house = FarmManager.instance.GetHouseByRoomMapID((byte)Owner.CurrentMatchGrid.MapID);
                        if(house != null)
                        {
                            return true;
                        }
					}
					break;
				}
                case EItemType.EItem_Building:
                {
                    if (boxElement != null && boxElement.BoxType == EBoxElementType.Building)
                    {
                        return true;
                    }
                    break;
                }
                // Fertilizer needs a plant field that is not a dummy.
                case EItemType.EItem_Fertilizer:
                    {
                        if (boxElement != null && boxElement.BoxType == EBoxElementType.PlantField)
                        {
                            Field field = boxElement as Field;
                            if (!field.IsDummy)
                            {
                                return true;
                            }
                        }
                        break;
                    }
                default:
				    return false;
			}
			return false;
		}

        /// <summary>
        /// Non-consumable items play an empty inventory animation and return before base.OnUse, so
        /// no effect runs.
        /// </summary>
        public override void OnUse()
        {
            //Use 动画
            if (!mData.Consumable)
            {
                Owner.StartInventoryAnim(string.Empty, 0, 0, 0, 1);
                return;
            }

            base.OnUse();

            // Without an animation the effect is applied immediately; with one, only the timed
            // animation is started here, using the hero's drop times.
            if (string.IsNullOrEmpty(mData.Anim))
            {
                OnAffectTarget();
                // Food is consumed by DoInteraction, or not at all when eating is refused.
                if (mData.ItemType != EItemType.EItem_Farming && mData.ItemType != EItemType.EItem_Animal && mData.ItemType != EItemType.EItem_Fish && mData.ItemType != EItemType.EItem_Dish)
                {
                    OnConsume(1);
                }
                Owner.StartInventoryAnim(string.Empty, 0, 0, 0, 1);
                //短动画，直接完成使用过程
            }
            else
            {
                Owner.StartInventoryAnim(
                    mData.Anim, mData.Duration, mOwner.HeroData.DropTime[0], mOwner.HeroData.DropTime[1], 1.0f
                    );
            }

            // For seeds on the locally hosted player, the body is nudged to the cell centre within
            // 80% of the first drop time so planting lines up with the cell.
            if (Owner.IsLocalHosted && GetItemType() == EItemType.EItem_Seed)
            {
                MatchGrid.Cell currentCell = Owner.FocusedCell;
                if (currentCell != null && IsTargetOperable(currentCell))
                {
                    Owner.TweakToCellCenter(mOwner.HeroData.DropTime[0] * 0.8f);
                }
            }
        }


        public override void OnUseDone()
        {
            base.OnUseDone();
        }

        /// <summary>
        /// Food types are refused, with a floating text, when neither health nor stamina can rise;
        /// the early return skips DoInteraction, so nothing is consumed.
        /// </summary>
        public override void OnAffectTarget()
		{
            base.OnAffectTarget();

            if (mData.ItemType == EItemType.EItem_Farming || mData.ItemType == EItemType.EItem_Animal || mData.ItemType == EItemType.EItem_Fish || mData.ItemType == EItemType.EItem_Dish)
            {
                var _addHP = false;
                var _addSP = false;

                if (mData.AddHP > 0 && mOwner.CurHP < mOwner.MaxHP)
                {
                    _addHP = true;
                }

                if (mData.AddStamina > 0 && mOwner.CurSP < mOwner.MaxSP)
                {
                    _addSP = true;
                }

                if (!_addHP && !_addSP)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TSingleton<LocManager>.instance.DoLoc("WTXT_EAT_ON_MAXHP"));
                    return;
                }

            }

            // Offline, restores health and stamina locally for one unit at its lowest level;
            // healing goes through TakeDamage with a negated value.
            if (CanEat())
            {
                if (!GameFacade.IsOnlineGame())
                {
                    int value;
                    // 加生命值
                    value = GetAddHP_Front(1);
                    if (value > 0)
                        Owner.TakeDamage(-1 * value);

                    // 加体力
                    value = GetAddSP_Front(1);
                    if (value > 0)
                        Owner.AddSp(value);
                }
            }

            DoInteraction();

            // Resets the charge level after each interaction attempt, whether or not it succeeded.
            Owner.ClearUseChargeLevel();
        }

        /// <summary>
        /// Only seeds cost stamina, NumSpOnSow per use; a shortfall triggers the not-enough-stamina
        /// handler and stops the interaction.
        /// </summary>
        public bool TryConsumeSpForInteraction()
        {
            EItemType type = mData.ItemType;
            switch (type)
            {
                case EItemType.EItem_Seed:
                    {
                        bool success = mOwner.ConsumeSp(GameFacade.GetGameConfig().NumSpOnSow);
                        if (!success)
                            GameFacade.OnNotEnoughSp();
                        return success;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Applies the item to the focused cells, falling back to the single focused cell when the
        /// list is empty. Stamina is charged before any effect. Online, the result is left to the
        /// barn manager for eggs or to the server notification, and opCount stays 1; offline, the
        /// per-type handlers count successes.
        /// </summary>
        public virtual bool DoInteraction()
        {
            MatchGrid grid = TSingleton<MatchGridManager>.instance.CurrentGrid;
            List<MatchGrid.Cell> cellList = Owner.FocusedCellList;
            if (cellList.Count == 0)
            {
                cellList.Add(Owner.FocusedCell);
            }

            bool bSuccess = TryConsumeSpForInteraction();
            if (!bSuccess)
            {
                return false;
            }

            int opCount = 1;
            if (GameFacade.IsOnlineGame())
            {
                if (mData.ItemType == EItemType.EItem_Egg)
                {
                    //特殊处理Egg
                    BarnManager.instance.UseEggSpawn(mOwner, this);
                }
                else
                {
                    NotifyServerUseAffectList(grid, cellList);
                }
            }
            else
            {
                switch (mData.ItemType)
                {
                    case EItemType.EItem_Seed:
                        {
                            opCount = OnSow(grid, cellList);
                            break;
                        }
                    case EItemType.EItem_Building:
                        {
                            opCount = 0;
                            break;
                        }
                    case EItemType.EItem_WallPaper:
                        {
                            opCount = 0;
                            break;
                        }
                    case EItemType.EItem_Fertilizer:
                        {
                            opCount = OnFertilize(grid, cellList);
                            break;
                        }
                    default:
                        break;
                }
            }

            // opCount only decides whether to consume; the amount passed is the number of cells in
            // the list.
            if (opCount > 0)
            {
                OnConsume((short)cellList.Count);
            }
            return opCount > 0;
        }

        /// <summary>
        /// Returns how many cells were planted. Tree seeds create a field at each cell centre; any
        /// cell holding an empty plant field gets a level from the owner's seed skill, or 1 without
        /// an owner, then the spawned entity and an OnHoe event.
        /// </summary>
        public virtual int OnSow(MatchGrid grid, List<MatchGrid.Cell> cellList)
        {
            InteractEntityData data = InteractEntityManager.Instance().GetData(mData.SpawnID);
            if (data == null)
            {
                return 0;
            }
            int opCount = 0;
            foreach (var currentCell in cellList)
            {
                if (data.type == EInteractEntityType.ETree)
                {
                    Vector3 cellCenter = grid.GetCellCenter(currentCell.x, currentCell.z);
                    Field.CreateField(0, grid, cellCenter, true, true);
                    opCount++;
                }
                if (currentCell.boxElement != null && currentCell.boxElement.BoxType == EBoxElementType.PlantField && currentCell.boxElement.Content == null)
                {
                    Field field = currentCell.boxElement as Field;
                    if (mOwner != null)
                    {
                        field.Level = mOwner.SkillSet.GetFieldLevelFromSeedConfig(GetData());
                    }
                    else
                    {
                        field.Level = 1;
                    }

                    field.SpawnInteract(mData.SpawnID, -1, true, 0);
                    opCount++;
                    //Event
                    currentCell.InvokeEvent(new object[] { EInteractType.OnHoe });
                }
            }
            return opCount;
        }

        /// <summary>
        /// Counts only non-dummy plant fields whose OnInteract accepts the fertilizer, and fires an
        /// OnFertilize event on each such cell.
        /// </summary>
        public int OnFertilize(MatchGrid grid, List<MatchGrid.Cell> cellList)
        {
            int opCount = 0;
            foreach (var currentCell in cellList)
            {
                if (currentCell.boxElement != null && currentCell.boxElement.BoxType == EBoxElementType.PlantField)
                {
                    Field field = currentCell.boxElement as Field;
                    if (!field.IsDummy)
                    {
                        if (field.OnInteract(EInteractType.OnFertilize, mOwner, this))
                        {
                            opCount++;
                            //Event
                            currentCell.InvokeEvent(new object[] { EInteractType.OnFertilize });
                        }
                    }
                }
            }
            return opCount;
        }

        /// <summary>
        /// Online calls change nothing locally unless consumeLocally is set. Otherwise units come
        /// off the lowest levels, the held model is refreshed when this item is selected, and an
        /// emptied stack ends its use, leaves the owner and is cleared.
        /// </summary>
        public virtual void OnConsume(short count = 1,bool consumeLocally = false)
        {
            if (!GameFacade.IsOnlineGame() || consumeLocally)
            {
                RemoveFromFront(count);

                if (Owner.GetInventory().GetCurrentSelectItemBase() == this)
                {
                    Owner.GetInventory().HoldSelected();
                }

                if (mCount == 0)
                {
                    base.OnUseDone();
                    if (mOwner != null)
                    {
                        mOwner.RemoveItem(this);
                    }
                    Remove();
                }
            }
        }

        public override void Remove()
        {
            Clear();
        }

		/// <summary>
		/// Moves units from item into this stack up to the stack limit and returns false only when
		/// nothing moved. Without canSeperate a partial fit is refused. With it, levels this stack
		/// already holds are filled first in ascending order, then the item's lowest remaining
		/// levels; for example, limit 10, this holding level 1:8 and item holding 1:3 and 2:1
		/// leaves space 2, so two level-1 units move and the item keeps 1:1 and 2:1.
		/// </summary>
		public virtual bool Fold(ItemEntity item, bool canSeperate = false)
		{
			short maxFoldCount = (short)GetMaxFoldCount();
			if (mCount >= maxFoldCount) {
				return false;
			}
			if (mCount + item.GetCount(0) <= maxFoldCount) {
				while (item.LevelList.Count > 0)
				{
					this.AddLevel (item.LevelList [0], item.CountList [0]);
					item.RemoveLevel (item.LevelList [0], item.CountList [0]);
				}
				return true;
			} else if(canSeperate)
			{
				int spaceNum = maxFoldCount - mCount;
				// These levels already exist here, so AddLevel only raises counts and the list
				// length does not change during the loop.
				for (int i = 0; i < mLevelList.Count; i++)
				{
					int index = item.LevelList.IndexOf (mLevelList [i]);
					if (index >= 0) {
						if (item.CountList [index] > spaceNum) {
							this.AddLevel (mLevelList[i], (byte)spaceNum);
							item.RemoveLevel (mLevelList[i], (byte)spaceNum);
							spaceNum = 0;
							break;
						} else {
							byte moveCount = item.CountList [index];
							AddLevel (mLevelList[i], moveCount);
							item.RemoveLevel (mLevelList[i], moveCount);
							spaceNum -= moveCount;
						}
					}
				}
				if (spaceNum > 0) {
					while (item.LevelList.Count > 0)
					{
						if (item.CountList [0] > spaceNum) {
							this.AddLevel (item.LevelList[0], (byte)spaceNum);
							item.RemoveLevel (item.LevelList[0], (byte)spaceNum);
							spaceNum = 0;
							break;
						} else {
							byte moveCount = item.CountList [0];
							AddLevel (item.LevelList[0], moveCount);
							item.RemoveLevel (item.LevelList[0], moveCount);
							spaceNum -= moveCount;
						}
					}
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// A negative DropID marks the item as not droppable.
        /// </summary>
        public override bool CanDrop()
        {
            return mData.DropID >= 0;
        }

        public override void OnDrop(Vector3 pos)
        {
            MatchGrid grid = TSingleton<MatchGridManager>.instance.CurrentGrid;

            // Furniture is placed as a world entity at pos, rotated along the direction from the
            // owner to pos, and one unit is consumed only when the spawn succeeds.
            if (GetItemType() == EItemType.EItem_Furniture)
			{
				InteractEntityData entityData = InteractEntityManager.Instance().GetData(mData.SpawnID);
				if(entityData == null)
				{
					return;
				}
				MatchGrid.Cell cell = grid.GetCellByPosition(pos);
				if (cell == null) {
					return;
				}
				// A layer-None furniture piece replaces whatever already sits in the None (ground) slot.
				if (entityData.layer == EBoxElementLayer.None && cell.boxElements[(int)EBoxElementLayer.None] != null && cell.boxElements[(int)EBoxElementLayer.None].Content != null) {
					//把原来的地面干掉
					cell.boxElements [(int)EBoxElementLayer.None].Content.Die ();
				}

                EBoxRotType rotType = BoxElement.GetRotTypeByForward(pos - Owner.Position);
				InteractEntity entity = FarmManager.instance.SpawnInteract(0, pos,rotType, mData.SpawnID);
				if (entity != null) {
		            OnConsume();
				}
				return;
			}

            // Other items leave as a single pickup that carries the whole stack with its level
            // breakdown.
            PickupEntity pickup = PickupEntity.CreatePickup(0, mData.ID, GetCount(0), mLevelList.ToArray(), mCountList.ToArray());
            if (pickup == null)
            {//failed
			SolneZa.BSLog.GeneralError ("[ItemEntity] OnDrop failed!");
                return;
            }
            pickup.OwnerEntity = Owner.gameObject;
            pickup.OwnerPlayer = Owner;

            if(grid.DropPickup(pickup,pos) && mOwner != null)
            {
                pickup.Position = pos;
                Transform other = null;
                if (mOwner.TargetPickup != null)
                {
                    other = mOwner.TargetPickup.CachedTransform;
                }else
                {
                    BoxElement targetBe = mOwner.GetFocusingBoxElement();
                    if (targetBe != null)
                    {
                        other = targetBe.CachedTransform;
                    }
                }
                // When the player is targeting a pickup or a focused box element, the dropped
                // pickup tries to merge into it. On success the pickup is destroyed; when it
                // returns false but the pickup holds fewer units than the stack, the stack is
                // reset to the pickup's remainder, the pickup is destroyed and the item stays with
                // the owner.
                if (other != null)
                {
                    if (pickup.OnTouchOtherTransform(other))
                    {
                        pickup.Die();
                    }
                    else
                    {
                        if(pickup.Count < GetCount())
                        {
                            SetLevelCountList(pickup.LevelList.ToArray(), pickup.CountList.ToArray(),-1);
                            pickup.Die ();
                            return;
                        }
                    }
                }
                mOwner.RemoveItem(this);
                Remove ();
            }else
            {
			SolneZa.BSLog.GeneralError ("[ItemEntity] OnDrop failed!");
            }
        }

		/// <summary>
		/// Throws the whole stack from the hold position along the owner's facing, then takes the
		/// item from the owner.
		/// </summary>
		public override void OnDropFar()
		{
			MatchGrid grid = TSingleton<MatchGridManager>.instance.CurrentGrid;
			PickupEntity pickup = PickupEntity.CreatePickup( 0,mData.ID,GetCount(0),mLevelList.ToArray(),mCountList.ToArray());
			if (pickup == null) {//failed
				BSLog.GeneralError ("[ItemEntity] OnDropFar failed!");
				return;
			}
			pickup.OwnerEntity = Owner.gameObject;
			pickup.OwnerPlayer = Owner;
			Vector3 throwPos = Owner.GetHoldGroup ().Position;
			Vector3 throwDir = Owner.Forward;
			pickup.ThrowOut (throwPos, throwDir, PickupEntity.EFallingType.Throw);
            mOwner.RemoveItem(this);
			Remove ();
		}

		/// <summary>
		/// Removes units starting at the lowest level. Levels [1,2,4] with counts [3,2,5] and count
		/// 4 stop at index 1 with originNum 3, so all of level 1 and one unit of level 2 go,
		/// leaving [2,4] with [1,5]. Entry 0 is used each time because removed entries shift the
		/// rest down.
		/// </summary>
		public bool RemoveFromFront(int count)
		{
			if (count > mCount)
                return false;

            // Taking everything empties the stack only when it has an owner; without one nothing
            // changes, yet true is returned.
            if (count == mCount)
            {
                if (mOwner != null)
                {
                    Remove();
                    mOwner.RemoveItem(this);
                }
                return true;
            }
			int originNum = 0;
			int index = 0;//index之前的类型全部移除
			for (int i = 0; i < mLevelList.Count; i++)
			{
				if (originNum + mCountList [i] >= count) {
					index = i;
					break;
				}
				originNum += mCountList [i];
			}
			for (int j = 0; j <= index; j++)
			{
				if (j == index) {
					byte currentRemoveNum = (byte)(count - originNum); 
					RemoveLevel (mLevelList [0], currentRemoveNum);
				} else {
					RemoveLevel (mLevelList [0], mCountList [0]);
				}
			}
			return true;
		}

		/// <summary>
		/// Splits off the lowest-level units as a new stack, returning null when count exceeds the
		/// total and this same object when count equals it. The walk matches RemoveFromFront, and
		/// the removed levels are copied into arrays first.
		/// </summary>
		public ItemEntity SeperateFromFront(int count)
        {
			if (count > mCount)
				return null;

			if (count == mCount)
				return this;

			int originNum = 0;
			int index = 0;//index之前的类型全部移除
			for (int i = 0; i < mLevelList.Count; i++)
			{
				if (originNum + mCountList [i] >= count) {
					index = i;
					break;
				}
				originNum += mCountList [i];
			}
			byte[] levelList = new byte[index+1];
			byte[] countList = new byte[index+1];
			for (int j = 0; j <= index; j++)
			{
				levelList [j] = mLevelList[0];
				if (j == index) {
					countList [j] = (byte)(count-originNum);
					RemoveLevel (mLevelList [0],  countList[j]);
				} else {
					countList [j] = mCountList [0];
					RemoveLevel (mLevelList [0], mCountList [0]);
				}
			}
			// CreateItem places every unit at level 1, so SetLevelCountList then replaces that
			// with the real breakdown.
			ItemEntity result = ItemManager.instance.CreateItem (mData.ID, mOwner, (short)count);
			result.SetLevelCountList (levelList, countList);
			return result;
		}

		/// <summary>
		/// Walks from the highest level down and stops at the first lower level; because levels are
		/// sorted this equals GetCount(level) for a non-zero level.
		/// </summary>
		public uint GetHigherLevelCount(byte level)
		{
			uint num = 0;
			for (int i = mLevelList.Count - 1; i >= 0; i--) {
				if (mLevelList [i] < level) {
					return num;
				}
				num += mCountList [i];
			}
			return num;
		}

		/// <summary>
		/// Moves count units of one level into a clone that shares owner and config, logging and
		/// returning null when the level or count is short; the owner drops this stack once it is
		/// empty.
		/// </summary>
		public ItemEntity SeperateLevelCount(byte level,int count)
		{
			int index = mLevelList.IndexOf (level);
            if(index == -1)
            {
                SolneZa.BSLog.GeneralError("[SeperateLevelCount]dosen't get level {0} item!", level);
                return null;
            }
            if(mCountList[index] < count)
            {
                SolneZa.BSLog.GeneralError("[SeperateLevelCount]dosen't get count {0} level {1} items!", count, level);
                return null;
            }
            ItemEntity item = ItemManager.instance.CloneItem(this, true);
            item.AddLevel(level, (byte)count);
            RemoveLevel(level, (byte)count);
			if (mCount == 0) {
				mOwner.RemoveItem(this);
			}
			return item;
		}

		/// <summary>
		/// Appends pairs in the form " [1:3 2:2]" after the base info.
		/// </summary>
		public override string GetDebugInfo()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(base.GetDebugInfo ());
			sb.Append (" [");
			for (int i = 0; i < mLevelList.Count; i++) {
				if (i > 0) {
					sb.Append (" ");
				}
				sb.Append (mLevelList [i]);
				sb.Append (":");
				sb.Append (mCountList [i]);
			}
			sb.Append ("]");
			return sb.ToString ();
		}

        /// <summary>
        /// Unit price is (scale*(level-1)+1)*base, truncated per level entry; with base 10 and
        /// scale 0.5, two level-3 units fetch 2*20 = 40.
        /// </summary>
        public override int GetSellPrice_All()
        {
            int basicPrice = mData.PriceForSelling;
            float levelScale = GameFacade.GetGameConfig().Farm_PriceLevelScale;
            int price = 0;
            for (int i = 0; i < mLevelList.Count; ++i)
            {
                price += (int)((levelScale * (mLevelList[i] - 1) + 1) * basicPrice * mCountList[i]);
            }
            return price;
        }

        /// <summary>
        /// Prices the lowest-level units first; a count at or above the total prices the whole
        /// stack.
        /// </summary>
        public int GetSellPrice_Front(int count)
        {
            if (count >= mCount)
                return GetSellPrice_All();

            int basicPrice = mData.PriceForSelling;
            float levelScale = GameFacade.GetGameConfig().Farm_PriceLevelScale;
            int tempCount;
            int price = 0;
            float currentLevelPrice;
            tempCount = count;
            for (int i = 0; i < mLevelList.Count; ++i)
            {
                currentLevelPrice = (levelScale * (mLevelList[i] - 1) + 1) * basicPrice;
                if(tempCount > mCountList[i])
                {
                    price += (int)(mCountList[i] * currentLevelPrice);
                    tempCount -= mCountList[i];
                }else
                {
                    price += (int)(tempCount * currentLevelPrice);
                    tempCount = 0;
                    break;
                }
            }
            return price;
        }

        /// <summary>
        /// Same walk as GetSellPrice_Front; a count of 1 uses the lowest level only.
        /// </summary>
        public int GetAddHP_Front(int count)
        {
            int basicValue = mData.AddHP;
            float levelScale = GameFacade.GetGameConfig().Farm_AddHPLevelScale;
            int tempCount;
            int value = 0;
            float currentLevelValue;
            tempCount = count;
            for (int i = 0; i < mLevelList.Count; ++i)
            {
                currentLevelValue = (levelScale * (mLevelList[i] - 1) + 1) * basicValue;
                if (tempCount > mCountList[i])
                {
                    value += (int)(mCountList[i] * currentLevelValue);
                    tempCount -= mCountList[i];
                }
                else
                {
                    value += (int)(tempCount * currentLevelValue);
                    tempCount = 0;
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Scales by the Farm_AddHPLevelScale setting, as GetAddHP_Front does.
        /// </summary>
        public int GetAddSP_Front(int count)
        {
            int basicValue = mData.AddStamina;
            float levelScale = GameFacade.GetGameConfig().Farm_AddHPLevelScale;
            int tempCount;
            int value = 0;
            float currentLevelValue;
            tempCount = count;
            for (int i = 0; i < mLevelList.Count; ++i)
            {
                currentLevelValue = (levelScale * (mLevelList[i] - 1) + 1) * basicValue;
                if (tempCount > mCountList[i])
                {
                    value += (int)(mCountList[i] * currentLevelValue);
                    tempCount -= mCountList[i];
                }
                else
                {
                    value += (int)(tempCount * currentLevelValue);
                    tempCount = 0;
                    break;
                }
            }
            return value;
        }

    }

    /// <summary>
    /// Scene-independent singleton that builds item and tool instances from config tables and hosts
    /// coroutines for plain objects.
    /// </summary>
    public class ItemManager : MonoBehaviour
    {

		/// <summary>
		/// Null until Init runs, so instance must not be used before startup calls Init.
		/// </summary>
		protected static ItemManager mInstance = null;

		public static ItemManager instance
		{
			get{return mInstance;}
		}


		/// <summary>
		/// Each call creates a new persistent GameObject and repoints the instance at its
		/// component.
		/// </summary>
		public static void Init()
		{
			GameObject e = new GameObject("ItemManager");
			mInstance = e.AddComponent<ItemManager>();
			DontDestroyOnLoad(e);
		}

		public ItemData GetItemData(uint itemID)
		{
			ItemData data = TSingleton<ConfigDataManager>.instance.GetDataItemById<ItemData> (itemID);
			return data;
		}

		/// <summary>
		/// Logs and returns null for an unknown ID; the count is clamped to the config stack limit,
		/// and every unit starts at the given level.
		/// </summary>
		public ItemEntity CreateItem(uint itemID,Player owner,short count = 1,byte level = 1)
		{
			ItemData data = GetItemData (itemID);
			if (data == null) {
				SolneZa.BSLog.GeneralError ("[ItemManager] CreateItem failed. Wrong itemID!");
				return null;
			}
			count = (short)Mathf.Min (data.MaxFoldCount, count);
            ItemEntity item = new ItemEntity(data, count, owner, level);
            return item;
        }


		public ToolData GetToolData(uint toolID)
		{
			ToolData data = TSingleton<ConfigDataManager>.instance.GetDataItemById<ToolData>(toolID);
			return data;
		}

		/// <summary>
		/// Finds the config by linear search, then instantiates the tool prefab, or creates an
		/// empty GameObject named after the tool when none is set.
		/// </summary>
		public ToolEntity CreateTool(uint toolID,Player owner,uint durablity = 0,uint size = 0)
		{
			ToolData data = null;
			List<ToolData> toolDataList = TSingleton<ConfigDataManager>.instance.GetDataList<ToolData>();
			foreach (var toolData in toolDataList) {
				if (toolData.ID == toolID) {
					data = toolData;
					break;
				}
			}
			GameObject resultObj = null;
			if (data.ToolRes != ResourceID.INVALID)
			{
				GameObject templateObj = TSingleton<ResourceManager>.instance.GetResource(data.ToolRes) as GameObject;
				resultObj = Instantiate (templateObj);
			}else
			{
				resultObj = new GameObject (data.Name);
			}
			ToolEntity tool = new ToolEntity (data, owner, resultObj, durablity, size);
			return tool;
		}

		/// <summary>
		/// Lets objects that are not MonoBehaviours run coroutines on this persistent object.
		/// </summary>
		public void StartChildCoroutine(IEnumerator corourtine)
		{
			StartCoroutine (corourtine);
		}

		/// <summary>
		/// The clone shares config data but starts empty; the owner is copied only on request.
		/// </summary>
		public ItemEntity CloneItem(ItemEntity item,bool cloneOwner = false)
		{
			ItemEntity newItem = new ItemEntity (item);
			if (cloneOwner == true) {
				newItem.SetOwner (item.Owner);
			}
			return newItem;
		}
    }
}
