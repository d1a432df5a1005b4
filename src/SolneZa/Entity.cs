/*
 * Provides a base component for game objects. Unity's lifecycle messages are forwarded to virtual
 * hooks, and the per-frame hooks are gated by NeedUpdate, so an entity does no per-frame work
 * until something turns the flag on. It also offers name-based lookup of transforms in its
 * hierarchy and two ways to place pooled effects from ResourceManager: free at a world position,
 * or pinned to a named bone. Transform access goes through a lazily cached reference.
 */
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// A scene object with game logic: the engine's messages reach it as OnAwake, OnStart, OnUpdate
    /// and OnFixedUpdate (with the game time and the step, only while NeedUpdate is set) and
    /// OnOnDestroy; its transform is cached.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        private Transform m_CachedTransform;

        /// <summary>
        /// Off by default, so OnUpdate and OnFixedUpdate never run until something sets this.
        /// </summary>
        public bool NeedUpdate = false;

        /// <summary>
        /// The first object named InName under (or at) InRoot, depth first.
        /// </summary>
        public static Transform FindTransformByName(GameObject InRoot, string InName)
        {
            if (InRoot == null)
            {
                return null;
            }
            // The true argument includes inactive objects. The root's own Transform is in the
            // list, so InRoot itself can be returned.
            foreach (Transform t in InRoot.GetComponentsInChildren<Transform>(true))
            {
                // The name match is exact and case-sensitive; when several objects share the name,
                // the first one found is returned.
                if (t.name == InName)
                {
                    return t;
                }
            }
            return null;
        }

        public Transform FindTransformByName(string InName)
        {
            return FindTransformByName(gameObject, InName);
        }

        /// <summary>
        /// An effect from the resource pool, placed at InPosition (under InParent if given); the
        /// caller plays it.
        /// </summary>
        public static CommonEffect SpawnEffectPool(ResourceID InResID, Vector3 InPosition, Transform InParent)
        {
            // Null when the pool gives nothing for the id or the resource is not a GameObject.
            GameObject go = ResourceManager.instance.PoolGetRes(InResID) as GameObject;
            if (go == null)
            {
                return null;
            }
            if (InParent != null)
            {
                go.transform.parent = InParent;
            }
            // Sets the world position, so the effect lands at InPosition whether or not it was
            // given a parent.
            go.transform.position = InPosition;
            // Null when the object has no CommonEffect component.
            return go.GetComponent<CommonEffect>();
        }

        public Transform CachedTransform
        {
            get
            {
                // Filled on first use, so later Position, Rotation and Forward reads reuse the
                // stored reference.
                if (m_CachedTransform == null)
                {
                    m_CachedTransform = transform;
                }
                return m_CachedTransform;
            }
        }

        public Vector3 Position
        {
            get { return CachedTransform.position; }
            set { CachedTransform.position = value; }
        }

        public Quaternion Rotation
        {
            get { return CachedTransform.rotation; }
            set { CachedTransform.rotation = value; }
        }

        public Vector3 Forward
        {
            get { return CachedTransform.forward; }
            set { CachedTransform.forward = value; }
        }

        public Vector3 Right
        {
            get { return CachedTransform.right; }
        }

        /// <summary>
        /// Plays a pooled bone effect attached to the bone named InBoneName.
        /// </summary>
        public void PlayEffectOnBoneWithNames(ResourceID InResID, string InBoneName)
        {
            Transform bone = FindTransformByName(InBoneName);
            if (bone == null)
            {
                // A missing bone is logged and nothing is taken from the pool.
                BSLog.GeneralWarning("[Entity] " + name + " has no bone " + InBoneName);
                return;
            }
            GameObject go = ResourceManager.instance.PoolGetRes(InResID) as GameObject;
            // The effect is only played when the pooled object carries a CommonBoneEffect.
            CommonBoneEffect effect = go == null ? null : go.GetComponent<CommonBoneEffect>();
            if (effect == null)
            {
                return;
            }
            // Parenting to the bone and zeroing the local pose puts the effect exactly on the bone
            // and makes it follow the bone's motion.
            go.transform.parent = bone;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            effect.Play();
        }

        private void Awake()
        {
            OnAwake();
        }

        private void Start()
        {
            OnStart();
        }

        private void Update()
        {
            if (NeedUpdate)
            {
                // Passes Unity's Time.time as the game time, not BaseGame's timers.
                OnUpdate(Time.time, Time.deltaTime);
            }
        }

        private void FixedUpdate()
        {
            if (NeedUpdate)
            {
                // Both hooks receive Time.time; only the step differs, and here it is the fixed
                // step.
                OnFixedUpdate(Time.time, Time.fixedDeltaTime);
            }
        }

        private void OnDestroy()
        {
            OnOnDestroy();
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        public virtual void OnUpdate(float gameTime, float deltaTime)
        {
        }

        public virtual void OnFixedUpdate(float gameTime, float deltaTime)
        {
        }

        protected virtual void OnOnDestroy()
        {
        }
    }
}
