namespace SolneZa
{
    /// <summary>
    /// Resource identifier. The named ids are static fields of a definition class (COW.ResourceIDDef);
    /// ResourceManager.ParseResourceConf maps ids to paths from Config/Resconf. 0 means no resource.
    /// </summary>
    public enum ResourceID : uint
    {
        INVALID = 0,
    }
}
