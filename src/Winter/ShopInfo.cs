using UnityEngine;
using message;

namespace Winter
{
    /// <summary>
    /// One sale from a shop slot; MoneyCollected tells whether the seller has already taken this
    /// money.
    /// </summary>
    public class ShopTradeRecord
    {
        public byte ItemSlot;
        public ItemBase TradeItemBase;
        public ushort Price;
        public uint TradeTime;
        public ulong BuyerID;
        public bool MoneyCollected;
    }

    public class ShopInfo
    {
        public ushort BoxGlobalUniqueID;
        public string ShopName;
        public ulong OwnerUserID;
        public ushort[] Prices;
        public uint StartTime;
        public uint EndTime;
        public ShopTradeRecord[] TradeRecords;

        public InventoryImp InventoryBackup;

        public bool IsOpen;

        /// <summary>
        /// A shop with nonzero start and end times is expired once the service's clock reaches its
        /// end time.
        /// </summary>
        public bool IsShopExpired { get { return StartTime != 0 && EndTime != 0 && EndTime <= SolneZa.DateTimeUtil.ServerNow(); } }

        /// <summary>
        /// Sets a slot in the backup inventory and keeps Count equal to the number of filled slots.
        /// </summary>
        public void SetItemDirect(ItemBase itemBase, int slot)
        {
            // Filling an empty slot adds one; writing null to an empty slot changes nothing.
            if (InventoryBackup[slot] == null)
            {
                if (itemBase != null)
                {
                    InventoryBackup.Count++;
                }
            }
            else if (itemBase == null)
            {
                InventoryBackup.Count--;
            }
            InventoryBackup[slot] = itemBase;
            COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.FURNITURE_INVENTORY_SLOT_CHANGED,
                slot);
        }
    }
}
