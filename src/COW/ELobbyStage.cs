namespace COW
{
    /// <summary>
    /// The lobby's stages, one active at a time (LobbyManager.LobbyStageId).
    /// </summary>
    public enum ELobbyStage
    {
        ELobbyStage_None,
        ELobbyStage_Login,
        ELobbyStage_Main,
        ELobbyStage_InGame,
        ELobbyStage_DevHelper,
        ELobbyStage_MatchMaking,
    }
}
