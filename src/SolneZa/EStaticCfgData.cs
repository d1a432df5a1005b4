namespace SolneZa
{
    /// <summary>
    /// The config tables in the order ConfigDataManager.Init loads them; each value is the
    /// table's slot in its list (and the type part of MakeUniqueID).
    /// </summary>
    public enum EStaticCfgData
    {
        HeroData = 0,
        FirstNameData,
        LastNameData,
        CameraShakeData,
        ToolData,
        ItemData,
        FishData,
        BuffData,
        ItemSourceData,
        ChemReactionData,
        GameTaskData,
        BuildingData,
        CaveSpawnData,
        TreasureDropData,
        DayTimeParams,
        EliteItemData,
        AvatarData,
        MAX,
    }
}
