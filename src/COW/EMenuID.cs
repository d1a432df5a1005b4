namespace COW
{
    /// <summary>
    /// The in-game menu a menu trigger opens.
    /// </summary>
    public enum EMenuID
    {
        None,
        Shop,
        Storage,
        Cooker,
        Forge,
        TaskBoard,
        TransferStation,
        CaveElevator,
        MarketBooth,
    }
}
