namespace message
{
    /// <summary>
    /// Fish sizes; configs are indexed by the value, so the order stays Small, Medium, Big.
    /// </summary>
    public enum EFishType : byte
    {
        Small,
        Medium,
        Big,
        Invalid,
    }

    public enum ERole
    {
        Player,
    }

    public enum EFriendActionType
    {
        REQUEST_NTF,
        CONFIRM_NTF,
        REJECT_NTF,
    }

    public enum ItemStatus
    {
        None,
    }
}
