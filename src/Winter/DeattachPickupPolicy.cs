/*
 * ServerPolicy step that detaches pickups from the stage param2 times, each with a count rolled
 * once from the param0 range. param1 above zero limits it to land.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class DeattachPickupPolicy : ServerPolicy
    {
        public float[] param0 = new float[2];
        public int param1;
        public int param2 = 1;
        public int param3 = 1;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            // The float roll is cast to int, so param0 {1, 3} gives 1 or 2, and 3 only when the
            // roll lands exactly on 3.0.
            int deattachedCount = (int)UnityEngine.Random.Range(param0[0], param0[1]);
            bool landOnly = (param1 > 0);
            for (int i = 0; i < param2; ++i) {
                PickupEntity pickup = stage.RandomDeattachOnePickup(p, deattachedCount, landOnly);
                // When no pickup comes off, the loop ends at once: param3 of 1 returns Break, and
                // any other value returns None.
                if(pickup == null) {
                    if (param3 == 1) {
                        return EInteractType.Break;
                    }
                    return EInteractType.None;
                }
            }
	        return EInteractType.None;
        }
    }
}
