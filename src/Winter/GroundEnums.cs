namespace Winter
{
    /// <summary>
    /// Client ground of a cell. A higher value takes the edge over a lower neighbour when the
    /// ground sprite name is built; the farm has the three types below FarmGround_Count, the cave
    /// the first two, rooms the floors. Water and empty cells are not drawn.
    /// </summary>
    public enum EGroundType
    {
        EEmpty = -2,
        EWater = -1,
        ENoGrass = 0,
        EGrass = 1,
        EHoedField = 2,
        FarmGround_Count = 3,
        EFloor1 = 4,
    }

    /// <summary>Ground of a cell as the server stores it (one byte a cell).</summary>
    public enum EServerGroundType
    {
        ENoGrass = 0,
        ESand,
        EWater,
        EWater2,
        EWater3,
        EGrass,
        EEmpty,
        ELight,
        EDark,
        EFloor0,
        EFloor1,
    }

    /// <summary>Why a cell's ground changed.</summary>
    public enum EServerGroundChangeReason
    {
        Init = 0,
        Operated,
        Grow,
    }

    /// <summary>Detail level of a grass block (0 near the camera).</summary>
    public enum GrassLODType
    {
        ELOD0 = 0,
        ELOD1 = 1,
    }

    /// <summary>Grass on a cell.</summary>
    public enum EGrassType
    {
        ENone = 0,
        EShort,
        ELong,
    }

    /// <summary>Grass of a whole grass block; the first values match EGrassType.</summary>
    public enum EGrassGroupType
    {
        EAllNone = EGrassType.ENone,
        EAllShort = EGrassType.EShort,
        EAllLong = EGrassType.ELong,
        EMix,
    }

    /// <summary>Shape of a road piece.</summary>
    public enum ERoadDir
    {
        Horizontal = 0,
        Vertical,
        RightAngle,
        T,
        Cross,
    }

    /// <summary>Directions of the cave map; Up and Right come before Down and Left.</summary>
    public enum EExploreDirection
    {
        EED_Invalide = -1,
        EED_Up = 0,
        EED_Right = 1,
        EED_Down = 2,
        EED_Left = 3,
        EED_Count = 4,
        Max = EED_Count,
    }

    /// <summary>What a cell of the cave map holds.</summary>
    public enum EExploreCellType
    {
        EECT_Block = 0,
        EECT_Path,
        EECT_Entrance,
        EECT_Exit,
        EECT_BranchEnd,
    }

    /// <summary>Where a box lies against the camera frustum.</summary>
    public enum EIntersection
    {
        EOutside = 0,
        EIntersect,
        EInside,
    }

    /// <summary>Periods of the day; Dawn_2 is the last before Max.</summary>
    public enum EDayPeriod
    {
        Invalid = -1,
        Morning = 0,
        Dusk_1,
        Dusk_2,
        Dawn_1,
        Dawn_2,
        Max,
        EDP_Invalid = Invalid,
        EDP_Max = Max,
    }
}
