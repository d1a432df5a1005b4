/*
 * ClientPolicy step for the cave tutorial that acts only when the used item's data ID matches
 * param0. It empties a non-tool item stack and announces a new cave item. It then plays a pooled
 * effect, named by param1, where the furniture held the pickup before collection.
 */
using UnityEngine;
using SolneZa;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class CaveTutorialRemovePickupPolicy : ClientPolicy
    {
        public int param0;
        public string param1;
        private FurnitureHolder mFurniture;
        private ResourceID mResID = ResourceID.INVALID;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            if (item.GetDataID() != param0) {
                return EInteractType.None;
            }
            // The furniture holder is resolved once and cached. A holder that is not furniture
            // stops the step before the item is touched.
            if(mFurniture == null)
            {
                InteractStage stage = owner as InteractStage;
                mFurniture = stage.Owner.EntityHolder as FurnitureHolder;
                if(mFurniture == null)
                {
                    return EInteractType.None;
                }
            }

            if (item.GetItemType() != EItemType.EItem_Tool)
            {
                var pickup = item as ItemEntity;
                // Removes from the front as many units as the first count entry holds.
                pickup.RemoveFromFront((int)pickup.GetCount(0));
                COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.INGAME_CAVE_ADDNEWITEM);
            }

            // The resource name is looked up until it succeeds; while it stays invalid, no effect
            // plays.
            if(mResID == ResourceID.INVALID)
            {
                mResID = ResourceManager.instance.GetResourceIDByName(typeof(COW.ResourceIDDef), param1, true);
            }
            if(mResID != ResourceID.INVALID)
            {
                var obj = ResourceManager.instance.PoolGetRes(mResID, false) as GameObject;
                obj.transform.position = mFurniture.PickupPosBeforeCollected;
                CommonEffect effect = obj.GetComponent<CommonEffect>();
                effect.Play();
            }
            
            return EInteractType.None;
        }
    }
}
