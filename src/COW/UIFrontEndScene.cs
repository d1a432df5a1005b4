/*
 * Front-end, non-gameplay scene that groups show and hide calls on UI controllers for the login
 * screen, lobby background and navigation pages, team building, a developer helper, matchmaking
 * and the game result screen. Most Show methods have a Hide counterpart over the same controllers,
 * so a change on one side should be mirrored on the other. Most screens go through
 * ShowUIController and HideUIController, while the settings page and team building are shown
 * through the dynamic-binding variant.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UIFrontEndScene : UICOWBaseScene
    {
        public void Show()
        {
        }

        /// <summary>
        /// Returning false marks this scene as outside gameplay for any code that checks
        /// IsInGameUIScene.
        /// </summary>
        public override bool IsInGameUIScene()
        {
            return false;
        }

        // [Login Screen UI]
        public void ShowLoginUI()
        {
            ShowUIController<UIVersionController>();
            ShowUIController<UILoginController>();

            // The login screen also hides the lobby nav controller, and HideLoginUI does not
            // restore it, so ShowMainUIBackground has to be called again to bring it back.
            HideMainUIBackground();
        }

        // Call this function to hide login ui, and show select server ui next
        public void HideLoginUI()
        {
            HideUIController<UIVersionController>();
            HideUIController<UILoginController>();
        }

        // [Lobby Main Background UI]
        public void ShowMainUIBackground(bool InEnableNavBar = true)
        {
            UILobbyNavController NavCtrl = ShowUIController<UILobbyNavController>();
            // A null controller returns early, leaving the nav bar in its current state.
            if (NavCtrl == null)
                return;

            // With the default true the bar is enabled; passing false keeps the background shown
            // but disables the bar.
            if (InEnableNavBar)
                NavCtrl.EnableNavBar();
            else
                NavCtrl.DisableNavBar();
        }

        public void HideMainUIBackground()
        {
            HideUIController<UILobbyNavController>();
        }


        // [Lobby Nav Pages]
        public void ShowLobbyNavPage(ELobbyNavPage InPage)
        {
            // Any ELobbyNavPage value not listed in these cases shows nothing.
            switch (InPage)
            {
                case ELobbyNavPage.ELobbyNavPage_GameMode:
                    ShowUIController<UILobbyGameModeController>();
                    break;
                case ELobbyNavPage.ELobbyNavPage_Social:
                    ShowUIController<UILobbyLeaderboardController>();
                    break;
                case ELobbyNavPage.ELobbyNavPage_Setting:
                    // The settings page opens through dynamic binding with a Normal overlay, and
                    // HideLobbyNavPage closes it with the matching HideDynBindingUI.
                    ShowDynBindingUI<UILobbySettingsController>(SolneZa.EUIDialogOverlayType.Normal);
                    break;
            }
        }

        public void HideLobbyNavPage(ELobbyNavPage InPage)
        {
            switch (InPage)
            {
                case ELobbyNavPage.ELobbyNavPage_GameMode:
                    HideUIController<UILobbyGameModeController>();
                    break;
                case ELobbyNavPage.ELobbyNavPage_Social:
                    HideUIController<UILobbyLeaderboardController>();
                    break;
                case ELobbyNavPage.ELobbyNavPage_Setting:
                    HideDynBindingUI<UILobbySettingsController>();
                    break;
            }
        }

        // [Lobby Page - GameMode : Rough]
        public void ShowLobbyBuildTeam(params object[] InParams)
        {
            // Forwards InParams unchanged to the dynamic-binding open, with null in the second
            // argument and a Normal overlay.
            ShowDynBindingUI<UILobbyBuildTeamController>(SolneZa.EUIDialogOverlayType.Normal, null, InParams);
        }

        public void HideLobbyBuildTeam()
        {
            HideUIController<UILobbyBuildTeamController>();
        }

        // [Lobby Development Helper UI]
        public void ShowLobbyDevHelper()
        {
            // The developer helper shows the version and server selection controllers alongside
            // itself, and HideLobbyDevHelper hides the same three.
            ShowUIController<UIVersionController>();
            ShowUIController<UISelectServerController>();
            ShowUIController<UILobbyDevHelperController>();
        }

        public void HideLobbyDevHelper()
        {
            HideUIController<UIVersionController>();
            HideUIController<UISelectServerController>();
            HideUIController<UILobbyDevHelperController>();
        }

        // Matchmaking
        public void ShowMatchmakingUI()
        {
            ShowUIController<UILobbyMatchmakingController>();
        }

        public void HideMatchmakingUI()
        {
            HideUIController<UILobbyMatchmakingController>();
        }

        // Game Result
        public void ShowGameResultUI()
        {
            ShowUIController<UIHudGameResultController>();
        }

        public void HideGameResultUI()
        {
            HideUIController<UIHudGameResultController>();
        }
    }
}
