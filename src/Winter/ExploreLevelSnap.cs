using UnityEngine;
using COW;

namespace Winter
{
    public partial class ExploreLevel
    {
        /// <summary>
        /// Moves pos to where a box element of this shape stands on the current level's grid: the
        /// centre of its cell, or the nearest grid line on an axis the (rotated) shape centres on.
        /// pos is set to the result as well.
        /// </summary>
        protected Vector3 SnapPosToCell(ref Vector3 pos, EBoxRotType rotType, IShapeData data)
        {
            MatchGrid grid = ExploreManager.instance.CurLevelMatchGrid;
            MatchGrid.Cell c = grid.GetCellByPosition(pos);
            if (c == null)
            {
                return pos;
            }
            Vector3 v = grid.GetCellCenter(c.x, c.z);
            if (data != null)
            {
                bool atCrossX = data.CenterAtCrossX();
                bool atCrossZ = data.CenterAtCrossZ();
                if (rotType == EBoxRotType.Rot_90 || rotType == EBoxRotType.Rot_270)
                {
                    bool swap = atCrossX;
                    atCrossX = atCrossZ;
                    atCrossZ = swap;
                }
                if (atCrossX)
                {
                    v.x = grid.GetNearestCrossAtX(pos);
                }
                if (atCrossZ)
                {
                    v.z = grid.GetNearestCrossAtZ(pos);
                }
            }
            pos = v;
            return v;
        }
    }
}
