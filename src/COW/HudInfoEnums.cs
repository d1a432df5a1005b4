namespace COW
{
    /// <summary>Shop tab picked by the shop's category toggles (event 115, SHOP_CATEGORY_CHANGE).</summary>
    public enum EShopCategory
    {
        EShop_Plant = 0,
        EShop_Animal,
        EShop_Resource,
        EShop_Furniture,
        EShop_HouseAvatar,
        EShop_HouseUpgrade,
    }

    /// <summary>What an ADD_SIDE_INFO banner reports: gold gained, or items put in the bag.</summary>
    public enum ESideInfoType
    {
        Money = 0,
        Item,
    }
}
