/*
 * Shows a loading indicator and an empty-content message inside a parent UI. Init instantiates the
 * prefab under the parent and returns its widget hidden. StartRefresh shows a rotating indicator,
 * and EndRefresh stops it and then either fades in the localized no-content text or fades the
 * visible parts out. All rotation tweens share one DOTween id, so each entry point kills that id
 * before acting. StartRefresh, EndRefresh and HideUI do nothing to the widget if Init did not
 * produce one.
 */
using UnityEngine;

using DG.Tweening;
using SolneZa;
using TsiU;

namespace COW
{
	public class UIContentRefreshHelper
	{
        /// <summary>
        /// Each tween turns the indicator from 0 to minus this many degrees, then restarts from 0.
        /// </summary>
        static float INDICATOR_ROT_ANGLE_GAP = 60;

        private UIViewContentRefreshHelperView m_View = new UIViewContentRefreshHelperView();

        /// <summary>
        /// Tween id shared by the looping rotation, so DOTween.Kill with it stops the loop.
        /// </summary>
        string StrTweenID = "UIContentRefreshHelper";
        public UIContentRefreshHelper()
        {
        }

        public UIWidget Init(Transform InParent, Vector2 InParentUISize, string InNoContentDescriptionKey)
        {
            GameObject ResContentRefreshHelper = TSingleton<SolneZa.ResourceManager>.instance.GetResource(ResourceIDDef.UIVIEW_CONTENT_REFRESH_HELPER) as GameObject;
            // On a missing resource or a failed instantiation, null is returned and the view stays
            // unbound.
            if (ResContentRefreshHelper == null)
            {
                Debugger.LogError("[UIContentRefreshHelper] Failed to find resource '" + ResourceIDDef.UIVIEW_CONTENT_REFRESH_HELPER.ToString() + "'!");
                return null;
            }

            GameObject GoItem = NGUITools.AddChild(InParent.gameObject, ResContentRefreshHelper);
            if (GoItem == null)
            {
                SolneZa.BSLog.GeneralError("[UIContentRefreshHelper] Failed to instantiate res item!");
                return null;
            }
            // After binding, the widget is placed one sixth of the parent height above centre; a
            // parent 600 units tall puts it at y = 100.
            m_View.Init(null, GoItem.transform);

            // 设置UIWidget的位置，使其出现在上半部分, 因为其原点在中心，导致其只能上下超界太多
            m_View.ItemWidget.transform.localPosition = new Vector3(0, InParentUISize.y / 6.0f, 0);

            m_View.ItemWidget.SetVisible(false);
            // The text is localized now, and the key is also stored on the label's LocComponent
            // when there is one.
            m_View.LabelDesc.text = TSingleton<SolneZa.LocManager>.instance.DoLoc(InNoContentDescriptionKey);

            SolneZa.LocComponent LocDescriptionText = m_View.LabelDesc.gameObject.GetComponent<SolneZa.LocComponent>();
            if (LocDescriptionText != null)
            {
                LocDescriptionText.StringID = InNoContentDescriptionKey;
            }
            return m_View.ItemWidget;
        }

        public void HideUI()
        {
            // Killing the loop first stops the rotation from continuing on a hidden widget.
            DOTween.Kill(StrTweenID, false);
            if (m_View.ItemWidget)
            {
                m_View.ItemWidget.SetVisible(false);
            }
        }

        public void StartRefresh()
        {
            if (!m_View.ItemWidget)
            {
                return;
            }
            // Killing before restarting keeps two rotation loops from running at once.
            DOTween.Kill(StrTweenID, false);
            m_View.ItemWidget.SetVisible(true);
            m_View.LabelDesc.SetVisible(false);
            m_View.SpriteIndicatorBG.SetVisible(true);
            m_View.SpriteIndicatorBG.DoTweenFadeIn(0.3f, 1.0f);
            m_View.SpriteExclamation.SetVisible(false);
            UpdateRefreshUIRepeatedly();
        }
        public void EndRefresh(bool InNoContent)
        {
            if (!m_View.ItemWidget)
            {
                return;
            }

            DOTween.Kill(StrTweenID, false);
            float RotationTime = 0;
            float RotatedAngle = m_View.SpriteIndicatorBG.transform.localEulerAngles.z;
            if (RotatedAngle != 0)
            {
                // Time is 0.3 s scaled by how much of the 60-degree step is left, (60 - |angle|) /
                // 60, and the indicator then turns from its current angle to -60.
                RotationTime = 0.3f * (INDICATOR_ROT_ANGLE_GAP - Mathf.Abs(RotatedAngle))/ INDICATOR_ROT_ANGLE_GAP;
                m_View.SpriteIndicatorBG.DoTweenLocalRotation(RotatedAngle, -INDICATOR_ROT_ANGLE_GAP, RotationTime); // 恢复角度
            }
            
            // With no content, the description and exclamation fade in and the indicator stays
            // shown. Otherwise each part that is visible fades out.
            if (InNoContent)
            {
                m_View.LabelDesc.DoTweenFadeIn(0.3f, 1.0f);
                m_View.SpriteExclamation.DoTweenFadeIn(0.3f, 1.0f);
            }
            else
            {
                if(m_View.LabelDesc.IsVisible())
                    m_View.LabelDesc.DoTweenFadeOut(0.3f);

                if (m_View.SpriteExclamation.IsVisible())
                    m_View.SpriteExclamation.DoTweenFadeOut(0.3f);

                if (m_View.SpriteIndicatorBG.IsVisible())
                    m_View.SpriteIndicatorBG.DoTweenFadeOut(0.3f);
            }
        }

        public void UpdateRefreshUIRepeatedly()
        {
            // Each finished step calls this method again, so the rotation loops until the id is
            // killed.
            m_View.SpriteIndicatorBG.DoTweenLocalRotation(0, -INDICATOR_ROT_ANGLE_GAP, 0.25f).OnComplete(UpdateRefreshUIRepeatedly).SetId(StrTweenID);
        }
    }
}
