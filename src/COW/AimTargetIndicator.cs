/*
 * Pooled aim target marker that fades in when shown and fades out before deactivating when hidden.
 * Show cancels any pending hide so an earlier fade-out cannot switch the object off after it has
 * reappeared.
 */
using System.Collections;
using SolneZa;
using UnityEngine;

namespace COW
{
    public class AimTargetIndicator : ReusableObject
    {
        public Renderer m_Renderer;
        public Animation m_Animation;

        public string m_FadeInAnim = "aim_target_indicator_in";
        public string m_FadeOutAnim = "aim_target_indicator_out";

        private Transform m_Transform;
        private Coroutine m_HideRoutine;

        private void Awake()
        {
            m_Transform = transform;
        }

        public void Show()
        {
            if (m_HideRoutine != null)
            {
                StopCoroutine(m_HideRoutine);
                m_HideRoutine = null;
            }
            gameObject.SetActive(true);
            if (!m_Renderer.enabled)
            {
                m_Renderer.enabled = true;
            }
            m_Animation.Play(m_FadeInAnim);
        }

        public void Hide()
        {
            m_Animation.Play(m_FadeOutAnim);
            float clipLen = m_Animation[m_FadeOutAnim].length;
            // Unity cannot start a coroutine on an inactive GameObject, so an already inactive
            // marker is switched off directly instead of waiting for the clip.
            if (gameObject.activeInHierarchy)
            {
                m_HideRoutine = StartCoroutine(WaitAndDeactive(clipLen));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private IEnumerator WaitAndDeactive(float time)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }
    }
}
