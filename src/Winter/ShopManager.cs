/*
 * Provides the shop logic between the static configuration tables and the local player. It reads
 * tool and item definitions from ConfigDataManager, merges and sorts them for shop lists, and
 * carries out buying, selling and stack splitting. Each buy or sell step fetches the definition,
 * gets the current local player, checks level, lock and gold, and changes gold and inventory. It
 * then pushes the player state to the server through SaveLoadManager. Tools and ordinary items
 * live in separate tables, and ItemBase.IsToolID picks the table for a given ID.
 */
using System;
using System.Collections.Generic;
using SolneZa;
using COW;

namespace Winter
{
	public class ShopManager
    {
        private static ShopManager mInstance = null;

        /// <summary>
        /// Created on first read, with no locking, and then shared by every caller.
        /// </summary>
        public static ShopManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ShopManager();
                }
                return ShopManager.mInstance;
            }
        }

        public Dictionary<string, List<ItemDataBase>> ShopCategory = new Dictionary<string, List<ItemDataBase>>();

        public List<ToolData> GetToolDataList()
        {
            List<ToolData> ret = ConfigDataManager.instance.GetDataList<ToolData>();
            return ret;
        }

        public List<ToolData> GetToolDataListWithSort()
        {
            List<ToolData> ret = ConfigDataManager.instance.GetDataList<ToolData>();
            // Sorts in place whatever list GetDataList returned, using the element type's default
            // ordering.
            ret.Sort();
            return ret;
        }

        public List<ItemData> GetItemDataList()
        {
            List<ItemData> itemDataList = ConfigDataManager.instance.GetDataList<ItemData>();
            return itemDataList;
        }

        public List<ItemDataBase> GetAllItemBaseListWithSort()
        {
            // A new list is built so that one sort orders tools and items together.
            List<ItemDataBase> list = new List<ItemDataBase>();
            list.AddRange(GetToolDataList().ToArray());
            list.AddRange(GetItemDataList().ToArray());
            list.Sort();
            return list;
        }

        public ItemDataBase GetItemBase(uint ID)
        {
            // IsToolID chooses which config table to search; the result is whatever that table
            // returns for the ID.
            if (ItemBase.IsToolID(ID))
                return ConfigDataManager.instance.GetDataItemById<ToolData>(ID);
            return ConfigDataManager.instance.GetDataItemById<ItemData>(ID);
        }

        /// <summary>
        /// Example: passing EItem_Egg and EItem_Tool yields every egg ItemData plus every tool;
        /// passing no types yields an empty list.
        /// </summary>
        public List<ItemDataBase> GetItemDataBaseListWithSort(params EItemType[] itemTypes)
        {
            List <ItemDataBase>  ret = new List<ItemDataBase>();
            List<ItemData> itemDataList = GetItemDataList();
            foreach (ItemData itemData in itemDataList)
            {
                foreach (EItemType itemType in itemTypes)
                {
                    if (itemData.ItemType == itemType)
                    {
                        ret.Add(itemData);
                        // Stops after the first match, so an item is not added twice when a type
                        // is repeated in itemTypes.
                        break;
                    }
                }
            }
            foreach (EItemType itemType in itemTypes)
            {
                // Tools are not in the ItemData table, so asking for the tool type adds the whole
                // tool table once.
                if (itemType == EItemType.EItem_Tool)
                {
                    ret.AddRange(GetToolDataList().ToArray());
                    break;
                }
            }
            ret.Sort();
            return ret;
        }

        private bool ItemHasLock(ItemDataBase itemData)
        {
            return itemData.HasLock;
        }

        public bool IsItemLocked (Player p, ItemDataBase itemData)
        {
            // An item counts as locked only when its definition has a lock and the player has not
            // unlocked its ID, which is cast to ushort for the lookup.
            return ItemHasLock(itemData) && !p.IsItemUnlocked((ushort)itemData.ID);
        }

        bool CanBuy (Player p, ItemDataBase itemData)
        {
            // Buying needs a player level at least the definition's Level and no active lock.
            if (p.PlayerLevel >= itemData.Level && !IsItemLocked(p, itemData))
                return true;
            return false;
        }

        public void BuyItemBase (uint id, uint count = 1)
        {
            if (ItemBase.IsToolID(id))
                BuyTool(id, count);
            else
                BuyItem(id, count);
        }

        /// <summary>
        /// Checks run in the order definition, player, level and lock, then gold; any failure
        /// returns false without a message.
        /// </summary>
        public bool BuyTool(uint toolID, uint count = 1)
        {
            ToolData toolData = ConfigDataManager.instance.GetDataItemById<ToolData>(toolID);
            if (toolData == null)
                return false;
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            if (!CanBuy(p, toolData))
                return false;

            // Example: PriceForBuying 50 and count 3 give 150, which must not exceed the player's
            // gold.
            int totalPrice = toolData.PriceForBuying * (int)count;
            if (p.Gold < totalPrice)
                return false;
            string name = null;
            for (uint i = 0; i < count; ++ i)
            {
                // One entity is created per unit, and the first one's localized name is used in
                // the success message.
                ToolEntity t = ItemManager.instance.CreateTool(toolID, p);
                if (name == null)
                    name = t.GetLocalizedName();
                p.AddItem(t);
            }
            p.ConsumeGold(totalPrice);
            // Saved to the server only after both the new items and the gold change are applied.
            SaveLoadManager.instance.PushPlayerInfo2Server(p);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_CHEM_REACTION_SUCCESS", name));
            GameEventLogger.LogBuyFromSystem((ushort)toolID, (ushort)count);
            return true;
        }

        public bool SellTool(ToolEntity tool, uint amount = 1)
        {
            ToolData toolData = ConfigDataManager.instance.GetDataItemById<ToolData>((uint)tool.GetDataID());
            if (toolData == null)
                return false;
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            // Pays the definition's PriceForSelling once and removes the whole tool entity.
            p.AddGold(toolData.PriceForSelling);
            p.RemoveItem(tool);
            SaveLoadManager.instance.PushPlayerInfo2Server(p);
            return true;
        }

        public bool BuyItem(uint itemID, uint count = 1)
        {
            ItemData itemData = ConfigDataManager.instance.GetDataItemById<ItemData>(itemID);
            if (itemData == null)
                return false;
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            if (!CanBuy(p, itemData))
                return false;
            // Example: price 20 and count 5 cost 100; with less gold, a not-enough-gold message is
            // shown.
            int totalPrice = itemData.PriceForBuying * (int)count;
            if (p.Gold < totalPrice)
            {// Not enough gold.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_GOLD_NOT_ENOUGH"));
                return false;
            }
            // All units go into one entity with a stack size of count, cast to short.
            ItemEntity newItem = ItemManager.instance.CreateItem(itemID, p, (short)count);
            if (!p.GetInventory().CanFoldItem(newItem))
            {// Inventory full
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_INVENTORY_FULL"));
                // The unplaced entity is removed so the failed purchase leaves nothing behind.
                newItem.Remove();
                return false;
            }
            if (newItem.GetData().ItemType == EItemType.EItem_Egg)
            {
                // Egg purchases get this extra log in addition to the general buy log below.
                GameEventLogger.LogAnimalBuylEgg((ushort)itemID, (ushort)count);
            }
            p.ConsumeGold(totalPrice);
            p.AddItem(newItem);
            
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_CHEM_REACTION_SUCCESS", newItem.GetLocalizedName()));
            SaveLoadManager.instance.PushPlayerInfo2Server(p);
            
            GameEventLogger.LogBuyFromSystem((ushort)itemID, (ushort)count);
            return true;
        }

        public bool SellItem(ItemEntity item, uint amount = 1)
        {
            ItemData itemData = ConfigDataManager.instance.GetDataItemById<ItemData>((uint)item.GetDataID());
            if (itemData == null)
                return false;
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            // The price comes from the entity for the amount sold, not from the definition's fixed
            // price.
            int price = item.GetSellPrice_Front((int)amount);
            p.AddGold(price);
            // Example: selling 3 from a stack of 10 leaves 7, so 3 are consumed; selling all 10
            // leaves 0 and removes the entity.
            uint leftCount = item.GetCount(0) - amount;
            if (leftCount > 0)
                p.ConsumeItemBase(item, (int)amount);
            else
                p.RemoveItem(item);
            
            SaveLoadManager.instance.PushPlayerInfo2Server(p);

            return true;
        }

        /// <summary>
        /// An amount of -1 means the whole stack; an out-of-range or empty slot returns false, and
        /// the item's type picks SellTool or SellItem.
        /// </summary>
        public bool SellBySlot(int slot, int amount = -1)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            Inventory inventory = p.GetInventory();
            ItemBase[] slots = inventory.GetAllItemSlots();
            if (slot >= 0 && slot < slots.Length)
            {
                ItemBase item = slots[slot];
                if (item == null)
                    return false;
                if (amount == -1)
                    amount = (int)item.GetCount(0);
                if (item.GetItemType() == EItemType.EItem_Tool)
                    return SellTool(item as ToolEntity, (uint)amount);
                else
                    return SellItem(item as ItemEntity, (uint)amount);
            }
            return false;
        }

        public bool SplitSlot(int slot, int count)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            if (p == null)
                return false;
            Inventory inventory = p.GetInventory();
            // A full inventory is refused up front with a message, before the slot is looked at.
            if (inventory.IsFull())
            {// Inventory full
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_INVENTORY_FULL"));
                return false;
            }
            ItemBase[] slots = inventory.GetAllItemSlots();
            if (slot >= 0 && slot < slots.Length)
            {
                ItemBase item = slots[slot];
                if (item == null)
                    return false;
                // count must be smaller than the stack, so splitting 2 from a stack of 5 is
                // allowed, while 5 from 5 or any split of a single item is not.
                if (item.GetCount(0) <= count || item.GetCount(0) <= 1)
                    return false;
                ItemEntity itemEntity = item as ItemEntity;
                ItemEntity newItem = itemEntity.SeperateFromFront(count);
                if (newItem == null)
                    return false;
                p.AddItemToEmpty(newItem, slot);
                return true;
            }
            return false;
        }
    }
}
