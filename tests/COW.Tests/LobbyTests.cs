/*
 * Boots the game once to the front end through FrontEndFixture and shares that running player
 * across LobbyTests. One test checks the login stage's skip into the developer helper stage, and
 * the other checks the UI manager's group switching. Because the fixture is shared, the first test
 * accepts either stage on entry, and the second restores the active group and destroys its own
 * controller in a finally block.
 */
using System;
using System.IO;
using Player;
using SolneZa;
using TsiU;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// One boot of the game to the front end, shared by the lobby tests.
    /// </summary>
    public class FrontEndFixture
    {
        public readonly GamePlayer Player;

        public FrontEndFixture()
        {
            // A fresh temporary data folder for this one boot.
            Player = new GamePlayer(Path.Combine(Path.GetTempPath(), "cow-lobby-" + Path.GetRandomFileName()));
            Player.Boot();
            // Two seconds of engine frames let the front end finish opening before any test reads
            // it.
            EngineLoop.RunSeconds(2f);
        }
    }

    /// <summary>
    /// The lobby's stage change and the UI group switch the front-end jobs rest on.
    /// </summary>
    [Collection("Player")]
    public class LobbyTests : IClassFixture<FrontEndFixture>
    {
        /// <summary>
        /// An empty controller, so the group test can register one in the in-game group without a
        /// real HUD.
        /// </summary>
        class GroupTestController : UIBaseController
        {
        }

        readonly GamePlayer m_Player;

        public LobbyTests(FrontEndFixture fixture)
        {
            m_Player = fixture.Player;
        }

        static UIFrontEndScene Scene
        {
            // Null when the current UI scene is not the front end.
            get { return GameFacade.CurrentGame.UIScene as UIFrontEndScene; }
        }

        [Fact]
        public void TheFrontEndStartsAtLoginAndSkipChangesTheStageToTheDevHelper()
        {
            Assert.IsType<FrontEndGame>(GameFacade.CurrentGame);
            Assert.Same(GameFacade.CurrentGame, LobbyManager.instance.LobbyGameIns);
            Assert.NotNull(UICutSceneController.Instance);
            Assert.False(UICutSceneController.Instance.IsActive());
            // The fixture is shared, so login may already be skipped; the skip runs only while
            // still at login.
            if (LobbyManager.instance.LobbyStageId == ELobbyStage.ELobbyStage_Login)
            {
                Assert.True(Scene.GetUIController<UILoginController>().IsVisible());
                Assert.NotNull(GamePlayer.FindWidget("btnSkip"));

                m_Player.Execute("click btnSkip", TextWriter.Null);
                EngineLoop.RunSeconds(0.5f);
                Assert.Equal(ELobbyStage.ELobbyStage_Login, LobbyManager.instance.LastLobbyStageId);
            }

            Assert.Equal(ELobbyStage.ELobbyStage_DevHelper, LobbyManager.instance.LobbyStageId);
            Assert.IsType<LobbyStageDevHelper>(LobbyManager.instance.LobbyStageIns);
            Assert.False(Scene.GetUIController<UILoginController>().IsVisible());
            Assert.Null(GamePlayer.FindWidget("btnSkip"));
            Assert.True(Scene.GetUIController<UIVersionController>().IsVisible());
            Assert.True(Scene.GetUIController<UISelectServerController>().IsVisible());
            Assert.True(Scene.GetUIController<UILobbyDevHelperController>().IsVisible());
            Assert.NotNull(GamePlayer.FindWidget("taiwanIcon"));
        }

        [Fact]
        public void SwitchingTheUIGroupHidesTheOtherGroupAndRestoresItsShownControllers()
        {
            UIManager ui = TSingleton<UIManager>.instance;
            UIVersionController version = Scene.GetUIController<UIVersionController>();
            Assert.Equal(EUIGroup.UIGroup_PreInGame, ui.GetActiveGroup());
            Assert.Equal(EUIGroup.UIGroup_PreInGame, version.UIGroup);
            Assert.True(version.gameObject.activeSelf);

            // A controller takes its group from the manager's current opening group when it
            // registers, so that group is switched for the registration and switched back.
            ui.CurrentOpeningUIGroup = EUIGroup.UIGroup_InGameNormal;
            GroupTestController hud = new GameObject("Hud").AddComponent<GroupTestController>();
            ui.RegisterController(hud);
            ui.CurrentOpeningUIGroup = EUIGroup.UIGroup_PreInGame;
            Assert.Equal(EUIGroup.UIGroup_InGameNormal, hud.UIGroup);
            try
            {
                ui.SetActiveGroup(EUIGroup.UIGroup_InGameNormal);
                Assert.False(version.gameObject.activeSelf);
                Assert.True(hud.gameObject.activeSelf);

                // Going back to the previous group shows the pre-in-game controllers again and
                // hides the test controller.
                ui.SetPreviousActiveGroup();
                Assert.Equal(EUIGroup.UIGroup_PreInGame, ui.GetActiveGroup());
                Assert.True(version.gameObject.activeSelf);
                Assert.False(hud.gameObject.activeSelf);
            }
            finally
            {
                // Runs even when an assert fails, so the shared fixture keeps the pre-in-game
                // group and no leftover Hud object.
                ui.SetActiveGroup(EUIGroup.UIGroup_PreInGame);
                UnityEngine.Object.DestroyImmediate(hud.gameObject);
            }
        }
    }
}
