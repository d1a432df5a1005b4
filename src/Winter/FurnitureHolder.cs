/*
 * Furniture on a grid box that can also work as a storage box. SceneSpawn spawns the content
 * entity. When the harvest item's data gives a capacity from 1 to 254, it also builds an
 * InventoryImp of that size. Adding, folding, swapping, removing and server-driven slot updates
 * all go through that inventory. Each changed slot then raises STORAGE_BOX_DATA_CHANGED and is
 * redrawn as a client pickup attached to a hold point of the current stage. CanCollect decides
 * whether the furniture may be picked up, and the tip and stall helpers read the same content,
 * layer and rotation state.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneZa;
using COW;

namespace Winter
{
	/** 家具箱
	 *  
	 *  
	 */ 
	public class FurnitureHolder : BoxElement, ITipInfoProvider_FurnitureBasic, ITipInfoProvider_Common
	{
		public FurnitureHolder():base(){}
		public static int MAX_SLOTS_LV0 = 15;

		public bool IsAnimalSetFreeFacility;

		protected InventoryImp mInventoryImp;
		/// <summary>
		/// SceneSpawn sets this only when the spawned stage has hold points; while it is false,
		/// DisplayInventory(slot) draws nothing.
		/// </summary>
		public bool ShouldShowInventory;
		/// <summary>
		/// Slot count taken from the harvest item's data; it stays 0 unless SceneSpawn finds that
		/// data, and it bounds which slots DisplayInventory and GetNearbyInventorySlot accept.
		/// </summary>
		protected int mCapacity;
		protected MenuTrigger mMenuTrigger;

		Vector3 mPickupPosBeforeCollected = Vector3.zero;
		
		public override void InitElementType()
		{
			mType = EBoxElementType.FurnitureHolder;
		}
		
		public InteractEntity Furniture
		{
			get { return mContent; }
		}

		public bool IsStall()
		{ 
			// Content whose DataID is 55 counts as a stall; with no content spawned this is false.
			// CanCollect refuses stalls that have an inventory, and GetStallOwnerPos works only
			// for stalls.
			if (mContent != null) {
				return (mContent.DataID == 55);
			}
			return false;
		}

		public Vector3 PickupPosBeforeCollected 
		{
			get{ return mPickupPosBeforeCollected; }
			set{ mPickupPosBeforeCollected = value; }
		}

		public int Capacity
		{
			get { return mCapacity; } 
		}

	    /** 是不是箱子：容量大于0且小于255
	        */
		public bool IsStorageBox()
		{
			// Same range test SceneSpawn uses before creating the inventory, so both 0 and 255
			// mean no storage.
			return Capacity > 0 && Capacity < 255;
		}

        //是否物品箱是空的
		public bool IsEmpty()
		{
			// A holder without an inventory reports not empty here and full in IsFull, so neither
			// an emptiness check nor a room check passes for it.
			if (mInventoryImp == null)
				return false;
			return mInventoryImp.IsEmpty();
		}

        //是否物品箱是满的
		public bool IsFull()
		{
			if (mInventoryImp == null)
				return true;
			return mInventoryImp.IsFull();
		}

        /** 能否折叠物品
             * @param itemDataID：物品ID
             */
		public bool CanFoldItem(int itemDataID)
		{
			if (mInventoryImp == null)
				return false;
			// Returns true at the first foldable stack with the same data ID that is still below
			// its fold limit. For example, with a limit of 20, stacks of 20 and 7 give true at the
			// 7, because full matching stacks are skipped rather than ending the search.
			for (int i = 0; i < mInventoryImp.Capacity; i++)
			{
				if (mInventoryImp[i] != null && mInventoryImp[i].IsFoldable() && mInventoryImp[i].GetDataID() == itemDataID)
				{
					ItemEntity item = (mInventoryImp[i] as ItemEntity);
					if (item.GetCount(0) < item.GetMaxFoldCount())
						return true;
				}
			}
			return false;
		}
		
		/** 服务器创建家具
         * 生成参数又能获取
         */ 
		public override InteractEntity SceneSpawn(MatchGrid grid, ushort eliteItemID = 0)
		{
			// Returns null without spawning when the manager is missing, Position has no grid
			// cell, or InteractID has no entity data. Otherwise it returns Furniture even when no
			// inventory gets created.
			if (InteractEntityManager.Instance() == null)
				return null;
			
			MatchGrid.Cell cell = grid.GetCellByPosition(Position);
			if (cell == null)
				return null;
			//如果没有该交互物的数据
			Dictionary<ushort, InteractEntityData> dataDict = InteractEntityManager.Instance().GetData();
			if (!dataDict.ContainsKey(InteractID))
			  return null;
			
			//启动出生交互物。
			SpawnInteract(InteractID, InitStageIndex, false, 0);

			// Capacity comes from the harvest item's data, not the entity data. For example,
			// Capacity 12 makes a 12-slot inventory, while 0 or 255 leaves mInventoryImp null so
			// the null checks in IsEmpty, IsFull, AddItem and RemoveItem apply.
			int harvestID = mContent.HarvestItemID;
			ItemData data = ItemManager.instance.GetItemData((uint)harvestID);
            if (data != null) //策划资源表获取道具容量
            {
                mCapacity = data.Capacity;
            }
            //如果箱子可以放东西，也就是说是家具箱
			if (mCapacity > 0 && mCapacity < 255)
			{
                //创建库存,参数为库存大小
				mInventoryImp = new InventoryImp(mCapacity);
                //重载foldsize大小
				mInventoryImp.OverrideMaxFoldCount(data.Inventory_MaxFoldCount);
                //如果当前阶段有放置物品的挂点，就显示库存
				ShouldShowInventory = mContent.CurrentStage.mStageDefData.PickUpHolderCapacity > 0;
			}
			return Furniture;
		}
	
		
		/** 能否收集
         * 检查背包有没有空位
         * 家具箱中是否有物品
         * 家具上是否有人
         */
        public override bool CanCollect(Player p, ItemBase itemInHand, bool showTip = false)
		{
			// Checks run in a fixed order and stop at the first failure. Only the busy,
			// full-inventory, non-owner, items-inside and person-on checks raise a floating text,
			// and only when showTip is set.
			if (!base.CanCollect(p, itemInHand))
			{
				return false;
			}
			//itemInHand不为空。就是手上有拿的道具了
			if (itemInHand != null && itemInHand.GetItemType() != EItemType.ENothing)
			{
                //手上拿的道具ID和采摘道具是否一致
				if (Content.HarvestItemID != itemInHand.GetDataID())
				{
                    //不一致表示不能收集
					return false;
				}
				//拿起的物品达到堆叠最大限度数了就不能收集
				if (itemInHand.GetCount(0) >= itemInHand.GetMaxFoldCount())
				{
					return false;
				}
			}

			// A chemical reaction registered under this holder's GlobalUniqueID that is not yet
			// done blocks collecting.
			ActiveChemReaction chemReaction = ChemReactionManager.Instance.GetActiveChemReaction(GlobalUniqueID);
			if (chemReaction != null && !chemReaction.IsDone())
			{
                //家具箱处于忙碌状态
				if (showTip)
				{
					GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TsiU.TSingleton<LocManager>.instance.DoLoc("WTXT_FURNITURE_REACTION_BUSY"));
				}
				return false;
			}

			//库存满
			if (p.GetInventory().IsFull())
			{
				if (showTip)
				{
					GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TsiU.TSingleton<LocManager>.instance.DoLoc("WTXT_INVENTORY_FULL"));
				}
				return false;
			}

			// Only the farm's owner may collect furniture.
			if (!FarmManager.instance.IsFarmOwner(p))
			{
				if (showTip)
				{
					GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TsiU.TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_FURNITURE"));
				}
				return false; 
			}

			if (mInventoryImp != null)
			{
				// A stall with an inventory can never be collected, even when its inventory is
				// empty.
				if (IsStall())
					return false;

				//家具箱中是否有物品
				if (!mInventoryImp.IsEmpty())
				{
					if (showTip)
					{
						GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TsiU.TSingleton<LocManager>.instance.DoLoc("WTXT_FURNITURE_ITEM_IN"));
					}
					return false;
				}
			}

			// Off the Normal layer, collecting is refused while any other player stands on this
			// furniture. It is also refused while the collecting player stands on it and their own
			// cell is empty ground or water.
			if (mLayer != EBoxElementLayer.Normal)
			{
				//家具上有人
				Match match = GameFacade.CurrentMatch();

				foreach (KeyValuePair<PlayerID, Player> p1 in match.GetPlayers())
				{
					Player p2 = p1.Value;
					if (p2.IsStandingOn(this) && p2 != p)
					{
						if (showTip)
						{
							GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, TsiU.TSingleton<LocManager>.instance.DoLoc("WTXT_FURNITURE_PERSON_ON"));
						}
						return false;
					}
				}

				//玩家
				if (p.IsStandingOn(this) && p.CurrentMatchGrid != null)
				{
					MatchGrid.Cell destCell = p.CurrentMatchGrid.GetCellByPosition(p.Position);
					if (destCell.groundType == EGroundType.EEmpty || destCell.IsWater())
						return false;
				}
			}
			return true;
		}

		public override void PreContentSpawn(InteractEntity interactEntity)
		{
			base.PreContentSpawn(interactEntity);
			
			// Registering the listener here makes every stage change redraw the hold points
			// through OnStageChanged.
			Content.AddEventListener(EInteractEventType.EOnChangeStage, new InteractEntity.InteractEvent(OnStageChanged));
		}

        //状态监听刷新
		public void OnStageChanged(InteractEntity content, params object[] data)
		{
			if (ShouldShowInventory)
			{
				DisplayInventory();
			}
		}

		public override void OnContentSpawn(InteractEntity interactEntity)
		{
			base.OnContentSpawn(interactEntity);

			// May be null when no child carries a MenuTrigger.
			mMenuTrigger = GetComponentInChildren<MenuTrigger>();
		}

		public ItemBase[] GetAllItemSlots()
		{
			// Returns null, not an empty array, when there is no inventory.
			if (mInventoryImp == null) return null;
			return mInventoryImp.GetAllItemSlots();
		}
		
		public ItemBase GetBySlot(int slot)
		{
			// Needs an existing inventory and a slot inside its capacity, since there is no null
			// check here.
			return mInventoryImp[slot];
		}

        /** 将可叠加的物品合并到家具箱/加工厂,找到最先可以放得下的slotIndex，把物品道具插入道具,并且发送管理器通知。
             *  		 
             */
		protected int AddFoldableItem(ItemBase newItem)
		{
			// Keeps folding after partial successes and returns the slot where the item's count
			// reaches zero. For example, 30 items with room for 10 in slot 0 and 25 in slot 3 end
			// in slot 3. A result of -1 means some count remains in newItem.
			for (int i = 0; i < mInventoryImp.Capacity; i++)
			{
				// not neccessary to jump out after success like below
				if (FoldItemToSlot(newItem, i))
				{
                    //空表示给道具插入道具，已经完成了
					if (newItem.GetCount(0) == 0) 
						return i;
				}
			}
			return -1;
		}

        /** 将物品插入一个空的物品箱中，返回插入格子的索引
             * 如果这些可叠加物品还有剩余则合并到另一个格子
             * 存放完成后，如果没有剩余则返回：存放取得格子index
             */
		protected int AddItemToEmpty(ItemBase item)
		{
			// A non-foldable item stops at the first empty slot it takes; a foldable one keeps
			// filling empty slots until its count is zero.
			for (int i = 0; i < mInventoryImp.Capacity; i++)
			{
				if (AddItemToEmptySlot(item, i))
				{
                    //处理如果这些可叠加物品还有剩余则合并到另一个格子not neccessary to jump out after success like below
					if (!item.IsFoldable() || item.GetCount(0) == 0)
                        return i;  //返回插入格子的索引
				}
			}
			return -1;
		}
		
		public bool FoldItemToSlot(ItemBase item, int slot)
		{
			// A successful slot change both raises the storage event and redraws that slot's hold
			// point, so listeners and the scene see the same state.
			if (mInventoryImp.FoldItemToSlot(item, slot))
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot);
				DisplayInventory(slot);
				return true;
			}
			return false;
		}
		
		public bool AddItemToEmptySlot(ItemBase item, int slot)
		{
			if (mInventoryImp.AddItemToEmptySlot(item, slot))
			{
                //触发库存刷新事件
			    GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot);
				DisplayInventory(slot);
				return true;
			}
			return false;
		}
		
        /** 添加道具
             * @return取得从哪个slotIndex获取道具
             */ 
		public int AddItem(ItemBase item)
		{
			// Foldable items first merge into existing stacks, and only the remainder goes to
			// empty slots. A result of -1 means there is no inventory or the item was not fully
			// placed.
			if (mInventoryImp == null)
				return -1;
			
			int index = -1;
			if (item.IsFoldable())
			{
                //非空即返回插入位置的索引
				index = AddFoldableItem(item);
				if (index != -1)
					return index;
			}
            /* 处理如果这些可叠加物品还有剩余则合并到另一个格子，返回插入格子的索引
            *  not neccessary to jump out after success like below*/ 
            return AddItemToEmpty(item);
		}
		
		public void SetItemDirect(ItemBase item, int slot)
		{
			// Count is adjusted from the slot's old content before it is overwritten. Empty to
			// item adds one, item to null subtracts one, and replacing one item with another
			// leaves Count unchanged.
			if (mInventoryImp[slot] == null && item != null)
			{
				mInventoryImp.Count++;
			}
			else if (item == null && mInventoryImp[slot] != null)
			{
				mInventoryImp.Count--;
			}
			mInventoryImp[slot] = item;
			DisplayInventory(slot);
            //这个方法给家具箱的道具的库存更新，触发更新方法，可以触发界面处理吧
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot);
		}
		
        /** 移除家具箱道具
             * 触发时间
             * 移除对应格子的道具
             */ 
		public bool RemoveItem(ItemBase item)
		{
			if (mInventoryImp == null)
				return false;
			
			// The inventory returns the emptied slot or -1; only on success is the event raised
			// and that slot's displayed pickup destroyed.
			int slot = mInventoryImp.RemoveItem(item);
			if (slot != -1)
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot);
				RemovePickupEntityInSlot(slot);
                //清除道具表现到家具箱中
			}
			return slot != -1;
		}
		
		public bool Swap(int from, int to)
		{
			// Swapping a slot with itself is refused.
			if (from == to) return false;
			if (mInventoryImp.Swap(from, to))
			{
				// If the swap leaves a zero-count stack in from, as when it merged fully into to,
				// that stack is removed.
				if (mInventoryImp[from] != null && mInventoryImp[from].GetCount(0) == 0)
				{
					RemoveItem(mInventoryImp[from]);
				}
				DisplayInventory(from);
				DisplayInventory(to);	
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, from);
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, to);
				return true;
			}
			return false;
		}
		
        /** 表现道具装备家具箱
             * 
             */ 
		public void DisplayInventory()
		{
			// Loops over the stage's hold point count, not the inventory capacity; the per-slot
			// overload ignores slots at or past mCapacity.
			for (int i = 0; i < mContent.CurrentStage.mStageDefData.PickUpHolderCapacity; i++)
			{
				DisplayInventory(i);
			}
		}
		
		public void DisplayInventory(int slot)
		{
			if (mInventoryImp == null)
			{
				BSLog.GeneralError("FurnitureHolder DisplayInventory but mInventoryImp is null?");
				return;
			}
			
			if (!ShouldShowInventory) return;
			
			// Slots at or past mCapacity have no inventory slot to show.
			if (slot >= mCapacity)
				return;
			
			ItemBase item = GetBySlot(slot);
            //获取对应格子的物品
            //不为空，物品的类型不能为家具，要为道具
			if (item != null && item.GetItemType() != EItemType.EItem_Furniture)
			{
                //找到要放物品的那个家具箱的位置transform
                Transform holderTF = mContent.CurrentStage.GetPickupHolder(slot);
				// With a hold point present, the slot is shown as a new client-side pickup. It
				// carries the item's data ID and count, is tagged with its slot, is attached to
				// the hold point and is dropped at that point's position.
				if (holderTF != null)
				{
                    //返回下一个物品ID
                    ushort id = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_ClientPickup);
                    //创建pickup类型道具
                    PickupEntity pickupEntity = PickupEntity.CreatePickup(id, (uint)item.GetDataID(), item.GetCount(0), null, null);
					pickupEntity.IsInventoryItemDisplay = true;
					pickupEntity.SlotInInventory = slot;

					//道具装备家具箱
					mContent.CurrentStage.AttachPickupToHolder(slot, pickupEntity, false);
                    //表现产生道具。pickupEntity:pickup类型道具
					OwnerGrid.DropPickup(pickupEntity, holderTF.position);
				}
			}
			else
			{
                //移除掉家具箱里表现用的道具
				PickupEntity pickupEntity = mContent.CurrentStage.RemoveHoldingPickup(slot);
				if (pickupEntity != null)
				{
					pickupEntity.Die();
				}
			}
		}

		private void RemovePickupEntityInSlot(int slot)
		{
			PickupEntity pickupEntity = mContent.CurrentStage.RemoveHoldingPickup(slot);
			if (pickupEntity != null)
			{
				pickupEntity.Die();
			}
		}

		public int GetNearbyInventorySlot(Vector3 position)
		{
			// minDist starts at 1.0 and is compared with squared distance, so only hold points
			// within one unit horizontally and 1.5 vertically qualify. For example, a point 0.6
			// away gives 0.36 and qualifies, while one 1.2 away gives 1.44 and does not.
			float minDist = 1.0f;
			int nearestIdx = -1;
			for (int i = 0;i < mContent.CurrentStage.mStageDefData.PickUpHolderCapacity; i++)
			{
				Transform holderTF = mContent.CurrentStage.GetPickupHolder(i);
				if (holderTF == null)
				{
					continue;
				}
				Vector3 delta = holderTF.position - position;
				
				if (Mathf.Abs(delta.y) < 1.5f)
				{
					delta.y = 0.0f;
					
					float distance = Vector3.SqrMagnitude(delta);
						
					// Using >= lets a later hold point win a tie.
					if (minDist >= distance)
					{
						nearestIdx = i;
						minDist = distance;
					}
				}
			}

			// A nearest hold point beyond the inventory's capacity is not a usable slot.
			if (nearestIdx >= mCapacity)
				return -1;
			
			return nearestIdx;
		}

		public void SetInventoryItemDirect(int slot, uint itemID, uint param, byte[] levelList, byte[] countList)
		{
			ItemBase oldItem = mInventoryImp[slot];
			// param is a count for items and a durability for tools; a value of 0 clears the slot.
			int count = (int)param; //数量
			if (param == 0)
			{
				//移除掉家具箱里表现用的道具
				if (oldItem != null)
				{
					RemoveItem(oldItem);
					DisplayInventory(slot);
				}
				return;
			}

            //如果新道具和在家具箱格子里的旧道具相同
			if (oldItem != null && oldItem.GetDataID() == (long)itemID)
			{
				// A matching data ID updates the existing object in place. Tools take param as
				// durability and the event carries it; other items take the level and count lists,
				// and the held pickup shows the new count.
				if (ItemBase.IsToolID(itemID))
				{
					ToolEntity oldTool = oldItem as ToolEntity;
					oldTool.Durability = param;
					GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot, param);
				}
				//针对道具，果实，狗粮等更新数量
				else
				{
					ItemEntity oldItemEntity = oldItem as ItemEntity;
					oldItemEntity.SetLevelCountList(levelList, countList, count);
                    //获取家具箱显示的道具
					PickupEntity pickupEntity = mContent.CurrentStage.GetHoldingPickup(slot);
					if (pickupEntity != null)
					{
						pickupEntity.Count = param;
					}
					//更新数量
					GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, slot);
				}
			}
			else
			{
				//道具装备家具箱
				PickupEntity pickupEntity = mContent.CurrentStage.GetHoldingPickup(slot);
				// A different item replaces the old one. The held pickup is removed first, then a
				// new tool or item is built from param, and SetItemDirect stores it, raises the
				// event and redraws before the slot is drawn again.
				if (pickupEntity != null)
				{
					RemovePickupEntityInSlot(slot);
				}
			
				ItemBase newItem = null;
				if (ItemBase.IsToolID(itemID))
				{
					//工具
					newItem = ItemManager.instance.CreateTool(itemID, null, param);
				}
				//果实
				else
				{
					ItemEntity newItemEntity = ItemManager.instance.CreateItem(itemID, null, (short)param, 1);
					newItemEntity.SetLevelCountList(levelList, countList);
					newItem = newItemEntity;
				}

				//更新服格子对应的道具
				SetItemDirect(newItem, slot);
				DisplayInventory(slot);
			}
		}

		public void Sort()
		{
			mInventoryImp.Sort();
			// Raises a single event with -1 instead of a slot index and redraws no hold points.
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.STORAGE_BOX_DATA_CHANGED, -1);
		}

		#region ITipInfoProvider
		public override bool TipIsValid(ETipType tipType)
		{
			Player localPlayer = GameFacade.CurrentLocalPlayer();
			if (tipType == ETipType.FurnitureBasic)
			{
				// The basic tip shows whenever the local player is focused on this; the use tip
				// additionally needs the Normal layer.
				if (localPlayer != null && localPlayer.IsFocusedOn(this))
					return true;
				else
					return false;
			}
			else if (tipType == ETipType.UseTip)
			{
				if (mLayer != EBoxElementLayer.Normal)
				{
					return false;
				}
				if (localPlayer != null && localPlayer.IsFocusedOn(this))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			// Any other tip type is never valid.
			return false;
		}
		
		public string TipGetName()
		{
			// Returns an empty name when the furniture is not spawned, the configuration manager
			// is missing, or the harvest item ID is -1.
			if (Furniture == null || ConfigDataManager.instance == null || Furniture.HarvestItemID == -1)
				return string.Empty;
			
			return Furniture.GetLocalizedName();
		}

        //返回提示用的工具类型
		public override EToolType TipGetToolDataID()
		{
            // Furniture on the Normal layer hints the pickaxe; every other layer gets no tool
            // hint.
            if (mLayer == EBoxElementLayer.Normal)
            {
                return EToolType.ETool_Pickaxe;
            }
			return EToolType.ETool_Invalid;
		}
		#endregion
		
		public bool GetStallOwnerPos(out Vector3 pos, out Quaternion rotation)
		{
			// Only stalls have an owner position; other furniture gets zero, identity and false.
			if (!IsStall())
			{
				pos = Vector3.zero;
				rotation = Quaternion.identity;
				return false;
			}
			
			Vector3 deltaOffset = Vector3.zero;
			rotation = Quaternion.identity;
			// Each rotation places the point one unit from Position on one axis and turns it to
			// face back toward Position. For example, Rot_90 offsets by -1 on x and yaws 90
			// degrees to look along +x. Any other value leaves a zero offset and identity.
			switch (mRotType)
			{
			case EBoxRotType.Rot_0:
				deltaOffset = new Vector3(0, 0, 1);
				rotation = Quaternion.Euler(0, 180, 0);
				break;
			case EBoxRotType.Rot_90:
				deltaOffset = new Vector3(-1, 0, 0);
				rotation = Quaternion.Euler(0, 90, 0);
				break;
			case EBoxRotType.Rot_180:
				deltaOffset = new Vector3(0, 0, -1);
				rotation = Quaternion.identity;
				break;
			case EBoxRotType.Rot_270:
				deltaOffset = new Vector3(1, 0, 0);
				rotation = Quaternion.Euler(0, 270, 0);
				break;
			}
			
			pos = Position + deltaOffset;	
			return true;
		}

	}
}
