/*
 * ServerPolicy step that hands dropping treasure param0 to the farm manager, starting one unit
 * above the stage owner.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class SpawnTreasurePickupsPolicy : ServerPolicy
    {
        public int param0;
        public float[] param1 = new float[2];

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }

            Vector3 upperYPos = stage.Owner.Position;
            upperYPos.y += 1;
            // One random angle from the param1 range turns the player's backward direction. The
            // same range bounds, the owner object and the player are also passed to
            // DropTreasuresLocal.
            Vector3 throwForward = Quaternion.AngleAxis(
                Random.Range(param1[0], param1[1]), Vector3.up) * -p.Forward;

            FarmManager.instance.DropTreasuresLocal((uint)param0, upperYPos, throwForward,
                param1[0], param1[1], stage.Owner.gameObject, p);

	        return EInteractType.None;
        }
    }
}
