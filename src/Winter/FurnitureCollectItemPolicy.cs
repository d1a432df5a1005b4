/*
 * ServerPolicy step, run only for the locally hosted player, that stores the used item in the
 * storage-box furniture parenting the stage's owner. When possible it places the item in the slot
 * nearest where the pickup sat.
 */
using UnityEngine;

namespace Winter
{
    public class FurnitureCollectItemPolicy : ServerPolicy
    {
        public int param0;

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            if (!p.IsLocalHosted)
            {
                return EInteractType.None;
            }
            InteractStage stage = owner as InteractStage;
            if (stage == null || item == null)
            {
                return EInteractType.None;
            }

            Transform parent = stage.Owner.CachedTransform.parent;
            if (parent == null){
                return EInteractType.None;
            }

            FurnitureHolder furniture = parent.GetComponent<FurnitureHolder>();
            if (furniture != null && furniture.IsStorageBox())
            {
                // A recorded pickup position of Vector3.zero counts as none. Both that case and a
                // box that does not show its inventory fall back to plain AddItem.
                if(furniture.ShouldShowInventory && furniture.PickupPosBeforeCollected != Vector3.zero)
                {
                    int slot = furniture.GetNearbyInventorySlot(furniture.PickupPosBeforeCollected);
                    // With a nearby slot found and param0 nonzero, an empty slot takes the item
                    // directly and an occupied slot folds it in. Otherwise AddItem chooses the
                    // slot.
                    if(slot == -1 || param0 == 0)
                    {
                        furniture.AddItem(item);
                    }
                    else
                    {
                        var slotItem = furniture.GetBySlot(slot);
                        if(slotItem == null)
                        {
                            furniture.AddItemToEmptySlot(item, slot);
                        }
                        else
                        {
                            furniture.FoldItemToSlot(item, slot);
                        }
                    }
                }
                else
                {
                    // Only this fallback path logs the stored item.
                    furniture.AddItem(item);

                    SolneZa.BSLog.GeneralLog("[FurnitureCollectItemPolicy] {0} save item {1}",
                        stage.Owner.Name, item.GetName());
                }
            }

            return EInteractType.None;
        }
    }
}
