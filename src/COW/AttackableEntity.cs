/*
 * Base for game entities that can be attacked. It holds team, death, flying, firing and visibility
 * state, lets the entity be reparented and restored, and sends per-type events to listeners.
 * Events live in a four-slot array allocated in OnAwake and are created on first subscription, so
 * listeners must be added after OnAwake. Repeated hits are throttled in two steps: CanBeAttacked
 * only reads the stored time for an attack key, and UpdateAttackMark records that time and drops
 * the oldest keys. Subclasses supply the entity type, team rules, damage, AI updates and mesh
 * visibility through virtual members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace COW
{
    public abstract class AttackableEntity : COWReplicationEntity
    {
        public class AttackableEvent : UnityEngine.Events.UnityEvent<AttackableEntity>{}
        
        public enum EAttackableType
        {
            EPlayer,
            EGadget,
            Invalid,
        }

        public enum EPhysXState
        {
            Walking,
            Flying,
        }


        private ETeamID m_teamID = ETeamID.Invalid;
        
        public MatchGrid CurrentMatchGrid;
    
        protected bool  m_IsDead = false;
        
        protected bool  m_IsFlying = false;
        private bool    m_firing = false;
        
        protected bool  m_visible = true;
        
        protected Transform m_DetatchTransform = null;
        
        static private Vector4 OUTLINE_COLOR_NORMAL = new Vector4(0,0,0,1);
        static private Vector4 OUTLINE_COLOR_INGRASS = new Vector4(0,0,0,0.55f);

        public virtual byte EntityID { get { return 255; } }

        /// <summary>
        /// Indexed by the int value of AttackableEventType; OnAwake sizes it to 4, so only event
        /// types 0 to 3 fit.
        /// </summary>
        protected AttackableEntity.AttackableEvent[] m_attackableEvents;
        /// <summary>
        /// Maps each attack key to the time it last hit. m_underAttackKeys holds the same keys in
        /// first-seen order, which decides which key is dropped first.
        /// </summary>
        protected Dictionary<float, float> m_underAttackMarks = new Dictionary<float, float>();
        protected Queue<float> m_underAttackKeys = new Queue<float>();
        protected static int MAX_ATTACKCOUNT = 20;

        public virtual EAttackableType GetEntityType() { return EAttackableType.Invalid; }

        public virtual ETeamID TeamID
        {
            get { return m_teamID; }
            set { m_teamID = value; }
        }
        
        public bool IsDead
        {
            get { return m_IsDead; }
        }
        
        public bool Visible
        {
            get { return m_visible; }
        }
        
        public virtual bool IsFlying
        {
            get { return m_IsFlying; }
            set { m_IsFlying = value; }
        }

        public bool IsFiring
        {
            get { return m_firing; }
            set { m_firing = value; }
        }

        /// <summary>
        /// Saves the current parent so Detatch can restore it. A second AttachTo without a Detatch
        /// in between saves the first target, not the original parent.
        /// </summary>
        public void AttachTo( Transform tr )
        {
            m_DetatchTransform = CachedTransform.parent;
            CachedTransform.parent = tr;
        }
        
        public void Detatch()
        {
            CachedTransform.parent = m_DetatchTransform;
            m_DetatchTransform     = null;
        }
        
        /// <summary>
        /// Creates the event slot on first subscription; RemoveEventListener and InvokeEvent treat
        /// an empty slot as having no listeners.
        /// </summary>
        public void AddEventListener( AttackableEventType eventType, UnityEngine.Events.UnityAction<AttackableEntity> action )
        {
            var e = m_attackableEvents[(int)eventType];
            if ( e == null )
            {
                e = new AttackableEvent();
                m_attackableEvents[(int)eventType] = e;
            }
            
            e.AddListener(action);
        }
        
        public void RemoveEventListener( AttackableEventType eventType, UnityEngine.Events.UnityAction<AttackableEntity> action  )
        {
            var e = m_attackableEvents[(int)eventType];
            if ( e == null )
            {
                return;
            }
            
            e.RemoveListener(action);
        }
        
        public void InvokeEvent( AttackableEventType eventType )
        {
            if ( m_attackableEvents[(int)eventType] == null )
            {
                return;
            }
            
            m_attackableEvents[(int)eventType].Invoke( this );
        }
        
        public virtual bool IsLocalTeam()
        {
            return true;
        }
        
        public virtual bool IsLocalHosted { get { return false; } }


        public virtual bool IsInvulnerable() { return false; }

        /// <summary>
        /// Key -1 is never recorded. A known key keeps its place in the queue and only gets a new
        /// time, while a new key is queued. Once the count reaches MAX_ATTACKCOUNT the oldest
        /// queued key is dropped, so after each call fewer than MAX_ATTACKCOUNT keys remain.
        /// </summary>
        public void UpdateAttackMark(float attackKey, float attackTime)
        {
            if (attackKey == -1) return;
            if (m_underAttackMarks.ContainsKey(attackKey))
                m_underAttackMarks[attackKey] = attackTime;
            else
            {
                m_underAttackKeys.Enqueue(attackKey);
                m_underAttackMarks.Add(attackKey, attackTime);
            }
            if (m_underAttackMarks.Count >= MAX_ATTACKCOUNT)
            {
                float attackKeyToRemove = m_underAttackKeys.Dequeue();
                m_underAttackMarks.Remove(attackKeyToRemove);
            }
        }
        /// <summary>
        /// check whether can be attacked
        /// </summary>
        /// <param name="attackKey"></param>
        /// <param name="attackTime"></param>
        /// <param name="interval"></param>
        /// <returns>if interval is 0. each attack key occor once</returns>
        public bool CanBeAttacked(float attackKey, float attackTime, float interval = 0f)
        {
            if (attackKey == -1) return true;
            // Clamping to Mathf.Epsilon makes an interval of 0 refuse only a repeat at the same
            // time. Example: stored time 10.0 and interval 0.5; a hit at 10.3 gives 0.3 < 0.5 and
            // is refused, and a hit at 10.6 is allowed. Nothing is recorded here; callers follow
            // up with UpdateAttackMark.
            interval = Mathf.Max(interval, Mathf.Epsilon);
            if (m_underAttackMarks.ContainsKey(attackKey))
            {
                var time = m_underAttackMarks[attackKey];
                if (attackTime - time < interval) return false;
            }
            return true;
        }
        
        protected override void OnAwake()
        {
            base.OnAwake();

            m_attackableEvents = new AttackableEvent[4];
        }

        protected virtual void SetMeshVisible( bool visible ) { }
        
        /// <summary>
        /// Returns true only when the state changes. Renderers on inactive children are included,
        /// and SetMeshVisible runs before m_visible is updated, so an override still sees the old
        /// value in m_visible.
        /// </summary>
        protected virtual bool SetVisible( bool visible )
        {
            if ( m_visible != visible )
            {
                var renderers = gameObject.GetComponentsInChildren<Renderer>( true );
                foreach ( Renderer renderer in renderers )
                {
                    renderer.enabled = visible;
                }

                SetMeshVisible( visible );
                m_visible = visible;
                return true;
            }
            
            return false;
        }
        
        public virtual Vector3 GetAttackableCenterWS()
        {
            return CachedTransform.position;
        }

        public virtual float GetAttackableRadius()
        {
            return 3.333f;
        }

        /// <summary>
        /// Recurses into every child. Only objects currently on oldLayer are moved, so an object on
        /// another layer keeps its layer while its children are still visited.
        /// </summary>
        protected void SetLayerInHierachy( GameObject go, int oldLayer, int newLayer )
        {
            if ( go.layer == oldLayer )
            {
                go.layer = newLayer;
            }
            
            foreach ( Transform tr in go.transform )
            {
                SetLayerInHierachy( tr.gameObject, oldLayer, newLayer );
            }
        }

        public virtual void TakeDamage(int damage) { }

        public virtual void UpdateAI(float gameTime, float deltaTime) { }


    }
}
