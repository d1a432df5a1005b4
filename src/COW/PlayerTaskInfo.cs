/*
 * Plain data holders for a player's task state. They hold one main task ID, a count of forced
 * refresh tokens, and a list of daily tasks. Each daily task asks for two item IDs with counts and
 * levels, and pays gold and experience.
 */
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using Winter;

namespace COW
{
	public class SingleDailyTask
	{
		public ushort P1ID;
		public ushort P2ID;
		public byte P1Count;
		public byte P2Count;
		public byte P1Level;
		public byte P2Level;
		public ushort RewardGold;
		public ushort RewardExp;

		public SingleDailyTask(ushort p1ID, byte p1Count, byte p1Level, ushort p2ID, byte p2Count, byte p2Level, ushort rewardGold, ushort rewardExp)
		{
			P1ID = p1ID;
			P2ID = p2ID;
			P1Count = p1Count;
			P2Count = p2Count;
			P1Level = p1Level;
			P2Level = p2Level;
			RewardGold = rewardGold;
			RewardExp = rewardExp;
		}
	}

	public class PlayerTaskInfo
	{
		public ushort MainTaskID = 0;
		public List<SingleDailyTask> DailyTasks = new List<SingleDailyTask>();
		public int ForceRefreshTokenCount = 0;
	}
}
