namespace COW
{
    /// <summary>
    /// Sub-command (cmd) of the team messages: TCP_TeamInviteReqRes carries the invite ones,
    /// TCP_TeamPrepareMatchReqRes the prepare-match ones. 7 is the prepare-match request that adds
    /// an accepted invitee; UILobbyBuildTeamController sends it as a literal, so no member takes it.
    /// </summary>
    public enum ELobbyTeamSubCmd
    {
        CmdInit = 0,
        CmdAccept = 1,
        CmdRefuse = 2,
        CmdOffline = 3,
        CmdInGroup = 4,

        CmdPrepare = 6,
        CmdKickoff = 8,
        CmdReady = 9,
        CmdCancelReady = 10,
        CmdChooseHero = 11,
        CmdLeave = 12,
    }
}
