namespace Winter
{
    /// <summary>
    /// Ids of the maps (the "ID" of Config/MapDef): the home farm and the cave.
    /// </summary>
    public enum EMapID
    {
        Normal = 1,
        CaveA = 2,
    }

    /// <summary>
    /// Ids of the spawn points (Spawner.mSpawnerID) that exploring moves the player between: the
    /// cave's entrance, and the spot in front of the cave on the home farm.
    /// </summary>
    public enum ESpawnerID
    {
        CaveA_Entrance = 1,
        CaveA_ToCaveA = 2,
    }
}
