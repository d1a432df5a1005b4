namespace Winter
{
    /// <summary>Item category, named by the "type" column of the item table.</summary>
    public enum EItemType
    {
        EItem_Invalid = 0,
        EItem_Basic,
        EItem_Seed,
        EItem_Farming,
        EItem_Animal,
        EItem_Fish,
        EItem_Dish,
        EItem_Fertilizer,
        EItem_SkillBook,
        EItem_Egg,
        EItem_Furniture,
        EItem_Building,
        EItem_WallPaper,
        EItem_SpecialRes,
        EItem_Tool,

        // Other names of the same values.
        EItem_None = EItem_Invalid,
        ENothing = EItem_Invalid,
        NONE = EItem_Invalid,
        ETool = EItem_Tool,
    }

    /// <summary>Item sub category, named by the "subtype" column of the item table.</summary>
    public enum EItemSubType
    {
        Normal = 0,
        Farming_Veggies,
        Farming_Fruit,
        Farming_Tree,
        Farming_Flower,
        Furniture_Crib,
    }

    /// <summary>Tool kind, named by the "type" column of the tool table.</summary>
    public enum EToolType
    {
        ETool_Invalid = 0,
        ETool_Hoe,
        ETool_WaterCan,
        ETool_Axe,
        ETool_Pickaxe,
        ETool_Sickle,
        ETool_FishPole,
        ETool_Shears,
    }

    /// <summary>How many hands hold the item (animation parameter).</summary>
    public enum EToolHand
    {
        Tool_0H = 0,
        Tool_1H = 1,
        Tool_2H = 2,
    }

    /// <summary>Ground an item may be dropped on ("groundrequirement" column, a number).</summary>
    public enum EBoxElementGroundReq
    {
        None = 0,
        Water = 1,
        EBEGR_NoLimits = 2,
    }
}
