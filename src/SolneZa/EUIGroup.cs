namespace SolneZa
{
    /// <summary>
    /// The UI drawing groups UIManager shows one at a time: the front end before a match and the
    /// normal in-game HUD. UnKnow is no group.
    /// </summary>
    public enum EUIGroup
    {
        UIGroup_UnKnow = -1,
        UIGroup_PreInGame = 0,
        UIGroup_InGameNormal,

        UIGroup_MAX,
    }
}
