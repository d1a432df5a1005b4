/*
 * Activating the trigger makes its grid the active match grid at the owner's position, moves the
 * player onto that grid and shows each linked ground object. DeactivateOld hides those objects
 * again.
 */
using COW;
using UnityEngine;

namespace Winter
{
	public class GridTrigger : COW.TriggerBase
	{
		public COW.MatchGrid grid;
		public ExploreLevelLink[] GridLinks;

		public override void Activate()
		{
			// Does nothing without an owning player or an assigned grid.
			if (mOwnerPlayer == null || grid == null)
			{
				return;
			}

			MatchGridManager.instance.SwitchToMatchGrid(grid, mOwnerPlayer.Position, this);
			mOwnerPlayer.UpdateCurrentMatchGrid(grid);
					
			if (GridLinks != null)
			{
				foreach (ExploreLevelLink link in GridLinks)
				{
					if (link.GroundTF != null)
					{
						link.GroundTF.gameObject.SetActive(true);
					}
				}
			}
		}

		public void DeactivateOld()
		{
			if (GridLinks != null)
			{
				foreach (ExploreLevelLink link in GridLinks)
				{
					if (link.GroundTF != null)
					{
						link.GroundTF.gameObject.SetActive(false);
					}
				}
			}
		}
	}	
}
