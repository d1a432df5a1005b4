/*
 * Trigger volume that reacts only to players hosted locally. When the farm owner enters, the zone
 * starts the friend-zone tutorial if it is new to them. Any other player entering is flagged as
 * inside, which CanCollect on fields checks, and an archive backup event is dispatched.
 */
using COW;
using SolneZa;
using UnityEngine;

namespace Winter
{
    public class FriendZone : MonoBehaviour
    {
        protected void OnTriggerEnter(Collider other)
        {
            var p = other.gameObject.GetComponent<Player>();
            if(p == null || !p.IsLocalHosted)
            {
                return;
            }

            if(FarmManager.instance.IsFarmOwner(p))
            {
                FarmManager.instance.StartTutorialIfNew(ETutorialType.Tutorial_EnterFriendZone_, 0.5f);
            }
            else
            {
                // Only non-owners get this flag, and OnTriggerExit clears it only for them.
                p.IsInFriendZone = true;
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.BACKUP_ARCHIVE);
            }
        }

        protected void OnTriggerExit(Collider other)
        {
            var p = other.gameObject.GetComponent<Player>();
            if(p == null || !p.IsLocalHosted || FarmManager.instance.IsFarmOwner(p))
            {
                return;
            }

            p.IsInFriendZone = false;
        }
    }
}
