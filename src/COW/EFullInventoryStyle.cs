namespace COW
{
    /// <summary>
    /// What the full inventory is opened beside: nothing, a store (storage box), a shop or a stall.
    /// </summary>
    public enum EFullInventoryStyle
    {
        ESingleMode,
        EStoreMode,
        EShopMode,
        EStallMode,
    }
}
