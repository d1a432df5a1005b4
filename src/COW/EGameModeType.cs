namespace COW
{
    /// <summary>
    /// The mode of a map in the map definition (Config MapDef "GameMode", by name); the name also
    /// keys the mode's section of the game config. None is the front end.
    /// </summary>
    public enum EGameModeType
    {
        None = 0,
        Farm,
        Cave,
        BigMarket,
        EGMT_AnimalSurvive,
    }
}
