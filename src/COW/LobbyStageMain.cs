/*
 * OnEnter subscribes to the nav-change event and OnLeave unsubscribes, so page changes are handled
 * only while this stage is active. On a change, the old page is hidden and the new one shown.
 * ActiveNavPage is a public field and keeps the choice.
 */
using SolneZa;

namespace COW
{
    /// <summary>
    /// The lobby's main screen: the background with the nav bar and the page its buttons choose
    /// (the game modes at first). The page stays chosen when the stage is entered again.
    /// </summary>
    internal class LobbyStageMain : LobbyStageBase
    {
        public ELobbyNavPage ActiveNavPage = ELobbyNavPage.ELobbyNavPage_GameMode;

        public override void OnEnter(object[] InParams)
        {
            base.OnEnter(InParams);
            LobbyManager.RegisterEvent(EventID.UI_LOBBY_NAV_CHANGE_PAGE, OnNavChangePage);

            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.ShowMainUIBackground(true);
                scene.ShowLobbyNavPage(ActiveNavPage);
            }
        }

        public override void OnLeave()
        {
            LobbyManager.UnregisterEvent(EventID.UI_LOBBY_NAV_CHANGE_PAGE, OnNavChangePage);

            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.HideLobbyNavPage(ActiveNavPage);
                scene.HideMainUIBackground();
            }
            base.OnLeave();
        }

        void OnNavChangePage(params object[] InParams)
        {
            // The first parameter must be a boxed ELobbyNavPage. An empty array or another type
            // throws.
            ELobbyNavPage page = (ELobbyNavPage)InParams[0];
            UIFrontEndScene scene = FrontEndScene;
            if (page == ActiveNavPage || scene == null)
            {
                return;
            }

            UILobbyNavController nav = scene.GetUIController<UILobbyNavController>();
            // The nav controller can refuse the change. When ChangeNavPage returns false, the
            // current page stays. With no nav controller found, the change goes ahead.
            if (nav != null && !nav.ChangeNavPage(page, true))
            {
                return;
            }
            // The hide must come before the field changes, since ActiveNavPage is what names the
            // page to hide.
            scene.HideLobbyNavPage(ActiveNavPage);
            ActiveNavPage = page;
            scene.ShowLobbyNavPage(ActiveNavPage);
        }
    }
}
