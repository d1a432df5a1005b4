/*
 * Runs a yes/no confirmation popup: Yes reports YES, and both No and the close button report NO.
 * The first binding parameter becomes the description if it is a string; otherwise the description
 * is cleared.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
	public class UIPopupDialogConfirmController : UIPopupDialogController
	{

        private UIDialogConfirmView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIDIALOG_CONFIRM;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIDialogConfirmView>();
            EventDelegate.Add(m_View.btnYes.onClick, OnYes);
            EventDelegate.Add(m_View.btnNo.onClick, OnNo);
            EventDelegate.Add(m_View.btnClose.onClick, OnNo);
        }

        protected override void OnUIDynBindingData(params object[] InParams)
        {
            // With no parameters, the previous text stays unchanged.
            if (InParams.Length == 0)
                return;


            string StrDesc = InParams[0] as string;
            if (StrDesc != null)
                m_View.LabelDesc.text = StrDesc;
            else
                m_View.LabelDesc.text = string.Empty;
        }
	}
}
