/*
 * Keeps one popup message box per scene, created on first use, and uses it to report failed local
 * saves. OnInit subscribes OnSaveDataFailed to the save-failure event and OnDestory removes it, so
 * the two stay paired. Both localized error helpers go through ShowStandardMessageBox, which
 * reuses the same controller until ClosePopupBox closes it and clears the field.
 */
using UnityEngine;

namespace COW
{
    internal class UICOWBaseScene : SolneZa.UIBaseScene
    {
        private UIPopupMessageBoxController m_PopupMessageController = null;

        protected override void OnInit()
        {
            base.OnInit();
            // Paired with the removal in OnDestory; without it the event would still hold a
            // delegate to this scene after teardown.
            GameFacade.LocalSavedData.SaveFailedAction += OnSaveDataFailed;
        }

        protected override void OnDestory()
        {
            base.OnDestory();
            GameFacade.LocalSavedData.SaveFailedAction -= OnSaveDataFailed;
        }

        public void ShowStandardMessageBox(string info, UIPopupMessageBoxController.EStandardMessageBoxType mbType)
        {
            // Opened once, then reused by later calls until ClosePopupBox clears the field.
            if (m_PopupMessageController == null)
                m_PopupMessageController = OpenUI<UIPopupMessageBoxController>(SceneUIRoot, false);

            m_PopupMessageController.ShowStandardMessageBox(info, mbType);
        }

        public void ShowNetworkErrorMessageBox()
        {
            string text = TsiU.TSingleton<SolneZa.LocManager>.instance.DoLoc("TXT_COMMON_NETWORKERROR");
            ShowStandardMessageBox(text, UIPopupMessageBoxController.EStandardMessageBoxType.Error);
        }

        public void OnSaveDataFailed()
        {
            string text = TsiU.TSingleton<SolneZa.LocManager>.instance.DoLoc("TXT_SAVEDATA_ERR_SAVEFAILED");
            ShowStandardMessageBox(text, UIPopupMessageBoxController.EStandardMessageBoxType.Error);
        }

        public void ClosePopupBox()
        {
            if(m_PopupMessageController!=null)
            {
                m_PopupMessageController.Close();
                // Clearing the field makes the next ShowStandardMessageBox open a fresh controller
                // instead of reusing the closed one.
                m_PopupMessageController = null;
            }
        }
    }
}
