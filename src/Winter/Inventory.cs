/*
 * Keeps a player's item slots in a fixed-size array inside InventoryImp, and wraps that array in
 * Inventory, which adds a selected slot, an active flag, item ownership and game events. Inventory
 * hands storage work to its InventoryImp. After a change it usually dispatches
 * ITEM_INVENTORY_SLOT_CHANGE for the touched slot, or -1 for all slots, refreshes what the owner
 * holds through HoldSelected, and re-counts occupied slots with CheckAndUpdateCount. AddItem tries
 * the selected slot first, then folding into matching stacks, then any empty slot, and records the
 * slots it touched in a list it clears on entry. Counting, containment and consumption can also
 * cover elite IDs looked up through EliteItemManager and ConfigDataManager.
 */
using UnityEngine;
using System.Collections.Generic;
using COW;
using SolneZa;
using TsiU;

namespace Winter
{
	/// <summary>
	/// Storage layer with no events or selection: a slot array plus a cached count of non-null
	/// slots, with the add, fold, search, swap and sort rules Inventory builds on.
	/// </summary>
	public class InventoryImp
	{
		/// <summary>
		/// Equals the array length set in the constructor and is the upper bound for most loops
		/// here.
		/// </summary>
		protected int mCapacity;
		/// <summary>
		/// Cached number of non-null slots. AddItemToEmptySlot, RemoveItem and Clear keep it in
		/// step, but writes through the indexer or the Count setter do not, so callers such as
		/// SetItemDirect adjust it themselves and CheckAndUpdateCount recomputes it from the array.
		/// </summary>
		protected int mCount;
		/// <summary>
		/// Slot storage; a null entry means the slot is empty.
		/// </summary>
		protected ItemBase[] mItemList;
		
		/// <summary>
		/// Passed unchanged to every clone that AddItemToEmptySlot creates for a foldable item;
		/// ItemEntity decides what -1 means.
		/// </summary>
		protected int mMaxFoldCountOverride = -1;

		/// <summary>
		/// The array starts as maxSlots nulls and mCount starts at 0, so a new container is empty.
		/// </summary>
		public InventoryImp(int maxSlots)
		{
			mCapacity = maxSlots;
			mItemList = new ItemBase[maxSlots];
		}

		public int Capacity
		{
			get { return mCapacity; }
		}

		public int Count
		{
			get { return mCount; }
			set
			{
				// Writes the cache without looking at the array; a wrong value stays until
				// CheckAndUpdateCount runs.
				mCount = value;
			}
		}

		public void OverrideMaxFoldCount(int count)
		{
			// Only affects items added later through AddItemToEmptySlot; stacks already in slots
			// keep their own limit.
			mMaxFoldCountOverride = count;
		}

		// Is container empty.
		public bool IsEmpty()
		{
			return mCount == 0;
		}

		// Is container full.
		public bool IsFull()
		{
			// Depends on mCount being accurate; a stale count can report full or not-full wrongly
			// until it is recomputed.
			return mCount == mCapacity;
		}
		/// <summary>
		/// 检查并更新数量
		/// </summary>
		public void CheckAndUpdateCount()
		{
			// Scans the whole array rather than mCapacity; both are the same length. Example: if
			// mCount is 3 but only 2 slots are non-null, it logs "wrong: 3, real: 2" and sets
			// mCount to 2.
			int tmpCount = 0;
			for (int i=0; i<mItemList.Length; ++i)
			{
				if(mItemList[i]!=null)
				{
					tmpCount ++;
				}
			}
			if (mCount != tmpCount)
			{
				BSLog.GeneralError("[CheckAndUpdateCount]wrong: {0}, real: {1}", mCount, tmpCount);
				mCount = tmpCount;
			}
		}

		// Get all item slots information.
		public ItemBase[] GetAllItemSlots()
		{
			// Returns the live backing array, not a copy, so writes through it change the slots
			// directly and bypass mCount.
			return mItemList;
		}

		// Get one item slot information by specified index.
		public ItemBase this[int index]
		{
			get
			{
				// No range check of its own; an index outside the array throws
				// IndexOutOfRangeException.
				return mItemList[index];
			}
			set
			{
				// Replaces the slot reference without touching mCount.
				mItemList[index] = value;
			}
		}

		// Add an item to an empty slot.
		public bool AddItemToEmptySlot(ItemBase item, int slot)
		{
			// An occupied slot is never overwritten; the caller then tries the next slot.
			if (mItemList[slot] != null)
				return false;

			// Tools go in by reference as they are, each taking a whole slot.
			if (item.GetItemType() == EItemType.ETool)
			{
				// tool item
				mItemList[slot] = item;
				++mCount;
				return true;
			}
			
			// regular item
			var itemEntity = item as ItemEntity;
			// Non-tools are cast to ItemEntity here. For a non-foldable item, a new entity with
			// the same data ID and owner is built by CreateItem and stored, and the incoming
			// object is cleared afterwards, so the object the caller passed in is not the one in
			// the slot.
			if (!itemEntity.IsFoldable())
			{
				// not folded before, just replace it by current empty item
				ItemEntity resultItem = ItemManager.instance.CreateItem((uint)itemEntity.GetDataID(), itemEntity.Owner, 1, 1);
				mItemList[slot] = resultItem;
				++mCount;

				// Runs after the new entity is built, because the data ID and owner are read from
				// itemEntity first.
				itemEntity.Clear();
				return true;
			}

			// fold foldable item
			ItemEntity cloneItem = ItemManager.instance.CloneItem(itemEntity, true);
			cloneItem.OverrideMaxFoldCount(mMaxFoldCountOverride);

			if (cloneItem.Fold(itemEntity, true))
			{
				mItemList[slot] = cloneItem;
				++mCount;
				return true;
			}

			return false;
		}

		// Add an item to specified slot by folding it.
		public bool FoldItemToSlot(ItemBase item, int slot)
		{
			// Folds only into an occupied slot whose ItemEntity IsSameItem reports as matching. An
			// empty slot returns false. mCount does not change, because the slot was already
			// counted.
			ItemEntity itemEntity = mItemList[slot] as ItemEntity;

			// fold foldable item
			if (itemEntity != null && itemEntity.IsSameItem(item))
			{
				ItemEntity newItemEntity = item as ItemEntity;
				return itemEntity.Fold(newItemEntity, true);
			}

			return false;
		}

		// Find item index by a giving it's id.
		public uint FindItems(int itemID, uint countMax, byte level)
		{
			// Returns the matching amount capped at countMax. Level 1 sums whole stacks. Any other
			// level sums GetHigherLevelCount(level) for non-tools and whole counts for tools.
			// Example: countMax 5 with stacks of 3 and 4 gives leftCount 3, then 7, and the call
			// returns 5 early.
			uint leftCount = 0;

			// level contains only
			if (level == 1)
			{
				for (int i = 0; i < mCapacity; ++i)
				{
					ItemBase item = mItemList[i];
					
					if (item != null
						&& item.GetDataID() == itemID)
					{
						// found
						leftCount += item.GetCount();
						if (leftCount >= countMax)
							return countMax;
					}
				}
			}
			else // level contains higher level ones
			{
				for (int i = 0; i < mCapacity; ++i)
				{
					ItemBase item = mItemList[i];
					
					if (item == null)
						continue;
					
					if (item.GetDataID() == itemID)
					{
						// tool has no level differences
						if(ItemBase.IsToolID(itemID))
						{
							leftCount += item.GetCount();
						}
						else
						{
							ItemEntity itemEntity = item as ItemEntity;
							
							// found
							leftCount += itemEntity.GetHigherLevelCount(level);
						}
						
						if (leftCount >= countMax)
							return countMax;
					}
				}
			}
			
			return leftCount;
		}

		public bool ContainsItem(int itemID, uint countNeeded, byte level, bool includingElites)
		{
			// Checks the base ID first, then each elite ID, against only what is still missing.
			// Example: 10 needed and 6 of the base item found leaves 4; a first elite ID holding 4
			// returns true. countNeeded is unsigned, but each subtraction happens only after found
			// was less than it, so it cannot wrap.
			uint found = this.FindItems(itemID, countNeeded, level);
			if (found >= countNeeded)
				return true;

			countNeeded -= found;
			if (includingElites)
			{
				// A null list means there are no elite IDs for this item, so the base result
				// stands.
				List<ushort> eliteIDs = TSingleton<EliteItemManager>.instance.GetEliteIDs((ushort)itemID, EEliteType.EItem);
				if (eliteIDs != null)
				{
					foreach(ushort eliteID in eliteIDs)
					{
						// Each elite ID maps to a config record whose ItemID is the data ID
						// actually stored in slots.
						ushort curID = TSingleton<ConfigDataManager>.instance.GetDataItemById<EliteItemData>(eliteID).ItemID;
						found = this.FindItems(curID, countNeeded, level);
						if (found >= countNeeded)
							return true;
						countNeeded -= found;
					}
				}
			}

			return false;
		}

		public bool ContainsItemOfType(EItemType itemType)
		{

			// Returns at the first slot whose item type matches; an empty container returns false.
			for (int i = 0; i < mCapacity; ++i)
			{
				ItemBase item = mItemList[i];

				if (item != null
					&& item.GetItemType() == itemType)
				{
					// found
					return true;
				}
			}

			return false;
		}

		public uint GetItemCount(int itemID, bool inludingElites, byte levelInclusive)
		{
			// Unlike FindItems this total is not capped. Each matching stack contributes
			// GetCount(levelInclusive).
			uint count = 0;
			for (int i = 0; i < Capacity; ++i)
			{
				ItemBase itemBase = mItemList[i];
				if (itemBase != null && itemBase.GetDataID() == itemID)
				{
					count += itemBase.GetCount(levelInclusive);
				}
			}
			if (inludingElites)
			{
				List<ushort> eliteIDs = TSingleton<EliteItemManager>.instance.GetEliteIDs((ushort)itemID, EEliteType.EItem);
				if (eliteIDs != null)
				{
					foreach(ushort eliteID in eliteIDs)
					{
						ushort curID = TSingleton<ConfigDataManager>.instance.GetDataItemById<EliteItemData>(eliteID).ItemID;
						// The recursive call passes false for elites, so elite lookups are not
						// nested beyond one level.
						count += GetItemCount(curID, false, levelInclusive);
					}
				}
			}

			return count;
		}

		// Get item index by giving the item reference.
		public int GetItemIdx(ItemBase item)
		{
			// Compares with ==, so this finds the slot holding that item, not one with an equal
			// data ID; returns -1 when none does.
			for (int i = 0; i < mCapacity; ++i)
			{
				if (mItemList[i] == item)
					return i;
			}
			
			return -1;
		}

		// Remove an item from the container and return the index it belongs to.
		public int RemoveItem(ItemBase item)
		{
			// Clears only the first matching slot. When nothing matches it returns -1 and leaves
			// mCount unchanged.
			for (int i = 0; i < mCapacity; ++i)
			{
				if (mItemList[i] == item)
				{
					mItemList[i] = null;
					--mCount;
					return i;
				}
			}
			
			return -1;
		}

		// Clear container, remove all items
		public void Clear()
		{
			// Nulls every slot without calling anything on the items, then zeroes the cached
			// count.
			for (int i = 0; i < mCapacity; ++i)
			{
				mItemList[i] = null;
			}
			mCount = 0;
		}

		/// <summary>
		/// Folds instead of swapping when both slots hold the same data ID, the left item is
		/// foldable, and both stacks are below the left item's max fold count. The fold moves left
		/// into the stack at to, and whatever Fold leaves stays at from, possibly with a count of
		/// 0; Inventory.Swap and Sort remove such an empty stack. Every path returns true.
		/// </summary>
		public bool Swap(int from, int to)
		{
			var left = mItemList[from];
			var right = mItemList[to];

			bool directSwap = true;

			if (left != null
				&& right != null
				&& left.GetDataID() == right.GetDataID()
				&& left.IsFoldable())
			{
				var leftEntity = left as ItemEntity;

				// If either stack is already at its max fold count, this check fails and the two
				// items trade places instead.
				if (left.GetCount() < leftEntity.GetMaxFoldCount()
					&& right.GetCount() < leftEntity.GetMaxFoldCount())
				{
					// fold
					FoldItemToSlot(left, to);
					directSwap = false;
				}
			}

			if (directSwap)
			{
				mItemList[to] = left;
				mItemList[from] = right;
			}

			return true;
		}

		//Sort的时候是按照这个优先级进行排序.
		//请尽量调整ItemData的优先级，非必要不要在这里对item id进行比较，因为如果有新加东西，该顺序会变的很经常.
		protected bool Compare(ItemBase left, ItemBase right)
		{
			//[1]空的东西永远靠右
			if(left == null)
			{
				// Reports two empty slots as already in order, so Sort does not swap them.
				if(right == null)
				{
					return true;
				}else
				{
					return false;
				}
			}
			else
			{
				if(right == null)
				{
					// A filled left slot before an empty right slot is in order, which keeps empty
					// slots at the end.
					return true;
				}
			}

			//[2]Tool类物品在靠左
			if(left.GetItemType() == EItemType.ETool && right.GetItemType() != EItemType.ETool)
			{
				// Tools come before every non-tool, whatever their priority.
				return true;
			}else if(left.GetItemType() != EItemType.ETool && right.GetItemType() == EItemType.ETool)
			{
				return false;
			}

			//[3]根据优先级、类型排序
			ItemDataBase leftData = left.GetDataBase();
			ItemDataBase rightData = right.GetDataBase();
			// Ascending ShopListPriority, then ascending data ID on a tie; equal IDs count as in
			// order. Example: priorities 2 and 5 give true, so the pair stays put.
			if (leftData.ShopListPriority < rightData.ShopListPriority)
				return true;
			else if (leftData.ShopListPriority > rightData.ShopListPriority)
				return false;
			else if (leftData.GetID() <= rightData.GetID())
				return true;

			return false;
		}

		public void Sort()
		{
			// Pairwise sort in the style of a selection sort: each slot i is checked against every
			// later slot j, so a 15-slot inventory makes 105 comparisons. Non-tool stacks with the
			// same data ID are merged rather than ordered.
			for (int i=0; i<mItemList.Length-1; ++i)
			{
				for(int j=i+1; j<mItemList.Length; ++j)
				{
                    // Swap(j, i) folds slot j into slot i when both stacks have room. If either
                    // stack is full it trades them directly, and both slots stay non-null.
                    if (mItemList[i] != null && mItemList[j] != null && mItemList[i].GetItemType() != EItemType.ETool && mItemList[i].GetDataID() == mItemList[j].GetDataID())
                    {
                        // merge them
                        Swap(j, i);
                        // A stack that was folded away completely leaves a zero-count item in j.
                        // RemoveItem clears that slot and lowers mCount.
                        if (mItemList[j].GetCount() == 0)
                        {
                            RemoveItem(mItemList[j]);
                        }
                    }
                    else if (!Compare(mItemList[i], mItemList[j]))
					{
						// Compare is false when slot j belongs before slot i, so the two are
						// swapped.
						Swap(i, j);
					}
				}
			}
		}
	}

	/// <summary>
	/// Player-facing inventory. It adds a selected slot, the active flag, ownership and events on
	/// top of an InventoryImp, and keeps the owner's held item and hand animation in step with the
	/// selected slot.
	/// </summary>
	public class Inventory
	{
		/// <summary>
		/// Used to set item ownership and to reach the hold group, the hand animation, FarmDex and
		/// the select-change callback.
		/// </summary>
		protected COW.Player mOwner;
		protected InventoryImp mImp;
		/// <summary>
		/// Slots touched by the latest AddItem, which clears it on entry. AddFoldableItem and
		/// AddItemToEmpty append to it too, so calling them directly adds to the entries already
		/// there. GetChangedSlot returns the live list.
		/// </summary>
		private List<int> mChangedSlots;
		
		/// <summary>
		/// Stored by the constructor; capacity is taken from MAX_SLOTS_LV0 whatever level is given.
		/// </summary>
		protected uint mLevel;
		/// <summary>
		/// Starts at 0. It is used as an index into mImp with no range check, so Select must be
		/// given a valid slot.
		/// </summary>
		protected int mCurrentSelect;
		/// <summary>
		/// Checked by Select, Swap, RemoveItem, ChangeItemDurability, IsTargetOperable and CanDrop;
		/// AddItem, SetItemDirect and DropToGround do not check it.
		/// </summary>
		protected bool mActive = true;

		public Inventory(uint level, COW.Player owner)
		{
			mLevel = level;
			mOwner = owner;

			// Reads the static field at construction, so changing MAX_SLOTS_LV0 later only affects
			// inventories created afterwards.
			mImp = new InventoryImp(MAX_SLOTS_LV0);
            mChangedSlots = new List<int>();
		}

		public COW.Player Owner
		{
			get { return mOwner; }
		}

		public int Capacity
		{
			get { return mImp.Capacity; }
		}

		public static int MAX_SLOTS_LV0 = 15;
		/// <summary>
		/// With the 15 slots of MAX_SLOTS_LV0 this gives three rows of five.
		/// </summary>
		public static int MAX_SLOTS_PER_ROW = 5;

		public bool IsActive()
		{
			return mActive;
		}

		public int CurrentSelect
		{
			get { return mCurrentSelect; }
		}

		// Is inventory empty.
		public bool IsEmpty()
		{
			return mImp.IsEmpty();
		}

		// Is inventory full.
		public bool IsFull()
		{
			return mImp.IsFull();
		}

		/// <summary>
		/// Returns true at the first empty slot, or at the first foldable stack of this data ID
		/// with room left. It says nothing about how many items fit.
		/// </summary>
		public bool CanFoldItem(int itemDataID)
		{
			for(int i=0; i<mImp.Capacity; ++i)
			{
				if (mImp[i] == null)
				{
					return true;
				} else if(mImp[i].IsFoldable() && mImp[i].GetDataID() == itemDataID)
				{
					ItemEntity entity = mImp[i] as ItemEntity;
					if (entity.GetCount() < entity.GetMaxFoldCount())
					{
						return true;
					}
				}
			}

			return false;
		}

		public ItemBase GetCurrentSelectItemBase()
		{
            // Can be an empty slot, so callers must check for null.
            return this.mImp[this.mCurrentSelect];
		}

		// Get tool reference by current selected slot.
		public ToolEntity GetCurrentSelectTool()
		{
            // Returns null for an empty slot or a non-tool, so callers can tell the two selection
            // kinds apart.
            if (mImp[mCurrentSelect] != null && mImp[mCurrentSelect].GetItemType() == EItemType.ETool)
				return mImp[mCurrentSelect] as ToolEntity;
			
			return null;
		}

		// Get regular item reference by current selected slot.
		public ItemEntity GetCurrentSelectItem()
		{
            if (mImp[mCurrentSelect] != null && mImp[mCurrentSelect].GetItemType() != EItemType.ETool)
				return mImp[mCurrentSelect] as ItemEntity;
				
			return null;
		}

		// Get item slot information by giving slot index.
		public ItemBase GetBySlot(int slot)
		{
			return mImp[slot];
		}

		// Set inventory active or not.
		// When inventory is not active, any action goes with it is invalid.
		public void SetActive(bool active)
		{
			// The flag is set first, then the selected tool is toggled with it. Only activation
			// re-holds the selected item; deactivating does not clear the hold group here. The
			// toggle event goes out only when the owner is hosted locally.
			mActive = active;

			ItemBase selectedItem = GetCurrentSelectItemBase();

			// disable the selected tool
			if (selectedItem != null
				&& selectedItem.GetItemType() == EItemType.ETool)
			{
				ToolEntity tool = selectedItem as ToolEntity;
				tool.SetActive(active);
			}
			if (active)
			{
				this.HoldSelected();
			}

			if (this.Owner.IsLocalHosted)
			{
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.INVENTORY_SELECT_TOGGLE, active);
			}
		}

		// Get all item slots information.
		public ItemBase[] GetAllItemSlots()
		{
			return mImp.GetAllItemSlots();
		}

		public List<int> GetChangedSlot()
		{
			// Live list rather than a copy, and it is emptied by the next AddItem.
			return mChangedSlots;
		}

		/// <summary>
		/// 将物品移动到可以叠加的slot
		/// </summary>
		/// <param name="newItem"></param>
		/// <returns></returns>
		protected int AddFoldableItem(ItemBase newItem)
		{
			// find all possible fold
			for (int i = 0; i < mImp.Capacity; ++i)
			{
				// Tries every slot in order. Each successful fold dispatches an event and records
				// the slot, and the loop stops once newItem reaches 0. Example: adding 30 when
				// slot 2 takes 10 and slot 5 takes 20 returns 5 and records [2, 5]. If items
				// remain after all slots it returns -1, even though some slots took part.
				if (mImp.FoldItemToSlot(newItem, i))
				{
					// Send add info.
					GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, i);
                    mChangedSlots.Add(i);

                    if (newItem.GetCount() == 0)
						return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 在空闲的格子放物品
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int AddItemToEmpty(ItemBase item)
		{
			// add to owner
			if (item.Owner == null)
			{
				// An existing owner is kept; only an ownerless item is given this inventory's
				// owner.
				item.SetOwner(mOwner);
			}

			// Find empty slot.
			for (int i = 0; i < mImp.Capacity; ++i)
			{
				// A non-foldable item stops at the first slot it fills. A foldable one keeps
				// going, each empty slot getting a clone that absorbs part of it, until its count
				// reaches 0.
				if (mImp.AddItemToEmptySlot(item, i) == true)
				{
					// Send add info.
					GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, i);
                    mChangedSlots.Add(i);
					if (!item.IsFoldable() || item.GetCount() == 0)
						return i;
				}
			}

			// No enough space left to put the new item.
			item.SetOwner(null);
			return -1;
		}


        /// <summary>
        /// Side effects of gaining an item: tutorials for skill books and the gold tree seed, a
        /// task event, a one-time FarmDex entry per data ID, a side-info popup, and a recount of
        /// occupied slots.
        /// </summary>
        private void OnItemAdded(ItemBase item, uint oldCount, uint leftCount)
        {
            if (item.GetItemType() == EItemType.EItem_SkillBook)
            {
                FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_SkillBook_);
            }
            if (item.GetDataID() == ItemBase.GoldTreeSeedID)
            {
                FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_GetGoldTree_);
            }
            GameFacade.CurrentGameEventDispatcher().DispatchSimpleEvent(EventID.GAME_TASK_ADD);
            if (!mOwner.FarmDex.ContainItem((ushort)item.GetDataID()))
            {
                mOwner.FarmDex.AddItem((ushort)item.GetDataID());
            }
			if (item.GetItemType() != EItemType.ETool && item.IsFoldable())
			{
				// Amount actually placed. Example: oldCount 12 with leftCount 0 reports 12; tools
				// and non-foldable items always report 1.
				uint addNum = oldCount - leftCount;
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ADD_SIDE_INFO, ESideInfoType.Item, addNum, item);
			}
			else
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ADD_SIDE_INFO, ESideInfoType.Item, 1u, item);
			}
            mImp.CheckAndUpdateCount();
        }

        /// <summary>
        /// 把物品直接放到格子上
        /// </summary>
        /// <param name="item"></param>
        /// <param name="slot"></param>
        public void SetItemDirect(ItemBase item, int slot)
        {
            // Places the item exactly as given, with no folding. The item previously in the slot
            // is overwritten without RemoveItem or Remove being called on it.
            if (item != null && item.Owner == null)
            {
                item.SetOwner(mOwner);
            }

            ItemBase tmp = mImp[slot];
            mImp[slot] = item;
            // The count changes only when a slot flips between empty and filled; replacing one
            // item with another leaves it as is.
            if (tmp == null && item != null)
            {
                mImp.Count++;
            }
            else if (item == null && tmp != null)
            {
                mImp.Count--;
            }

            // Send add / update info.
            if (slot == mCurrentSelect)
            {
                if (tmp != null)
                {
                    tmp.OnUnselect();
                }
                if (item != null)
                {
                    item.OnSelect();
                }
                this.HoldSelected();
            }
            if (item != null)
            {
                if (item.GetItemType() == EItemType.ETool)
                {
                    ToolEntity tool = item as ToolEntity;
                    // Tool updates also carry durability so listeners can refresh that display.
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot, tool.Durability);
                }
                else
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot);
                }
                // Passing 0 as leftCount reports the whole stack as gained; a stack of 7 reports
                // 7.
                this.OnItemAdded(item, item.GetCount(), 0);
            }
            else
            {
                // Clearing a slot still recounts, because of the Count adjustment made above.
                mImp.CheckAndUpdateCount();
            }
        }

		/// <summary>
		/// Add an item to inventory operation unit.
		/// </summary>
		/// <param name="item">Item.</param>
		public int AddItem(ItemBase item)
		{
			// Read before any placement, so OnItemAdded can work out how much was placed.
			uint oldCount = item.GetCount();
            mChangedSlots.Clear();
            // add to owner
			if (item.Owner == null)
			{
				item.SetOwner(mOwner);
			}

			// priority is current operating slot, current slot will always be the one prefered

			// Find empty slot.
			if (mImp.AddItemToEmptySlot(item, mCurrentSelect))
			{
				// Send add info.
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, mCurrentSelect);
                mChangedSlots.Add(mCurrentSelect);
                this.Select(mCurrentSelect);

				// A foldable item with a remainder falls through to the next steps; the clone now
				// in the selected slot can take more through the fold step below.
				if (!item.IsFoldable() || item.GetCount() == 0)
				{
					this.OnItemAdded(item, oldCount, item.GetCount());
					return mCurrentSelect;
				}
			}


			// find to fold into current slot
			if (mImp.FoldItemToSlot(item, mCurrentSelect))
			{
				// Send add info.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, mCurrentSelect);
                mChangedSlots.Add(mCurrentSelect);
                this.Select(mCurrentSelect);

				if (!item.IsFoldable() || item.GetCount() == 0)
				{
					this.OnItemAdded(item, oldCount, item.GetCount());
					return mCurrentSelect;
				}
			}
			

			// find other slots that may need to fold as well

			// find all possible fold
			if (item.IsFoldable())
			{
                int foldIdx = AddFoldableItem(item);
                if (foldIdx != -1)
                {
                    this.OnItemAdded(item, oldCount, item.GetCount());
                    return foldIdx;
                }
			}
            // Last choice: empty slots. -1 means not everything fit.
            int idx = AddItemToEmpty(item);
            if (idx == -1)
            {
                // On failure the owner is cleared. Non-tools still report the part that fit:
                // oldCount 40 with 15 left over reports 25. A tool that did not fit reports
                // nothing.
                item.SetOwner(null);
                if (item.GetItemType() != EItemType.ETool)
                {
                    this.OnItemAdded(item, oldCount, item.GetCount());
                }
            }
            else
            {
                this.OnItemAdded(item, oldCount, item.GetCount());
            }
            return idx;
		}

		/// <summary>
		/// Changes the item durability.
		/// </summary>
		/// <returns><c>true</c>, if item durability was changed, <c>false</c> otherwise.</returns>
		/// <param name="item">Item.</param>
		public bool ChangeItemDurability(ItemBase item, float durability)
		{
			// Only dispatches the durability change for the item's slot; the item itself is not
			// changed here. The result says whether the item is in this inventory.
			if (!mActive)
			{
				return false;
			}
			
			int slot = mImp.GetItemIdx(item);
			if (slot != -1)
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot, durability);
			}
			
			return (slot != -1);
		}

		// Remove an item from inventory
		public bool RemoveItem(ItemBase item)
		{
			// When inactive, nothing is removed and false is returned.
			if (!mActive)
			{
				return false;
			}

			int slot = mImp.RemoveItem(item);
			if (slot != -1)
			{
				// Send remove info.
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot);

				// Change selected item in holding.
				if (slot == mCurrentSelect)
				{
					item.OnUnselect();
					this.HoldSelected();

                    mOwner.SetAnimHand(EToolHand.Tool_0H);

				}

			}
            // Runs even when the item was not found.
            mImp.CheckAndUpdateCount();
            return (slot != -1);
		}

		// Find tool in inventory and remove it.
		public bool ConsumeTool(int toolID)
		{
			// Takes the first slot with that data ID, detaches it through RemoveItem, then calls
			// Remove on the item.
			for (int i = 0; i < mImp.Capacity; ++i )
			{
				ItemBase item = mImp[i];
				if (item != null && item.GetDataID() == toolID)
				{
					this.RemoveItem(item);
					item.Remove();
					return true;
				}
			}

			return false;
		}

		// Find regular item in inventory and consume it (remove it).
		public bool ConsumeItem(int itemID, int count, bool includingElites = true, bool consumeLocally = false)
		{
			// count carries what is still needed from stack to stack, and the loop stops at 0.
			// Example: 5 needed with stacks of 3 and 4: the 3-stack is used up, leaving 2, then 2
			// are consumed from the 4-stack. Partial consumption stays in place even when the call
			// returns false.
			for (int i = 0; i < mImp.Capacity && count > 0; ++i)
			{
				ItemBase item = mImp[i];
				if (item != null && item.GetDataID() == itemID)
				{
                    // A non-ItemEntity becomes null in this cast, and ConsumeItemBase then returns
                    // count unchanged.
                    count = this.ConsumeItemBase(item as ItemEntity, count, consumeLocally);
				}
			}

			// Elite variants are drawn on only for what the base item could not cover.
			if (count > 0 && includingElites)
			{
				List<ushort> eliteIDs = TSingleton<EliteItemManager>.instance.GetEliteIDs((ushort)itemID, EEliteType.EItem);
				if (eliteIDs != null)
				{
					foreach(ushort eliteID in eliteIDs)
					{
						ushort curID = TSingleton<ConfigDataManager>.instance.GetDataItemById<EliteItemData>(eliteID).ItemID;
						for (int i = 0; i < mImp.Capacity && count > 0; ++i)
						{
							ItemBase item = mImp[i];
							if (item != null && item.GetDataID() == curID)
							{
                                count = this.ConsumeItemBase(item as ItemEntity, count, consumeLocally);
							}
						}
					}
				}
			}
			
			return count <= 0;
		}

        /// <summary>
        /// Returns how many are still needed after this stack.
        /// </summary>
        public int ConsumeItemBase(ItemEntity item, int count = 1, bool consumeLocally = false)
        {
            if (item != null)
            {
                // Strictly greater: a stack equal to count is used up and removed rather than left
                // at 0.
                if (item.GetCount() > count)
                {
                    item.OnConsume((short)count, consumeLocally);
                    count = 0;


                    // send change info
                    int idx = mImp.GetItemIdx(item);
                    if (idx >= 0)
                    {
                        // Sent only when the stack is still in this inventory, since the item may
                        // come from elsewhere.
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, idx);
                    }
                }
                else
                {
                    // item got used up
                    count -= (int)item.GetCount();
                    this.RemoveItem(item);
                    item.Remove();
                }
            }
            return count;
        }

		// Check if the inventory contains the specified item.
		public bool ContainsItem(int itemID, uint count, byte level, bool includingElites)
		{
			return mImp.ContainsItem(itemID, count, level, includingElites);
		}

		// Check if the inventory contains the specified item type.
		public bool ContainsItemOfType(EItemType itemType)
		{
			return mImp.ContainsItemOfType(itemType);
		}

		public uint GetItemCount(int itemID, bool inludingElites, byte levelInclusive = 0)
		{
			return mImp.GetItemCount(itemID, inludingElites, levelInclusive);
		}

		// Clear all items in inventory.
		public void Clear()
		{
			// Items are dropped without OnUnselect; HoldSelected then clears the hold group
			// because the selected slot is empty, and -1 tells listeners to refresh every slot.
			mImp.Clear();
			this.HoldSelected();
			GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, -1);
		}

		// Swap two items' position in inventory.
		public bool Swap(int from, int to)
		{
			if (!mActive)
			{
				return false;
			}

			// Moving a slot onto itself is refused before InventoryImp is asked.
			if (from == to)
				return false;

			if (mImp.Swap(from, to))
			{
				ItemBase selectedTool = null;
				// Picks the item now sitting in the slot other than the selected one. Its use is
				// ended and it is unselected, then Select re-selects whatever is now in the
				// selected slot.
				if (from == CurrentSelect)
				{
					selectedTool = mImp[to];
				}
				else if (to == CurrentSelect)
				{
					selectedTool = mImp[from];
				}

				if (selectedTool != null)
				{
					if (selectedTool.IsBeingUsed())
						selectedTool.OnUseDone();

					selectedTool.OnUnselect();
					this.Select(this.CurrentSelect);
				}

                // A fold can empty the source stack, and a zero-count item left in from is
                // removed.
                if (mImp[from] != null && mImp[from].GetCount() == 0)
                {
                    this.RemoveItem(mImp[from]);
                }

				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, from);
				GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, to);
				
				return true;
			}

			return false;
		}

		// send regular items to hold group correspondingly
		public void HoldSelected()
		{
			// Without a hold group there is nothing to update.
			if (this.mOwner.GetHoldGroup() == null)
			{
				return;
			}

			// Non-ItemEntity items, and an empty slot, clear the hold group instead of being held.
			ItemEntity item = this.GetCurrentSelectItemBase() as ItemEntity;
			if (item != null)
			{
				this.mOwner.GetHoldGroup().Hold(item);
			}
			else
			{
				this.mOwner.GetHoldGroup().Clear();
			}
		}

		// Select a specified slot to be current operational one.
		public bool Select(int slot)
		{
			// When inactive the selection does not change and false is returned.
			if (!mActive)
			{
				return false;
			}

			// Only a real change of slot ends use on the old item, unselects it and tells the
			// owner. Selecting the same slot again still re-runs OnSelect, hold and the tutorial
			// check below.
			if (slot != mCurrentSelect)
			{
				ItemBase item = GetCurrentSelectItemBase();
				if (item != null)
				{
					if (item.IsBeingUsed())
						item.OnUseDone();

					
					item.OnUnselect();
				}
				mCurrentSelect = slot;
				if (this.Owner != null)
				{
					Owner.OnInventorySelectedSlotChange();
				}
			}

			ItemBase itemSelected = GetCurrentSelectItemBase();
			if (itemSelected != null)
			{
				itemSelected.OnSelect();

				if (itemSelected.GetItemType() != EItemType.ETool)
				{
					ItemEntity item = itemSelected as ItemEntity;
					// LevelList and CountList are read in step by the same index.
					for(int i=0; i<item.LevelList.Count; ++i)
					{
						BSLog.GeneralLog("[Iventory.Select]lv:{0},count:{1}", item.LevelList[i], item.CountList[i]);
					}
				}
			}
			else
			{
				// An empty selected slot sets the hand back to Tool_0H.
				mOwner.SetAnimHand(EToolHand.Tool_0H);
			}
			this.HoldSelected();
            CheckHoldItemTutorial();
			return true;
		}

		/// <summary>
		/// Use selected this instance.
		/// </summary>
		public bool Use()
		{
			ItemBase item = this.GetCurrentSelectItemBase();
			if (item != null)
			{
				// When the item cannot be used, the owner's charge level is cleared. An empty slot
				// returns false without clearing it.
				if (item.CanUse())
				{
                    item.OnUse();
					return true;
				}
                else
                {
                    this.mOwner.ClearUseChargeLevel();
                }
			}

			return false;
		}

		public void UseDone()
		{
			ItemBase item = this.GetCurrentSelectItemBase();
			if (item != null)
			{
				item.OnUseDone();
			}
		}

		// Check if the specified tile can respond to staged operation or not.
		public bool IsTargetOperable(MatchGrid.Cell cell)
		{
			// An inactive inventory reports every target as not operable.
			if (!mActive)
			{
				return false;
			}

			ItemBase item = GetCurrentSelectItemBase();
			if (item != null)
			{
				return item.IsTargetOperable(cell);
			}

			// take id as empty hand
			return true;
		}

		// Affect target.
		public bool AffectTarget()
		{
			ItemBase item = GetCurrentSelectItemBase();
			// Only acts while the selected item is in use. A slot event is sent only when the
			// effect changed the stack count.
			if (item != null && item.IsBeingUsed())
			{
                uint originalCount = item.GetCount();
				item.OnAffectTarget();
                if (originalCount != item.GetCount())
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, this.mCurrentSelect);
                }
				return true;
			}

			return false;
		}

		public bool CanDrop()
		{
			if (!mActive)
			{
				return false;
			}

			ItemBase item = GetCurrentSelectItemBase();
			return item != null && item.CanDrop();
		}

		public bool DropToGround(int targetIdx, Vector3 pos)
		{
			// Works on any slot index, not just the selected one, and does not check mActive.
			// Taking the item out of the slot is left to OnDrop.
			ItemBase item = mImp.GetAllItemSlots()[targetIdx];
			if (item != null)
			{
				item.OnDrop(pos);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Applies a slot state received as raw values. For tools param is durability; for other
		/// items it is the count passed to CreateItem or SetLevelCountList.
		/// </summary>
		public void SetItemDirect(int slot, uint itemID, uint param, byte[] levelList, byte[] countList)
		{
			ItemBase oldItem = mImp[slot];
			// A zero param empties the slot through RemoveItem, which does nothing while the
			// inventory is inactive.
			if (param == 0)
			{
				// remove the item that is in the field directly
				if (oldItem != null)
					RemoveItem(oldItem);
				return;
			}

			// The same data ID is updated in place, so selection and identity are kept.
			if (oldItem != null && oldItem.GetDataID() == itemID)
			{
				// same item with level update
				if (ItemBase.IsToolID(itemID))
				{
					ToolEntity tool = oldItem as ToolEntity;
					tool.Durability = param;

					GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot, param);
				}
				else
				{
					ItemEntity item = oldItem as ItemEntity;
					item.SetLevelCountList(levelList, countList, (int)param);

					GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, slot);
					if (slot == mCurrentSelect)
						this.HoldSelected();
				}

				return;
			}
			
			// A different or missing item is replaced by a newly created one through
			// SetItemDirect.
			ItemBase newItem = null;
				
			if (ItemBase.IsToolID(itemID))
			{
				newItem = ItemManager.instance.CreateTool(itemID, mOwner, param);
			}
			else
			{
				ItemEntity entity = ItemManager.instance.CreateItem(itemID, mOwner, (short)param);
				entity.SetLevelCountList(levelList, countList);
				
				newItem = entity;
			}
			
			SetItemDirect(newItem, slot);
		}

        // countNeeded means count in total before folding by level that greater than 0
		public ItemBase[] SeperateLowLevelItems(ushort itemID, short count)
        {
            List<ItemBase> seperatedItems = new List<ItemBase>();
            // Tools are taken whole, one tool per needed unit, and each is returned as its own
            // entry.
            if (ItemBase.IsToolID(itemID))
            {
                // check if tool
                short countNeeded = count;
                for (int i = 0; i < mImp.Capacity; ++i)
                {
                    ItemBase item = mImp[i];
                    if (item != null && item.GetDataID() == itemID)
                    {
                        // found
                        this.RemoveItem(item);
                        seperatedItems.Add(item);
                        --countNeeded;
                        if (countNeeded == 0)
                            break;
                    }
                }

                // A shortfall is only logged; the tools already removed are still returned.
                if(countNeeded > 0)
                {
                    SolneZa.BSLog.GeneralError("[SeperateLowLevelItems]item is not enough!");
                }
            }
            else
            {
                // Whole stacks no larger than the need are detached. The first stack larger than
                // the need is split from the front with SeperateFromFront. Detached parts are
                // folded into one entity, and a new entry starts only when a fold leaves a
                // remainder. Example: need 10 with stacks of 4 and 8: the 4-stack is taken, 6 are
                // split from the 8-stack and folded in, giving one entity of 10 if the fold limit
                // allows.
                short countNeeded = count;
                ItemEntity entityToAdd = null;
                for (int i = 0; i < mImp.Capacity; ++i)
                {
                    ItemEntity entity = mImp[i] as ItemEntity;
                    if (entity == null)
                        continue;
                    if (entity.GetDataID() != itemID)
                        continue;

                    if (entity.GetCount() <= countNeeded)
                    {
                        countNeeded -= (short)entity.GetCount();
                        this.RemoveItem(entity);
                        if (entityToAdd == null)
                        {
                            entityToAdd = entity;
                            seperatedItems.Add(entityToAdd);
                        }
                        else
                        {
                            entityToAdd.Fold(entity, true);
                            if (entity.GetCount() == 0)
                                entity.Remove();
                            else
                            {
                                entityToAdd = entity;
                                seperatedItems.Add(entityToAdd);
                            }
                        }
                    }
                    else
                    {
                        ItemEntity entityNew = entity.SeperateFromFront(countNeeded);
                        // The split stack stays in its slot with a smaller count, so only a change
                        // event is sent.
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, i);

                        if (entityToAdd == null)
                        {
                            entityToAdd = entityNew;
                            seperatedItems.Add(entityToAdd);
                        }
                        else
                        {
                            entityToAdd.Fold(entityNew, true);
                            if (entityNew.GetCount() == 0)
                                entityNew.Remove();
                            else
                            {
                                entityToAdd = entityNew;
                                seperatedItems.Add(entityToAdd);
                            }
                        }
                        countNeeded = 0;
                    }

                    if (countNeeded <= 0)
                        break;
                }

                if (countNeeded > 0)
                {
                    SolneZa.BSLog.GeneralError("[SeperateLowLevelItems]item is not enough!");
                }
            }

            // null, not an empty array, means nothing matched.
            if (seperatedItems.Count > 0)
            {
                return seperatedItems.ToArray();
            }

            return null;
        }

        // Sort items in current inventory.
        public void Sort()
        {
            // The old selection is unselected before sorting, because the selected index may hold
            // a different item afterwards.
            ItemBase item = GetCurrentSelectItemBase();
            if (item !=  null)
            {
                item.OnUnselect();
            }
            mImp.Sort();
            // Re-selects the same index, which may now hold a different item, and refreshes the
            // hold group.
            Select(mCurrentSelect);

            GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.ITEM_INVENTORY_SLOT_CHANGE, -1);
        }

        // Find a specified by name item index in this inventory.
        public int FindItem(uint itemID)
        {
            // Returns the first slot with that data ID, or -1.
            for (int i=0; i<mImp.Capacity; i++)
            {
                ItemBase item = mImp[i];
                if (item != null && item.GetDataID() == itemID)
                {
                    return i;
                }
            }

            return -1;
        }

        // Check if the space left is enough to fold the specified item in.
        public bool CanFoldItem(ItemBase item)
        {
            // Adds up room slot by slot and returns true once it covers the item's count. Example:
            // max fold 99 and 150 to place: a same-item stack of 80 adds 19, then two empty slots
            // add 99 each, and at 217 it returns true. The container's fold-count override is not
            // considered.
            int countLeft = 0;
            int maxCount = (int)item.GetMaxFoldCount();
            for(int i=0; i<mImp.Capacity; ++i)
            {
                var slotItem = mImp[i];
                if (slotItem == null)
                {
                    countLeft += maxCount;
                }
                else if (slotItem.IsSameItem(item))
                {
                    countLeft += maxCount - (int)slotItem.GetCount();
                }

                if (countLeft >= (int)item.GetCount())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Total room for this data ID across all slots, with no cap. Tools get room 1 per slot,
        /// non-tools MaxFoldCount from ItemData. Matching is by data ID rather than IsSameItem.
        /// </summary>
        public int GetCanFoldItemCount(ushort itemDataID)
        {
            int countLeft = 0;
            int maxCount = 0;
            if (ItemBase.IsToolID(itemDataID))
            {
                maxCount = 1;
            }
            else
            {
                ItemData data = ItemManager.instance.GetItemData(itemDataID);
                maxCount = data.MaxFoldCount;
            }
            for (int i = 0; i < mImp.Capacity; ++i)
            {
                var slotItem = mImp[i];
                if (slotItem == null)
                {
                    countLeft += maxCount;
                }
                else if (slotItem.GetDataID() == itemDataID)
                {
                    countLeft += maxCount - (int)slotItem.GetCount();
                }
            }
            return countLeft;
        }

        /// <summary>
        /// Starts a one-time tutorial when the selected tool is a watering can, axe or pickaxe;
        /// other items start nothing.
        /// </summary>
        private void CheckHoldItemTutorial()
        {
            ItemBase item = GetCurrentSelectItemBase();
            if (item != null && item.GetItemType() == EItemType.ETool)
            {
                var tool = item as ToolEntity;
                if (tool.GetData().ToolType == EToolType.ETool_WaterCan)
                {
                    FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_HoldWaterCan_);
                }
                else if (tool.GetData().ToolType == EToolType.ETool_Axe)
                {
                    FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_HoldAxe_);
                }
                else if (tool.GetData().ToolType == EToolType.ETool_Pickaxe)
                {
                    FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_HoldHammer_);
                }
            }
        }
	}
}
