/*
 * ServerPolicy harvest step that runs only for the locally hosted player. It creates one harvested
 * item and adds it to the inventory. A non-furniture item that gets no slot is thrown out as a
 * pickup instead, and furniture placed in a slot becomes the selected slot.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class CollectPolicy : ServerPolicy
    {
        public int param0 = -1;
        public float[] param1 = new float[3];
        public float param2;

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            if(!p.IsLocalHosted)
            {
                return EInteractType.None;
            }

            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }


            float roll = UnityEngine.Random.Range(0f, 1f);
            short num = 1;
            // Items default to level 1; a field holder supplies its own level.
            byte lv = 1;

            var field = stage.Owner.EntityHolder as Field;
            if(field != null)
            {
                lv = field.Level;
            }

            // param0 of -1 means use the stage's harvest ID, and a positive elite item ID on the
            // owner overrides both. Example: param0 -1, HarvestItemID 20 and EliteItemID 0 give
            // 20.
            int harvestId = param0 == -1 ? stage.HarvestItemID : param0;
            if(stage.Owner.EliteItemID > 0)
            {
                harvestId = stage.Owner.EliteItemID;
            }

            ItemEntity pickup = ItemManager.instance.CreateItem((uint)harvestId, p, num, lv);
            if(pickup == null)
            {
                SolneZa.BSLog.GeneralError("[CollectPolicy] itemID = {0} not exist!", harvestId);
                return EInteractType.None;
            }
            
            Inventory inventory = p.GetInventory();
            int slotIndex = inventory.AddItem(pickup);
            // On a slot index of -1, a non-furniture item becomes a ground pickup built from its
            // ID, first count and level/count lists. The pickup is tossed from one unit above the
            // owner, with the player's forward direction turned by a random angle around the
            // vertical axis.
            if(slotIndex == -1 && pickup.GetItemType() != EItemType.EItem_Furniture)
            {
                PickupEntity pe = PickupEntity.CreatePickup(0,
                    (uint)pickup.GetDataID(), pickup.GetCount(0), pickup.LevelList.ToArray(), pickup.CountList.ToArray());
                if (pe == null)
                {
                    SolneZa.BSLog.GeneralError("[InteractStage] SpawnOnePickup failed!");
                    return EInteractType.None;
                }
                pe.OwnerEntity = stage.Owner.gameObject;
                Vector3 upperYPos = stage.Owner.Position;
                upperYPos.y += 1;
                Vector3 throwForward = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * p.Forward;
                pe.ThrowOut(upperYPos, throwForward, PickupEntity.EFallingType.Drop);
            }

            
            // Furniture stored at a positive slot becomes the selected slot, and the select-change
            // event carries that slot index.
            if (slotIndex > 0 && pickup.GetItemType() == EItemType.EItem_Furniture) {
                inventory.Select(slotIndex);
                COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.INVENTORY_CHANGE_SELECT, (uint)slotIndex);
            }

            return EInteractType.None;
        }
    }
}
