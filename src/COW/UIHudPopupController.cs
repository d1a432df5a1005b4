/*
 * Shows a popup message label: OnUIInit raises its tween end height to 90 and sets a font size of
 * 30, and SetMessage replaces the text, which needs the view that OnUIInit creates.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    class UIHudPopupController:UIBaseController
    {
        private UIHudPopupView m_View;
        public UIHudPopupController()
        {
        }

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDPOPUP;
        }
        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UIHudPopupView>();

            var tp = m_View.Message.GetComponent<TweenPosition>();
            // Vector3 is a struct, so the value is copied, changed and written back to the tween.
            var to = tp.to;
            to.y = 90;
            tp.to = to;

            m_View.Message.fontSize = 30;
        }

        public void SetMessage(string message)
        {
            m_View.Message.text = message;
        }
    }
}
