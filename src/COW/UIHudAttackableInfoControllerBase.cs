/*
 * Pins a HUD widget over a bound game entity. BindEntity stores the entity and its ID, using
 * byte.MaxValue when the entity is null, and snaps the widget into place once. After that,
 * LateUpdate calls UpdateInfo every frame to follow the entity. Subclasses override UpdateInfo and
 * rely on its false result to mean nothing is bound.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UIHudAttackableInfoControllerBase : UIHudDamageInfoControllerBase
    {
        protected byte m_BindEntityID;

        internal AttackableEntity m_BindEntity;

        public UIHudAttackableInfoControllerBase()
        {
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_BindEntityID = byte.MaxValue;
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        internal virtual void BindEntity(AttackableEntity a)
        {
            m_BindEntity = a;
            m_BindEntityID = a == null ? byte.MaxValue : a.EntityID;
            if (m_BindEntity != null)
            {
                UpdatePos(m_BindEntity);
            }
        }

        private void LateUpdate()
        {
            UpdateInfo();
        }

        protected void UpdatePos(Entity a)
        {
            Vector3 atkPos = a.Position;
            // The world position is projected to screen pixels with the scene camera, then turned
            // back into a world point for the UI camera, so the widget lands over the entity on
            // screen.
            Vector3 screenPos = UnityEngine.Camera.main.WorldToScreenPoint(atkPos);
            Vector3 adjusted_pos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);
            gameObject.transform.position = adjusted_pos;
        }

        protected virtual bool UpdateInfo()
        {
            if (m_BindEntity == null)
            {
                return false;
            }

            this.UpdatePos(m_BindEntity);
            return true;
        }
    }
}
