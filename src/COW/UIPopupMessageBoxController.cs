/*
 * Shows a message box and runs the caller's action for the button that was pressed. ShowMessageBox
 * stores the MessageBoxInfo, fills the view from it and shows the box. ShowStandardMessageBox
 * builds an OK-only info whose localized title depends on severity. The two button handlers read
 * the stored info, hide the box, and then invoke the matching action.
 */
using System;
using SolneZa;

namespace COW
{
    /// <summary>
    /// A message box: a title, a text and an OK button (and Cancel for EButtonStyle.OKCancel). A
    /// standard box takes its title from its type. A button hides the box, then runs its action.
    /// </summary>
    public class UIPopupMessageBoxController : UIPopupDialogController
    {
        public enum EStandardMessageBoxType
        {
            Info,
            Warning,
            Error,
        }

        public enum EButtonStyle
        {
            OKOnly,
            OKCancel,
        }

        public class MessageBoxInfo
        {
            public string Title;
            public string Info;
            public string OKText;
            public string CancelText;
            public EButtonStyle ButtonStyle;
            public Action OnOK;
            public Action OnCancel;
        }

        private UIPopupMessageBoxView m_View;
        private MessageBoxInfo m_Info;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIPOPUPMESSAGEBOX;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIPopupMessageBoxView>();
            EventDelegate.Add(m_View.btnOK.onClick, OnBtnOK);
            EventDelegate.Add(m_View.btnCancel.onClick, OnBtnCancel);
        }

        public void ShowStandardMessageBox(string info, EStandardMessageBoxType mbType)
        {
            MessageBoxInfo messageBoxInfo = new MessageBoxInfo();
            // Info, and any value not listed, falls to the default branch and gets the info title.
            switch (mbType)
            {
                case EStandardMessageBoxType.Error:
                    messageBoxInfo.Title = LocManager.instance.DoLoc("TXT_MESSAGEBOX_ERROR");
                    break;
                case EStandardMessageBoxType.Warning:
                    messageBoxInfo.Title = LocManager.instance.DoLoc("TXT_MESSAGEBOX_WARNING");
                    break;
                default:
                    messageBoxInfo.Title = LocManager.instance.DoLoc("TXT_MESSAGEBOX_INFO");
                    break;
            }
            messageBoxInfo.Info = info;
            messageBoxInfo.OKText = LocManager.instance.DoLoc("TXT_MESSAGEBOX_OK");
            // CancelText stays null here, which does not matter because OKOnly hides the Cancel
            // button.
            messageBoxInfo.ButtonStyle = EButtonStyle.OKOnly;
            ShowMessageBox(messageBoxInfo);
        }

        public void ShowMessageBox(MessageBoxInfo InInfo)
        {
            // The info is kept so the button handlers know which actions to run; a later call to
            // ShowMessageBox replaces it.
            m_Info = InInfo;
            m_View.Title.text = InInfo.Title;
            m_View.LabelInfo.text = InInfo.Info;
            m_View.LabelBtnOK.text = InInfo.OKText;
            m_View.LabelBtnCancel.text = InInfo.CancelText;
            m_View.btnCancel.gameObject.SetActive(InInfo.ButtonStyle == EButtonStyle.OKCancel);
            Show();
        }

        private void OnBtnOK()
        {
            // The action runs after Hide, so an OnOK that calls ShowMessageBox again leaves the
            // new box shown instead of having it hidden.
            MessageBoxInfo info = m_Info;
            Hide();
            // Nothing runs when no box has been shown yet or when the action for this button is
            // null.
            if (info != null && info.OnOK != null)
            {
                info.OnOK();
            }
        }

        private void OnBtnCancel()
        {
            MessageBoxInfo info = m_Info;
            Hide();
            if (info != null && info.OnCancel != null)
            {
                info.OnCancel();
            }
        }
    }
}
