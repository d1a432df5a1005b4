/*
 * Adds a companion to a UIScrollView that, when a drag ends, tweens the vertical scroll bar value
 * to 0 over 0.6 seconds with DOTween. AddDragRepositionHelper attaches it at most once and routes
 * the scroll view's drag callbacks to it. A new drag kills the running tween so that it does not
 * pull against the user.
 */
using UnityEngine;
using DG.Tweening;

namespace SolneZa
{
    /// <summary>
    /// 放手後使下拉裡表放置到最上方
    /// </summary>
    public class UIScrollViewDragRepositionHelper : MonoBehaviour
    {
        private Tweener m_tweenerReposition;

        public static void AddDragRepositionHelper(UIScrollView InScrollView)
        {
            if (InScrollView == null || InScrollView.GetComponent<UIScrollViewDragRepositionHelper>() != null)
            {// 含有自動歸 0 功能模組，或 InScrollView 非法，則略過
                return;
            }

            UIScrollViewDragRepositionHelper refRepositionHelper = InScrollView.gameObject.AddComponent<UIScrollViewDragRepositionHelper>();
            if (refRepositionHelper == null)
            {
                return;
            }

            // The delegates are assigned rather than added to, so any handlers set earlier are
            // replaced.
            InScrollView.onDragStarted = refRepositionHelper.OnDragStart;
            InScrollView.onDragFinished = refRepositionHelper.OnDragFinished;
        }

        public void OnDragStart()
        {// 開始拖拉時，若正在移動回置前方，則停止並移除計畫
            if (m_tweenerReposition != null)
            {
                // Kill(false) stops without completing, so the bar stays where it is instead of
                // jumping to 0.
                m_tweenerReposition.Kill(false);
            }
            m_tweenerReposition = null;
        }

        public void OnDragFinished()
        {
            UIScrollView refScollView = GetComponent<UIScrollView>();
            if (refScollView && !refScollView.shouldMoveVertically && refScollView.verticalScrollBar)
            {
                m_tweenerReposition = DOTween.To(() => refScollView.verticalScrollBar.value, (float Speed) => refScollView.verticalScrollBar.value = Speed, 0.0f, 0.6f);
            }
        }
    }
}
