/*
 * ServerPolicy step that adds one animal to the barn inventory with a randomly generated maximum
 * impression and size. It may first swap the animal for an elite variant.
 */
using UnityEngine;
using SolneZa;
using TsiU;

namespace Winter
{
    public class AddAnimalToBarnPolicy : ServerPolicy
    {
        public int param0 = -1;
        public float param1;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }

            ushort animalID = (ushort)param0;

            float impressionGen = BarnManager.instance.RandMaxImpressionGen();
            float size = BarnManager.instance.RandSizeGen();

            // param1 is the elite chance in 0..1. With 0.25, a roll of 0.2 swaps the ID through
            // the elite manager; a value of 0 or below never swaps.
            float prob = param1;
            if (prob > 0 && Random.Range(0f, 1f) <= prob){
                animalID = TSingleton<EliteItemManager>.instance.GetRandomElite(
                    animalID, EEliteType.EInteractEntity);
            }

            BarnManager.instance.AddAnimalToInventory(animalID, impressionGen, size, string.Empty);

            return EInteractType.None;
        }
    }
}
