/*
 * Runs a one-button info popup: OK hides the dialog and reports OK. The first binding parameter
 * sets the description text, which is cleared when that parameter is not a string.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UIPopupDialogInfoController : UIPopupDialogController
    {

        private UIDialogInfoView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIDIALOG_INFO;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIDialogInfoView>();
            EventDelegate.Add(m_View.btnOK.onClick, OnOK);
        }


        protected override void OnUIDynBindingData(params object[] InParams)
        {
            // With no parameters, the previously set text is kept.
            if (InParams.Length == 0)
                return;


            string StrDesc = InParams[0] as string;
            if (StrDesc != null)
                m_View.LabelDesc.text = StrDesc;
            else
                m_View.LabelDesc.text = string.Empty;
        }

        #region 功能函数
        /// <summary>
        /// This hides the base OnOK with identical behaviour; calls through a base-typed reference
        /// reach the base method.
        /// </summary>
        public void OnOK()
        {
            Hide();
            if (UIDialogResultCallback != null)
                UIDialogResultCallback(EUIDialogResult.UIDialogResult_OK);
        }
        #endregion
    }
}
