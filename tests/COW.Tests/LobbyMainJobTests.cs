/*
 * Drives the lobby's main stage through scripted UI commands after an offline match. Each test
 * boots a fresh offline game on its own temporary data folder, leaves it through the HUD's drop
 * button and confirm dialog, and then checks which lobby pages, nav buttons and widgets are shown.
 * Run, Text and Loc wrap the fixture's command runner, label lookup and localisation. ShownPages
 * reports which of the three page controllers are visible. Tests change static state such as the
 * online flag, the right-axis move type and the Facebook login, and the constructor and Dispose
 * reset it so every test starts offline, logged out and with the original axis setting.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Player;
using SolneZa;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The lobby after a match: the main stage's nav bar and its pages, each job from an offline
    /// match of its own, left by the HUD's drop button.
    /// </summary>
    [Collection("Player")]
    public class LobbyMainJobTests : IDisposable
    {
        /// <summary>
        /// A unique name under the temp folder, so each test's game data starts empty; Dispose
        /// deletes it.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-lobbymain-" + Path.GetRandomFileName());
        /// <summary>
        /// Captured at construction because the settings test changes this static; Dispose writes
        /// it back so later tests in the "Player" collection see the original value.
        /// </summary>
        readonly EAxisMoveType m_AxisMoveType = UserControlConfigs.RightAxisMoveTypeL;

        public LobbyMainJobTests()
        {
            // Facebook login state is static and the settings test logs in, so each test starts
            // logged out.
            FB.LogOut();
        }

        public void Dispose()
        {
            // Tests set this to reach matchmaking; it is reset so the next test's match starts
            // offline.
            GameFacade.IsOnlineGameFlag = false;
            UserControlConfigs.RightAxisMoveTypeL = m_AxisMoveType;
            FB.LogOut();
            // A missing folder or a held file raises an IOException subtype here; it is swallowed
            // so cleanup never fails a test that passed.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        /// <summary>
        /// The offline game on the in-game fixture, left by the HUD's drop button and its confirm dialog.
        /// </summary>
        GamePlayer EnterMain(out InGameFixture fixture)
        {
            // Boots into a running offline match on this test's data folder; the fixture is handed
            // back so a test can count loaded scenes.
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture);
            // Leaves the match at once, so callers start on the lobby's main stage.
            Drop(player);
            return player;
        }

        GamePlayer EnterMain()
        {
            // For tests that need no scene count from the fixture.
            InGameFixture fixture;
            return EnterMain(out fixture);
        }

        static void Drop(GamePlayer player)
        {
            // The HUD hides its drop button on open: a developer shows it.
            GameFacade.CurrentGame.UIScene.GetUIController<UIHudDropController>().transform.Find("BtnDrop").gameObject.SetActive(true);
            // One second lets the confirm dialog open before its text is read.
            Run(player, "click BtnDrop", "wait 1");
            // Proves the open dialog is the drop confirmation before yes is pressed.
            Assert.Equal(Loc("TXT_INGAME_DROP_CONFIRM_QUESTION"), Text("UIDialogConfirm/DialogPanel/LabelDesc"));
            // Three seconds give the front end time to load after the match ends.
            Run(player, "click btnYes", "wait 3");
        }

        static void Run(GamePlayer player, params string[] lines)
        {
            InGameFixture.Run(player, lines);
        }

        static string Text(string path)
        {
            GameObject go = GamePlayer.FindWidget(path);
            // Fails with the path in the message instead of a null reference when the widget is
            // absent.
            Assert.True(go != null, "no widget " + path);
            // Only widgets that carry a UILabel can be read this way.
            return go.GetComponent<UILabel>().text;
        }

        static string Loc(string key)
        {
            // Assertions compare against this, so they hold in whichever language is current.
            return LocManager.instance.DoLoc(key);
        }

        /// <summary>The lobby pages that are shown: their controllers' types, by name.</summary>
        static string[] ShownPages()
        {
            // The cast holds only once the drop has returned to the front-end scene.
            var scene = (UIFrontEndScene)GameFacade.CurrentGame.UIScene;
            var pages = new UIBaseController[] { scene.GetUIController<UILobbyGameModeController>(),
                scene.GetUIController<UILobbyLeaderboardController>(), scene.GetUIController<UILobbySettingsController>() };
            // Controllers not yet created are null and are skipped. The result keeps the array's
            // order, so a visible leaderboard alone gives { "UILobbyLeaderboardController" }, and
            // no visible page gives an empty array.
            return pages.Where(p => p != null && p.IsVisible()).Select(p => p.GetType().Name).ToArray();
        }

        [Fact]
        public void TheDropButtonLeavesTheMatchForTheNavBarAndTheGameModesOfMapDef()
        {
            EnterMain();
            // The drop returns to the main stage and replaces the offline game with the front-end
            // game.
            Assert.Equal(ELobbyStage.ELobbyStage_Main, LobbyManager.instance.LobbyStageId);
            Assert.IsType<FrontEndGame>(GameFacade.CurrentGame);
            foreach (string button in new[] { "BtnMine", "BtnGame", "BtnSocial", "BtnSetting" })
                Assert.NotNull(GamePlayer.FindWidget("UILobbyNav/NavBar/" + button));
            Assert.Equal(new[] { "UILobbyGameModeController" }, ShownPages());
            // Each map's list entry is found by the map's name, with the name in the small label
            // and the localised mode in the big one.
            foreach (GameMap map in GameMapsManager.instance.GetGameMaps())
            {
                Assert.Equal(map.Name, Text(map.Name + "/widgetItemContainer/ButtonItem/LabelSmall"));
                Assert.Equal(GameMapsManager.instance.GetLocalizedGameModeName(map.ModeType), Text(map.Name + "/widgetItemContainer/ButtonItem/LabelBig"));
            }
            // Pins the list to two maps, Brawler at index 0 and Cave at index 1, which the other
            // tests click by name and check by index.
            Assert.Equal(new[] { "Brawler", "Cave" }, GameMapsManager.instance.GetGameMaps().Select(m => m.Name));
        }

        [Fact]
        public void EachNavButtonShowsItsPageAndOnlyIt()
        {
            GamePlayer player = EnterMain();
            Assert.Equal(ELobbyStage.ELobbyStage_Main, LobbyManager.instance.LobbyStageId);
            Assert.Equal(new[] { "UILobbyGameModeController" }, ShownPages());

            // A second after each click lets the nav transition finish before the pages are
            // counted.
            Run(player, "click BtnSocial", "wait 1");
            Assert.Equal(new[] { "UILobbyLeaderboardController" }, ShownPages());
            Run(player, "click BtnSetting", "wait 1");
            Assert.Equal(new[] { "UILobbySettingsController" }, ShownPages());
            // Mine has no page of its own: the front-end scene shows nothing for it.
            Run(player, "click BtnMine", "wait 1");
            Assert.Empty(ShownPages());
            Run(player, "click BtnGame", "wait 1");
            Assert.Equal(new[] { "UILobbyGameModeController" }, ShownPages());
            // The map list is back with the game page.
            Assert.NotNull(GamePlayer.FindWidget("Brawler/widgetItemContainer/ButtonItem"));
        }

        [Fact]
        public void ASecondNavClickWhileTheBarTweensIsRefusedAndThePageStaysChosenForTheNextEntry()
        {
            GamePlayer player = EnterMain();
            // Both clicks come before any wait, while the bar is still tweening; only the first,
            // Social, takes effect.
            Run(player, "click BtnSocial", "click BtnSetting", "wait 1");
            Assert.Equal(new[] { "UILobbyLeaderboardController" }, ShownPages());

            // Matchmaking leaves the main stage; its cancel comes back to the page that was chosen.
            GameFacade.IsOnlineGameFlag = true;
            LobbyManager.instance.EnterOnlineGame();
            Run(player, "wait 1");
            // In matchmaking no lobby page and no nav button is shown.
            Assert.Empty(ShownPages());
            Assert.Null(GamePlayer.FindWidget("BtnSocial"));
            Run(player, "click btnCancel", "wait 1");
            Assert.Equal(ELobbyStage.ELobbyStage_Main, LobbyManager.instance.LobbyStageId);
            // The leaderboard chosen before matchmaking comes back, not the default game-mode
            // page.
            Assert.Equal(new[] { "UILobbyLeaderboardController" }, ShownPages());
            Assert.Null(GamePlayer.FindWidget("btnCancel"));
        }

        [Fact]
        public void TheFarmMapStartsTheOfflineGameAgainAndOnlineAMapGoesThroughMatchmaking()
        {
            InGameFixture fixture;
            GamePlayer player = EnterMain(out fixture);

            // Online (as a login sets it), a map waits in matchmaking until its cancel.
            GameFacade.IsOnlineGameFlag = true;
            Run(player, "click Cave/widgetItemContainer/ButtonItem", "wait 1");
            // Cave is index 1 in the map list the first test pins.
            Assert.Equal(1, GameMapsManager.instance.SelectedMapIndex);
            Assert.Equal(ELobbyStage.ELobbyStage_MatchMaking, LobbyManager.instance.LobbyStageId);
            Assert.Null(GamePlayer.FindWidget("BtnGame"));
            // Cancel returns from matchmaking to the main stage.
            Run(player, "click btnCancel", "wait 1");
            Assert.Equal(ELobbyStage.ELobbyStage_Main, LobbyManager.instance.LobbyStageId);

            // Offline, the farm map is the match again, and its drop button the lobby again.
            GameFacade.IsOnlineGameFlag = false;
            // Five seconds cover loading the match scene.
            Run(player, "click Brawler/widgetItemContainer/ButtonItem", "wait 5");
            Assert.Equal(0, GameMapsManager.instance.SelectedMapIndex);
            // Two loads: the first match from EnterMain and this restart.
            Assert.Equal(2, fixture.ScenesLoaded);
            Assert.IsType<SingleplayerGame>(GameFacade.CurrentGame);
            Assert.Equal(ELobbyStage.ELobbyStage_InGame, LobbyManager.instance.LobbyStageId);
            Assert.True(GameFacade.CurrentMatch().IsStartedOrRunning());
            Assert.Null(GamePlayer.FindWidget("BtnGame"));
            // The second drop must land on the default game-mode page again.
            Drop(player);
            Assert.Equal(ELobbyStage.ELobbyStage_Main, LobbyManager.instance.LobbyStageId);
            Assert.Equal(new[] { "UILobbyGameModeController" }, ShownPages());
        }

        [Fact]
        public void SettingsChangeAndSaveTheLanguageLinkFacebookAndSetTheAimStickMove()
        {
            GamePlayer player = EnterMain();
            Run(player, "click BtnSetting", "wait 1");
            // The dev helper's start left Chinese.
            Assert.Equal("中文", Text("CurrentLanguage"));
            Assert.Equal("連結 Facebook", Text("LinkFacebookLabel"));

            Run(player, "select LocSelector 英文", "wait 1");
            Assert.Equal(LocLang.English, LocManager.instance.CurrentLanguage);
            // The choice is also saved as the language setting, not only made current.
            Assert.Equal(LocLang.English, LocManager.instance.GetLocLangSetting());
            Assert.Equal("English", Text("CurrentLanguage"));
            // The popup's entries are now in English, in this order.
            Assert.Equal(new[] { "English", "Thai", "Chinese" }, GamePlayer.FindWidget("LocSelector").GetComponent<UIPopupList>().items);
            Assert.Equal("Link Facebook", Text("LinkFacebookLabel"));

            // The link click logs into Facebook with no frame wait.
            Run(player, "click LinkFacebook");
            Assert.True(FB.IsLoggedIn);

            // The screen hides the orientation and aim-stick toggles: a developer shows them.
            UILobbySettingsController settings = GameFacade.CurrentGame.UIScene.GetUIController<UILobbySettingsController>();
            foreach (string toggle in new[] { "ToggleScreenOriLandscape", "ToggleRightAxisFollow", "ToggleRightAxisRestrict" })
                settings.transform.Find(toggle).gameObject.SetActive(true);
            // By default landscape and the restricted aim-stick move are on.
            Assert.True(GamePlayer.FindWidget("ToggleScreenOriLandscape").GetComponent<UIToggle>().value);
            Assert.True(GamePlayer.FindWidget("ToggleRightAxisRestrict").GetComponent<UIToggle>().value);
            // Turning follow on sets InverseFollow and clears restrict, so the toggles act as one
            // exclusive choice; follow off again gives NoMove, and restrict on gives
            // InverseRestricted.
            Run(player, "toggle ToggleRightAxisFollow");
            Assert.Equal(EAxisMoveType.InverseFollow, UserControlConfigs.RightAxisMoveTypeL);
            Assert.False(GamePlayer.FindWidget("ToggleRightAxisRestrict").GetComponent<UIToggle>().value);
            Run(player, "toggle ToggleRightAxisFollow");
            Assert.Equal(EAxisMoveType.NoMove, UserControlConfigs.RightAxisMoveTypeL);
            Run(player, "toggle ToggleRightAxisRestrict");
            Assert.Equal(EAxisMoveType.InverseRestricted, UserControlConfigs.RightAxisMoveTypeL);
        }

        [Fact]
        public void TheLeaderboardOfAMapShowsTheNoContentMessageWhileTheServiceServesNone()
        {
            GamePlayer player = EnterMain();
            Run(player, "click BtnSocial", "wait 1");
            // Tab 1 is selected on opening, and with no rows from the service the description
            // shows the no-content text.
            Assert.Equal("tab_selected", GamePlayer.FindWidget("SpriteTab1").GetComponent<UISprite>().spriteName);
            Assert.Equal(Loc("TXT_LEADERBOARD_NO_CONTENT"), Text("LabelDesc"));
            // Switching tab moves the selected sprite; there is still no content.
            Run(player, "click SpriteTab2", "wait 1");
            Assert.Equal("tab_selected", GamePlayer.FindWidget("SpriteTab2").GetComponent<UISprite>().spriteName);
            Assert.Equal("tab_unselected", GamePlayer.FindWidget("SpriteTab1").GetComponent<UISprite>().spriteName);
            Assert.Equal(Loc("TXT_LEADERBOARD_NO_CONTENT"), Text("LabelDesc"));
        }

        static HTTP_LeaderboardItem Row(string name, int wins, int played)
        {
            // Sets only name, wins and games played, the fields the ranking and win-rate checks
            // depend on.
            return new HTTP_LeaderboardItem { player_name = name, game_wins = wins, game_played = played };
        }

        [Fact]
        public void LeaderboardRowsRankByWinsAndAboveAHundredWinsByWinRateWithMedalsForTheFirstThree()
        {
            GamePlayer player = EnterMain();
            Run(player, "click BtnSocial", "wait 1");
            // The result event is dispatched directly, as though the service had answered, so the
            // ranking is tested with no network.
            LobbyManager.DispatchEvent(EventID.UI_LOBBY_LEADERBOARD_RESULT_READY, new HTTP_GetLeaderboardRes { items = new[] {
                Row("Ann", 150, 200), Row("Bob", 50, 50), Row("Cid", 120, 120), Row("Dee", 0, 0), Row("Eve", 99, 300) } });
            Run(player, "wait 2");
            // Rows are named 0001 to 0005 by rank. By wins the order is Ann 150, Cid 120, Eve 99,
            // Bob 50, Dee 0. The two above a hundred wins are then ordered by win rate: Cid at
            // 120/120 = 100% comes before Ann at 150/200 = 75%.
            Assert.Equal(new[] { "Cid", "Ann", "Eve", "Bob", "Dee" }, Enumerable.Range(1, 5).Select(i => Text(i.ToString("D4") + "/Container/LabelName")));
            // The first three get medal sprites and backgrounds and no order number; from the
            // fourth row the rank is shown as a number.
            Assert.Equal("leaderboard_icon_1st", GamePlayer.FindWidget("0001/Container/SpriteMedal").GetComponent<UISprite>().spriteName);
            Assert.Equal("leaderboard_playerbg_3rd", GamePlayer.FindWidget("0003/SpriteBG").GetComponent<UISprite>().spriteName);
            Assert.Null(GamePlayer.FindWidget("0003/Container/LabelOrder"));
            Assert.Equal("4", Text("0004/Container/LabelOrder"));
            // Cid's 120 of 120 is formatted as 100 percent with the current culture's P format.
            // Eve, with fewer than a hundred wins, shows an empty win rate.
            Assert.Equal(1f.ToString("P"), Text("0001/Container/LabelWinRate"));
            Assert.Equal("", Text("0003/Container/LabelWinRate"));

            // A shorter answer drops the surplus rows.
            LobbyManager.DispatchEvent(EventID.UI_LOBBY_LEADERBOARD_RESULT_READY, new HTTP_GetLeaderboardRes { items = new[] { Row("Fay", 3, 4) } });
            // A one-row answer replaces the five: row 0001 is rewritten and 0002 onward are
            // removed.
            Run(player, "wait 2");
            Assert.Equal("Fay", Text("0001/Container/LabelName"));
            Assert.Null(GamePlayer.FindWidget("0002/Container/LabelName"));
        }
    }
}
