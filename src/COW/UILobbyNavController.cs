/*
 * Builds and animates the lobby's navigation bar, a row of NavButton entries that each wrap a
 * widget found by name under the view's NavBar and widen and swap sprites when their page becomes
 * active. OnUIInit creates the view, adds one button per page, then reads the current page from
 * the main lobby stage. A click dispatches a page-change event, and ChangeNavPage either snaps the
 * old and new buttons to their resting layouts or drives a shared 0..1 factor with DOTween. Each
 * tween step resizes the two buttons through DoTween and re-lays out the row with
 * RefreshNavButtons, and EndTween snaps the final values on completion. StartUnveiling slides the
 * buttons up from below at staggered delays, and the flags IsNavPageTweening and
 * IsNavUnveilingTweening block re-entry and interaction while either animation runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using DG.Tweening;

namespace COW
{
    public class UILobbyNavController : UIBaseController
    {
        #region Enums

        /// <summary>
        /// Selected and UnSelected are resting states; the two Tweening states mark a button
        /// mid-transition, and EndTween converts them into their resting counterparts.
        /// </summary>
        public enum ENavButtonState
        {
            Selected,
            UnSelected,
            ExpandTweening,
            ShrinkTweening,
        }

        #endregion

        #region Classes

        /// <summary>
        /// Per-button state and references to the button's UI parts. rcFgNormal and rcFgSelected
        /// hold the foreground sprite's position and size for the two resting layouts; they are
        /// computed once in AddNavButton, and every tween method interpolates between them.
        /// </summary>
        public class NavButton
        {
            public ENavButtonState NavButtonState = ENavButtonState.UnSelected;
            public UILobbyNavController parentController = null;
            public ELobbyNavPage NavPage = ELobbyNavPage.ELobbyNavPage_None;
            public UIWidget widgetContainer = null;
            public UIButton widgetButton = null;
            public UILabel labelDesc = null;
            public UISprite spriteBg = null;
            public UISprite spriteFg = null;
            public string strFgNormal = null;
            public Rect rcFgNormal = Rect.zero;
            public string strFgSelected = null;
            public Rect rcFgSelected = Rect.zero;

            #region Methods

            public NavButton(ELobbyNavPage InNavPage, UILobbyNavController InParentController)
            {
                NavPage = InNavPage;
                parentController = InParentController;
            }

            /// <summary>
            /// ExpandTweening counts as selected, so a button on its way to selection reports true
            /// from the moment its tween starts.
            /// </summary>
            public bool IsSelected()
            {
                return NavButtonState == ENavButtonState.Selected || NavButtonState == ENavButtonState.ExpandTweening;
            }

            public void OnButtonClick()
            {
                // Clicks are dropped only while the bar is disabled; ChangeNavPage separately
                // refuses any change while IsNavPageTweening is set.
                if (parentController.IsNavBarEnabled() == false)
                {
                    return;
                }

                LobbyManager.DispatchEvent(EventID.UI_LOBBY_NAV_CHANGE_PAGE, NavPage);
            }

            /// <summary>
            /// The resting states apply the complete final layout at once. The tweening states only
            /// fade the label and swap sprites, leaving position and sizes to DoTween and EndTween.
            /// </summary>
            public void StartTween(ENavButtonState InState)
            {
                NavButtonState = InState;

                switch (NavButtonState)
                {
                    case ENavButtonState.Selected:
                        labelDesc.gameObject.SetActive(true);
                        widgetButton.normalSprite = NavBgSelectedSpriteName;
                        spriteFg.spriteName = strFgSelected;
                        spriteFg.transform.localPosition = rcFgSelected.position;
                        spriteFg.width = Mathf.CeilToInt(rcFgSelected.width);
                        spriteFg.height = Mathf.CeilToInt(rcFgSelected.height);
                        spriteBg.width = Mathf.CeilToInt(NavBarButonSelectedWidth);
                        break;
                    case ENavButtonState.UnSelected:
                        labelDesc.gameObject.SetActive(false);
                        widgetButton.normalSprite = NavBgNormalSpriteName;
                        spriteFg.spriteName = strFgNormal;
                        spriteFg.transform.localPosition = rcFgNormal.position;
                        spriteFg.width = Mathf.CeilToInt(rcFgNormal.width);
                        spriteFg.height = Mathf.CeilToInt(rcFgNormal.height);
                        spriteBg.width = Mathf.CeilToInt(NavBarButonNormalWidth);
                        break;
                    case ENavButtonState.ShrinkTweening:
                        labelDesc.alpha = 1.0f;
                        // The label fade is its own tween, with the same length as the page tween
                        // in ChangeNavPage; the label stays active until EndTween hides it.
                        DOTween.To(() => labelDesc.alpha, x => labelDesc.alpha = x, 0.0f, NavPageTweenDuration);
                        widgetButton.normalSprite = NavBgNormalSpriteName;
                        spriteFg.spriteName = strFgNormal;
                        break;
                    case ENavButtonState.ExpandTweening:
                        // Alpha is zeroed before the label is activated, so it starts invisible
                        // and fades in.
                        labelDesc.alpha = 0.0f;
                        labelDesc.gameObject.SetActive(true);
                        DOTween.To(() => labelDesc.alpha, x => labelDesc.alpha = x, 1.0f, NavPageTweenDuration);
                        widgetButton.normalSprite = NavBgSelectedSpriteName;
                        spriteFg.spriteName = strFgSelected;
                        break;
                }
            }

            /// <summary>
            /// Snaps to exact final values, since DoTween rounds sizes up with CeilToInt. States
            /// other than the two tweening ones are left unchanged.
            /// </summary>
            public void EndTween()
            {
                switch (NavButtonState)
                {
                    case ENavButtonState.ShrinkTweening:
                        NavButtonState = ENavButtonState.UnSelected;
                        labelDesc.alpha = 0.0f;
                        labelDesc.gameObject.SetActive(false);
                        spriteFg.transform.localPosition = rcFgNormal.position;
                        spriteFg.width = Mathf.CeilToInt(rcFgNormal.width);
                        spriteFg.height = Mathf.CeilToInt(rcFgNormal.height);
                        spriteBg.width = Mathf.CeilToInt(NavBarButonNormalWidth);
                        break;
                    case ENavButtonState.ExpandTweening:
                        NavButtonState = ENavButtonState.Selected;
                        labelDesc.alpha = 1.0f;
                        spriteFg.transform.localPosition = rcFgSelected.position;
                        spriteFg.width = Mathf.CeilToInt(rcFgSelected.width);
                        spriteFg.height = Mathf.CeilToInt(rcFgSelected.height);
                        spriteBg.width = Mathf.CeilToInt(NavBarButonSelectedWidth);
                        break;
                }
            }

            /// <summary>
            /// A factor of 0 gives the start layout and 1 gives the end layout. The foreground uses
            /// the clamped factor, while the background width uses InFactor as passed. Example:
            /// ExpandTweening at 0.5 gives a background width of CeilToInt(234 + (342 - 234) * 0.5)
            /// = 288.
            /// </summary>
            public void DoTween(float InFactor)
            {
                float factor = Mathf.Clamp01(InFactor);
                switch (NavButtonState)
                {
                    case ENavButtonState.ShrinkTweening:
                        spriteFg.transform.localPosition = Vector3.Lerp(rcFgSelected.position, rcFgNormal.position, factor);
                        spriteFg.width = Mathf.CeilToInt(Mathf.Lerp(rcFgSelected.width, rcFgNormal.width, factor));
                        spriteFg.height = Mathf.CeilToInt(Mathf.Lerp(rcFgSelected.height, rcFgNormal.height, factor));
                        spriteBg.width = Mathf.CeilToInt(NavBarButonSelectedWidth + (NavBarButonNormalWidth - NavBarButonSelectedWidth) * InFactor);
                        break;
                    case ENavButtonState.ExpandTweening:
                        spriteFg.transform.localPosition = Vector3.Lerp(rcFgNormal.position, rcFgSelected.position, factor);
                        spriteFg.width = Mathf.CeilToInt(Mathf.Lerp(rcFgNormal.width, rcFgSelected.width, factor));
                        spriteFg.height = Mathf.CeilToInt(Mathf.Lerp(rcFgNormal.height, rcFgSelected.height, factor));
                        spriteBg.width = Mathf.CeilToInt(NavBarButonNormalWidth + (NavBarButonSelectedWidth - NavBarButonNormalWidth) * InFactor);
                        break;
                }
            }

            #endregion
        };

        #endregion

        #region Static Fields

        /// <summary>
        /// Also used as the below-bar start offset in StartUnveiling and as the forced container
        /// height in RefreshNavButtons.
        /// </summary>
        static float NavBarHeight = 188.0f;
        static float NavBarButonNormalWidth = 234.0f;
        /// <summary>
        /// The half widths depend on the fields declared above them, and C# runs static
        /// initializers in textual order.
        /// </summary>
        static float NavBarButonNormalWidthHalf = NavBarButonNormalWidth / 2.0f;
        static float NavBarButonSelectedWidth = 342.0f;
        static float NavBarButonSelectedWidthHalf = NavBarButonSelectedWidth / 2.0f;
        /// <summary>
        /// Measured in pixels of the background atlas sprite; AddNavButton converts it to bar
        /// units.
        /// </summary>
        static float NavBarUpperMarginInSrcPixel = 10.0f;
        /// <summary>
        /// The fraction of the available width (x) and height (y) that the foreground icon may fill
        /// in each state.
        /// </summary>
        static Vector2 NavBarBtnNormalOccupyRatio = new Vector2(0.6f, 0.64f);
        static Vector2 NavBarBtnSelectedOccupyRatio = new Vector2(0.95f, 0.95f);
        static string NavBgNormalSpriteName = "navbar_btnbg";
        static string NavBgSelectedSpriteName = "navbar_btnbg_select";

        /// <summary>
        /// Seconds; shared by the page tween and the label fades.
        /// </summary>
        static float NavPageTweenDuration = 0.5f;

        #endregion

        #region Fields

        private UILobbyNavView m_View = null;
        /// <summary>
        /// GetNavButtonByPageId uses the list index as (int)ELobbyNavPage, so buttons must be added
        /// in enum order.
        /// </summary>
        private List<NavButton> m_lstNavButtons = new List<NavButton>();
        private bool NavBarEnabled = true; 
        private ELobbyNavPage ActiveNavPage = ELobbyNavPage.ELobbyNavPage_None;
        public bool IsNavPageTweening = false;
        public bool IsNavUnveilingTweening = false;

        /// <summary>
        /// The two buttons of the running page tween. Either may be null when the old or new page
        /// has no button in the list.
        /// </summary>
        private NavButton ActiveTweenButton = null;
        private NavButton DeactiveTweenButton = null;
        /// <summary>
        /// Driven from 0 to 1 by the DOTween started in ChangeNavPage.
        /// </summary>
        private float NavPageTweenFactor = 0.0f;

        #endregion

        #region Methods

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_NAV;
        }

        /// <summary>
        /// The view must exist before AddNavButton looks up widgets under m_View.NavBar. The active
        /// page is only recorded here; no button state is applied.
        /// </summary>
        protected override void OnUIInit()
        {
            base.OnUIInit();

            // Create components
            m_View = CreateView<UILobbyNavView>();
            // Create buttons
            AddNavButton(ELobbyNavPage.ELobbyNavPage_Mine, "BtnMine", "navbar_me");
            AddNavButton(ELobbyNavPage.ELobbyNavPage_GameMode, "BtnGame", "navbar_game");
            AddNavButton(ELobbyNavPage.ELobbyNavPage_Social, "BtnSocial", "navbar_social");
            AddNavButton(ELobbyNavPage.ELobbyNavPage_Setting, "BtnSetting", "navbar_setting");

            // Register Events
            GameFacade.RegisterEvent(EventID.LANGUAGE_CHANGE, OnLanguageChange);

            // Init status
            LobbyStageMain stage = LobbyManager.instance.GetStageById(ELobbyStage.ELobbyStage_Main) as LobbyStageMain;
            // Falls back to None when the main stage is missing or is not a LobbyStageMain.
            if (stage == null)
            {
                ActiveNavPage = ELobbyNavPage.ELobbyNavPage_None;
            }
            else
            {
                ActiveNavPage = stage.ActiveNavPage;
            }
        }

        protected override bool OnUIShow()
        {
            return base.OnUIShow();
        }

        protected override bool OnUIHide()
        {
            return base.OnUIHide();
        }

        /// <summary>
        /// Enable and disable change only the bar's alpha and the flag; the widgets stay active,
        /// and OnButtonClick checks the flag to ignore clicks while the bar is hidden.
        /// </summary>
        public void EnableNavBar()
        {
            m_View.NavBar.alpha = 1.0f;
            NavBarEnabled = true;
        }

        public void DisableNavBar()
        {
            m_View.NavBar.alpha = 0.0f;
            NavBarEnabled = false;
        }

        public bool IsNavBarEnabled()
        {
            return NavBarEnabled;
        }

        /// <summary>
        /// Stricter than IsNavBarEnabled: it is also false while either a page tween or the
        /// unveiling runs.
        /// </summary>
        public bool IsNavBarInteractionEnabled()
        {
            return NavBarEnabled && !IsNavPageTweening && !IsNavUnveilingTweening;
        }

        /// <summary>
        /// Wires one button and precomputes its two foreground rects. The widget starts fully
        /// transparent, and StartUnveiling fades it in.
        /// </summary>
        private void AddNavButton(ELobbyNavPage InNavPage, string InBtnName, string InFgNormalSpriteName)
        {
            UIWidget widget = m_View.NavBar.transform.Find(InBtnName).GetComponent<UIWidget>();
            if (widget == null)
            {
                return;
            }
            widget.alpha = 0.0f;

            NavButton btn = new NavButton(InNavPage, this);
            m_lstNavButtons.Add(btn);

            btn.widgetContainer = widget;
            btn.widgetButton = widget.GetComponent<UIButton>();
            // Each button's click is bound to its own handler, so the dispatched event carries
            // that button's page.
            EventDelegate.Add(btn.widgetButton.onClick, btn.OnButtonClick);

            btn.labelDesc = widget.gameObject.transform.Find("Label").GetComponent<UILabel>();
            btn.spriteFg = widget.gameObject.transform.Find("Foreground").GetComponent<UISprite>();
            btn.spriteBg = widget.gameObject.transform.Find("Background").GetComponent<UISprite>();

            btn.strFgNormal = InFgNormalSpriteName;
            // The selected sprite name is the normal name plus a suffix, e.g. "navbar_me" becomes
            // "navbar_me_select"; both sprites are fetched from the foreground atlas below.
            btn.strFgSelected = InFgNormalSpriteName + "_select";

            UIAtlas atlas = btn.spriteFg.atlas;
            // Scales the margin by the ratio of bar height to background sprite height. Example:
            // with a 200 px tall sprite and a NavBar height of 188, 10 becomes 10 / 200 * 188 =
            // 9.4.
            float realNavBarUpperMargin = NavBarUpperMarginInSrcPixel / btn.spriteBg.GetAtlasSprite().height * m_View.NavBar.height;

            // Normal calcuation
            btn.rcFgNormal.position = new Vector2(0.0f, -(realNavBarUpperMargin / 2));
            UISpriteData rawSpriteDataFg = atlas.GetSprite(btn.strFgNormal);
            Vector2 rawSpriteSizeFg = new Vector2(rawSpriteDataFg.width, rawSpriteDataFg.height);
            // The normal icon may fill 234 * 0.6 = 140.4 units of width and 64% of the height
            // below the margin; it is moved down by half the margin to centre it in that area.
            Vector2 availableSpaceFg = new Vector2(NavBarButonNormalWidth * NavBarBtnNormalOccupyRatio.x, (NavBarHeight - realNavBarUpperMargin) * NavBarBtnNormalOccupyRatio.y);
            btn.rcFgNormal.size = UIManager.GetBestFitSize(rawSpriteSizeFg, availableSpaceFg);
            // Selected calcuation
            btn.rcFgSelected.position = new Vector2(0.0f, (btn.labelDesc.height - realNavBarUpperMargin) / 2);
            UISpriteData rawSpriteDataFgSelected = atlas.GetSprite(btn.strFgSelected);
            Vector2 rawSpriteSizeFgSelected = new Vector2(rawSpriteDataFgSelected.width, rawSpriteDataFgSelected.height);
            // The selected icon also loses the label's height and is raised by half of (label
            // height minus margin), which leaves room for the label in the wider selected button.
            Vector2 availableSpaceFgSelected = new Vector2(NavBarButonSelectedWidth * NavBarBtnSelectedOccupyRatio.x, (NavBarHeight - realNavBarUpperMargin - btn.labelDesc.height) * NavBarBtnSelectedOccupyRatio.y);
            btn.rcFgSelected.size = UIManager.GetBestFitSize(rawSpriteSizeFgSelected, availableSpaceFgSelected);
        }

        public NavButton GetNavButtonByPageId(ELobbyNavPage InPage)
        {
            // Out-of-range page values return null, and every caller skips null buttons.
            return ((int)InPage < 0 || (int)InPage >= m_lstNavButtons.Count) ? null : m_lstNavButtons[(int)InPage];
        }

        /// <summary>
        /// Returns false only while a page tween is running. Choosing the page that is already
        /// active returns true and does nothing.
        /// </summary>
        public bool ChangeNavPage(ELobbyNavPage InNewPage, bool InTransNavPageSmoothly)
        {
            // Disallow to change nav page while tweening
            if (IsNavPageTweening)
            {
                return false;
            }
            // New page is same with old page
            if (ActiveNavPage == InNewPage)
            {
                return true;
            }

            // Nav page update
            DeactiveTweenButton = GetNavButtonByPageId(ActiveNavPage);
            ActiveNavPage = InNewPage;
            ActiveTweenButton = GetNavButtonByPageId(ActiveNavPage);

            // Trans page smoothly
            if (InTransNavPageSmoothly)
            {
                if (DeactiveTweenButton != null)
                {
                    DeactiveTweenButton.StartTween(ENavButtonState.ShrinkTweening);
                }
                if (ActiveTweenButton != null)
                {
                    ActiveTweenButton.StartTween(ENavButtonState.ExpandTweening);
                }

                // The factor is reset to 0 so that the first update matches the start layout.
                // Every tween step calls NavPageTweenUpdate, and completion calls
                // OnNavPageTweenComplete.
                IsNavPageTweening = true;
                NavPageTweenFactor = 0.0f;
                DOTween.To(()=>NavPageTweenFactor, x=>{
                    NavPageTweenFactor = x;
                    NavPageTweenUpdate();
                }, 1.0f, NavPageTweenDuration).SetEase(Ease.InOutQuint).OnComplete(OnNavPageTweenComplete);
            }
            else
            {
                // Without animation, the resting states apply the final layout immediately, and a
                // single RefreshNavButtons repositions the row.
                if (DeactiveTweenButton != null)
                {
                    DeactiveTweenButton.StartTween(ENavButtonState.UnSelected);
                }
                if (ActiveTweenButton != null)
                {
                    ActiveTweenButton.StartTween(ENavButtonState.Selected);
                }

                RefreshNavButtons();
            }
            return true;
        }

        /// <summary>
        /// Widths change on every step, so the whole row is laid out again after both buttons are
        /// resized.
        /// </summary>
        private void NavPageTweenUpdate()
        {
            if (ActiveTweenButton != null)
            {
                ActiveTweenButton.DoTween(NavPageTweenFactor);
            }
            if (DeactiveTweenButton != null)
            {
                DeactiveTweenButton.DoTween(NavPageTweenFactor);
            }

            RefreshNavButtons();
        }

        private void OnNavPageTweenComplete()
        {
            if (ActiveTweenButton != null)
            {
                ActiveTweenButton.EndTween();
                ActiveTweenButton = null;
            }
            if (DeactiveTweenButton != null)
            {
                DeactiveTweenButton.EndTween();
                DeactiveTweenButton = null;
            }

            IsNavPageTweening = false;
        }


        /// <summary>
        /// Places the buttons left to right, centring each one at a running sum of background
        /// widths. Example: widths 342, 234, 234 and 234 give x positions of 171, 459, 693 and 927.
        /// The y position is kept.
        /// </summary>
        private void RefreshNavButtons()
        {
            float accPos = 0.0f;
            for (int i = 0; i < m_lstNavButtons.Count; ++i)
            {
                NavButton btn = m_lstNavButtons[i];
                float width = btn.spriteBg.width;
                float halfWidth = width / 2.0f;

                accPos += halfWidth;
                btn.widgetContainer.transform.localPosition = new Vector2(accPos, btn.widgetContainer.transform.localPosition.y);
                btn.widgetContainer.width = Mathf.CeilToInt(width);
                btn.widgetContainer.height = (int)NavBarHeight;
                accPos += halfWidth;
            }
        }

        /// <summary>
        /// Fades in the background, then slides each button up from -NavBarHeight to 0 while fading
        /// it in, delayed by its distance from the middle index. Example: with four buttons,
        /// firstIndex is 2 and distMax is 1, so the distances are 1, 0, 1, 2 and the delays are
        /// 0.5, 0, 0.5 and 1.0 times InFgDuration.
        /// </summary>
        public void StartUnveiling(float InBgDuration, float InFgDuration)
        {
            if (IsNavUnveilingTweening)
            {
                return;
            }
            IsNavUnveilingTweening = true;

            DOTween.To(() => m_View.Bg.alpha, x => m_View.Bg.alpha = x, 1.0f, InBgDuration);

            int firstIndex = Mathf.CeilToInt(m_lstNavButtons.Count / 2.0f);
            int distMax = firstIndex - 1;
            for (int i = 0; i < m_lstNavButtons.Count; ++i)
            {
                int dist = Mathf.Abs(i + 1 - firstIndex);
                NavButton btn = m_lstNavButtons[i];
                // Each button is moved below the bar immediately, so a button waiting on its delay
                // is not seen at its old position.
                btn.widgetContainer.transform.localPosition = new Vector2(btn.widgetContainer.transform.localPosition.x, -NavBarHeight);

                float singleDuration = InFgDuration * 0.5f;
                float singleDelay = ((float)dist / (float)distMax) * (InFgDuration * 0.5f);
                Tweener t = btn.widgetContainer.transform.DOLocalMoveY(0.0f, singleDuration).SetDelay(singleDelay).SetEase(Ease.OutCirc);
                // Only the first button's slide clears IsNavUnveilingTweening, through
                // OnUnveilingComplete.
                if (i == 0)
                {
                    t.OnComplete(OnUnveilingComplete); 
                }

                btn.widgetContainer.alpha = 0.0f;
                DOTween.To(() => btn.widgetContainer.alpha, x => btn.widgetContainer.alpha = x, 1.0f, singleDuration).SetDelay(singleDelay).SetEase(Ease.OutSine);
            }
        }

        private void OnUnveilingComplete()
        {
            IsNavUnveilingTweening = false;
        }

        #region Delegation
        
        /// <summary>
        /// Relocalizes only while the bar is active in the hierarchy. BroadcastMessage reaches this
        /// object and all its children, and DontRequireReceiver lets objects without OnLocalize
        /// pass silently.
        /// </summary>
        private void OnLanguageChange(params object[] ps)
        {
            if (gameObject.activeInHierarchy)
            {
                BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            }
        }

        #endregion

        #endregion
    }


}
