/*
 * Represents a cancel-ability button as a circular region in screen space and reports whether a
 * point falls inside it. OnUIOpen captures the button's screen-space centre and a radius derived
 * from its collider. InsideRegion tests points against that circle, and ShowStatus switches the
 * button's visual state and effects. SetCancel writes the result into the shared control data, and
 * it is cleared when the UI is destroyed.
 */
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    public class UIHudCancelAbilityBtnController : UIBaseController
    {
        private HudCancelAbilityBtnView m_View;

        Player m_LocalPlayer;
        UserControlAxisData m_Data;

        Vector3 m_ScreenPos;
        float m_ScreenRadius;
        EStatus m_Status;


        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UICANCEL_ABILITY_BTN;
        }

        protected override void OnUIInit()
        {
            // 初始化界面
            m_View = CreateView<HudCancelAbilityBtnView>();
        }

        protected override void OnUIOpen()
        {
            UICamera cam = UICamera.FindCameraForLayer(gameObject.layer);

            if (cam == null)
            {
                Debug.LogError("null uiCam");
                return;
            }

            Camera camera = cam.cachedCamera;

            // Screen position of the button's centre, taken through the camera that renders this
            // UI layer.
            m_ScreenPos = camera.WorldToScreenPoint(transform.position);

            BoxCollider collider = m_View.btn.GetComponent<BoxCollider>();
            if (collider == null)
            {
                Debug.LogError("null collider");
                return;
            }

            // The collider is turned off so the button takes no touches itself; its width sizes
            // the region instead.
            collider.enabled = false;
            m_ScreenRadius = collider.size.x / 2;

            UIRoot uguiRoot = UIBaseScene.SceneUIRoot.gameObject.GetComponent<UIRoot>();
            if (uguiRoot == null)
            {
                Debug.LogError("null uiRoot");
                return;
            }

            if (uguiRoot.activeHeight < 1)
            {
                Debug.LogError("activeHeight = " + uguiRoot.activeHeight);
                return;
            }

            // Converts the collider's half width from UI units to pixels and scales it by the
            // screen's height-to-width ratio. For example, a 1920x1080 screen with activeHeight
            // 720 gives 1.5 × 0.5625 = 0.84375, so a collider 200 wide yields a radius of about
            // 84.4. Any early return above leaves the radius unscaled or unset.
            float ratio = (float)Screen.height / (float)uguiRoot.activeHeight;
            ratio *= (float)Screen.height / (float)Screen.width;
            m_ScreenRadius *= ratio;
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
            SetCancel(false);
        }

        private void ShowStatus(EStatus e)
        {
            // A state is applied only when it changes; since the field starts at NotTouching, a
            // first call with NotTouching does nothing.
            if (m_Status != e)
            {
                m_Status = e;


                bool showReady = false;
                bool showActive = false;

                switch (e)
                {
                    case EStatus.NotTouching:
                        m_View.btn.SetState(UIButtonColor.State.Disabled, false);
                        break;

                    case EStatus.Outside:
                        m_View.btn.SetState(UIButtonColor.State.Normal, false);
                        showReady = true;
                        break;

                    case EStatus.Inside:
                        m_View.btn.SetState(UIButtonColor.State.Hover, false);
                        showReady = true;
                        showActive = true;
                        break;
                }

                // Each effect is optional and stays hidden while GameConfig.HideAllUIs is set.
                if (m_View.readyEffect != null)
                {
                    m_View.readyEffect.SetActive(showReady && !GameConfig.HideAllUIs);
                }

                if (m_View.activeEffect != null)
                {
                    m_View.activeEffect.SetActive(showActive && !GameConfig.HideAllUIs);
                }
            }
        }

        private bool InsideRegion(Vector3 pos)
        {
            // The Vector3 arguments convert to Vector2, so the depth component is ignored.
            return Vector2.Distance(m_ScreenPos, pos) <= m_ScreenRadius;
        }

        private void SetCancel(bool b)
        {
            if (m_Data != null)
            {
                m_Data.InCancelRegion = b;
            }
        }

        void LateUpdate()
        {
        }

        private enum EStatus
        {
            NotTouching,
            Outside,
            Inside
        }
    }
}
