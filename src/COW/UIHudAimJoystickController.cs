/*
 * Configures the aim joystick as a smaller, fainter variant of the base joystick, bound to the
 * right-button axis, with a red tint for a cancel region. The sizing is set in OnUIOpen after the
 * base setup has run.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UIHudAimJoystickController : UIHudJoystickController
    {
        /// <summary>
        /// Shrinks both the transform and the background radius. For example, 0.45 times 0.75 gives
        /// 0.3375, which is then multiplied by AxisMoveRegionRadiusScale when that value is above
        /// 1.
        /// </summary>
        public static float Scale = 0.75f;
        public static readonly Color TintColor_Cancel = new Color(1, 0.1f, 0.1f, 1);
        public static readonly Color TintColor_Normal = Color.white;
        private Transform m_ViewTrans;
        private bool m_InCancelRegion;
        private UISprite m_JoyStickSprite;
        private UISprite m_JoyStickBgSprite;
        /// <summary>
        /// Returns the base joystick's resource id, so the aim joystick loads the same prefab.
        /// </summary>
        public new static ResourceID GetResourceID()
        {
            return UIHudJoystickController.GetResourceID();
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            m_BGRangeRadius = 0.45f*Scale;
            base.transform.localScale = Vector3.one*Scale;
            m_VisibleAlpha = 0.25f;
            m_BGRangeRadius *= Mathf.Max(1, UserControlConfigs.AxisMoveRegionRadiusScale);
            m_JoyStickSprite = m_View.Joystick.GetComponent<UISprite>();
            m_JoyStickBgSprite = m_View.JoystickBG.GetComponent<UISprite>();
        }

        protected override int GetAxis()
        {
            return (int) ECustomAxisType.BtnRight;
        }

        /// <summary>
        /// Returns false for every player and axis data.
        /// </summary>
        protected override bool ShouldShow(Player player, UserControlAxisData axisData)
        {
            return false;
        }

        private void UpdateColor(bool cancel)
        {
            // The sprites are recoloured only when the cancel state flips, not on every call.
            if (cancel != m_InCancelRegion)
            {
                m_InCancelRegion = cancel;
                Color tintColor = cancel ? TintColor_Cancel : TintColor_Normal;
                m_JoyStickSprite.color = tintColor;
                m_JoyStickBgSprite.color = tintColor;
            }
        }
    }
}
