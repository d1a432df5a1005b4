namespace COW
{
    /// <summary>
    /// What a button on a friend list item asks for.
    /// </summary>
    public enum EFrientItemAction
    {
        Add,
        Invite,
        Accept,
        Decline,
        Delete,
        Friend_Add,
    }
}
