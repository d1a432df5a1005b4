namespace COW
{
    /// <summary>
    /// The tip a menu trigger shows when the player is near it; None shows no tip.
    /// </summary>
    public enum EMenuTriggerTipType
    {
        None,
    }
}
