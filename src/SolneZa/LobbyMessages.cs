namespace SolneZa
{
    // Messages of the team lobby, the friend list and the leaderboards (JSON bodies, as the
    // message classes of message/NetMessage.cs).

    /// <summary>
    /// A player's account as the team lobby and the match result show it.
    /// </summary>
    public class HTTP_AccountInfo
    {
        public ulong account_id;
        public string nickname;
        public int level;
        public int experience;
        public int cur_level_exp;
        public int next_level_exp;
        public uint gender;
    }

    /// <summary>
    /// A map's lock state for the account.
    /// </summary>
    public class HTTP_MapStatus
    {
    }

    /// <summary>
    /// A friend in the friend list: the account and its presence (EnumAccountPresence).
    /// </summary>
    public class HTTP_FriendBasicAccountInfo
    {
        public ulong account_id;
        public string nickname;
        public uint level;
        public long presence;
    }

    public class HTTP_GetFriendListRes
    {
        public HTTP_FriendBasicAccountInfo[] infos;
    }

    /// <summary>
    /// One leaderboard row; fScore is worked out here to sort the rows.
    /// </summary>
    public class HTTP_LeaderboardItem
    {
        public string player_name;
        public int game_wins;
        public int game_played;
        public float fWinRate;
        public float fScore;
    }

    public class HTTP_GetLeaderboardRes
    {
        public HTTP_LeaderboardItem[] items;
    }

    /// <summary>
    /// A player's match statistics; income is a JSON object of the coins and experience earned.
    /// </summary>
    public class HTTP_PlayerStats
    {
        public string income;
    }

    /// <summary>
    /// Team invitation: account aid invites ivaid to team groupid for game mode md; ainfo is the
    /// other side's account.
    /// </summary>
    public class TCP_TeamInviteReqRes : TCPClientMessageBase
    {
        public int cmd;
        public ulong aid;
        public ulong ivaid;
        public ushort md;
        public ulong groupid;
        public HTTP_AccountInfo ainfo;
    }

    /// <summary>
    /// Team preparation (ready, kick off, accept): account aid acts in team groupid whose members
    /// are allaids; infos carries the command's data as text (the members' accounts as JSON, or a
    /// kicked account id).
    /// </summary>
    public class TCP_TeamPrepareMatchReqRes : TCPClientMessageBase
    {
        public int cmd;
        public ulong aid;
        public ulong[] allaids;
        public string infos;
        public ulong groupid;
    }
}
