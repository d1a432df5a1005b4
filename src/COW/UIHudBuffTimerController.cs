/*
 * Shows a progress bar that follows a world position on screen and fills over a given duration.
 * StartTimer stores the position and duration, resets elapsed time, flags the scale for a reset
 * and activates the object. While the object is active, LateUpdate restores the scale once,
 * overlays the widget on the projected world point and advances the bar every frame. StopTimer
 * deactivates the object, which halts those per-frame updates.
 */
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    public class UIHudBuffTimerController : UIBaseController
    {
        private HudBuffTimerView m_View;

        private Vector3 m_WorldPos;

        private Transform m_ThisTrans;

        /// <summary>
        /// Elapsed and total seconds; the total starts at 1 so the ratio in LateUpdate has a
        /// nonzero divisor before StartTimer runs.
        /// </summary>
        private float m_TimePassed = 0;
        private float m_TotalTime = 1;

        private bool m_NeedResetScale = false;
        private float m_LandscalpeScale = 0.5f;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIBUFFTIMER;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // 初始化界面
            m_View = CreateView<HudBuffTimerView>();
        }

        protected override void OnUIOpen()
        {
            transform.localScale =  Vector3.one * m_LandscalpeScale ;
        }

        public void StartTimer(float timeRemains, Vector3 pos)
        {
            // A zero or negative duration is ignored, leaving the timer in whatever state it was
            // already in.
            if (timeRemains > 0)
            {
                m_WorldPos = pos;

                if (m_ThisTrans == null)
                {
                    m_ThisTrans = transform;
                }

                m_TimePassed = 0;
                m_TotalTime = timeRemains;

                // The scale is reapplied on the next LateUpdate, restoring the landscape scale
                // each time a timer starts.
                m_NeedResetScale = true;

                gameObject.SetActive(true);

               
            }
        }

        public void StopTimer()
        {
            gameObject.SetActive(false);
        }

        System.Collections.IEnumerator TweenProgress(float timeRemains)
        {
            float timePassed = 0;
            Vector3 scale = transform.localScale;
            bool needResetScale = true;

            while (timePassed < timeRemains)
            {
                m_View.progressBar.value = timePassed / timeRemains;
                yield return null;
                timePassed += Time.deltaTime;

                if (needResetScale)
                {
                    transform.localScale = scale;
                    needResetScale = false;
                }
            }

            m_View.progressBar.value = 1;
        }

        void LateUpdate()
        {
            if (m_NeedResetScale)
            {
                transform.localScale =  Vector3.one * m_LandscalpeScale ;
                m_NeedResetScale = false;
            }


            // Projects the world point through the main camera and places this transform at the
            // matching spot under the UI camera.
            NGUIMath.OverlayPosition(m_ThisTrans, m_WorldPos, Camera.main, UICamera.mainCamera);
            // The value is computed before this frame's time is added, so the first frame shows 0;
            // with a 4 second total, 2 seconds elapsed gives 0.5, and anything past 4 seconds is
            // clamped to 1.
            m_View.progressBar.value = Mathf.Min(1, m_TimePassed / m_TotalTime);
            m_TimePassed += Time.deltaTime;
        }
    }
}
