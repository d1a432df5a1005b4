/*
 * Groups players into one list per team, keyed by each player's TeamID; a team's list is created
 * when its first player is added.
 */
using System.Collections.Generic;

namespace COW
{
    /// <summary>
    /// The match's players grouped by team.
    /// </summary>
    internal class TeamManager
    {
        private readonly Dictionary<ETeamID, List<Player>> m_Teams = new Dictionary<ETeamID, List<Player>>();

        public void AddPlayer(Player player)
        {
            List<Player> members;
            if (!m_Teams.TryGetValue(player.TeamID, out members))
            {
                members = new List<Player>();
                m_Teams.Add(player.TeamID, members);
            }
            // Adding the same player again leaves a single entry in its team's list.
            if (!members.Contains(player))
            {
                members.Add(player);
            }
        }
    }
}
