/*
 * Specialises the base joystick as a floating movement stick. It reads the move axis and widens
 * the range radius, and once opened it follows where the touch starts and shows itself only while
 * touched.
 */
using UnityEngine;
using SolneZa;


namespace COW
{
    class UIHudMovingJoystickController : UIHudJoystickController
    {
        public static ResourceID GetResourceID()
        {
            return UIHudJoystickController.GetResourceID();
        }

        override protected void OnUIInit()
        {
            base.OnUIInit();
            // Wider than the base default of 0.15, so the thumb can travel further from the
            // centre.
            m_BGRangeRadius = 0.25f;

            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.INGAME_TUTORIAL_SetUIOperation, ONTutorialUIJobStart);
        }

        override protected void OnUIDestory()
        {
            GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.INGAME_TUTORIAL_SetUIOperation, ONTutorialUIJobStart);
            base.OnUIDestory();
        }

        override protected void OnUIOpen()
        {
            // Set after base.OnUIOpen, so these values replace any set earlier through SetOption.
            base.OnUIOpen();

            m_bFixedPosition = false;
             m_bShowOnTouching = true;
            
        }
        override protected int GetAxis()
        {
            return (int)ControlAxis.Axis_Move;
        }

        protected override bool IsActive(UserControlAxisData axisData)
        {
            // Reports the stick as inactive while no local player has been cached.
            if (m_LocalPlayer == null)
            {
                return false;
            }

            return axisData.IsTouched();
        }

        /// <summary>
        /// Only writes a log line; it has no effect on the joystick.
        /// </summary>
        private void ONTutorialUIJobStart(params object[] data)
        {
            BSLog.GeneralLog("UIHudMovingJoystickController: ONTutorialUIJobStart");
        }
    }
}
