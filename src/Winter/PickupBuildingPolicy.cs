/*
 * ClientPolicy steps for carrying buildings and knocking animals back. Picking up makes the player
 * hold the building through a HoldEntity and hides the held item. Dropping, for the local player
 * only, places the building at the focus point, clears the hold, restores the inventory and sends
 * the drop request. Each policy finds its target as a component on the parent of the stage owner's
 * transform and caches it.
 */
using UnityEngine;

namespace Winter
{
////////////////////////////////////////////////////////////////////////////////////////////////////
    public class PickupBuildingPolicy : ClientPolicy
    {
        protected Building mBuilding;

        private HoldEntity mHoldEntity;

        public float param0;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }
            InteractEntity entity = stage.Owner;
            // Cached after the first lookup; a missing parent or Building ends the step with None.
            if (mBuilding == null) {
                Transform parent = entity.CachedTransform.parent;
                if (parent == null) {
                    return EInteractType.None;
                }
                mBuilding = parent.GetComponent<Building>();
                if (mBuilding == null) {
                    return EInteractType.None;
                }
            }

            mBuilding.OnPickUp(p);

            // A HoldEntity is added only if the building lacks one, taking its fixed rotation from
            // the building's data. param0 resets the height offset on every pickup.
            if (mHoldEntity == null) {
                mHoldEntity = mBuilding.GetComponent<HoldEntity>();
                if (mHoldEntity == null) {
                    mHoldEntity = mBuilding.gameObject.AddComponent<HoldEntity>();
                    mHoldEntity.FixedRotation = mBuilding.Content.GetData().fixRotation;
                }
            }
            mHoldEntity.YOffset = param0;
            p.GetHoldGroup().Hold(mHoldEntity);

            // The local player hides the inventory; other players hide the item shown in their
            // third-person hand.
            if (p.IsLocalHosted) {
                p.GetInventory().SetActive(false);
            } else
            {
                // 3P
                COW.PlayerNetwork p3 = p as COW.PlayerNetwork;
                p3.SetItemIn3PHandActive(false);
            }
            return EInteractType.None;
        }
    }

////////////////////////////////////////////////////////////////////////////////////////////////////
    public class DropBuildingPolicy : ClientPolicy
    {
        protected Building mBuilding;

        public override EInteractType execute (IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            if (!p.IsLocalHosted) {
                return EInteractType.None;
            }
            InteractStage stage = owner as InteractStage;
            if (stage == null) {
                return EInteractType.None;
            }
            InteractEntity entity = stage.Owner;
            if (mBuilding == null) {
                Transform parent = entity.CachedTransform.parent;
                if (parent == null) {
                    return EInteractType.None;
                }
                mBuilding = parent.GetComponent<Building>();
                if (mBuilding == null) {
                    return EInteractType.None;
                }
            }
			// Rotation comes from the direction from the player to the focus point. If the
			// building refuses the drop, the hold and inventory stay as they are and nothing is
			// sent.
			COW.EBoxRotType rt = COW.BoxElement.GetRotTypeByForward(p.FocusPos - p.Position);
			if (mBuilding.OnDropDown(p.FocusPos, rt)) {
                p.GetHoldGroup().Clear();

                p.GetInventory().SetActive(true);

                var protocolObj = new message.C2S_RUDP_DropBuilding_Req
                {
                    UniqueID = mBuilding.GlobalUniqueID,
                    Position = message.ProtoUtil.PackVector3(p.FocusPos),
                };

                COW.GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_DROP_BUILDING, protocolObj, (int)message.ChannelType.ReliableSequenced);
            }
            return EInteractType.None;
        }
    }

////////////////////////////////////////////////////////////////////////////////////////////////////
    public class AnimalKnockedBackPolicy : ClientPolicy
    {
        protected Animal mAnimal;
        public float param0;
        public float param1;

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            // A missing parent leaves the cache empty, so the lookup repeats on the next call.
            if(mAnimal == null)
            {
                InteractStage stage = owner as InteractStage;
                InteractEntity entity = stage.Owner;
                Transform parent = entity.CachedTransform.parent;
                if (parent != null)
                {
                    mAnimal = parent.GetComponent<Animal>();
                }
            }

            if (mAnimal == null)
            {
                return EInteractType.None;
            }

            // The knockback direction is the horizontal unit vector from player to animal. For
            // example, a player at (0,0,0) and an animal at (3,2,4) give (0.6,0,0.8). param0 and
            // param1 are passed to OnKnockedBack unchanged.
            var dir = mAnimal.Position - p.Position;
            dir.y = 0;
            dir.Normalize();

            mAnimal.OnKnockedBack(dir, param0, param1);
            return EInteractType.None;
        }
    }
}
