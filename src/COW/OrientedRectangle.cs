using UnityEngine;

namespace COW
{
    /// <summary>
    /// A rectangle on the ground (x-z plane) given by its four corners in order around it, either
    /// way round; y is ignored.
    /// </summary>
    public class OrientedRectangle
    {
        protected Vector3[] mCorners;

        public OrientedRectangle(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            mCorners = new Vector3[] { a, b, c, d };
        }

        /// <summary>True when the point lies inside or on an edge.</summary>
        public bool Contains(Vector3 point)
        {
            bool hasPositive = false;
            bool hasNegative = false;
            for (int i = 0; i < 4; i++)
            {
                Vector3 from = mCorners[i];
                Vector3 to = mCorners[(i + 1) % 4];
                float cross = (to.x - from.x) * (point.z - from.z) - (to.z - from.z) * (point.x - from.x);
                if (cross > 0)
                {
                    hasPositive = true;
                }
                else if (cross < 0)
                {
                    hasNegative = true;
                }
            }
            return !(hasPositive && hasNegative);
        }
    }
}
