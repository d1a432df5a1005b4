// Stand-in for Unity's physics, kept plain: every collider is an axis-aligned box taken from its size, centre and
// transform; casts and overlaps test those boxes; CharacterController.Move sweeps its box and slides; triggers
// fire OnTriggerEnter/Exit when boxes start or stop overlapping (checked each FixedUpdate).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Collider adds itself to a static list when it is built. Active drops destroyed
    /// colliders and keeps those that are enabled, on an active GameObject and in the mask. Casts
    /// and Move grow each box by the moving shape's size and take the distance at which a point ray
    /// enters it. CheckTriggers compares each call's overlapping pairs with the last call's.
    /// </summary>
    public class Collider : Component
    {
        static readonly List<Collider> all = new List<Collider>();
        bool isEnabled = true;

        public Collider() { all.Add(this); }

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        /// <summary>
        /// bounds stays the full box here when the collider is disabled or its GameObject inactive,
        /// unlike Unity, which then gives an empty box.
        /// </summary>
        public Bounds bounds { get { return WorldBounds(Vector3.zero, LocalExtents()); } }

        internal bool Live { get { return isEnabled && !destroyed && go != null && go.activeInHierarchy; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalExtents() { return Vector3.one * 0.5f; }

        internal Bounds WorldBounds(Vector3 offset, Vector3 localExtents)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 e = new Vector3(Math.Abs(localExtents.x * s.x), Math.Abs(localExtents.y * s.y), Math.Abs(localExtents.z * s.z));
            Quaternion q = t.rotation;
            Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
            var world = new Vector3(
                Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
                Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
                Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
            return new Bounds(t.TransformPoint(LocalCenter) + offset, world * 2f);
        }

        internal static IEnumerable<Collider> Active(int layerMask)
        {
            all.RemoveAll(c => c.destroyed);
            return all.Where(c => c.Live && (layerMask & (1 << c.go.layer)) != 0).ToArray();
        }
        internal static void Reset() { all.Clear(); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents() { return size * 0.5f; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z
        public int direction { get; set; } = 1;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents()
        {
            Vector3 e = Vector3.one * radius;
            e[direction] = Math.Max(height * 0.5f, radius);
            return e;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        CollisionFlags collisionFlags;
        public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents() { return new Vector3(radius, Math.Max(height * 0.5f, radius), radius); }

        // Moves by motion, stopping at the first collider in the way and sliding along it (three passes at most).
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            Vector3 remaining = motion;
            var hits = new List<ControllerColliderHit>();
            for (int pass = 0; pass < 3 && remaining.sqrMagnitude > 1e-12f; pass++)
            {
                Bounds self = bounds;
                float length = remaining.magnitude;
                Vector3 dir = remaining / length;
                float best = length;
                Vector3 bestNormal = Vector3.zero;
                Collider bestCollider = null;
                foreach (Collider c in Active(Physics.AllLayers))
                {
                    if (c == this || c.isTrigger) continue;
                    Bounds b = c.bounds;
                    b.extents += self.extents;
                    float enter;
                    Vector3 normal;
                    if (b.Cast(self.center, dir, out enter, out normal) && enter >= 0f && enter < best)
                    {
                        best = enter;
                        bestNormal = normal;
                        bestCollider = c;
                    }
                }
                if (bestCollider == null)
                {
                    transform.position += remaining;
                    break;
                }
                float travel = Math.Max(0f, best - 0.001f);
                transform.position += dir * travel;
                // This Move has no steps or slope limit, unlike Unity's controller, which climbs
                // steps up to stepOffset and limits slopes by slopeLimit.
                if (bestNormal.y > 0.7f) flags |= CollisionFlags.Below;
                else if (bestNormal.y < -0.7f) flags |= CollisionFlags.Above;
                else flags |= CollisionFlags.Sides;
                hits.Add(new ControllerColliderHit
                {
                    collider = bestCollider, normal = bestNormal,
                    point = transform.position + dir * (self.extents.x * Math.Abs(dir.x) + self.extents.y * Math.Abs(dir.y) + self.extents.z * Math.Abs(dir.z))
                });
                remaining = dir * (length - travel);
                remaining -= bestNormal * Vector3.Dot(remaining, bestNormal);
            }
            collisionFlags = flags;
            foreach (ControllerColliderHit hit in hits)
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Messages.Call(mb, "OnControllerColliderHit", hit, true);
            }
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class PhysicMaterial : Object { }

    /// <summary>
    /// Collision is empty in this stub, unlike Unity's, which carries contacts, impulse and the
    /// other collider.
    /// </summary>
    public class Collision { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        internal const int AllLayers = -1;
        // every layer but "Ignore Raycast"
        const int DefaultRaycastLayers = ~(1 << 2);

        // Every box (grown by grow) the ray enters within maxDistance, nearest first; boxes around the origin are skipped.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 grow, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude < 1e-12f) return hits;
            foreach (Collider c in Collider.Active(layerMask))
            {
                Bounds b = c.bounds;
                b.extents += grow;
                float enter;
                Vector3 normal;
                if (b.Cast(origin, dir, out enter, out normal) && enter >= 0f && enter <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = enter, normal = normal, point = origin + dir * enter - Vector3.Scale(normal, grow) });
                }
            }
            // Hits come nearest first here, even from BoxCastAll, unlike Unity, whose All casts
            // give no guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, Vector3.zero, maxDistance, layerMask), out hitInfo);
        }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return First(Cast(origin, direction, Vector3.one * radius, maxDistance, layerMask), out hitInfo);
        }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f), ay = orientation * new Vector3(0f, halfExtents.y, 0f), az = orientation * new Vector3(0f, 0f, halfExtents.z);
            var grow = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return Cast(center, direction, grow, maxDistance, layerMask).ToArray();
        }

        // ---- triggers ----
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        internal static void CheckTriggers()
        {
            Collider[] live = Collider.Active(AllLayers).ToArray();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Pairs fire here with no Rigidbody and on any layers, unlike Unity, which
                    // needs a Rigidbody or CharacterController on one side and skips layers set
                    // not to collide.
                    if ((!a.isTrigger && !b.isTrigger) || a.go == b.go) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add(Pair(a, b));
                }
            }
            foreach (KeyValuePair<Collider, Collider> p in touching.ToArray())
            {
                if (now.Contains(p)) continue;
                touching.Remove(p);
                if (p.Key.Live && p.Value.Live) Notify(p, "OnTriggerExit");
            }
            foreach (KeyValuePair<Collider, Collider> p in now)
            {
                if (touching.Add(p)) Notify(p, "OnTriggerEnter");
            }
        }

        static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a);
        }

        static void Notify(KeyValuePair<Collider, Collider> p, string message)
        {
            foreach (MonoBehaviour mb in p.Key.go.GetComponents<MonoBehaviour>()) Messages.Call(mb, message, p.Value, true);
            foreach (MonoBehaviour mb in p.Value.go.GetComponents<MonoBehaviour>()) Messages.Call(mb, message, p.Key, true);
        }

        internal static void Reset()
        {
            touching.Clear();
            Collider.Reset();
        }
    }
}
