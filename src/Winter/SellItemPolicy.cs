using COW;
using SolneZa;
using UnityEngine;

namespace Winter
{
    public class SellItemPolicy : ServerPolicy
    {
        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            int price = 0;
            if (ItemBase.IsToolID(item.GetDataID()))
            {
                ToolData toolData = ItemManager.instance.GetToolData((uint)item.GetDataID());
                if (toolData != null)
                {
                    price = toolData.PriceForSelling;
                }

            }
            else
            {
                ItemData itemData = ItemManager.instance.GetItemData((uint)item.GetDataID());
                if (itemData != null)
                {
                    price = itemData.PriceForSelling;
                }

            }
            // This overwrites the per-unit price read from tool or item data above, so the full
            // stack sell price is what gets paid.
            price = item.GetSellPrice_All();

            // Sell the goods and refresh the interface display of gold coins
            if (p != null)
            {
                // Gold is only paid when a player is given, but the removal below uses p without a
                // check, so a null player would throw there.
                p.AddGold(price);
                GameFacade.DispatchEvent(EventID.ADD_SIDE_INFO, ESideInfoType.Money, (uint)price);
            }
            
            // Modify the goods in the backpack, the data needs to be modified, and the interface needs to be refreshed
            if (ItemBase.IsToolID(item.GetDataID()))
            {
                p.RemoveItem(item);
            }
            else
            {
                // Non-tool items are assumed to be ItemEntity; the stack is cleared before it is
                // removed from the backpack.
                ItemEntity itemEntity = item as ItemEntity;
                itemEntity.Clear();
                p.RemoveItem(itemEntity);
            }
            
            return EInteractType.None;
        }
    }
}
