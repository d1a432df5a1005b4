/*
 * ClientPolicy step that fires the trigger, if any, of the box element holding the interacting
 * entity; every path returns None.
 */
using UnityEngine;

namespace Winter
{
    public class ActivateTriggerPolicy : ClientPolicy
    {
        protected COW.BoxElement mHolderBox;

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            // The holder box is looked up once and cached; a holder that is not a box returns
            // early and is looked up again next call.
            if(mHolderBox == null)
            {
                InteractStage stage = owner as InteractStage;
                mHolderBox = stage.Owner.EntityHolder as COW.BoxElement;
                if(mHolderBox == null)
                {
                    return EInteractType.None;
                }
            }

            if(mHolderBox.Trigger != null)
            {
                mHolderBox.Trigger.Activate();
            }

            return EInteractType.None;
        }
    }
}
