/*
 * Creates an ExploreLevel from the given size, path length and branch bounds and runs its
 * generation. On success it dispatches EXPLORE_LEVEL_GENERATED with the level number and keeps the
 * level in mLevel.
 */
using COW;
using UnityEngine;

namespace Winter
{
	public class ExploreMapGenerator
	{
		protected ExploreLevel mLevel;

		public ExploreMapGenerator()
		{
		}

        public bool GenerateLevel(uint level, uint width, uint height, uint length, uint minBranchCount, uint maxBranchCount)
		{
			mLevel = new ExploreLevel(level, width, height, length, minBranchCount, maxBranchCount);
			bool bRet = mLevel.Generate();
			if (bRet)
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)SolneZa.EventID.EXPLORE_LEVEL_GENERATED, level);
				return true;
			}
            return false;
		}
	}
}
