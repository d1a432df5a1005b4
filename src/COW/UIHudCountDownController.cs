/*
 * Plays an on-screen numeric countdown, in either a respawn or a game-over layout, when a
 * COUNT_DOWN game event arrives. OnUIOpen subscribes OnStartCountDown, which unpacks the event
 * payload and calls the public StartCountDown. That method uses m_Started to refuse or replace a
 * running countdown, then starts the coroutine. The coroutine waits off the fractional part of the
 * time and shows one number per tick of about a second, down to zero, correcting each tick for
 * frame drift. It then plays the layout's exit animation, hides the container and clears
 * m_Started.
 */
using SolneZa;
using System.Collections;
using UnityEngine;

namespace COW
{
    public class UIHudCountDownController : UIBaseController
    {
        private HudCountDownView m_View;
        private bool m_Started;
        /// <summary>
        /// Target scale for the respawn label's exit tween, twice its normal size, so the label
        /// grows while it fades out.
        /// </summary>
        private static readonly Vector3 outScale = Vector3.one * 2f;
        private const float TweenInTime = 0.15f;
        private const float TweenOutTime = 0.15f;
        /// <summary>
        /// The in-time, stable time and out-time add up to one second for each displayed number.
        /// </summary>
        private const float TweenStableTime = 0.7f;
        /// <summary>
        /// Negative until the first respawn countdown stores the background's authored alpha. Later
        /// runs then fade back in to that value rather than to the 0 left by the previous fade-out.
        /// </summary>
        private float bgAlphg = -1;

        public UIHudCountDownController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDCOUNTDOWN;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            this.m_View = base.CreateView<HudCountDownView>();
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // Cleared on open. StartCountDown sets it while a countdown runs and the countdown
            // clears it when it ends.
            this.m_Started = false;
            // COUNT_DOWN payload: [0] seconds as float (boxed float, not int, or the cast throws),
            // optional [1] stopCurrent bool, optional [2] EUICountDownStyle.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.COUNT_DOWN, new EventDispatcher.EventHandler(this.OnStartCountDown));
            // Resets the game-over number's position each time the panel opens.
            m_View.gameover_count.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// With only the seconds element, the style stays Default and the coroutine ends without
        /// showing anything; stopCurrent defaults to false.
        /// </summary>
        private void OnStartCountDown(params object[] data)
        {
            float seconds = (float)data[0];
            bool stopCurrent = data.Length > 1 && (bool)data[1];
            EUICountDownStyle style = EUICountDownStyle.Default;
            if (data.Length > 2)
            {
                style = (EUICountDownStyle)data[2];
            }
            this.StartCountDown(seconds, stopCurrent, style);
        }

        /// <summary>
        /// While a countdown runs, a new request is dropped unless stopCurrent is set. In that case
        /// every coroutine on this behaviour is stopped and the new one starts with the flag still
        /// true.
        /// </summary>
        public void StartCountDown(float time, bool stopCurrent, EUICountDownStyle style)
        {
            if (this.m_Started)
            {
                if (stopCurrent)
                {
                    this.StopAllCoroutines();
                }
                else
                {
                    return;
                }
            }
            this.m_Started = true;
            base.StartCoroutine(this.StartCountDown(time, style));
        }


        private IEnumerator StartCountDown(float time, EUICountDownStyle style)
        {
            GameObject container = null;
            UILabel label = null;
            UILabel respawn_label = null;

            switch (style)
            {
                case EUICountDownStyle.Respawn:

                    // The respawn label's scale-in takes TweenInTime, so that time is taken off
                    // the countdown. E.g. time 3.5 becomes 3.35: a 0.35 s wait, then the numbers
                    // 3, 2, 1, 0.
                    time -= TweenInTime;
                    container = m_View.respawn;
                    label = m_View.respawn_count;
                    respawn_label = m_View.respawn_label;
                    respawn_label.alpha = 1;
                    respawn_label.transform.localScale = Vector3.zero;
                    TweenScale.Begin(respawn_label.gameObject, TweenInTime, Vector3.one);

                    if (bgAlphg < 0)
                    {
                        bgAlphg = m_View.respawn_bg.alpha;
                    }
                    m_View.respawn_bg.alpha = 0;
                    TweenAlpha.Begin(m_View.respawn_bg.gameObject, TweenInTime, bgAlphg);

                    break;

                case EUICountDownStyle.GameOver:

                    // One second is taken off, so time 5 becomes 4: there is no fractional wait,
                    // and the numbers 4 down to 0 are shown.
                    time -= 1;
                    container = m_View.gameover;
                    label = m_View.gameover_count;
                    break;

                default:
                    
                    // Any other style clears the flag and ends at once with nothing shown.
                    this.m_Started = false;
                    yield break;      
            }

            // The number stays hidden during the fractional wait, so it appears only when the
            // whole seconds begin.
            label.gameObject.SetActive(false);

            container.SetActive(true);

            int secs = Mathf.FloorToInt(time);
            float left = time - secs;

            if (left > 0)
            {
                yield return new WaitForSeconds(left);
            }

            if (style == EUICountDownStyle.GameOver)
            {
                FollowCamera localCamera = GameFacade.GetLocalCamera();
                // Without a local camera the countdown ends before any number is shown.
                if (localCamera == null)
                {
                    this.m_Started = false;
                    yield break;
                }
                // The screen effect is given the reduced time, e.g. 4 for an event of 5 seconds.
                localCamera.PlayScreenEffect(EScreenEffect.CountDown, time);
            }

            label.gameObject.SetActive(true);
            var tweenAlpha = label.GetComponent<TweenAlpha>();
            var tweenScale = label.GetComponent<TweenScale>();

            float startCountDownTime = 0;
            float endCountDownTime = 0;
            float tweenStableTime = TweenStableTime;
            float stableDeltaTime = 0;

            // Runs secs + 1 times because zero is shown too; each pass shows one number for about
            // one second.
            while (secs >= 0)
            {
                // record start count down time(1s below)
                startCountDownTime = GameFacade.CurrentGameTimer().GameTime;

                label.text = secs.ToString();

                if (tweenAlpha != null){
                    tweenAlpha.PlayForward();
                }
                if (tweenScale != null){
                    tweenScale.PlayForward();
                }

                yield return new WaitForSeconds(TweenInTime);
                AudioManager.instance.PlayOneShot(ResourceIDDef.SOUND_COUNT_DOWN, 1);
                yield return new WaitForSeconds(tweenStableTime);
                yield return new WaitForSeconds(TweenOutTime);
                
                if (tweenAlpha != null){
                    tweenAlpha.ResetToBeginning();
                }
                if (tweenScale != null){
                    tweenScale.ResetToBeginning();
                }

                secs--;

                // record end count down time
                endCountDownTime = GameFacade.CurrentGameTimer().GameTime;
                // calculate the delta time of count down ( this should be 1s. But there is some frame cost )
                // We add this delta time into next count down to prevent the cost on tween actions.
                stableDeltaTime = endCountDownTime - startCountDownTime - 1;
                // Only the last tick's overshoot is taken off, and the correction does not
                // accumulate. If a tick measured 1.04 s of game time, the next stable phase is 0.7
                // - 0.04 = 0.66 s.
                tweenStableTime = TweenStableTime - stableDeltaTime;
            }

            // Reused to hold the exit fade created below, so only the respawn layout has a
            // component to destroy.
            tweenAlpha = null;

            switch (style)
            {
                case EUICountDownStyle.Respawn:

                    TweenScale.Begin(respawn_label.gameObject, TweenInTime, outScale);
                    tweenAlpha = TweenAlpha.Begin(respawn_label.gameObject, TweenInTime, 0);
                    TweenAlpha.Begin(m_View.respawn_bg.gameObject, TweenInTime, 0);

                    break;

                case EUICountDownStyle.GameOver:

                    break;
            }

            // Waits for the exit tweens before hiding the container; the game-over layout waits
            // the same time with no tween.
            yield return new WaitForSeconds(TweenInTime);

            if (tweenAlpha != null)
            {
                Object.Destroy(tweenAlpha);
            }

            container.SetActive(false);
            this.m_Started = false;
        }
    }
}
