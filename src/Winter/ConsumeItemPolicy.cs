/*
 * ClientPolicy step that removes param1 units of a matching non-tool item. When the owner's data
 * ID is 111, it also raises the cave-tutorial-done event.
 */
using UnityEngine;

namespace Winter
{
    public class ConsumeItemPolicy : ClientPolicy
    {
        public int param0;
        public int param1;

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item) 
        {
            // An empty stack or a different item returns Break; a matching tool passes through
            // without being consumed.
            if(item.GetCount(0) <= 0 || item.GetDataID() != param0)
            {
                return EInteractType.Break;
            }
            if(item.GetItemType() != EItemType.EItem_Tool)
            {
                var pickup = item as ItemEntity;
                pickup.RemoveFromFront(param1);
				InteractStage stage = owner as InteractStage;
				if (stage.Owner.DataID == 111)
				{
					COW.GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)SolneZa.EventID.INGAME_CAVE_TUTORIALDONE);
				}
            }
            return EInteractType.None;
        }
    }
}
