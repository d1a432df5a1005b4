namespace COW
{
    /// <summary>What a map (MatchGrid) is used for.</summary>
    public enum EMapType
    {
        BaseMap = 0,
        Farm,
        House,
        Barn,
        Cave,

        // The player's own home farm, where the tools work the ground: the farm under another name.
        InsidePlayerHouse = Farm,
    }

    /// <summary>Facing of a box element, clockwise from +z.</summary>
    public enum EBoxRotType
    {
        Rot_0 = 0,
        Rot_90 = 1,
        Rot_180 = 2,
        Rot_270 = 3,
    }

    /// <summary>
    /// Layer of a box element in a cell; indexes Cell.boxElements (4 slots), higher layers lie on
    /// top. The data gives it as a number.
    /// </summary>
    public enum EBoxElementLayer
    {
        Invalid = -1,
        None = 0,
        Carpet = 1,
        Normal = 2,
        Building = 3,
    }

    /// <summary>What a box element is.</summary>
    public enum EBoxElementType
    {
        Dummy = 0,
        PlantField,
        FurnitureHolder,
        Mineral,
        Building,
    }

    /// <summary>Direction an explore scene trigger loads.</summary>
    public enum ELoadSceneTriggerType
    {
        EForward = 0,
        EBackward,
    }
}
