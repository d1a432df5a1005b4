/*
 * Drives the lobby settings page: a language picker, the right-axis movement toggles, a
 * hide-all-UI toggle, a follow-distance slider and a Facebook link button. OnUIInit hides several
 * controls, loads their values from GameConfig and UserControlConfigs under the m_UpdatingUI
 * guard, builds the language list, and only then registers the change handlers. The two right-axis
 * toggles mirror a single enum in UserControlConfigs; UpdateRightAxisToggles rewrites both toggles
 * under the guard so the handlers do not write back. The language popup is rebuilt with the
 * current language first, and it is rebuilt again whenever the language changes.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UILobbySettingsController : UIBaseController
    {
        #region Fileds

        /*Language start*/
        public const int LanguageCount = 3;
        /// <summary>
        /// LanguageKeys, LanguageLocs and LanguageLabels are parallel arrays that share one index
        /// and each hold LanguageCount entries.
        /// </summary>
        public string[] LanguageKeys = new string[] { "TXT_OPTION_LANGUAGE_ENGLISH", "TXT_OPTION_LANGUAGE_THAI", "TXT_OPTION_LANGUAGE_CHINESE" };
        public LocLang[] LanguageLocs = new LocLang[] { LocLang.English, LocLang.Thai, LocLang.TraditionalChinese };
        string[] LanguageLabels = new string[LanguageCount];
        /// <summary>
        /// Index into those arrays for the current language; it stays 0 if the current language is
        /// not in LanguageLocs.
        /// </summary>
        private int m_LanguageIndex = 0;
        private UILobbySettingsView m_View = null;
        /*Language end*/
        private LocComponent m_FacebookLoc;
        /// <summary>
        /// True while code writes control values, so the onChange handlers ignore those
        /// programmatic changes.
        /// </summary>
        private bool m_UpdatingUI = false;
        #endregion Fileds

        #region Methods
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_NAV_PAGE_SETTINGS;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Create components
            m_View = CreateView<UILobbySettingsView>();

            m_View.ToggleScreenOriLandscape.gameObject.SetActive(false);
            m_View.ToggleRightAxisFollow.gameObject.SetActive(false);
            m_View.ToggleRightAxisRestrict.gameObject.SetActive(false);
            m_View.ToggleHideAllUI.gameObject.SetActive(false);
            m_View.SliderRightAxisFollowDist.gameObject.SetActive(false);
            m_View.BtTestTut.gameObject.SetActive(false);

            // The values are written before any handler is registered below.
            m_UpdatingUI = true;
            m_View.ToggleHideAllUI.value = GameConfig.HideAllUIs;
            m_View.SliderRightAxisFollowDist.value = UserControlConfigs.AxisMoveRegionRadiusScaleRate;
            m_FacebookLoc = m_View.LinkFacebookLabel.GetComponent<LocComponent>();
            InitLanguage();
            m_UpdatingUI = false;

            // Register Events
            EventDelegate.Add(m_View.ToggleScreenOriLandscape.onChange, OnScreenOrientationLandscapeChange);
            EventDelegate.Add(m_View.ToggleRightAxisFollow.onChange, OnRightAxisFollowChange);
            EventDelegate.Add(m_View.ToggleRightAxisRestrict.onChange, OnRightAxisRestrictChange);
            EventDelegate.Add(m_View.ToggleHideAllUI.onChange, OnHideAllUIChange);
            EventDelegate.Add(m_View.LinkFacebook.onClick, OnClickLinkFacebook);
            EventDelegate.Add(m_View.SliderRightAxisFollowDist.onChange, OnRightAxisFollowDistChange);

            EventDelegate.Add(m_View.LocSelector.onChange,OnSelectLanguage);
            
            LobbyManager.RegisterEvent(EventID.UI_FB_USER_LOGIN_RESULT, OnFacebookLoginGameResult);

            GameFacade.RegisterEvent(EventID.LANGUAGE_CHANGE, OnLanguageChange);
        }

        protected override void OnUIOpen()
        {
            base.OnUIOpen();
            // Resyncs the toggles with the stored setting each time the page opens.
            UpdateRightAxisToggles();
        }

        protected override void OnUIDynBindingData(params object[] InParams)
        {
            base.OnUIDynBindingData(InParams);
            m_View.ToggleScreenOriLandscape.value = true;
        }

        private void OnScreenOrientationLandscapeChange()
        {
        }

        private void OnRightAxisFollowChange()
        {
            // Follow wins if both toggles are on; otherwise Restrict is used, otherwise NoMove.
            // UpdateRightAxisToggles then rewrites both toggles, so at most one stays on.
            if (m_UpdatingUI ) return;
            if (m_View.ToggleRightAxisFollow.value)
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.InverseFollow;
            }
            else if (m_View.ToggleRightAxisRestrict.value)
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.InverseRestricted;
            }
            else
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.NoMove;
            }
            UpdateRightAxisToggles();
        }

        private void OnRightAxisRestrictChange()
        {
            if (m_UpdatingUI) return;
            // Mirrors OnRightAxisFollowChange, except that Restrict wins when both toggles are on.
            if (m_View.ToggleRightAxisRestrict.value)
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.InverseRestricted;
            }
            else if (m_View.ToggleRightAxisFollow.value)
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.InverseFollow;
            }
            else 
            {
                UserControlConfigs.RightAxisMoveTypeL = EAxisMoveType.NoMove;
            }
            UpdateRightAxisToggles();
        }

        /// <summary>
        /// The writes below run under the guard, so the toggle handlers they trigger return early.
        /// Any enum value other than these three leaves the toggles unchanged.
        /// </summary>
        private void UpdateRightAxisToggles()
        {
            m_UpdatingUI = true;
            switch (UserControlConfigs.RightAxisMoveTypeL)
            {
                case EAxisMoveType.NoMove:
                    {
                        m_View.ToggleRightAxisRestrict.value = false;
                        m_View.ToggleRightAxisFollow.value = false;
                        break;
                    }
                case EAxisMoveType.InverseRestricted:
                    {
                        m_View.ToggleRightAxisRestrict.value = true;
                        m_View.ToggleRightAxisFollow.value = false;
                        break;
                    }
                case EAxisMoveType.InverseFollow:
                    {
                        m_View.ToggleRightAxisRestrict.value = false;
                        m_View.ToggleRightAxisFollow.value = true;
                        break;
                    }
            }
            m_UpdatingUI = false;
        }

        private void OnHideAllUIChange()
        {
            GameConfig.HideAllUIs = m_View.ToggleHideAllUI.value;
        }

        private void OnClickLinkFacebook()
        {
            FaceBookManager.Instance().LinkFacebook();
        }

        private void OnFacebookLoginGameResult(object[] ps)
        {
            UpdateFacebookBtn();
        }

        private void UpdateFacebookBtn()
        {
            // Once the account is linked through Facebook, the button is disabled and its label
            // switches to the bound text; Process reapplies the localized string.
            bool loggedInWithFb = LobbyManager.instance.LoginedAsFbUser;
            m_View.LinkFacebook.isEnabled = !loggedInWithFb;
            m_FacebookLoc.StringID = loggedInWithFb ? "TXT_LOBBY_SETTING_FACEBOOK_BOUND" : "TXT_LOBBY_SETTING_FACEBOOK_LINK";
            m_FacebookLoc.Process();
        }

        public void OnRightAxisFollowDistChange()
        {
            if (m_UpdatingUI) return;
            UserControlConfigs.AxisMoveRegionRadiusScaleRate = m_View.SliderRightAxisFollowDist.value;
        }

        #region Language start

        /// <summary>
        /// Rebuilds the labels in the current language and finds the current language's index.
        /// UpdateLanguageUI then rebuilds the popup again, with the current label first.
        /// </summary>
        private void InitLanguage()
        {
            LocLang curLoc = LocManager.instance.CurrentLanguage;
            UIPopupList pl = m_View.LocSelector;
            pl.Clear();
            m_LanguageIndex = 0;
            for (int i = 0; i < LanguageCount; i++)
            {
                string label = LocManager.instance.DoLoc(LanguageKeys[i]);
                LanguageLabels[i] = label;
                pl.AddItem(label);
                if (LanguageLocs[i] == curLoc)
                {
                    pl.value = label;
                    m_LanguageIndex = i;
                    m_View.CurrentLanguage.text = label;
                }
            }
            UpdateLanguageUI();
        }

        public void OnSelectLanguage()
        {
            // Matches the selected text against the cached labels, which UpdateLanguageUI
            // regenerates in the current language. Reselecting the current language does nothing.
            string label = m_View.LocSelector.value;
            for (int i = 0; i < LanguageCount; i++)
            {
                if (LanguageLabels[i] == label)
                {
                    if (i != m_LanguageIndex)
                    {
                        LocManager.instance.SetAndSaveLocLang(LanguageLocs[i]);
                        m_LanguageIndex = i;
                        UpdateLanguageUI();
                    }
                    break;
                }
            }
        }

        public void OnLanguageChange(params object[] ps)
        {
            InitLanguage();
        }

        /// <summary>
        /// The current label is added first, then the others in array order. Example: with Thai
        /// current (index 1), the list reads Thai, English, Chinese. The Facebook label is also
        /// refreshed because its text is localized.
        /// </summary>
        private void UpdateLanguageUI()
        {
            UIPopupList pl = m_View.LocSelector;
            pl.Clear();
            string curLabel = LocManager.instance.DoLoc(LanguageKeys[m_LanguageIndex]);
            m_View.CurrentLanguage.text = curLabel;
            pl.AddItem(curLabel);
            for (int i = 0; i < LanguageCount; i++)
            {
                LanguageLabels[i] = LocManager.instance.DoLoc(LanguageKeys[i]);
                if (i == m_LanguageIndex) continue;
                pl.AddItem(LanguageLabels[i]);
            }

            UpdateFacebookBtn();
        }

        #endregion Language end




        #endregion
    }
}
