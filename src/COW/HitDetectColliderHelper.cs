/*
 * Physics queries for hit detection: ray and sphere casts that fill pooled HitObjectInfo records,
 * and analytic sphere, capsule and box ray tests that fill a HitResult. HitDetectColliderHelper
 * resolves at Start the nearest GameObject with a Player at or above it, which GetColliderOwner
 * uses to map a limb collider to its character. HitObjectInfo records come from one static pool;
 * whoever gets one, including from these methods when passing null, must hand it back through
 * Recycle or RecycleHitObjectInfo.
 */
namespace COW
{
    using System.Collections.Generic;
    using SolneZa;
    using UnityEngine;

    /// <summary>
    /// Sits on a hit-detection collider and records which Player GameObject it belongs to; the
    /// owner is resolved once in Start, so reparenting afterwards does not update it.
    /// </summary>
    public class HitDetectColliderHelper : MonoBehaviour
    {
        public EColliderType ColliderType = EColliderType.Limb;
        /// <summary>
        /// Stays null when neither this object nor any ancestor has a Player component, and until
        /// Start has run.
        /// </summary>
        private GameObject owner = null;

        private void Start()
        {
            GameObject parentObj = gameObject;
            while (parentObj != null)
            {
                Player player = parentObj.GetComponent<Player>();
                if (player != null)
                {
                    owner = parentObj;
                    return;
                }
                else if (parentObj.transform.parent == null)
                {
                    break;
                }
                else
                {
                    parentObj = parentObj.transform.parent.gameObject;
                }
            }
        }

        public GameObject GetOwner()
        {
            return owner;
        }
    }

    /// <summary>
    /// Pooled record describing one ray or sphere hit; Alloc takes an instance from the shared
    /// static pool and Recycle returns it.
    /// </summary>
    public class HitObjectInfo : IObjectPoolCallback
    {
        private static ObjectPool<HitObjectInfo> HitObjectInfoPool = new ObjectPool<HitObjectInfo>();

        public static HitObjectInfo Alloc()
        {
            return HitObjectInfoPool.AllocObject();
        }

        public static void Recycle(HitObjectInfo obj)
        {
            if (obj != null)
            {
                HitObjectInfoPool.CollectObject(obj);
            }
        }

        public GameObject HitObject;
        public Collider HitCollider;
        public Vector3 HitLocation;
        public Vector3 HitNormal;
        public Vector3 RayDir; 
        public Vector3 StartPosition;
        public int Damage;
        public float Distance;
        public int ActorLayer;
        public EHitGroup HitGroup;
        public PhysicMaterial HitPhysicMaterial;
        public bool IgnoreHappens = false;



        public void OnAllocated()
        {

        }

        /// <summary>
        /// Clears the record as it is collected back into the pool, so a recycled record holds no
        /// collider, object or material references.
        /// </summary>
        public void OnCollected()
        {
            Clear();
        }

        /// <summary>
        /// Resets only the references and the ignore flag; locations, normals, Damage, Distance,
        /// layer and hit group keep their last values, so every fill must set each field its reader
        /// relies on.
        /// </summary>
        public void Clear()
        {
            HitObject = null;
            HitCollider = null;
            HitPhysicMaterial = null;
            IgnoreHappens = false;
        }

        public void Recycle()
        {
            Recycle(this);
        }
    }

    // used for sweep
    public struct HitResult
    {
        /// <summary>
        /// Written by the analytic raycasts below only when they find a hit (RaycastCapsule may
        /// also leave partial values from a rejected cap test), so read it only after a true return
        /// or call Reset first.
        /// </summary>
        public Vector3 HitLocation;
        public Vector3 HitNormal;
        public float Distance;

        public void Reset()
        {
            HitLocation = Vector3.zero;
            HitNormal = Vector3.zero;
            Distance = 0;
        }
    }

    public class PhysicsUtil
    {
        //触发检测Layer，不含Pickup  
        public static readonly int TraceFlag_Scene = (1 << Layers.Scene);
        public static readonly int TraceFlag_Static = (1 << Layers.Static);
        public static readonly int TraceFlag_Dynamic = (1 << Layers.Dynamic);
        public static readonly int TraceFlag_Hero = (1 << Layers.Hero);
        public static readonly int TraceFlag_Ally = (1 << Layers.Ally);
        public static readonly int TraceFlag_Enemy = (1 << Layers.Enemy);
        public static readonly int TraceFlag_Pickup = (1 << Layers.Pickup);
        /// <summary>
        /// Each mask is 1 shifted by a layer index; Character combines the hero, ally and enemy
        /// layers, PickupCollide sets every bit except the pickup layer, and All (-1) sets all 32
        /// bits.
        /// </summary>
        public static readonly int TraceFlag_Character = TraceFlag_Hero | TraceFlag_Ally | TraceFlag_Enemy;
        public static readonly int TraceFlag_GroundLike = TraceFlag_Scene | TraceFlag_Static;
        public static readonly int TraceFlag_PickupCollide = ~TraceFlag_Pickup;
        public static readonly int TraceFlag_All = -1;
        public static readonly int TraceFlag_Occluder = (1 << Layers.Occluder);

        public static readonly float GRAVITY = -9.8f;

        /// <summary>
        /// Returns the centre of the sphere at contact rather than the surface point: the hit point
        /// is pushed out along the normal by the radius, e.g. contact (0,0,0), normal (0,1,0),
        /// radius 0.5 gives (0,0.5,0).
        /// </summary>
        public static bool SphereCheck(Vector3 startTrace, Vector3 endTrace, float radius, int traceFlag, ref Vector3 hitPosition)
        {
            Vector3 hitNormal = Vector3.zero;
            bool ret = SphereCheck(startTrace, endTrace, radius, traceFlag, ref hitPosition, ref hitNormal);

            //命中球表面
            if (ret)
            {
                hitPosition = hitPosition + hitNormal.normalized * radius;
            }

            return ret;
        }

        //发射一条球形的射线，检测碰撞点	
        public static bool SphereCheck(Vector3 startTrace, Vector3 endTrace, float radius, int traceFlag, ref Vector3 hitPosition, ref Vector3 hitNormal)
        {
            Vector3 direction = endTrace - startTrace;
            float distance = direction.magnitude;

            return SphereCheck(startTrace, direction, radius, distance, traceFlag, ref hitPosition, ref hitNormal);
        }

        //发射一条球形的射线，检测碰撞点

        public static bool SphereCheck(Vector3 startTrace, Vector3 direction, float radius, float distance, int traceFlag, ref Vector3 hitPosition, ref Vector3 hitNormal)
        {
            RaycastHit hit;
            // On a miss or a non-positive distance both ref outputs are left untouched.
            if (distance > 0)
            {
                if (Physics.SphereCast(startTrace, radius, direction, out hit, distance, traceFlag))
                {
                    if (hit.collider != null)
                    {
                        hitPosition = hit.point;
                        hitNormal = hit.normal;
                        return true;
                    }
                }
            }

            return false;
        }

        //发射一条球形的射线，检测碰撞点
        public static bool SphereCheck(Vector3 startTrace, Vector3 direction, float radius, float distance, int traceFlag, ref HitObjectInfo hitObjectInfo)
        {
            // A null record is allocated here and handed back through the ref, so the caller owns
            // it and must recycle it even when the cast misses.
            if (hitObjectInfo == null)
            {
                hitObjectInfo = HitObjectInfo.Alloc();
            }

            RaycastHit hit;
            if (distance > 0)
            {
                if (Physics.SphereCast(startTrace, radius, direction, out hit, distance, traceFlag))
                {
                    if (hit.collider != null)
                    {
                        hitObjectInfo.HitCollider = hit.collider;
                        hitObjectInfo.HitObject = hit.collider.gameObject;
                        hitObjectInfo.HitLocation = hit.point;
                        hitObjectInfo.HitNormal = hit.normal;
                        hitObjectInfo.RayDir = direction;
                        hitObjectInfo.StartPosition = startTrace;
                        hitObjectInfo.ActorLayer = hitObjectInfo.HitObject.layer;
                        hitObjectInfo.Distance = hit.distance;
                        hitObjectInfo.HitGroup = EHitGroup.Default;
                        hitObjectInfo.HitPhysicMaterial = hit.collider.material;

                        return true;
                    }
                }
            }

            return false;
        }

        public static bool SingleLineCheck(Vector3 startTrace, Vector3 endTrace, int traceFlag, ref HitObjectInfo hitObjectInfo)
        {
            if (hitObjectInfo == null)
            {
                hitObjectInfo = HitObjectInfo.Alloc();
            }
            Vector3 direction = endTrace - startTrace;
            float distance = direction.magnitude;

            return SingleLineCheck(startTrace, direction, distance, traceFlag, ref hitObjectInfo);
        }

        public static bool SingleLineCheck(Vector3 startTrace, Vector3 direction, float distance, int traceFlag, ref HitObjectInfo hitObjectInfo)
        {
            if (hitObjectInfo == null)
            {
                hitObjectInfo = HitObjectInfo.Alloc();
            }

            RaycastHit hit;
            if (distance > 0 && Physics.Raycast(startTrace, direction, out hit, distance, traceFlag))
            {
                if (hit.collider != null)
                {
                    hitObjectInfo.HitCollider = hit.collider;
                    hitObjectInfo.HitObject = hit.collider.gameObject;
                    hitObjectInfo.HitLocation = hit.point;
                    hitObjectInfo.HitNormal = hit.normal;
                    hitObjectInfo.RayDir = direction;
                    hitObjectInfo.StartPosition = startTrace;
                    hitObjectInfo.ActorLayer = hitObjectInfo.HitObject.layer;
                    hitObjectInfo.Distance = hit.distance;
                    hitObjectInfo.HitGroup = EHitGroup.Default;
                    hitObjectInfo.HitPhysicMaterial = hit.collider.material;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a collider to the GameObject that owns it: the Player found by a
        /// HitDetectColliderHelper when present, otherwise the collider's own GameObject. A helper
        /// with no Player above it yields null, not the collider object.
        /// </summary>
        public static GameObject GetColliderOwner(Collider c)
        {
            if (c == null)
            {
                return null;
            }

            HitDetectColliderHelper helper = c.gameObject.GetComponent<HitDetectColliderHelper>();
            if (helper != null)
            {
                return helper.GetOwner();
            }

            return c.gameObject;
        }

        public static bool SingleLineCheck(Vector3 startTrace, Vector3 endTrace, int traceFlag, ref HitObjectInfo hitObjectInfo, GameObject objIgnore)
        {
            if (hitObjectInfo == null)
            {
                hitObjectInfo = HitObjectInfo.Alloc();
            }
            Vector3 direction = endTrace - startTrace;
            float distance = direction.magnitude;

            return SingleLineCheck(startTrace, direction, distance, traceFlag, ref hitObjectInfo, objIgnore);
        }

        /// <summary>
        /// Finds the first hit along the ray that is not objIgnore or a collider owned by it,
        /// re-casting past each ignored hit. If objIgnore is null, hits whose owner resolves to
        /// null (a helper without a Player) are skipped too.
        /// </summary>
        public static bool SingleLineCheck(Vector3 startTrace, Vector3 direction, float distance, int traceFlag, ref HitObjectInfo hitObjectInfo, GameObject objIgnore)
        {
            if (hitObjectInfo == null)
            {
                hitObjectInfo = HitObjectInfo.Alloc();
            }

            RaycastHit hit;
            // A 0.0001 step past each hit point so the next cast begins beyond the surface just
            // reached instead of finding it again at zero distance.
            float stepDis = 0.0001f;
            Vector3 step = direction.normalized * stepDis;
            float totalStep = 0;
            float totalDistance = distance;
            bool hasHit = false;
            // Repeats until a non-ignored hit is found, a cast misses, or the remaining distance
            // reaches zero.
            while (distance > 0 && Physics.Raycast(startTrace, direction, out hit, distance, traceFlag))
            {
                if (hit.collider != null)
                {
                    bool ignore = false;
                    // Comparing owners as well means every limb collider of an ignored player is
                    // skipped, not only its root collider.
                    if (hit.collider.gameObject == objIgnore || GetColliderOwner(hit.collider) == objIgnore)
                    {
                        ignore = true;
                    }

                    if (!ignore)
                    {
                        hitObjectInfo.HitCollider = hit.collider;
                        hitObjectInfo.HitObject = hit.collider.gameObject;
                        hitObjectInfo.HitLocation = hit.point;
                        hitObjectInfo.HitNormal = hit.normal;
                        hitObjectInfo.RayDir = direction;
                        hitObjectInfo.StartPosition = startTrace;
                        hitObjectInfo.ActorLayer = hitObjectInfo.HitObject.layer;
                        // Distance and StartPosition refer to the current, possibly advanced,
                        // start point, not the original one; MultiLineCheck instead adds the
                        // travelled distance.
                        hitObjectInfo.Distance = hit.distance;
                        hitObjectInfo.HitGroup = EHitGroup.Default;
                        hitObjectInfo.HitPhysicMaterial = hit.collider.material;
                        hasHit = true;
                        break;
                    }
                    else
                    {
                        hitObjectInfo.IgnoreHappens = true;
                    }

                    // Example: total 10, a first ignored hit at 3 gives totalStep 3.0001 and
                    // remaining 6.9999; a second ignored hit 2 further on gives totalStep 5.0002
                    // and remaining 4.9998.
                    startTrace = hit.point + step;
                    totalStep += hit.distance + stepDis;
                    distance = totalDistance - totalStep;
                }
            }

            return hasHit;
        }

        /// <summary>
        /// Analytic ray-sphere test; Dir is treated as a unit vector, since f serves both as the
        /// distance and as the multiplier of Dir. A start inside the sphere is a hit at Start,
        /// distance 0.
        /// </summary>
        public static bool RaycastSphere(Vector3 Origin, float Radius, Vector3 Start, Vector3 Dir, float Length, ref HitResult hitResult)
        {
            Vector3 diff = Origin - Start;
            float ds = diff.sqrMagnitude;
            float radsqr = Radius * Radius;
            if (ds < radsqr)
            {
                hitResult.HitLocation = Start;
                hitResult.Distance = 0;
                hitResult.HitNormal = -(diff.normalized);
                return true;
            }
            else if (Length < 0.0001f)
            {
                return false;
            }

            float a = Vector3.Dot(diff, Dir);
            // a is the projection of the centre onto the ray; negative means the centre lies
            // behind a start that is outside, so no forward hit exists.
            if (a < 0)
            {
                return false;
            }

            // By Pythagoras, l is the squared distance from the centre to the ray's line; larger
            // than the squared radius means the line passes outside.
            float l = ds - a * a;
            if (l > radsqr)
            {
                return false;
            }

            // Nearest entry distance. Example: centre (0,0,5), radius 1, start at the origin, Dir
            // (0,0,1): ds 25, a 5, l 0, f 4, so the hit is (0,0,4) with normal (0,0,-1).
            float f = a - Mathf.Sqrt(radsqr - l);
            if (f > Length)
            {
                return false;
            }

            hitResult.HitLocation = Start + Dir * f;
            hitResult.Distance = f;
            hitResult.HitNormal = (hitResult.HitLocation - Origin).normalized;
            return true;
        }

        public static float Square2D(Vector3 v)
        {
            return v.x * v.x + v.y * v.y;
        }

        /// <summary>
        /// Tests the segment against a capsule whose axis is local z after rotation rot, with
        /// height the distance between the hemisphere centres. The segment is moved into that
        /// frame, the spanned parts are tested as top cap, bottom cap, then cylinder, and the first
        /// accepted hit is mapped back to world space.
        /// </summary>
        public static bool RaycastCapsule(Vector3 center, Quaternion rot, float height, float Radius, Vector3 Start, Vector3 End, ref HitResult hitResult)
        {
            Quaternion invrot = Quaternion.Inverse(rot);
            Vector3 start = invrot * (Start - center);
            Vector3 end = invrot * (End - center);
            float halfheight = height * 0.5f;

            bool topcap = false;
            bool beneathcap = false;
            bool cylinder = false;

            // Classify by the z of both ends: a segment starting above the top cap centre and
            // ending below it also crosses the cylinder, and the bottom cap too if it ends below
            // -halfheight.
            if (start.z >= halfheight)
            {
                topcap = true;
                if (end.z < halfheight)
                {
                    cylinder = true;
                    if (end.z < -halfheight)
                        beneathcap = true;
                }
            }
            else if (start.z >= -halfheight)
            {
                cylinder = true;
                if (end.z >= halfheight)
                    topcap = true;
                if (end.z < -halfheight)
                    beneathcap = true;
            }
            else
            {
                beneathcap = true;
                if (end.z >= -halfheight)
                {
                    cylinder = true;
                    if (end.z >= halfheight)
                        topcap = true;
                }
            }
            // diff becomes a unit direction when the segment is longer than 0.0001 and l keeps its
            // length; since rotation preserves length, local distances equal world distances.
            Vector3 diff = end - start;
            float l = diff.magnitude;
            float rl = 1f / l;
            if (l > 0.0001f)
                diff *= rl;

            Vector3 offset = Vector3.zero;

            float radsqr = Radius * Radius;
            bool result = true;

            if (topcap)
            {
                offset.z = halfheight;
                // A top sphere hit is kept only on its upper half (z at or above halfheight); a
                // hit lower down lies inside the cylinder, so result is set back to true and the
                // cylinder test decides.
                result = !RaycastSphere(offset, Radius, start, diff, l, ref hitResult);
                if (!result)
                {
                    if (!(hitResult.HitLocation.z >= halfheight))
                        result = true;
                }
            }

            if (beneathcap && result)
            {
                offset.z = -halfheight;
                result = !RaycastSphere(offset, Radius, start, diff, l, ref hitResult);
                if (!result)
                {
                    if (!(hitResult.HitLocation.z <= -halfheight))
                        result = true;
                }
            }

            if (cylinder && result)
            {
                // A start inside the cylinder returns at once with the world Start and distance 0,
                // bypassing the transform at the end.
                if (Square2D(start) <= radsqr && start.z <= halfheight && start.z >= -halfheight)
                {
                    hitResult.HitLocation = Start;
                    hitResult.Distance = 0;
                    hitResult.HitNormal = -(diff);
                    return true;
                }
                else
                {
                    // Solving |start.xy + f*diff.xy|² = R² gives a f² + b f + c = 0; the smaller
                    // root is the entry point. Example: start (-3,0,0), diff (1,0,0), R 1: a 1, b
                    // -6, c 8, delta 4, f 2, hit (-1,0,0).
                    float a = Square2D(diff);
                    float b = 2 * (start.x * diff.x + start.y * diff.y);
                    float c = Square2D(start) - radsqr;
                    float delta = b * b - 4 * a * c;
                    if (delta >= 0 && Mathf.Abs(a) > 0.00000001f)
                    {
                        float sqrtDelta = Mathf.Sqrt(delta);
                        float f = (-b - sqrtDelta) / (2 * a);
                        float z = start.z + f * diff.z;
                        // The root must lie strictly inside the segment and within the cylinder's
                        // z band; hits above or below belong to the caps.
                        if ((f > 0)
                            && (f < l)
                            && (z <= halfheight)
                            && (z >= -halfheight))
                        {
                            hitResult.Distance = f;

                            hitResult.HitLocation.x = start.x + f * diff.x;
                            hitResult.HitLocation.y = start.y + f * diff.y;
                            hitResult.HitLocation.z = z;

                            hitResult.HitNormal.x = hitResult.HitLocation.x;
                            hitResult.HitNormal.y = hitResult.HitLocation.y;
                            hitResult.HitNormal.z = 0;
                            hitResult.HitNormal.Normalize();

                            result = false;
                        }
                    }
                }
            }

            if (result == false)
            {
                hitResult.HitLocation = rot * hitResult.HitLocation + center;
                hitResult.HitNormal = rot * hitResult.HitNormal;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Derives capsule parameters from a CapsuleCollider: height scaled by the lossy y scale,
        /// radius by the larger of the x and z scales, and cylinder length as height minus both
        /// hemispheres. Example: height 2, radius 0.5, unit scale gives cylinder length 1 and
        /// hemisphere centres at ±0.5.
        /// </summary>
        public static bool RaycastCapsule(CapsuleCollider coll, Transform trans, Vector3 Start, Vector3 End, ref HitResult hitResult)
        {
            Vector3 lossScale = trans.lossyScale;
            float height = Mathf.Max(Mathf.Abs(coll.height * lossScale.y), 0);
            float radius = Mathf.Max(Mathf.Abs(lossScale.x), Mathf.Abs(lossScale.z)) * coll.radius;
            float cylHeight = height - radius * 2; //2边radius长度的半球
            cylHeight = Mathf.Max(cylHeight, 0.00001f);
            radius = Mathf.Max(radius, 0.00001f);
            Vector3 center = trans.TransformPoint(coll.center);
            Quaternion rot = trans.rotation;
            // direction 0 and 1 mean the collider's X and Y axes; the extra 90-degree turn lines
            // the local z axis of the math up with that axis, while 2 (Z) needs none.
            switch (coll.direction)
            {
                case 0:
                    rot = rot * Quaternion.AngleAxis(90, Vector3.up);
                    break;
                case 1:
                    rot = rot * Quaternion.AngleAxis(90, Vector3.right);
                    break;
                default:
                    break;
            }

            return RaycastCapsule(center, rot, cylHeight, radius, Start, End, ref hitResult);
        }

        /// <summary>
        /// Collects every hit along the ray in order, re-casting from just past each one. The list
        /// is cleared without recycling its entries, so recycle earlier results first; a
        /// non-positive distance returns false with an empty list.
        /// </summary>
        public static bool MultiLineCheck(Vector3 startTrace, Vector3 direction, float distance, int traceFlag, ref List<HitObjectInfo> hitObjectInfoList, bool blockByStaticActor = false)
        {
            if (hitObjectInfoList == null)
            {
                hitObjectInfoList = new List<HitObjectInfo>();
            }
            hitObjectInfoList.Clear();

            if (distance <= 0)
            {
                return false;
            }

            float stepDis = 0.0001f;
            Vector3 step = direction.normalized * stepDis;
            float traveledDist = 0;
            float TotalDistance = distance;

            RaycastHit hit;
            while (Physics.Raycast(startTrace, direction, out hit, distance, traceFlag))
            {
                HitObjectInfo hitObjectInfo = HitObjectInfo.Alloc();
                hitObjectInfo.HitCollider = hit.collider;
                hitObjectInfo.HitObject = hit.collider.gameObject;
                hitObjectInfo.HitLocation = hit.point;
                hitObjectInfo.HitNormal = hit.normal;
                hitObjectInfo.RayDir = direction;
                hitObjectInfo.StartPosition = startTrace;
                hitObjectInfo.ActorLayer = hitObjectInfo.HitObject.layer;
                // Distance is measured from the original start: hits 3 and then 2 further give 3
                // and 5.0001, because traveledDist adds each hit distance plus the 0.0001 step.
                hitObjectInfo.Distance = traveledDist + hit.distance;
                hitObjectInfo.HitGroup = EHitGroup.Default;
                hitObjectInfo.HitPhysicMaterial = hit.collider.material;

                hitObjectInfoList.Add(hitObjectInfo);
                startTrace = hit.point + step;
                traveledDist += hit.distance + stepDis;
                distance = TotalDistance - traveledDist;
            }

            return hitObjectInfoList.Count > 0;
        }

        /// <summary>
        /// Returns every entry to the pool but keeps them in the list; clear the list before
        /// reusing it so recycled records are not read.
        /// </summary>
        public static void RecycleHitObjectInfo(List<HitObjectInfo> hitObjectInfoList)
        {
            if (hitObjectInfoList != null)
            {
                for (int i = 0; i < hitObjectInfoList.Count; ++i)
                {
                    HitObjectInfo.Recycle(hitObjectInfoList[i]);
                }
            }
        }

        /// <summary>
        /// Casts down from startPos for up to 100 units against mask 1, which selects only layer
        /// index 0, and returns the hit point, or startPos unchanged on a miss; the temporary
        /// record is recycled before returning.
        /// </summary>
        public static Vector3 GetGroundPosition(Vector3 startPos)
        {
            Vector3 groundPos = startPos;

            Vector3 rayDir = new Vector3(0.0f, -3f, 0.0f);
            HitObjectInfo hitInfo = COW.HitObjectInfo.Alloc();

            if (SingleLineCheck(startPos, rayDir, 100f, 1, ref hitInfo))
            {
                groundPos = hitInfo.HitLocation;
            }

            hitInfo.Recycle();

            return groundPos;
        }

        /// <summary>
        /// Dispatches by collider type; any other collider returns false. With the defaults, the
        /// capsule test stores Distance as a 0–1 fraction of the segment and the box test stores 0.
        /// </summary>
        public static bool RaycastOBB(Collider col, Transform trans, Vector3 start, Vector3 end, ref HitResult result)
        {
            if (col is CapsuleCollider)
                return RaycastOBB_CapsuleCollider(col as CapsuleCollider, trans, start, end, ref result);
            else if (col is BoxCollider)
                return RaycastOBB_BoxCollider(col as BoxCollider, trans, start, end, ref result);

            return false;
        }

        /// <summary>
        /// Approximates the capsule by its bounding box in local space: radius on every axis plus
        /// half the cylinder length on the capsule axis. Example: height 2, radius 0.5, direction 1
        /// gives extent (0.5,1,0.5). The normal is left zero.
        /// </summary>
        public static bool RaycastOBB_CapsuleCollider(CapsuleCollider col, Transform trans, Vector3 start, Vector3 end, ref HitResult hit, bool useNormalizedDis = true)
        {
            var start_ls = trans.InverseTransformPoint(start);
            var end_ls = trans.InverseTransformPoint(end);
            Vector3 center = col.center;
            Vector3 extent = new Vector3(col.radius, col.radius, col.radius);
            float linearLength = col.height / 2 - col.radius;
            if (linearLength > 0)
            {
                switch (col.direction)
                {
                    case 0:
                        extent.x += linearLength;
                        break;
                    case 1:
                        extent.y += linearLength;
                        break;
                    case 2:
                        extent.z += linearLength;
                        break;
                }
            }

            float hitDis = 0;
            if (RaycastAABB(center, extent, start_ls, end_ls, out hitDis))
            {
                hit.HitLocation = start + (end - start) * hitDis;
                hit.HitNormal = Vector3.zero;
                // Distance is the world length to the hit when useNormalizedDis is false,
                // otherwise the 0–1 fraction from RaycastAABB.
                if (useNormalizedDis == false)
                {
                    hit.Distance = (hit.HitLocation - start).magnitude;
                }
                else
                {
                    hit.Distance = hitDis;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same box test using size/2 as extent; Distance is the world length only when recordDis
        /// is true and 0 otherwise.
        /// </summary>
        public static bool RaycastOBB_BoxCollider(BoxCollider col, Transform trans, Vector3 start, Vector3 end, ref HitResult hit, bool recordDis = false)
        {
            var start_ls = trans.InverseTransformPoint(start);
            var end_ls = trans.InverseTransformPoint(end);
            Vector3 center = col.center;
            Vector3 extent = col.size / 2;
            float hitDis = 0;
            if (RaycastAABB(center, extent, start_ls, end_ls, out hitDis))
            {
                hit.HitLocation = start + (end - start) * hitDis;
                hit.HitNormal = Vector3.zero;
                if (recordDis == true)
                {
                    hit.Distance = (hit.HitLocation - start).magnitude;
                }
                else
                {
                    hit.Distance = 0;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Segment-versus-box test on the box's axes: each axis where the start lies outside gives
        /// the fraction at which the segment reaches the near face. hitDis runs from 0 to 1 along
        /// start to end, and a start inside the box returns Mathf.Epsilon rather than 0.
        /// </summary>
        public static bool RaycastAABB(Vector3 center, Vector3 extent, Vector3 start, Vector3 end, out float hitDis)
        {
            var min = center - extent;
            var max = center + extent;
            hitDis = 0;
            bool inside = true;
            var dir = end - start;
            var pHit = Vector3.zero;
            //X
            if (start.x < min.x)
            {
                // Outside the low face while not moving up that axis, the segment can never enter.
                if (dir.x <= 0)
                {
                    return false;
                }
                inside = false;
                pHit.x = (min.x - start.x) / dir.x;
            }
            else if (start.x > max.x)
            {
                if (dir.x >= 0)
                {
                    return false;
                }
                inside = false;
                pHit.x = (max.x - start.x) / dir.x;
            }
            else
            {
                pHit.x = 0;
            }

            // A face reached at or beyond the end point (fraction 1 or more) is out of range.
            if (pHit.x >= 1)
                return false;

            //Y
            if (start.y < min.y)
            {
                if (dir.y <= 0)
                {
                    return false;
                }
                inside = false;
                pHit.y = (min.y - start.y) / dir.y;
            }
            else if (start.y > max.y)
            {
                if (dir.y >= 0)
                {
                    return false;
                }
                inside = false;
                pHit.y = (max.y - start.y) / dir.y;
            }
            else
            {
                pHit.y = 0;
            }

            if (pHit.y >= 1)
                return false;

            //Z
            if (start.z < min.z)
            {
                if (dir.z <= 0)
                {
                    return false;
                }
                inside = false;
                pHit.z = (min.z - start.z) / dir.z;
            }
            else if (start.z > max.z)
            {
                if (dir.z >= 0)
                {
                    return false;
                }
                inside = false;
                pHit.z = (max.z - start.z) / dir.z;
            }
            else
            {
                pHit.z = 0;
            }

            if (pHit.z >= 1)
                return false;

            if (inside)
            {
                hitDis = Mathf.Epsilon;
                return true;
            }

            // The box is entered only once all three slabs are entered, so the largest fraction is
            // the entry. Example: extent 1 at the origin, start (-3,0,0), end (3,0,0): x fraction
            // 2/6 ≈ 0.333, y and z 0, so hitDis 0.333 at (-1,0,0).
            float t = pHit.x;
            t = pHit.y > t ? pHit.y : t;
            t = pHit.z > t ? pHit.z : t;

            float E = 0.00001f;
            // The entry point must also lie on the box, within the 0.00001 tolerance, on every
            // axis; otherwise the segment passes beside it.
            if (t > 0)
            {
                var hitPos = start + (dir * t);
                if ((hitPos.x >= min.x - E && hitPos.x <= max.x + E)
                    && (hitPos.y >= min.y - E && hitPos.y <= max.y + E)
                    && (hitPos.z >= min.z - E && hitPos.z <= max.z + E))
                {
                    hitDis = t;
                    return true;
                }
            }
            return false;
        }
    }

}
