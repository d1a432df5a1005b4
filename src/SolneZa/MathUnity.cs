using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Small math helpers over Unity vectors. "2D" means the ground plane (x, z); angles are in
    /// degrees, positive turning clockwise seen from above, as Unity's rotations about +Y.
    /// </summary>
    public static class MathUnity
    {
        public const float EPSILON = 0.0001f;

        public static readonly Vector3 Vector3_0 = new Vector3(0f, 0f, 0f);

        public static bool IsZero(float value, float epsilon = EPSILON)
        {
            return Mathf.Abs(value) <= epsilon;
        }

        public static bool IsEqual(float a, float b, float epsilon = EPSILON)
        {
            return Mathf.Abs(a - b) <= epsilon;
        }

        /// <summary>-1 for a negative value, 1 otherwise.</summary>
        public static float GetSign(float value)
        {
            return value < 0f ? -1f : 1f;
        }

        public static Vector3 Vector3ZeroY(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        public static float GetDistance2D(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return Mathf.Sqrt(dx * dx + dz * dz);
        }

        /// <summary>
        /// The angle on the ground plane that turns from onto to, in -180..180: positive when to
        /// lies clockwise of from seen from above. 0 when either has no ground-plane length.
        /// </summary>
        public static float AngleBetween2DWithSign(Vector3 from, Vector3 to)
        {
            float cross = from.z * to.x - from.x * to.z;
            float dot = from.x * to.x + from.z * to.z;
            if (IsZero(cross, 0f) && IsZero(dot, 0f))
            {
                return 0f;
            }
            return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
        }

        /// <summary>v turned by degrees about the Y axis (clockwise seen from above).</summary>
        public static Vector3 RotateVectorAroundY(Vector3 v, float degrees)
        {
            float rad = degrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);
            return new Vector3(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
        }

        /// <summary>
        /// Where the segment from start to end first crosses the border of rect, going from start.
        /// False when it crosses no edge (both ends inside, or the segment misses the rect).
        /// </summary>
        public static bool LineRectIntersection(Vector2 start, Vector2 end, Rect rect, ref Vector2 intersection)
        {
            float xMin = rect.x;
            float yMin = rect.y;
            float xMax = rect.x + rect.width;
            float yMax = rect.y + rect.height;
            Vector2 d = end - start;
            float best = float.MaxValue;

            // Each edge: the segment's t where it reaches the edge's line, kept if the point at t
            // lies within the edge.
            if (!IsZero(d.x, 0f))
            {
                best = CheckEdge((xMin - start.x) / d.x, start.y + d.y * (xMin - start.x) / d.x, yMin, yMax, best);
                best = CheckEdge((xMax - start.x) / d.x, start.y + d.y * (xMax - start.x) / d.x, yMin, yMax, best);
            }
            if (!IsZero(d.y, 0f))
            {
                best = CheckEdge((yMin - start.y) / d.y, start.x + d.x * (yMin - start.y) / d.y, xMin, xMax, best);
                best = CheckEdge((yMax - start.y) / d.y, start.x + d.x * (yMax - start.y) / d.y, xMin, xMax, best);
            }

            if (best > 1f)
            {
                return false;
            }
            intersection = new Vector2(start.x + d.x * best, start.y + d.y * best);
            return true;
        }

        private static float CheckEdge(float t, float along, float edgeMin, float edgeMax, float best)
        {
            if (t >= 0f && t <= 1f && along >= edgeMin && along <= edgeMax && t < best)
            {
                return t;
            }
            return best;
        }
    }
}
