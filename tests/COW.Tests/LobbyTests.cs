using System.IO;
using Player;
using SolneZa;
using TsiU;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The lobby's stage change and the UI group switch the front-end jobs rest on.
    /// </summary>
    [Collection("Player")]
    public class LobbyTests
    {
        class GroupTestController : UIBaseController
        {
        }

        static GamePlayer Boot()
        {
            string data = Path.Combine(Path.GetTempPath(), "cow-lobby-" + Path.GetRandomFileName());
            var player = new GamePlayer(data);
            player.Boot();
            EngineLoop.RunSeconds(2f);
            return player;
        }

        [Fact]
        public void StartEntersTheLoginStageOfTheFrontEnd()
        {
            Boot();

            Assert.Equal(ELobbyStage.ELobbyStage_Login, LobbyManager.instance.LobbyStageId);
            Assert.IsType<FrontEndGame>(GameFacade.CurrentGame);
            Assert.Same(GameFacade.CurrentGame, LobbyManager.instance.LobbyGameIns);
            Assert.NotNull(GamePlayer.FindWidget("btnSkip"));
            Assert.NotNull(UICutSceneController.Instance);
            Assert.False(UICutSceneController.Instance.IsActive());
        }

        [Fact]
        public void SkipChangesTheStageToTheDevHelper()
        {
            GamePlayer player = Boot();
            UIFrontEndScene scene = GameFacade.CurrentGame.UIScene as UIFrontEndScene;

            player.Execute("click btnSkip", TextWriter.Null);
            EngineLoop.RunSeconds(0.5f);

            Assert.Equal(ELobbyStage.ELobbyStage_DevHelper, LobbyManager.instance.LobbyStageId);
            Assert.Equal(ELobbyStage.ELobbyStage_Login, LobbyManager.instance.LastLobbyStageId);
            Assert.False(scene.GetUIController<UILoginController>().IsVisible());
            Assert.True(scene.GetUIController<UIVersionController>().IsVisible());
            Assert.True(scene.GetUIController<UISelectServerController>().IsVisible());
            Assert.True(scene.GetUIController<UILobbyDevHelperController>().IsVisible());
            Assert.Null(GamePlayer.FindWidget("btnSkip"));
            Assert.NotNull(GamePlayer.FindWidget("taiwanIcon"));
        }

        [Fact]
        public void SwitchingTheUIGroupHidesTheOtherGroupAndRestoresItsShownControllers()
        {
            Boot();
            UIManager ui = TSingleton<UIManager>.instance;
            UIFrontEndScene scene = GameFacade.CurrentGame.UIScene as UIFrontEndScene;
            UILoginController login = scene.GetUIController<UILoginController>();
            Assert.Equal(EUIGroup.UIGroup_PreInGame, ui.GetActiveGroup());
            Assert.Equal(EUIGroup.UIGroup_PreInGame, login.UIGroup);

            ui.CurrentOpeningUIGroup = EUIGroup.UIGroup_InGameNormal;
            GroupTestController hud = new GameObject("Hud").AddComponent<GroupTestController>();
            ui.RegisterController(hud);
            Assert.Equal(EUIGroup.UIGroup_InGameNormal, hud.UIGroup);

            ui.SetActiveGroup(EUIGroup.UIGroup_InGameNormal);
            Assert.False(login.gameObject.activeSelf);
            Assert.True(hud.gameObject.activeSelf);

            ui.SetPreviousActiveGroup();
            Assert.Equal(EUIGroup.UIGroup_PreInGame, ui.GetActiveGroup());
            Assert.True(login.gameObject.activeSelf);
            Assert.False(hud.gameObject.activeSelf);

            ui.UnregisterController(hud);
            ui.CurrentOpeningUIGroup = EUIGroup.UIGroup_PreInGame;
        }
    }
}
