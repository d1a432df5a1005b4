/*
 * Drives an on-screen joystick from the local player's control-axis data. Each Update reads the
 * axis chosen by the subclass through GetAxis, decides visibility through ShouldShow, and moves
 * the thumb sprite inside the background ring. The view is created in OnUIInit. OnUIOpen must run
 * before Update can do its work, because it records the rest position and both sprites. A HUD lock
 * event can separately enable or disable the two sprites, apart from the alpha-based show and
 * hide. Subclasses tune the range radius and the fixed-position and show-on-touch options.
 */
using UnityEngine;
using System;
using SolneZa;

namespace COW
{
    internal abstract class UIHudJoystickController : UIBaseController
    {
        /// <summary>
        /// Largest thumb offset from the background centre, in UI world units; the drag length is
        /// clamped to it.
        /// </summary>
        protected float m_BGRangeRadius = 0.15f;
        /// <summary>
        /// Divides the raw axis direction length to turn it into UI units; OnUIInit replaces this
        /// starting value with 400.
        /// </summary>
        protected float m_DirectionDivideCoefficient = 600f;
        protected float m_VisibleAlpha = 1f;
        protected UIHudJoystickView m_View;
        protected Vector3 m_DefaultPos;
        protected bool m_bFixedPosition = true;
        protected bool m_bShowOnTouching = false;
        /// <summary>
        /// Starts true, so the first Update that finds the stick should be hidden calls
        /// ActiveJoyStick(false).
        /// </summary>
        protected bool m_bIsShowing = true;
        protected Player m_LocalPlayer = null;
        /// <summary>
        /// Set once the thumb is put back at rest, so the reset runs once per release instead of
        /// every frame.
        /// </summary>
        private bool m_bPosResetted = false;
        private UISprite m_JoyStickSprite = null;
        private UISprite m_JoyStickBgSprite = null;

        public void SetOption(bool fixedPosition, bool showOnTouching)
        {
            m_bFixedPosition = fixedPosition;
            m_bShowOnTouching = showOnTouching;
        }

        public Vector3 GetCenterPosition()
        {
            return m_DefaultPos;
        }
        public float GetRangeRadius()
        {
            return m_BGRangeRadius;
        }
        /// <summary>
        /// Screen-space centre and radius of the background sprite, taken from two opposite world
        /// corners. Example: corners mapping to (100,100) and (300,200) give centre (200,150) and
        /// dis (50,25), so the radius is 75, the mean of the half-width 100 and the half-height 50.
        /// </summary>
        public void GetScreenPos(out Vector3 pos, out float radius)
        {
            UISprite joystickBG = m_View.JoystickBG.GetComponent<UISprite>();
            Camera objCamera = NGUITools.FindCameraForLayer(joystickBG.gameObject.layer);
            Vector3[] corners = joystickBG.worldCorners;
            Vector3 from = objCamera.WorldToScreenPoint(corners[0]);
            Vector3 to = objCamera.WorldToScreenPoint(corners[2]);
            pos = (from + to) / 2;
            Vector3 dis = (to - from) / 4;
            radius = dis.x + dis.y;
        }
        /// <summary>
        /// Packs the same result with the centre in x, y, z and the radius in w.
        /// </summary>
        public Vector4 GetScreenPos()
        {
            Vector3 pos;
            float r;
            GetScreenPos(out pos, out r);
            Vector4 ret = pos;
            ret.w = r;
            return ret;
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUJOYSTICK;
        }

        override protected void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UIHudJoystickView>();

            m_DirectionDivideCoefficient = 400F;
        }

        override protected void OnUIOpen()
        {
            base.OnUIOpen();
            // The rest position is the background position at open time; later resets return to
            // it.
            m_DefaultPos = m_View.JoystickBG.position;
            m_JoyStickSprite = m_View.Joystick.GetComponent<UISprite>();
            m_JoyStickBgSprite = m_View.JoystickBG.GetComponent<UISprite>();

            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.HUD_PART_LOCK, OnPlayerControllerLock);

        }

        override protected void OnUIDestory()
        {
            base.OnUIDestory();

            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.HUD_PART_LOCK, OnPlayerControllerLock);
        }

        /// <summary>
        /// data[0] is a HUD part bit mask and data[1] the new state. Only masks containing MoveAxis
        /// matter, and any state other than Appearing disables both sprites.
        /// </summary>
        private void OnPlayerControllerLock(params object[] data)
        {
            uint partsMask = (uint)data[0];
            EHudPartState state = (EHudPartState)data[1];

            if (HUDParts.HasFlag(partsMask, HUDParts.MoveAxis))
            {
                if (state == EHudPartState.Appearing)
                {
                    m_JoyStickBgSprite.enabled = true;
                    m_JoyStickSprite.enabled = true;
                }
                else
                {
                    m_JoyStickBgSprite.enabled = false;
                    m_JoyStickSprite.enabled = false;

                }
            }
        }

        protected abstract int GetAxis();
        /// <summary>
        /// By default the stick is always shown; with show-on-touching set, it appears only while
        /// the axis is touched.
        /// </summary>
        protected virtual bool ShouldShow(Player player, UserControlAxisData axisData)
        {
            if (m_bShowOnTouching)
                return axisData.IsTouched();

            return true;
        }

        protected virtual bool IsActive(UserControlAxisData axisData)
        {
            return axisData.IsTouched() ;
        }

        void Update()
        {
            // The local player may not exist yet, so it is looked up each frame until found and
            // then cached.
            if (m_LocalPlayer == null)
            {
                m_LocalPlayer = GameFacade.CurrentLocalPlayer();
                if (m_LocalPlayer == null)
                    return;
            }

            UserControlAxisData axisData = m_LocalPlayer.GetUserControlHandler().GetAxisData(GetAxis());
            if (axisData == null)
                return;

            bool shouldShow = ShouldShow(m_LocalPlayer, axisData);

            if (m_bIsShowing != shouldShow)
            {
                m_bIsShowing = shouldShow;
                ActiveJoyStick(shouldShow);
            }

            if (!shouldShow)
                return;

            // With no touch or no current UI camera, the thumb returns to the rest position once,
            // and in floating mode the background does too.
            if (!shouldShow || !IsActive(axisData) || UICamera.currentCamera == null)
            {
                if (m_bPosResetted == false)
                { 
                    m_bPosResetted = true;
                    
                    m_View.Joystick.position = m_DefaultPos;

                    if (!m_bFixedPosition)
                        m_View.JoystickBG.position = m_DefaultPos;
                }
            }
            else
            {
                // In floating mode the background jumps to where the touch began, converted from
                // screen to UI world space.
                if (!m_bFixedPosition)
                    m_View.JoystickBG.position = UICamera.currentCamera.ScreenToWorldPoint(axisData.GetStartScreenPos());

                // Example with the divisor 400: a direction of length 80 gives 0.2, which is
                // clamped to 0.15 with the default radius.
                float len = Mathf.Clamp(axisData.Direction.magnitude / m_DirectionDivideCoefficient, 
                                                                                                                             0, 
                                                                                                                             m_BGRangeRadius);
                Vector3 dir = Vector3.zero;
                // A near-zero length leaves dir at zero instead of normalizing a tiny vector;
                // otherwise the axis x and z become screen x and y.
                if(!MathUnity.IsZero(len, 0.00001f))
                {
                    dir.x = axisData.Direction.x;
                    dir.y = axisData.Direction.z;
                    dir.Normalize();
                }
                m_View.Joystick.position = m_View.JoystickBG.position + dir * len;
                m_bPosResetted = false;
            }
        }

        /// <summary>
        /// Hides the stick by setting the main widget alpha to 0 rather than disabling the widget.
        /// </summary>
        private void ActiveJoyStick(bool bVisible)
        {
            float alpha = (bVisible) ? m_VisibleAlpha : 0f;
            m_View.MainWidget.alpha = alpha;
        }
    }
}
