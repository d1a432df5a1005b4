/*
 * Runs the login screen: it wires the skip and logout buttons, and shows the logout button and
 * nickname label only when a non-empty nickname is stored in prefs. Logging out clears the
 * Facebook session and the stored nickname, then hides both controls.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UILoginController : UIBaseController
    {
        #region Fields

        UILoginView m_View = null;

        public const bool ShowLoginedBtns = true;
        #endregion

        #region Methods

        private const int lowPassFilterFactor = 5;

        private Vector3 originLightPos; 
        private Vector3 originBgPos;

        private bool gyroBool;
        private Gyroscope gyro;
        private Vector3 directionX;
        private Vector3 directionY;

        // Movement perperties
        private float xSpeed = 100.0f;
        private float ySpeed = 50.0f;
        private float gyrosX;
        private float gyrosY;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOGIN;
        }

        protected override void OnUIInit()
        {
            Vector3 acceleration = Input.gyro.userAcceleration;

            base.OnUIInit();

            


            // Create components
            m_View = CreateView<UILoginView>();
            // Skip hands off to the login stage's debug skip and does nothing if the current stage
            // is not a LobbyStageLogin.
            EventDelegate.Add(m_View.btnSkip.onClick, OnBtnStartClick);
            EventDelegate.Add(m_View.btnLogout.onClick, OnBtnLoutoutClick);
            UpdateLoginedBtns(false);
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // Registered on each open with the current dispatcher; the handler only logs the
            // request.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.UI_LOGIN_REG_USER_REQUEST, OnLoginRegUserRequest);
        }

        protected void Update()
        {
        }

        private void OnLoginRegUserRequest(params object[] data)
        {
            Debug.Log("========OnLoginRegUserRequest==="+data);
        }

        private void OnBtnStartClick()
        {
            LobbyStageLogin stage = LobbyManager.instance.LobbyStageIns as LobbyStageLogin;
            if (stage != null)
            {
                stage.SkipLoginForDebug();
            }
        }

        /// <summary>
        /// Logs out of Facebook only if logged in, deletes the stored nickname, then refreshes the
        /// view, which hides the name and the logout button.
        /// </summary>
        private void OnBtnLoutoutClick()
        {
            FaceBookManager fbMgr = FaceBookManager.Instance();
            if (fbMgr.IsLoggedIn)
            {
                fbMgr.Logout();
            }
            PlayerPrefsUtil.DeleteKey(LobbyManager.PERF_STR_NICKNAME_KEY, false);  
            UpdateLoginedBtns(true);
        }

        /// <summary>
        /// Visibility depends only on a non-empty stored nickname, and the name label's text is
        /// updated only in that case.
        /// </summary>
        private void UpdateLoginedBtns(bool logout =false)
        {
            bool bBtnShow = false; 
            if (PlayerPrefsUtil.HasKey(LobbyManager.PERF_STR_NICKNAME_KEY,false))
            {

                string strNickName = PlayerPrefsUtil.GetString(LobbyManager.PERF_STR_NICKNAME_KEY, null, false);
                if (!string.IsNullOrEmpty(strNickName))
                {
                    m_View.labelFbName.text = strNickName;
                    bBtnShow = true;
                }
            }
            m_View.btnLogout.gameObject.SetActive(bBtnShow);
            m_View.labelFbName.gameObject.SetActive(bBtnShow);
        }

        #endregion
    }
}
