/*
 * ServerPolicy step that throws out one pickup of item param0 for each drop that the tool's data
 * sets for the player's charge level.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class SpawnPickupsViaToolConfigPolicy : ServerPolicy
    {
        public int param0;
        public float[] param1 = new float[2];
        public int param2;

        public SpawnPickupsViaToolConfigPolicy() {
            param0 = -1;
        }

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null || item.GetItemType() != EItemType.EItem_Tool) {
                return EInteractType.None;
            }

			ToolEntity tool = item as ToolEntity;
			ToolData data = tool.GetData();
			int chargeLevel = p.GetUseChargeLevel();
			// Example: drop counts {1, 2, 4} at charge level 2 give 4 pickups.
			int dropCount = data.ChargeDropCount[chargeLevel];

			for (int i = 0; i < dropCount; ++i) {
				PickupEntity pe = PickupEntity.CreatePickup(0, (uint)param0, 1, null, null);
				// A failed creation ends the loop, and pickups already thrown stay out.
				if (pe == null) {
					SolneZa.BSLog.GeneralError("[InteractStage] SpawnPickupsViaToolConfigPolicy failed!");
					return EInteractType.None;
				}
				pe.OwnerEntity = stage.Owner.gameObject;
				Vector3 upperYPos = stage.Owner.Position;
				upperYPos.y += 1;
				// Each pickup flies from the player's backward direction turned by its own random
				// angle in the param1 range. A nonzero param2 makes the player auto-gather it.
				Vector3 throwForward = Quaternion.AngleAxis(
					Random.Range(param1[0], param1[1]), Vector3.up) * -p.Forward;
				pe.ThrowOut(upperYPos, throwForward, PickupEntity.EFallingType.Drop);

				bool autoGather = (param2 != 0);
				if(autoGather){
					pe.AutoGatherer = p;
				}
			}

            return EInteractType.None;
        }
    }
}
