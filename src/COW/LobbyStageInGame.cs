namespace COW
{
    /// <summary>
    /// A match is running: its game's UI scene owns the screens, so the stage only marks that the
    /// lobby is in game (LobbyManager.IsInGameStage).
    /// </summary>
    internal class LobbyStageInGame : LobbyStageBase
    {
    }
}
