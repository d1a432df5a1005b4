/*
 * Base class for popup dialogs. It keeps open dialogs on a shared static stack and raises each
 * dialog to its overlay depth once. It plays a scale-in on show and a shrink on hide, and reports
 * the pressed button through UIDialogResultCallback after starting the hide. When the backdrop and
 * body exist, hiding is asynchronous: DoDismissDialog returns false, so the stack is popped only
 * when the shrink tween finishes. ActiveDialog is set on push and moves to the new top on pop.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneZa;
using DG.Tweening;

namespace COW
{
    public class UIPopupDialogController : UIBaseController
    {
        /// <summary>
        /// Base depths are indexed by UIDialogOverlayType cast to uint: value 0 uses 100, value 1
        /// uses 1000, and any other value is out of range.
        /// </summary>
        static int[] ArrOverlayBasedDepth = { 100, 1000 };

        public static Stack<UIPopupDialogController> NormalDialogStack = new Stack<UIPopupDialogController>();
        public static UIPopupDialogController TopmostDialog = null;


        public static UIPopupDialogController ActiveDialog = null;
        static public void HideActiveDialog()
        {
            // This deactivates the GameObject without popping the stack or running the dismiss
            // tween.
            if (ActiveDialog)
            {
                ActiveDialog.gameObject.SetActive(false);
            }
        }

        UISprite spriteBackdrop;// 背景
        UIWidget widgetDialogBody;// 窗体

        protected override void OnUIInit()
        {
            // Either lookup can fail, and the show and dismiss methods then skip their animation.
            spriteBackdrop = UIShortcutExtensions.FindUIWidgetInChildren<UISprite>(this.transform, "Backdrop");
            widgetDialogBody = UIShortcutExtensions.FindUIWidgetInChildren<UIWidget>(transform, "DialogPanel");
        }

        protected override bool OnUIShow()
        {
            bool ret = true;
            // If the base declines to show, ret stays true and the dialog is still pushed.
            if (base.OnUIShow())
            {
                ret = DoPopupDialog();
            }
            if (ret)
            {
                PushDialogIntoStack();
            }

            return ret;
        }
        protected override bool OnUIHide()
        {
            bool ret = true;
            // On the animated path ret is false, so popping waits for OnDialogDismissFinished.
            if (base.OnUIHide())
            {
                ret = DoDismissDialog();
            }
            if (ret)
            {
                PopDialogFromStack();
            }
            return ret;
        }

        void AdjustDialogDepth()
        {
            // Depth is raised only once per instance, so showing the dialog again does not shift
            // it further.
            if (UIDialogOverlayDepthAdjusted)
                return;

            NGUITools.AdjustDepth(this.gameObject, ArrOverlayBasedDepth[(uint)UIDialogOverlayType]);
            UIDialogOverlayDepthAdjusted = true;

        }

        public bool DoPopupDialog()
        {
            if (!UIDialogOverlayDepthAdjusted)
            {
                AdjustDialogDepth();
            }

            if (spriteBackdrop == null || widgetDialogBody == null)
            {
                return true;
            }

            Debug.Log("==========show dialog==========0.9");
            // 负责缩放
            widgetDialogBody.transform.DOScale(1.0f, 1).SetEase (Ease.OutElastic, 0.2f, 0f);
            return true;
        }

        public bool DoDismissDialog()
        {
            if (spriteBackdrop == null || widgetDialogBody == null)
            {
                return true;
            }

            // The body shrinks to a tenth of its current x scale in 0.15 s, so a body at scale 1
            // ends at 0.1; the next show scales it back to 1.
            float finish_scale = widgetDialogBody.transform.localScale[0] * 0.1f;
            Debug.Log("==========show dialog " + finish_scale);
            widgetDialogBody.transform.DOScale(finish_scale, 0.15f).OnComplete(OnDialogDismissFinished);

            return false;
        }

        void OnDialogDismissFinished()
        {
            if (GetViewRootObject() != null)
                GetViewRootObject().SetActive(false);

            // Pops here because OnUIHide returned false on the animated path.
            PopDialogFromStack();
        }

        void PushDialogIntoStack()
        {
            NormalDialogStack.Push(this);
            ActiveDialog = this;
        }

        void PopDialogFromStack()
        {
            // Pops only when this dialog is on top, so a dialog hidden out of order leaves the
            // stack unchanged.
            if (NormalDialogStack.Count > 0 && NormalDialogStack.Peek() == this)
            {
                NormalDialogStack.Pop();
                ActiveDialog = NormalDialogStack.Count > 0 ? NormalDialogStack.Peek() : null;
            }
        }

        #region 功能函数
        public void OnOK()
        {
            // Hide starts before the callback runs, so the callback sees this dialog already
            // dismissing.
            Hide();
            if (UIDialogResultCallback != null)
                UIDialogResultCallback(EUIDialogResult.UIDialogResult_OK);
        }

        public void OnCancel()
        {
            Hide();
            if (UIDialogResultCallback != null)
                UIDialogResultCallback(EUIDialogResult.UIDialogResult_CANCEL);
        }

        public void OnYes()
        {
            Hide();
            if (UIDialogResultCallback != null)
                UIDialogResultCallback(EUIDialogResult.UIDialogResult_YES);
        }

        public void OnNo()
        {
            Hide();
            if (UIDialogResultCallback != null)
                UIDialogResultCallback(EUIDialogResult.UIDialogResult_NO);
        }
        #endregion
    }
}
