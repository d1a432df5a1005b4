/*
 * Tests the start screens and their jobs, each booting a GamePlayer on its own temporary data
 * folder. Tests drive the screens with the player's command strings, then check widgets by their
 * paths and what is kept in PlayerPrefs or written to files. Several boot twice in one test to
 * prove a setting survives into the next start. Run requires each command to succeed and print
 * nothing, and Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using SolneZa;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The start's jobs, each from a boot of its own on a fresh data folder.
    /// </summary>
    [Collection("Player")]
    public class StartJobTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance, so prefs, logs and the language from one test never reach
        /// another.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-start-" + Path.GetRandomFileName());

        public void Dispose()
        {
            // DirectoryNotFoundException is an IOException, so a folder that was never written is
            // ignored.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        GamePlayer Boot()
        {
            // Tests that boot twice reuse m_Data, so the second start reads the first one's prefs.
            var player = new GamePlayer(m_Data);
            player.Boot();
            return player;
        }

        static void Run(GamePlayer player, params string[] lines)
        {
            foreach (string line in lines)
            {
                var output = new StringWriter();
                // Execute must return true for every line; the line itself is the failure message.
                Assert.True(player.Execute(line, output), line);
                // Any output from a command counts as a failure.
                Assert.Equal("", output.ToString());
            }
        }

        static string Text(string path)
        {
            GameObject go = GamePlayer.FindWidget(path);
            // A missing widget fails here rather than as a null reference.
            Assert.NotNull(go);
            return go.GetComponent<UILabel>().text;
        }

        static T Controller<T>() where T : UIBaseController
        {
            // Reads the controller from the current game's UI scene, so it must be called while
            // that screen is open.
            return GameFacade.CurrentGame.UIScene.GetUIController<T>();
        }

        [Fact]
        public void StartShowsTheLoginScreenWithoutLogoutWhileNoNicknameIsStored()
        {
            // No nickname is in the fresh data folder, so the login screen shows no name and no
            // logout.
            Boot();
            Assert.Contains("UILogin/btnSkip [UIButton]", GamePlayer.DescribeUI());
            Assert.Null(GamePlayer.FindWidget("btnLogout"));
            Assert.Null(GamePlayer.FindWidget("labelFbName"));
        }

        [Fact]
        public void SkipLeavesTheLoginScreenForTheDevHelperScreen()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            string ui = GamePlayer.DescribeUI();
            // After skip, the login screen is gone and the version, server select and dev helper
            // login panel are up.
            Assert.DoesNotContain("btnSkip", ui);
            Assert.Contains("UIVersion/VersionInfo [UILabel]", ui);
            Assert.Contains("UISelectServer/SelectButton [UIButton]", ui);
            foreach (string item in new[] { "taiwanIcon", "indonesiaIcon", "BtnGuestLogin", "BtnFacebookLogin" })
                Assert.Contains("UILobbyDevHelper/loginPanel/" + item + " [UIButton]", ui);
        }

        [Fact]
        public void LogoutDeletesTheStoredNicknameAndHidesItsWidgets()
        {
            var player = new GamePlayer(m_Data);
            // Stored before Boot, so the login screen opens with this name.
            PlayerPrefs.SetString(LobbyManager.PERF_STR_NICKNAME_KEY, "Alice");
            player.Boot();
            Assert.Equal("Alice", Text("labelFbName"));
            Assert.NotNull(GamePlayer.FindWidget("btnLogout"));

            // Logout hides the name and its button and deletes the key.
            Run(player, "click btnLogout");
            Assert.Null(GamePlayer.FindWidget("btnLogout"));
            Assert.Null(GamePlayer.FindWidget("labelFbName"));
            Assert.False(PlayerPrefs.HasKey(LobbyManager.PERF_STR_NICKNAME_KEY));

            // A new start still shows no name, because the key is gone.
            Boot();
            Assert.Null(GamePlayer.FindWidget("labelFbName"));
        }

        [Fact]
        public void TheLanguageFlagsPickTheLanguageThatTheLoginSavesForTheNextStart()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            Assert.Equal("Guest", GuestLabel());
            Run(player, "click indonesiaIcon");
            // The frame sits under the flag that was clicked: (60, -210) for Indonesia, (-60,
            // -210) for Taiwan.
            Assert.Equal(new Vector3(60, -210, 0), GamePlayer.FindWidget("selectLanguageFrame").transform.localPosition);
            // The login saves the language before its request (whose answer may change the screen).
            Run(player, "click BtnGuestLogin");
            // The label has changed right after the click, because the login applies the language
            // before its request.
            Assert.Equal("Tamu", GuestLabel());

            player = Boot();
            Run(player, "click btnSkip", "wait 1");
            // The next start reads the saved language back.
            Assert.Equal(LocLang.Indonesia, LocManager.instance.CurrentLanguage);
            Assert.Equal("Tamu", GuestLabel());
            Run(player, "click taiwanIcon");
            Assert.Equal(new Vector3(-60, -210, 0), GamePlayer.FindWidget("selectLanguageFrame").transform.localPosition);
            Run(player, "click BtnGuestLogin");
            Assert.Equal("訪客", GuestLabel());
        }

        static string GuestLabel()
        {
            // The guest button's label under the dev helper's login panel, which follows the
            // current language.
            return Controller<UILobbyDevHelperController>().transform.Find("loginPanel/BtnGuestLogin/Label").GetComponent<UILabel>().text;
        }

        [Fact]
        public void TheDebugButtonsToggleTheInfoOverlayAndTheDebugGroup()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            Assert.False(COWGameEntry.SHOW_GAME_INFO);
            Run(player, "click BtnShowDebugInfo");
            // Each click flips the static flag.
            Assert.True(COWGameEntry.SHOW_GAME_INFO);
            Run(player, "click BtnShowDebugInfo");
            Assert.False(COWGameEntry.SHOW_GAME_INFO);

            // The screen hides its group button on open: a developer shows it to reach the group.
            Assert.Null(GamePlayer.FindWidget("BtnToggleDebugGroup"));
            GameObject group = Controller<UILobbyDevHelperController>().transform.Find("loginPanel/DebugUIGroup").gameObject;
            // The group starts inactive; each click of the toggle flips activeSelf.
            Assert.False(group.activeSelf);
            Controller<UILobbyDevHelperController>().transform.Find("loginPanel/BtnToggleDebugGroup").gameObject.SetActive(true);
            Run(player, "click BtnToggleDebugGroup");
            Assert.True(group.activeSelf);
            Run(player, "click BtnToggleDebugGroup");
            Assert.False(group.activeSelf);
        }

        [Fact]
        public void TheDevHelperShowsTheGameButtonsAndKeepsTheUserIdInPrefs()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            foreach (string item in new[] { "BtnEnterGameSG", "BtnEnterGameMG" })
                Assert.NotNull(GamePlayer.FindWidget(item));
            // The user id field shows the id kept under the "local_user_id" key.
            Assert.Equal(PlayerPrefs.GetInt("local_user_id").ToString(), Text("UserIDInput/UserIDLabel"));
            // The room id field shows four characters.
            Assert.Equal(4, Text("RoomIDInput/RoomIDLabel").Length);
            Run(player, "type UserIDInput 4242");
            // Typing an id stores it in PlayerPrefs at once.
            Assert.Equal(4242, PlayerPrefs.GetInt("local_user_id"));

            Boot();
            Run(player, "click btnSkip", "wait 1");
            // The second start shows the typed id.
            Assert.Equal("4242", Text("UserIDInput/UserIDLabel"));
            // With server selection off the game buttons and the id inputs are hidden; it is set
            // back to true so later tests get the default.
            GameFacade.GetGameConfig().EnableServerSelection = false;
            Run(player, "wait 0.1");
            Assert.Null(GamePlayer.FindWidget("BtnEnterGameSG"));
            Assert.Null(GamePlayer.FindWidget("UserIDInput"));
            GameFacade.GetGameConfig().EnableServerSelection = true;
        }

        [Fact]
        public void DialogsOpenAndCloseThroughDialogManagerAndAnswerTheirCallbacks()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            // A new account (the login's answer) opens character creation; an empty name is refused.
            UILobbyDevHelperController helper = Controller<UILobbyDevHelperController>();
            // Calls the screen's handler as the login's new-user answer would, opening character
            // creation with no request.
            helper.OnDataChanged(SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>(), UIModelLogin.PropID_LoginRetNewUser);
            Run(player, "click BtnAvatarDone", "wait 1");
            // An empty name is refused with the bad-name dialog.
            Assert.Equal(LocManager.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"), Text("UIDialogInfo/DialogPanel/LabelDesc"));
            Run(player, "click btnOK", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc"));

            var results = new List<EUIDialogResult>();
            DialogManager.ShowUIDialogInfo(r => results.Add(r), "info");
            Run(player, "wait 1", "click btnOK", "wait 1");
            foreach (string button in new[] { "btnYes", "btnNo", "btnClose" })
            {
                DialogManager.ShowUIDialogConfirm(r => results.Add(r), "confirm");
                Run(player, "wait 1");
                Assert.Equal("confirm", Text("UIDialogConfirm/DialogPanel/LabelDesc"));
                Run(player, "click " + button, "wait 1");
                Assert.Null(GamePlayer.FindWidget("UIDialogConfirm/DialogPanel/LabelDesc"));
            }
            // The results, in order: the info's OK, then YES for btnYes and NO for both btnNo and
            // btnClose.
            Assert.Equal(new[] { EUIDialogResult.UIDialogResult_OK, EUIDialogResult.UIDialogResult_YES,
                EUIDialogResult.UIDialogResult_NO, EUIDialogResult.UIDialogResult_NO }, results);
        }

        [Fact]
        public void QuitRunsOnApplicationQuitWhichSavesThePrefsAndFlushesTheLog()
        {
            GamePlayer player = Boot();
            Run(player, "click btnSkip", "wait 1");
            // The quit command ends the game and returns false.
            Assert.False(player.Execute("quit", TextWriter.Null));
            // Quitting writes the prefs to PlayerPrefs.txt in the data folder.
            Assert.Contains("local_user_id", File.ReadAllText(Path.Combine(m_Data, "PlayerPrefs.txt")));
            // Exactly one log file may exist; it must show the quit and the log's close.
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(m_Data, "UserData", "Log")).Single());
            Assert.Contains("Application Quit!", log);
            Assert.Contains("WILog Closing", log);
        }
    }
}
