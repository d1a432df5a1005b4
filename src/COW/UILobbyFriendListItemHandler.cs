namespace COW
{
    /// <summary>
    /// The screen that answers the buttons of its friend list items.
    /// </summary>
    public interface UILobbyFriendListItemHandler
    {
        void OnFriendItemAction(EFrientItemAction InActionType, UILobbyFriendsItemViewExt InItemExt);
    }
}
