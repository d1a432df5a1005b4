/*
 * Shows a survey popup that checks the form fields, copies them into a request object, serializes
 * it to JSON and posts it to the server. Submit runs the checks first and stops at the first
 * failing field with a localized error dialog. It hides the popup right after sending. When the
 * server reply comes back, OnOK runs only if the result was OK.
 */
using System;
using SolneZa;
using LitJson;
using TsiU;
using Winter;

namespace COW
{
    /// <summary>
    /// LitJson writes these public fields by name, so their names are the JSON keys of the request
    /// body.
    /// </summary>
    public class HTTP_SurveyReq
    {
        public ulong account_id;
        public string name;
        public string age;       // 年龄
        public string gender;    // 性别
        public string email;     // Email
        public string phone;     // 电话
        public bool agree_offline = false;  // 是否愿意
        public string suggestions; //意见
    }

    public class UIDialogSurveyController : UIPopupDialogController
    {
        private UIDialogSurveyView m_View;
        /// <summary>
        /// One instance is reused across submits, so gender keeps its previous value when neither
        /// box is checked.
        /// </summary>
        private HTTP_SurveyReq m_surveyReq = new HTTP_SurveyReq();

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIDIALOG_SURVEY;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIDialogSurveyView>();

            EventDelegate.Add(m_View.btnSubmit.onClick, OnBtnSubmitClick);
            EventDelegate.Add(m_View.btnCancel.onClick, OnBtnCancelClick);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        protected override void OnUIDynBindingData(params object[] InParams)
        {
            // With no parameters, base binding is skipped entirely.
            if (InParams.Length == 0)
                return;

            base.OnUIDynBindingData(InParams);
        }

        bool CheckSurveyResult()
        {
            // The name must have 1 to 10 characters.
            if (m_View.inputNickName.value.Length <= 0 || m_View.inputNickName.value.Length > 10)
            {
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_NAME"));
                return false;
            }
            try
            {
                // Age must parse as a positive int. Text such as "12a", or a number too large for
                // an int, throws and takes the same error path.
                int age = Int32.Parse(m_View.inputAge.value);
                if (age <= 0)
                {
                    DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_AGE"));
                    return false;
                }
            }
            catch (Exception ex)
            {
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_AGE"));
                return false;
            }

            try
            {
                // Phone must parse as a positive long, so a value with dashes such as "555-1234"
                // fails.
                long phoneNumber = Int64.Parse(m_View.inputPhone.value);
                if (phoneNumber <= 0)
                {
                    DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_PHONE"));
                    return false;
                }
            }
            catch
            {
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_PHONE"));
                return false;
            }

            // The email only needs more than three characters; its format is not checked.
            if (m_View.inputEmail.value.Length <= 3)
            {
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_SURVEY_ERR_EMAIL"));
                return false;
            }

            return true;
        }

        void OnBtnSubmitClick()
        {
            if (!CheckSurveyResult())
                return;

            m_surveyReq.name = m_View.inputNickName.value;
            m_surveyReq.age = m_View.inputAge.value;
            if (m_View.ageMale.value)
                m_surveyReq.gender = "male";
            else if (m_View.ageFemale.value)
                m_surveyReq.gender = "female";

            m_surveyReq.account_id = LobbyManager.instance.GetAccountId();
            m_surveyReq.email = m_View.inputEmail.value;
            m_surveyReq.phone = m_View.inputPhone.value;
            m_surveyReq.agree_offline = m_View.offlineYes.value;
            m_surveyReq.suggestions = m_View.inputSuggestion.value;

            string sendMsg = LitJson.JsonMapper.ToJson(m_surveyReq);

            string url = "AlphaSurvey";
            LobbyManager.SendHttpRequest(url, sendMsg, SVR_RES_OnServerSurveyResult, 7u);

            // The popup hides straight after the request is queued, without waiting for the reply.
            Hide();
        }

        void SVR_RES_OnServerSurveyResult(HttpErrorCode InErrorCode, object InResObj)
        {
            // A failed send is only logged; the popup is already hidden and no result callback
            // fires.
            if (InErrorCode != HttpErrorCode.OK)
            {
                BSLog.GeneralError("[UIDialogSurveyController] Failed to send survey!");
                return;
            }

            OnOK();
        }

        void OnBtnCancelClick()
        {
            OnCancel();
        }
    }
}
