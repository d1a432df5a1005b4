/*
 * Holds the spawner ID and hero IDs used when starting a match.
 */
using System.Collections.Generic;

namespace COW 
{
public class MatchGameInitParam
{
    public int SpawnerID;
    public List<uint> PrecacheHeroIDs = new List<uint>(); //这场比赛可能出现的所有英雄,用于资源预加载
}
}
