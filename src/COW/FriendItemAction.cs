/*
 * Pairs a friend-item action type with the item view that raised it, plus two flags that start
 * false. The list view sets IsDone when the action finishes, and the getters read the item's
 * account info.
 */
using TsiU;
using UnityEngine;

namespace COW
{
    public class FriendItemAction
    {
        public EFrientItemAction ItemActionType;
        public UILobbyFriendsItemViewExt ItemExt;

        public bool IsProcessed;
        public bool IsDone;
        
        public FriendItemAction(EFrientItemAction InAction, UILobbyFriendsItemViewExt InItemExt)
        {
            ItemActionType = InAction;
            ItemExt = InItemExt;
            
            IsProcessed = IsDone = false;
        }

        public string GetFriendName()
        {
            return ItemExt.FriendAccountInfo.nickname;
        }

        public ulong GetAccountID()
        {
            return ItemExt.FriendAccountInfo.account_id;
        }
    }
}
