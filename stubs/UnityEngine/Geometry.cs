// Stand-in for UnityEngine.Bounds, Plane, Ray, Matrix4x4, GeometryUtility and AnimationCurve: computed for real.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        Vector3 c, e;

        public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }

        /// <summary>
        /// Read-only here; Unity's Bounds also lets center, size, min and max be set.
        /// </summary>
        public Vector3 center { get { return c; } }
        public Vector3 extents { get { return e; } set { e = value; } }
        public Vector3 size { get { return e * 2f; } }
        public Vector3 min { get { return c - e; } }
        public Vector3 max { get { return c + e; } }

        public void SetMinMax(Vector3 min, Vector3 max) { e = (max - min) * 0.5f; c = min + e; }
        public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }

        // Slab test: the distance along the ray where it enters the box, with the face's normal.
        internal bool Cast(Vector3 origin, Vector3 dir, out float enter, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = Vector3.zero;
                    normal[i] = sign;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { enter = 0f; return false; }
            }
            enter = tmin;
            return tmax >= 0f;
        }

        public override string ToString() { return string.Format("Center: {0}, Extents: {1}", c, e); }
    }

    [Serializable]
    public struct Ray
    {
        Vector3 o, d;

        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }

        public Vector3 origin { get { return o; } }
        public Vector3 direction { get { return d; } }
        public Vector3 GetPoint(float distance) { return o + d * distance; }
        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", o, d); }
    }

    [Serializable]
    public struct Plane
    {
        Vector3 n;
        float dist;

        public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; dist = -Vector3.Dot(n, inPoint); }

        public Vector3 normal { get { return n; } }
        public float distance { get { return dist; } }

        public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(n, p) + dist; }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, n);
            float ndot = -Vector3.Dot(ray.origin, n) - dist;
            if (Math.Abs(vdot) < 1e-6f) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

        public static Matrix4x4 Translate(Vector3 v)
        {
            Matrix4x4 m = identity;
            m.m03 = v.x; m.m13 = v.y; m.m23 = v.z;
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = identity;
            Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
            m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
            m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
            m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }
    }

    public static class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far) of a camera's view, normals pointing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float near = camera.nearClipPlane, far = camera.farClipPlane;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float h = camera.orthographicSize, w = h * camera.aspect;
                planes[0] = new Plane(r, p - r * w);
                planes[1] = new Plane(-r, p + r * w);
                planes[2] = new Plane(u, p - u * h);
                planes[3] = new Plane(-u, p + u * h);
            }
            else
            {
                // The planes come from the transform, field of view and aspect alone; Unity builds
                // them from the camera's projection and world-to-camera matrices, so a custom
                // projectionMatrix counts there but not here.
                float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * camera.aspect;
                planes[0] = new Plane(Vector3.Cross(u, f - r * tanH).normalized, p);
                planes[1] = new Plane(-Vector3.Cross(u, f + r * tanH).normalized, p);
                planes[2] = new Plane(-Vector3.Cross(r, f - u * tanV).normalized, p);
                planes[3] = new Plane(Vector3.Cross(r, f + u * tanV).normalized, p);
            }
            planes[4] = new Plane(f, p + f * near);
            planes[5] = new Plane(-f, p + f * far);
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane pl in planes)
            {
                Vector3 n = pl.normal, c = bounds.center, e = bounds.extents;
                float radius = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (pl.GetDistanceToPoint(c) < -radius) return false;
            }
            return true;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        /// <summary>
        /// Only time and value; Unity's Keyframe also carries in and out tangents and weights,
        /// which shape the curve between keys.
        /// </summary>
        public float time;
        public float value;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        // Linear between keys, held at the ends.
        public float Evaluate(float time)
        {
            // Unity evaluates each segment as a cubic Hermite curve from the keys' tangents and
            // extends past the ends by the curve's wrap modes, so its values differ from these
            // between keys unless the tangents make a segment straight.
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
