/*
 * Door trigger for a room in the manor. OnStart takes the DoorEntity from the parent transform,
 * and Activate leaves through that door unless the player is holding something special, in which
 * case a floating warning text is shown.
 */
using UnityEngine;
using COW;
using SolneZa;

namespace Winter
{
    /// <summary>
    /// 仅供庄园room内门的entity使用
    /// </summary>
    public class DoorTrigger : TriggerBase
    {
        public DoorEntity Parent;

        protected override void OnStart()
        {
            base.OnStart();
            Parent = CachedTransform.parent.GetComponent<DoorEntity>();
        }

        override public void Activate()
        {
            // Nothing happens without a door, an owning player or a door target.
            if (Parent == null || mOwnerPlayer == null || Parent.Target == null) return;
            var holdGroup = mOwnerPlayer.GetHoldGroup();
            if (holdGroup.IsHoldingSpecial())
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.FLOATING_TEXT, LocManager.instance.DoLoc("WTXT_DOOR_WRONG_HOLDING"));
                return;
            }
            Parent.Leave();
        }
    }
}
