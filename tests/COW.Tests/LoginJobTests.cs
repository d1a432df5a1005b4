/*
 * Runs the game's login flows against a login service and notification channel started in-process
 * for each test on free loopback ports. Boot starts a new player on the test's data folder and
 * replaces the backend list in the shared Dev.json config with that service. The server select
 * then turns that entry into the game's server address, and Dispose restores both server lists and
 * logs out of Facebook. Tests drive the UI with scripted commands and wait on the real clock with
 * RunUntil, because the services answer asynchronously. Results are checked both in the game's
 * models and in the service's account store, read under the store's lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using message;
using Player;
using Servers;
using SolneZa;
using TsiU;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The login jobs, each against a login service of its own (in-process, free ports),
    /// the game pointed at it through Dev.json's backend entry, which the server select reads.
    /// </summary>
    [Collection("Player")]
    public class LoginJobTests : IDisposable
    {
        /// <summary>The stand-in login service and notification channel on free ports.</summary>
        internal sealed class LoginServer : IDisposable
        {
            /// <summary>
            /// The account data both services share; tests seed and read it under Store.Lock.
            /// </summary>
            public readonly AccountStore Store = new AccountStore();
            public readonly NotificationService Channel;
            public readonly LoginService Login;

            public LoginServer(Version minClientVersion = null, string banned = null)
            {
                // Applies the ban before the services start, so it is in place for the first
                // request.
                if (banned != null) Store.Ban(banned);
                // Port 0 lets the channel pick a free port, read back as Channel.Port for the
                // login service.
                Channel = new NotificationService(Store, 0);
                Channel.Start();
                // Finds a free port for the login service by binding to port 0 and closing again;
                // the port is assumed to stay free until Login.Start binds it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // The old-client test passes a minimum of 99.0 here; other tests pass none.
                Login = new LoginService(Store, port, Channel.Port, minClientVersion);
                Login.Start();
            }

            public Account Find(uint externalType, string id)
            {
                // Read under the same lock the tests take for writes, since the services run
                // alongside the engine loop.
                lock (Store.Lock) return Store.Find(externalType, id);
            }

            public Account OfToken(string token)
            {
                lock (Store.Lock) return Store.AccountOfToken(token);
            }

            public void Dispose()
            {
                // Stops both services; the network-error tests rely on this to leave the address
                // with nothing listening.
                Login.Stop();
                Channel.Stop();
            }
        }

        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-login-" + Path.GetRandomFileName());
        /// <summary>
        /// Copies taken before any test edits the shared config, so Dispose can restore them.
        /// </summary>
        readonly List<DevConfig.GameServerInfo> m_Backends = new List<DevConfig.GameServerInfo>(DevConfig.Instance().BackendServers);
        readonly List<DevConfig.GameServerInfo> m_GameServers = new List<DevConfig.GameServerInfo>(DevConfig.Instance().GameServers);

        public LoginJobTests()
        {
            FB.LogOut();
        }

        public void Dispose()
        {
            // Cleared and refilled in place, because DevConfig.Instance() is the shared object the
            // game and other tests read.
            DevConfig.Instance().BackendServers.Clear();
            DevConfig.Instance().BackendServers.AddRange(m_Backends);
            DevConfig.Instance().GameServers.Clear();
            DevConfig.Instance().GameServers.AddRange(m_GameServers);
            FB.LogOut();
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        GamePlayer Boot(LoginServer server)
        {
            // Every boot reuses the test's data folder, so a second Boot in one test sees what the
            // first left there.
            var player = new GamePlayer(m_Data);
            player.Boot();
            // Reset so WaitForLogin can see the login set it to the account id.
            GameConfig.GameServerMatchOwnerID = 0;
            DevConfig.Instance().BackendServers.Clear();
            // The only backend is this test's login service, which the server select reads after
            // skip.
            DevConfig.Instance().BackendServers.Add(new DevConfig.GameServerInfo { ip = "127.0.0.1", port = (ushort)server.Login.Port, desc = "test" });
            return player;
        }

        static void Run(GamePlayer player, params string[] lines)
        {
            foreach (string line in lines)
            {
                var output = new StringWriter();
                // Each line must succeed and print nothing; the line itself is the failure
                // message.
                Assert.True(player.Execute(line, output), line);
                Assert.Equal("", output.ToString());
            }
        }

        /// <summary>Frames until the condition holds; the services answer on the real clock.</summary>
        static void RunUntil(Func<bool> done, string what, Action eachFrame = null)
        {
            // The real clock, not game time, because the services answer on their own threads.
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Twenty seconds cap each wait, failing with what was awaited.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for " + what);
                EngineLoop.RunFrame();
                // Runs after every frame so a test can record a state seen only briefly, such as a
                // dialog or a logout flag.
                if (eachFrame != null) eachFrame();
            }
        }

        static string Text(string path)
        {
            GameObject go = GamePlayer.FindWidget(path);
            Assert.True(go != null, "no widget " + path);
            UIInput input = go.GetComponent<UIInput>();
            // Input fields are read by value, other widgets by label text.
            return input != null ? input.value : go.GetComponent<UILabel>().text;
        }

        static string Loc(string key)
        {
            return TSingleton<LocManager>.instance.DoLoc(key);
        }

        static UIModelLogin Model
        {
            get { return SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>(); }
        }

        static ServiceConnectionManager Channel
        {
            get { return SingletonModule<ServiceConnectionManager>.instance; }
        }

        static T Widget<T>(string path) where T : Component
        {
            GameObject go = GamePlayer.FindWidget(path);
            Assert.True(go != null, "no widget " + path);
            return go.GetComponent<T>();
        }

        static TestAvatar Avatar()
        {
            // Single fails unless exactly one avatar exists, so a model left over after a sex
            // change is caught.
            return UnityEngine.Object.FindObjectsOfType<TestAvatar>().Single();
        }

        static void OpenCharacterCreation(GamePlayer player, string loginButton)
        {
            // Skip leaves the login stage for the developer helper, where the login buttons are
            // clicked.
            Run(player, "click btnSkip", "wait 1", "click " + loginButton);
            // Character creation is open once its done button exists.
            RunUntil(() => GamePlayer.FindWidget("BtnAvatarDone") != null, "character creation");
        }

        /// <summary>Runs until the login ended where the game load starts, the channel connected.</summary>
        static Account WaitForLogin(LoginServer server, Func<Account> account, Action eachFrame = null)
        {
            // Login is done when the game has a user id, the client channel is connected and the
            // service sees that id online.
            RunUntil(() => GameFacade.LocalPlayerUserID != 0 && Channel.IsConnected() && server.Channel.IsOnline(GameFacade.LocalPlayerUserID), "login", eachFrame);
            // Looked up only after the wait, since for a new device the account is created during
            // it.
            Account found = account();
            Assert.Equal(found.Id, GameFacade.LocalPlayerUserID);
            // The client's token maps to the same account on the service.
            Assert.Equal(found.Id, server.OfToken(HttpManager.instance.GetToken()).Id);
            Assert.Equal(found.Nickname, LobbyManager.instance.UserNickname);
            // LoadAndConnectToGameServer took the player's location (its home) and starts its game.
            Assert.Equal(found.Id, GameConfig.GameServerMatchOwnerID);
            // Waits for the multiplayer game to replace the front end.
            RunUntil(() => GameFacade.CurrentGame is MultiplePlayerGameBattle, "the game load");
            return found;
        }

        static Account RegisterDevice(LoginServer server, string name)
        {
            Account account;
            lock (server.Store.Lock)
            {
                // Registers this device's account directly in the store, so the next guest login
                // goes straight in; a non-null result is a refusal and fails the test. Every guest
                // lookup in this file uses external type 0 with the device id.
                Assert.Null(server.Store.Register(new HTTP_RegisterReq { nickname = name, gender = 1, skin_id = 2 }, 0, SystemInfo.deviceUniqueIdentifier, out account));
            }
            return account;
        }

        [Fact]
        public void ServerSelectOffersDevJsonServersAndTheChoiceSetsBackendAndGameServerPrefs()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                // A second game server on a port nothing listens on; only the selection and saved
                // prefs are tested, not a connection.
                DevConfig.Instance().GameServers.Add(new DevConfig.GameServerInfo { ip = "127.0.0.1", port = 18090, desc = "second" });
                Run(player, "click btnSkip", "wait 1");

                // After skip, the backend entry has become the game's server address.
                Assert.Equal("http://127.0.0.1:" + server.Login.Port + "/", GameConfig.ServerAddr);
                string ui = GamePlayer.DescribeUI();
                foreach (DevConfig.GameServerInfo info in DevConfig.Instance().GameServers)
                    Assert.Contains("UISelectServer/ScrollView/" + info.ip + ":" + info.port + " [UILabel]", ui);
                DevConfig.GameServerInfo first = DevConfig.Instance().GameServers[0];
                Assert.Equal(first.ip + ":" + first.port, Text("UISelectServer/Label"));
                // Nothing is saved until a choice is made.
                Assert.False(PlayerPrefs.HasKey(UISelectServerController.SERVER_IP_KEY));

                // Choosing the second entry writes its ip and port to PlayerPrefs.
                Run(player, "click ScrollView/127.0.0.1:18090", "click SelectButton");
                Assert.Equal("127.0.0.1:18090", Text("UISelectServer/Label"));
                Assert.Equal("127.0.0.1", PlayerPrefs.GetString(UISelectServerController.SERVER_IP_KEY));
                Assert.Equal(18090, PlayerPrefs.GetInt(UISelectServerController.SERVER_PORT_KEY));

                // A fresh boot shows the saved choice, not the first entry.
                player = Boot(server);
                Run(player, "click btnSkip", "wait 1");
                Assert.Equal("127.0.0.1:18090", Text("UISelectServer/Label"));
            }
        }

        [Fact]
        public void GuestLoginOfANewDeviceCreatesTheCharacterRegistersAndLogsIn()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                OpenCharacterCreation(player, "BtnGuestLogin");
                // The device has no account until the form is done.
                Assert.Null(server.Find(0, SystemInfo.deviceUniqueIdentifier));

                // Expected below as gender, skin, hair, eye and clothes: 1, 2, 1, 0, 5. Female
                // cloth icon 2 is clothes id 5, three above its slot, as the character test shows
                // with icon 1 giving id 4.
                Run(player, "toggle ToggleSexFemale", "click skinColorChoosen/c2", "click hairColorChoosen/c1", "click eyeColorChoosen/c0",
                    "click clothIcon2", "type nicknameIpt Alice", "click BtnAvatarDone");
                Account account = WaitForLogin(server, () => server.Find(0, SystemInfo.deviceUniqueIdentifier));

                Assert.Equal("Alice", account.Nickname);
                // The service stores the same five values the login model keeps.
                Assert.Equal(new byte[] { 1, 2, 1, 0, 5 }, new[] { account.Gender, account.SkinId, account.HairId, account.EyeId, account.ClothesId });
                Assert.Equal(new byte[] { 1, 2, 1, 0, 5 }, new[] { Model.Gender, Model.AvatarSkinID, Model.AvatarHairID, Model.AvatarEyeID, Model.AvatarClothesID });
                Assert.Equal("Alice", PlayerPrefs.GetString(LobbyManager.PERF_STR_NICKNAME_KEY));
            }
        }

        [Fact]
        public void GuestLoginOfAKnownDeviceGoesStraightInAndTheNicknameShowsAtTheNextStart()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                OpenCharacterCreation(player, "BtnGuestLogin");
                Run(player, "type nicknameIpt Bruno", "click BtnAvatarDone");
                ulong id = WaitForLogin(server, () => server.Find(0, SystemInfo.deviceUniqueIdentifier)).Id;

                player = Boot(server);
                // At the next boot the saved nickname shows on the login screen, with a logout
                // button.
                Assert.Equal("Bruno", Text("labelFbName"));
                Assert.NotNull(GamePlayer.FindWidget("btnLogout"));
                Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                bool creation = false;
                // Records whether the creation form ever appears during the wait; a known device
                // must never see it.
                Account account = WaitForLogin(server, () => server.Find(0, SystemInfo.deviceUniqueIdentifier), () => creation |= GamePlayer.FindWidget("BtnAvatarDone") != null);
                Assert.False(creation);
                // The second login reuses the account made by the first.
                Assert.Equal(id, account.Id);
            }
        }

        [Fact]
        public void CharacterCreationRefusesBadNamesRandomisesAndTurnsAndChangesTheAvatar()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                OpenCharacterCreation(player, "BtnGuestLogin");
                // Each name gets the bad-name dialog and never reaches the store, as checked after
                // the loop.
                foreach (string bad in new[] { "ab", "12345" })
                {
                    Run(player, "type nicknameIpt " + bad, "click BtnAvatarDone", "wait 0.5");
                    Assert.Equal(Loc("TXT_ACCOUNT_BAD_NAME"), Text("UIDialogInfo/DialogPanel/LabelDesc"));
                    Run(player, "click UIDialogInfo/DialogPanel/btnOK", "wait 0.5");
                }
                Assert.Null(server.Find(0, SystemInfo.deviceUniqueIdentifier));

                // Random avatar: each pick reaches the model and the avatar's materials.
                UIColorChoosen skin = Widget<UIColorChoosen>("skinColorChoosen"), hair = Widget<UIColorChoosen>("hairColorChoosen"), eye = Widget<UIColorChoosen>("eyeColorChoosen");
                UIClothChoosen cloth = Widget<UIClothChoosen>("clothChoosen");
                var picks = new HashSet<string>();
                // Eight random picks must give at least two different combinations, so a result
                // that never changes fails.
                for (int i = 0; i < 8; i++)
                {
                    Run(player, "click BtnRandomAvatar");
                    Material body = Avatar().bodyMesh.material;
                    // Skin colour goes to both the body and face materials.
                    Assert.Equal(skin.getSelectColor(), body.GetColor("_SkinColor"));
                    Assert.Equal(skin.getSelectColor(), Avatar().faceMesh.material.GetColor("_SkinColor"));
                    Assert.Equal(hair.getSelectColor(), body.GetColor("_HairColor"));
                    Assert.Equal(eye.getSelectColor(), body.GetColor("_EyeColor"));
                    Assert.Equal(new[] { skin.getSelectedIdx(), hair.getSelectedIdx(), eye.getSelectedIdx(), cloth.getSelectedIdx() },
                        new int[] { Model.AvatarSkinID, Model.AvatarHairID, Model.AvatarEyeID, Model.AvatarClothesID });
                    picks.Add(string.Join(",", Model.AvatarSkinID, Model.AvatarHairID, Model.AvatarEyeID, Model.AvatarClothesID));
                }
                Assert.True(picks.Count > 1);

                // Holding a rotate button turns the avatar 3 degrees a frame.
                foreach (string button in new[] { "BtnRotationCW", "BtnRotationCCW" })
                {
                    float before = Avatar().transform.eulerAngles.y;
                    // Frames are counted, not time, since the turn is applied per frame.
                    int frame = Time.frameCount;
                    Run(player, "press " + button, "wait 0.5");
                    int frames = Time.frameCount - frame;
                    Run(player, "release " + button, "wait 0.2");
                    // The expected turn is 3 degrees times the frames held, e.g. 30 frames
                    // clockwise gives 90. DeltaAngle folds both sides into -180 to 180, so a turn
                    // past 360 still compares equal, to two decimals.
                    float turn = (button == "BtnRotationCW" ? 3f : -3f) * frames;
                    Assert.Equal(Mathf.DeltaAngle(0f, turn), Mathf.DeltaAngle(before, Avatar().transform.eulerAngles.y), 2);
                }

                // The other sex: the other model keeps the angle; the cloth slots move by 3.
                float angle = Avatar().transform.eulerAngles.y;
                // Switching sex swaps the avatar model, which keeps the angle.
                Run(player, "toggle ToggleSexFemale", "wait 0.2");
                Assert.Equal("Hero_Farmer_F(Clone)", Avatar().name);
                Assert.Equal(angle, Avatar().transform.eulerAngles.y, 2);
                // The cloth icons now show the female set.
                Assert.Equal("cloth_f_0", Widget<UISprite>("clothIcon0").spriteName);
                Assert.Equal(1, Model.Gender);
                Run(player, "click clothIcon1");
                // Female icon 1 maps to clothes id 4, three above its slot, and its material goes
                // onto the body.
                Assert.Equal(4, Model.AvatarClothesID);
                Assert.Equal(cloth.getClothByIdx(4), Avatar().bodyMesh.material);

                // The random-name popup's button fills its name field; the dev helper's own is hidden.
                Assert.Null(GamePlayer.FindWidget("BtnRandomNickname"));
                GameFacade.CurrentUIScene().ShowUIController<UILoginRegNewUserController>();
                string name = Text("inputNickName");
                Assert.False(string.IsNullOrEmpty(name));
                // Up to five clicks, since a random pick may repeat the current name.
                for (int i = 0; i < 5 && Text("inputNickName") == name; i++) Run(player, "click btnRandomName");
                Assert.NotEqual(name, Text("inputNickName"));
                Assert.False(string.IsNullOrEmpty(Text("inputNickName")));
            }
        }

        [Fact]
        public void FacebookLoginRegistersThenLogsInLinkSignsInAndLogoutSignsOut()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                OpenCharacterCreation(player, "BtnFacebookLogin");
                // Facebook login happens before creation; the user id comes from its access token.
                Assert.True(FB.IsLoggedIn);
                string fbUser = AccessToken.CurrentAccessToken.UserId;
                // Facebook accounts are looked up by this external type and the Facebook user id.
                Assert.Null(server.Find(LoginService.FacebookExternalType, fbUser));
                Run(player, "type nicknameIpt Dora", "click BtnAvatarDone");
                Account account = WaitForLogin(server, () => server.Find(LoginService.FacebookExternalType, fbUser));
                Assert.Equal("Dora", account.Nickname);

                // Link Facebook, as the settings handler does: a sign-in reported as a link, no new login.
                FB.LogOut();
                var reasons = new List<object>();
                // Each event's first argument is its reason; exactly one, LinkFacebook, is
                // expected.
                LobbyManager.RegisterEvent(EventID.UI_FB_LOG_IN_DONE, data => reasons.Add(data[0]));
                FaceBookManager.Instance().LinkFacebook();
                Assert.True(FB.IsLoggedIn);
                Assert.Equal(new object[] { FaceBookManager.LoginReason.LinkFacebook }, reasons);

                // Logout (the HUD's handler): the service drops the session, the channel closes.
                string token = HttpManager.instance.GetToken();
                Model.RequestLogout(UIModelLogin.ELogoutType.Manually);
                // Logout is complete when the token is unknown, the client channel object is gone
                // and the service no longer sees the account online.
                RunUntil(() => server.OfToken(token) == null && Channel.Client == null && !server.Channel.IsOnline(account.Id), "logout");

                // The login screen's logout signs out of Facebook and forgets the nickname.
                player = Boot(server);
                Assert.Equal("Dora", Text("labelFbName"));
                Run(player, "click btnLogout");
                Assert.False(FB.IsLoggedIn);
                // The saved name no longer shows on the login screen.
                Assert.Null(GamePlayer.FindWidget("labelFbName"));
            }
        }

        [Fact]
        public void ABannedAccountGetsTheBannedDialog()
        {
            // The banned value matches the nickname typed below.
            using (var server = new LoginServer(null, "Evil"))
            {
                GamePlayer player = Boot(server);
                OpenCharacterCreation(player, "BtnGuestLogin");
                Run(player, "type nicknameIpt Evil", "click BtnAvatarDone");
                RunUntil(() => GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc") != null, "dialog");
                Assert.Equal(Loc("TXT_LOGIN_ACCOUNT_BANNED"), Text("UIDialogInfo/DialogPanel/LabelDesc"));
                // The account is still registered; only the login is refused, so the user id stays
                // 0.
                Assert.NotNull(server.Find(0, SystemInfo.deviceUniqueIdentifier));
                Assert.Equal(0ul, GameFacade.LocalPlayerUserID);
            }
        }

        [Fact]
        public void AnOldClientGetsTheUpdateMessageBox()
        {
            // A minimum client version of 99.0 makes this client too old.
            using (var server = new LoginServer(new Version(99, 0)))
            {
                GamePlayer player = Boot(server);
                Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                RunUntil(() => GamePlayer.FindWidget("UIPopupMessageBox/DialogPanel/LabelInfo") != null, "message box");
                Assert.Equal(Loc("TXT_LAUNCHER_MSG_COLDUPDATE"), Text("UIPopupMessageBox/DialogPanel/LabelInfo"));
                Assert.Equal(Loc("TXT_LAUNCHER_MESSAGEBOX_INFO"), Text("UIPopupMessageBox/DialogPanel/Title"));
                Assert.Equal(0ul, GameFacade.LocalPlayerUserID);
            }
        }

        [Fact]
        public void AServiceThatIsDownGivesTheNetworkErrorDialog()
        {
            GamePlayer player;
            using (var server = new LoginServer())
            {
                // The service stops when the using block ends, so the login below finds nothing
                // listening.
                player = Boot(server);
            }
            Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
            RunUntil(() => GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc") != null, "dialog");
            Assert.Equal(Loc("TXT_COMMON_NETWORKERROR"), Text("UIDialogInfo/DialogPanel/LabelDesc"));
        }

        [Theory]
        [InlineData(HttpErrorCode.Forbidden, "", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_LOGIN_ACCOUNT_BANNED")]
        [InlineData(HttpErrorCode.BadRequest, "BR_ACCOUNT_INCOMPATIBLE_VERSION", "UIPopupMessageBox/DialogPanel/LabelInfo", "TXT_LAUNCHER_MSG_COLDUPDATE")]
        [InlineData(HttpErrorCode.BadRequest, "BR_PLATFORM_INVALID_OPENID", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_LOGIN_AUTH_INVALID_OPENID_FAILD")]
        [InlineData(HttpErrorCode.BadRequest, "BR_PLATFORM_INVALID_PLATFORM", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_LOGIN_AUTH_INVALID_PLATFORM_FAILD")]
        [InlineData(HttpErrorCode.BadRequest, "TXT_ACCOUNT_DIRTY_NAME", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_ACCOUNT_DIRTY_NAME")]
        [InlineData(HttpErrorCode.BadRequest, "TXT_ACCOUNT_DUP_NAME", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_ACCOUNT_DUP_NAME")]
        [InlineData(HttpErrorCode.BadRequest, "BR_SOMETHING_ELSE", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_LOGIN_ERROR_DLG_MESSAGE")]
        [InlineData(HttpErrorCode.Timeout, "timeout", "UIDialogInfo/DialogPanel/LabelDesc", "TXT_COMMON_NETWORKERROR")]
        [InlineData(HttpErrorCode.NotFound, "", "CharacterCreaterGroup/titleLabel", "TXT_LOGIN_CREATE_CHARACTER")]
        public void TheLoginModelAnswersEachErrorCodeWithWhatItsCodeNames(HttpErrorCode code, string message, string widget, string key)
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                Run(player, "click btnSkip", "wait 1");
                // Sets the error text the login handler reads for this case.
                typeof(HttpManager).GetProperty("LastErrorMessage").SetValue(HttpManager.instance, message);
                // ProcessLoginRes is non-public, so it is invoked by reflection with the case's
                // code and no response, skipping the network. Each case names the widget and
                // localised text that code leads to, e.g. NotFound opens character creation.
                typeof(UIModelLogin).GetMethod("ProcessLoginRes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Model, new object[] { code, null });
                Run(player, "wait 0.5");
                Assert.Equal(Loc(key), Text(widget));
            }
        }

        [Fact]
        public void TheRegisterAnswersNameErrorsWithTheirDialogsAndANetworkErrorWithTheMessageBox()
        {
            GamePlayer player;
            using (var server = new LoginServer())
            {
                player = Boot(server);
                OpenCharacterCreation(player, "BtnGuestLogin");
                Account taken;
                // Another device takes the name "Taken" first, so registering it here is a
                // duplicate.
                lock (server.Store.Lock) server.Store.Register(new HTTP_RegisterReq { nickname = "Taken" }, 0, "another-device", out taken);
                foreach (var pair in new[] { new[] { "Taken", "TXT_ACCOUNT_DUP_NAME" }, new[] { "ab", "TXT_ACCOUNT_BAD_NAME" } })
                {
                    // Registers through the model directly, not through the form.
                    Model.RequestRegister(pair[0]);
                    RunUntil(() => GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc") != null, "dialog");
                    Assert.Equal(Loc(pair[1]), Text("UIDialogInfo/DialogPanel/LabelDesc"));
                    Run(player, "click UIDialogInfo/DialogPanel/btnOK", "wait 0.5");
                }
                // Neither refused name created an account for this device.
                Assert.Null(server.Find(0, SystemInfo.deviceUniqueIdentifier));
            }
            // With the service stopped, the same call fails on the network and shows the message
            // box, not the info dialog.
            Model.RequestRegister("Nobody");
            RunUntil(() => GamePlayer.FindWidget("UIPopupMessageBox/DialogPanel/LabelInfo") != null, "message box");
            Assert.Equal(Loc("TXT_COMMON_NETWORKERROR"), Text("UIPopupMessageBox/DialogPanel/LabelInfo"));
        }

        [Fact]
        public void TheNotificationChannelReconnectsAfterADropAndLogsOutOnMultiLogin()
        {
            using (var server = new LoginServer())
            {
                GamePlayer player = Boot(server);
                // Registered in advance so the guest login goes straight in.
                Account account = RegisterDevice(server, "Chan");
                Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                WaitForLogin(server, () => account);

                // A forced drop is reported with reason Unknown, and the client reconnects without
                // help.
                Channel.DebugDisconnect();
                Assert.False(Channel.IsConnected());
                Assert.Equal(DisconnectedReason.Unknown, Channel.GetDisconnectionReason());
                RunUntil(() => Channel.IsConnected() && server.Channel.IsOnline(account.Id), "reconnect");

                // The same session logs in on a second connection: the first is sent away.
                using (var other = new TcpClient())
                {
                    other.Connect(IPAddress.Loopback, server.Channel.Port);
                    byte[] token = Encoding.UTF8.GetBytes(HttpManager.instance.GetToken());
                    // The frame is the message type in byte 0, the token length as 4 bytes from
                    // byte 1 in machine byte order, then the UTF-8 token after the header.
                    byte[] frame = new byte[ServiceClient.HeaderSize + token.Length];
                    frame[0] = (byte)ServiceMessageTypeTCP.MTC_LoginChecking;
                    BitConverter.GetBytes(token.Length).CopyTo(frame, 1);
                    token.CopyTo(frame, ServiceClient.HeaderSize);
                    other.GetStream().Write(frame, 0, frame.Length);
                    bool needLogout = false;
                    // The second login with the same token makes the service send the first
                    // connection away. NeedLogout may be true only briefly, so it is sampled each
                    // frame until the client is dropped.
                    RunUntil(() => Channel.Client == null, "logout on MultiLogin", () => needLogout |= Channel.NeedLogout());
                    Assert.True(needLogout);
                    Assert.Equal(DisconnectedReason.MultiLogin, Channel.GetDisconnectionReason());
                    Assert.False(Channel.IsConnected());
                    // Five more seconds show that, unlike a plain drop, a multi-login does not
                    // reconnect.
                    Run(player, "wait 5");
                    Assert.Null(Channel.Client);
                }
            }
        }
    }
}
