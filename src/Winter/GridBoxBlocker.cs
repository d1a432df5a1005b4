/*
 * SetBlock sets or clears isMeshBlock on every grid cell under the footprint of this object's
 * BoxCollider, in the match grid found at the collider's center.
 */
using COW;
using UnityEngine;

namespace Winter
{
    public class GridBoxBlocker : MonoBehaviour
	{
		public void SetBlock(bool block)
		{
			BoxCollider bc = GetComponent<BoxCollider>();
			if (bc == null)
			{
				return;
			}

			Transform tf = transform;
			Vector3 center = bc.center + tf.position;

			MatchGrid grid;
			grid = MatchGridManager.instance.GetMatchGridByPos(center);
			if (grid == null)
			{
				return;
			}

			float halfSizeX = bc.size.x * 0.5f;
			float halfSizeZ = bc.size.z * 0.5f;
			float halfGridSize = grid.CellSize * 0.5f;
			
			// Samples cell centres from half a cell inside each edge. For example, width 3 with
			// cell size 1 gives offsets -1, 0 and 1; a footprint narrower than one cell samples
			// nothing.
			for (float delX = -halfSizeX + halfGridSize; delX <= halfSizeX - halfGridSize; delX += grid.CellSize)
			{
				for (float delZ = -halfSizeZ + halfGridSize; delZ <= halfSizeZ - halfGridSize; delZ += grid.CellSize)
				{
					Vector3 delPos = center;
					delPos.x += delX;
					delPos.z += delZ;

					MatchGrid.Cell tmp = grid.GetCellByPosition(delPos);
					if (tmp == null)
					{
						continue;
					}

					if (tmp.isMeshBlock != block)
					{
						tmp.isMeshBlock = block;
					}
				}
			}
		}
	}
}
