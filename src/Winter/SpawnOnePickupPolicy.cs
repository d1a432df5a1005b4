/*
 * ServerPolicy step that spawns one pickup of item ID param0 and logs an event when that item is
 * an egg. It throws the pickup from one unit above the owner at a random angle from the param1
 * range, optionally marking it for auto-gather by the player or the item's owner.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class SpawnOnePickupPolicy : ServerPolicy
    {
        public int param0;
        public float[] param1 = new float[2];
        public int param2;

        public SpawnOnePickupPolicy() {
            param0 = -1;
        }

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }

            uint uid = (uint)param0;
            PickupEntity pe = PickupEntity.CreatePickup(0, uid, 1, null, null);
            if (pe == null) {
                SolneZa.BSLog.GeneralError("[InteractStage] SpawnOnePickup failed!");
                return EInteractType.None;
            }
            pe.OwnerEntity = stage.Owner.gameObject;

            ItemData itemData = SolneZa.ConfigDataManager.instance.GetDataItemById<ItemData>(uid);
            if(itemData.ItemType == EItemType.EItem_Egg){
                COW.GameEventLogger.LogCaughtAnimalEgg((ushort)itemData.ID);
            }

            Vector3 upperYPos = stage.Owner.Position;
            upperYPos.y += 1;
            // Without a player the throw starts from world forward; with one, it starts from the
            // player's backward direction. Example: param1 {-30, 30} turns that direction by up to
            // 30 degrees either way around the vertical axis.
            Vector3 forward = Vector3.forward;
            if (p != null) {
                forward = -p.Forward;
            }
            Vector3 throwForward = Quaternion.AngleAxis(
                Random.Range(param1[0], param1[1]), Vector3.up) * forward;
            pe.ThrowOut(upperYPos, throwForward, PickupEntity.EFallingType.Drop);

            // A nonzero param2 enables auto-gather, preferring the player and falling back to the
            // item's owner.
            bool autoGather = (param2 != 0);
            if(autoGather)
            {
                if(p != null)
                {
                    pe.AutoGatherer = p;
                }
                else if(item != null)
                {
                    pe.AutoGatherer = item.Owner;
                }
            }

            return EInteractType.None;
        }
    }
}
