/*
 * ServerPolicy step for field holders with room for another pickup. It spawns one treasure pickup
 * of type param0 at the field's level and position, hangs it on the holder, and restarts the
 * owner's tick.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class AttachOneTreasurePolicy : ServerPolicy
    {
        public int param0;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            // Capacity is checked first, so a full holder spawns nothing; holders that are not
            // fields also do nothing.
            if (stage == null || !stage.CanHangAnotherPickup()) {
                return EInteractType.None;
            }

            IInteractEntityHolder holder = stage.Owner.EntityHolder;
            Field field = holder as Field;
            if (field != null) {
                PickupEntity pickup = FarmManager.instance.SpawnTreasurePickupLocal(
					(uint)param0, stage.Owner.Position, field.Level);
                stage.AttachPickupToHolder(-1, pickup, true);

                stage.Owner.RestartTickAfterTreeGrowTreasure();
            }

            return EInteractType.None;
        }
    }
}
