/*
 * Handles account login, registration and logout over HTTP, and receives HttpManager callbacks
 * because the constructor registers this model as its handler and OnCleanup unregisters it. Login
 * picks a platform and sets a login lock with a time limit. It then either calls RequestLogin at
 * once or waits for the SDK login, which returns through OnFacebookLogin. RequestLogin fills a
 * request from device logging data and passes the reply to ProcessLoginRes. That method stores the
 * token, avatar and account data, connects the lobby notification channel and notifies listeners,
 * or asks for registration when the account is unknown; a successful registration calls
 * RequestLogin again. Further requests find a game server and move the player between home, other
 * locations and the market map through GameConfig statics.
 */
using SolneZa;
using LitJson;
using message;
using System;
using System.Collections.Generic;
using TsiU;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// The IHttpManagerImpl methods below are called by HttpManager only while this model is its
    /// registered handler.
    /// </summary>
    internal class UIModelLogin : UIBaseModel, IHttpManagerImpl
    {
        /// <summary>
        /// With Exception, RequestLogout clears local state straight away, with no server call and
        /// no logged-in check; with Manually it sends a logout request first and clears state when
        /// the reply arrives.
        /// </summary>
        public enum ELogoutType
        {
            Manually = 0,
            Exception = 1
        }

        /// <summary>
        /// Property IDs passed to NotifyDataChanged; each one is a separate power of two, so their
        /// bits do not overlap.
        /// </summary>
        public const uint PropID_LoginRetOK = 2u;

        public const uint PropID_LoginRetNewUser = 4u;

        public const uint PropID_GuestBindSuccess = 8u;

        public const uint PropID_SDKLogin = 16u;

        public const uint PropID_LoginServerFailure_Logout = 128u;

        private const float TIMEOUT_LOGIN = 10f;

        private const float TIMEOUT_LOGOUT = 10f;

        private const float TIMEOUT_REGISTER = 20f;

        private const float TIMEOUT_BINDING = 20f;

        /// <summary>
        /// Inclusive range of match owner IDs that ProcessFindGameServerRes maps to the "BigMarket"
        /// map. SwitchToMarketGame uses the lower bound as both owner ID and match ID, so the IDs
        /// it sets always fall in this range.
        /// </summary>
        public static ulong sBigMarketUserIDMin = 100000uL;

        public static ulong sBigMarketUserIDMax = 1000000uL;

        /// <summary>
        /// Time.time when the current login attempt began; Login compares against it to drop a lock
        /// that is more than 10 seconds old.
        /// </summary>
        private float m_LoginAt;

        /// <summary>
        /// Login lock. It is set by Login and cleared when the login reply arrives, when the SDK
        /// login ends without a session, or on an unauthorized reply. While it is set and younger
        /// than 10 seconds, further Login calls return without doing anything.
        /// </summary>
        private bool m_IsLoginInProgress;

        /// <summary>
        /// Set by Login. RequestRegister and RequestLogin read it to choose credentials and the
        /// response type, and the tracking calls read it to flag guest accounts; it stays Unknown
        /// until the first Login.
        /// </summary>
        private PlatformType m_CurrentPlatform = PlatformType.Unknown;

        /// <summary>
        /// Set only by ProcessSuccessfulLogin; while it is false, a Manually logout returns without
        /// sending anything.
        /// </summary>
        private bool m_IsLogin;

        private UIPopupMessageBoxController m_LoginQueuePopupController;

        private UIPopupMessageBoxController MessageBox;

        /// <summary>
        /// RequestRegister sends these avatar fields, and each successful login overwrites them
        /// with the server's values.
        /// </summary>
        public byte Gender;

        public byte AvatarEyeID;

        public byte AvatarSkinID;

        public byte AvatarHairID;

        public byte AvatarClothesID;

        public bool CatOrDog;

        public LocLang Language;

        public string DeviceUniqueIdentifier => PlatformUtility.DeviceIdentifier;

        /// <summary>
        /// Registering here makes this instance receive every HttpManager callback until OnCleanup.
        /// A second instance would replace the first one as handler.
        /// </summary>
        public UIModelLogin()
        {
            TSingleton<HttpManager>.instance.SetImpl(this);
            FaceBookManager.Instance().Init();
            m_IsLoginInProgress = false;
        }

        public override uint GetModelType()
        {
            return (uint)UIModelId.Login;
        }

        protected override void OnCleanup()
        {
            base.OnCleanup();
            TSingleton<HttpManager>.instance.SetImpl(null);
        }

        /// <summary>
        /// Only logs. It logs just for requests that have a response type, while the online service
        /// flag is on, and that have already been retried.
        /// </summary>
        public void OnStartRequest(HttpRequest curHttpReq)
        {
            if (curHttpReq.ResponseType != null && GameFacade.HasOnlineServiceFlag && curHttpReq.HasRetried())
            {
                Debugger.LogError("br start request and show waiting ui " + curHttpReq.ResponseType);
            }
        }

        public void OnEndRequest(HttpRequest nextHttpReq)
        {
        }

        /// <summary>
        /// Clears the login lock so the user can try again at once. For the Facebook platform it
        /// also shows an error and logs out of the SDK, so the next Login starts a fresh SDK login
        /// and does not reuse the rejected token.
        /// </summary>
        public void OnUnauthorized()
        {
            if (m_IsLoginInProgress)
            {
                m_IsLoginInProgress = false;
            }
            if (m_CurrentPlatform == PlatformType.Facebook)
            {
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_LOGIN_FACEBOOKLOGIN_ERROR_DLG_MESSAGE"));
                FaceBookManager.Instance().Logout();
            }
        }

        /// <summary>
        /// Only timeouts are reported to the event logger, and LogEvent commands are left out, so a
        /// failing event upload does not trigger another event report.
        /// </summary>
        public void OnInvokeHTTPResult(string url, string cmd, HttpErrorCode errorCode, string errorMsg)
        {
            if (errorCode == HttpErrorCode.Timeout)
            {
                if (!(cmd == ServiceMessageTypeHTTP.LogEvent.ToString()))
                {
                    GameEventLogger.LogErrorInHTTP(url);
                }
            }
        }

        /// <summary>
        /// Outside an online game a failed retry is ignored here. Inside one, the player gets an
        /// error box whose OK button ends the session locally and reloads the front end.
        /// </summary>
        public void OnRetryFailed(HttpRequest curHttpReq)
        {
            if (GameFacade.IsOnlineGame())
            {
                UIPopupMessageBoxController.MessageBoxInfo messageBoxInfo = new UIPopupMessageBoxController.MessageBoxInfo();
                messageBoxInfo.Title = TSingleton<LocManager>.instance.DoLoc("TXT_MESSAGEBOX_ERROR");
                messageBoxInfo.Info = TSingleton<LocManager>.instance.DoLoc("TXT_ERR_IN_NETWORK");
                messageBoxInfo.OKText = TSingleton<LocManager>.instance.DoLoc("TXT_MESSAGEBOX_OK");
                messageBoxInfo.ButtonStyle = UIPopupMessageBoxController.EButtonStyle.OKOnly;
                messageBoxInfo.OnOK = delegate
                {
                    // The model is fetched from the manager again inside the handler rather than
                    // taken from this instance, and the Exception type clears state without
                    // contacting the server, which just failed.
                    UIModelLogin model = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
                    model.RequestLogout(ELogoutType.Exception);
                    GameEngine.instance.LoadAndRun<FrontEndGame>(null);
                };
                GameFacade.CurrentUIScene().ShowUIController<UIPopupMessageBoxController>().ShowMessageBox(messageBoxInfo);
            }
        }

        /// <summary>
        /// Registers the device identity with the server. The external_id is always the device
        /// identifier, and Facebook also sends the SDK access token. On success the flow goes
        /// straight into RequestLogin, so the new account logs in without another user action.
        /// </summary>
        public void RequestRegister(string nickname)
        {
            HTTP_RegisterReq registerReq = new HTTP_RegisterReq();
            registerReq.external_id = DeviceUniqueIdentifier;
            // An empty or null nickname gets a random one, e.g. RequestRegister("") sends a
            // generated name rather than an empty string.
            if (string.IsNullOrEmpty(nickname))
            {
                registerReq.nickname = PlayerNickNameGen.GetRandomNickName();
            }
            else
            {
                registerReq.nickname = nickname;
            }
            Debugger.Log("Register new user " + registerReq.external_id + ", " + registerReq.nickname);
            string responseType = string.Empty;
            if (m_CurrentPlatform == PlatformType.Guest)
            {
                registerReq.external_type = 0u;
                responseType = ServiceMessageTypeHTTP.Register.ToString();
            }
            else if (m_CurrentPlatform == PlatformType.Facebook)
            {
                // Facebook registration needs a live SDK session for the access token; without one
                // the request is not sent at all.
                if (!FaceBookManager.Instance().IsLoggedIn)
                {
                    Debug.LogError("should login into facebook before register fb user.");
                    return;
                }
                registerReq.external_type = 6u;
                registerReq.access_token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                responseType = ServiceMessageTypeHTTP.FacebookRegister.ToString();
            }
            else
            {
                Debug.LogError("invalid platform type for register, current platform is " + m_CurrentPlatform.ToString());
            }
            registerReq.gender = Gender;
            registerReq.eye_id = AvatarEyeID;
            registerReq.skin_id = AvatarSkinID;
            registerReq.hair_id = AvatarHairID;
            registerReq.clothes_id = AvatarClothesID;
            TSingleton<HttpManager>.instance.RequestPost<HTTP_RegisterRes>(GameConfig.ServerAddr, responseType, registerReq, delegate (HttpErrorCode errorCode, object res)
            {
                // Only None counts as success. A BadRequest is mapped to a message by the server's
                // error string, and any other code shows the generic network error box.
                if (errorCode == HttpErrorCode.None)
                {
                    AppsFlyerMgr.trackEventRegister(registerReq, m_CurrentPlatform == PlatformType.Guest);
                    RequestLogin();
                }
                else if (errorCode == HttpErrorCode.BadRequest)
                {
                    string lastErrorMessage = TSingleton<HttpManager>.instance.LastErrorMessage;
                    Debug.Log("register bad request: " + lastErrorMessage);
                    switch (lastErrorMessage)
                    {
                        case "BR_ACCOUNT_DUPLICATE_NICKNAME":
                            DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_DUP_NAME"));
                            break;
                        case "BR_ACCOUNT_INVALID_NAME":
                            DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"));
                            break;
                        default:
                            string str = TSingleton<LocManager>.instance.DoLoc("TXT_MESSAGEBOX_ERROR") + ": " + lastErrorMessage;
                            DialogManager.ShowUIDialogInfo(null, str);
                            break;
                    }
                }
                else
                {
                    GameFacade.CurrentUIScene().ShowNetworkErrorMessageBox();
                }
            }, 0f);
        }

        public void Login(PlatformType platform)
        {
            // Worked example: a login started at Time.time 5. A second call at 12 gives elapsed 7,
            // which is not above 10, so it is ignored. A call at 16 gives 11, so the stale lock is
            // logged, dropped and the new attempt proceeds.
            if (m_IsLoginInProgress)
            {
                float elapsed = Time.time - m_LoginAt;
                if (elapsed > 10f)
                {
                    m_IsLoginInProgress = false;
                    Debugger.LogError("login lock not reset, last login at " + m_LoginAt + ", last platform " + m_CurrentPlatform);
                }
                else
                {
                    return;
                }
            }
            // The lock and platform are set before any request or SDK call, so callbacks that
            // arrive later see the current platform.
            m_IsLoginInProgress = true;
            m_LoginAt = Time.time;
            m_CurrentPlatform = platform;
            if (platform == PlatformType.Guest)
            {
                RequestLogin();
            }
            else if (platform == PlatformType.Facebook)
            {
                // An existing SDK session skips the SDK login screen. Otherwise the SDK login runs
                // and the flow continues in OnFacebookLogin with the lock still held.
                if (FaceBookManager.Instance().IsLoggedIn)
                {
                    BSLog.GeneralLog("fb loggedin, token expire at: " + Facebook.Unity.AccessToken.CurrentAccessToken.ExpirationTime.ToLongDateString());
                    RequestLogin();
                }
                else
                {
                    BSLog.GeneralLog("fb needs to login first.");
                    FaceBookManager.Instance().Login();
                }
            }
        }

        /// <summary>
        /// Callback after the SDK login attempt. A failed or cancelled attempt only releases the
        /// lock, so the user can press login again.
        /// </summary>
        public void OnFacebookLogin()
        {
            if (FaceBookManager.Instance().IsLoggedIn)
            {
                RequestLogin();
            }
            else
            {
                m_IsLoginInProgress = false;
            }
        }

        public void RequestLogin()
        {
            // The user ID is reset to 0 first, so it stays 0 unless this login succeeds.
            GameFacade.LocalPlayerUserID = 0uL;
            HTTP_LoginReq loginReq = new HTTP_LoginReq();
            // Device and logging fields are filled first. The guest branch then overwrites open_id
            // and device_id with the device identifier, and those values are what the server uses
            // to identify the guest.
            CreateLoginReqInfoData(ref loginReq);
            string responseType = string.Empty;
            if (m_CurrentPlatform == PlatformType.Guest)
            {
                loginReq.open_id = DeviceUniqueIdentifier;
                loginReq.device_id = DeviceUniqueIdentifier;
                responseType = ServiceMessageTypeHTTP.Login.ToString();
            }
            else if (m_CurrentPlatform == PlatformType.Facebook)
            {
                if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
                {
                    loginReq.login_token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                    responseType = ServiceMessageTypeHTTP.FacebookLogin.ToString();
                }
            }
            else
            {
                Debug.LogError("Wrong platform to login: " + m_CurrentPlatform.ToString());
            }
            TSingleton<HttpManager>.instance.RequestPost<HTTP_LoginRes>(GameConfig.ServerAddr, responseType, loginReq, delegate (HttpErrorCode errorCode, object res)
            {
                // The lock is released before the reply is processed, whatever the result, so a
                // failed login can be retried right away.
                m_IsLoginInProgress = false;
                ProcessLoginRes(errorCode, res);
            }, 10f);
        }

        /// <summary>
        /// Sends the login outcome to the UI. On success the token is stored before any follow-up
        /// request is sent, and the lobby connection, UI model setup and local save happen before
        /// listeners hear PropID_LoginRetOK. Every path ends by closing the login queue popup if it
        /// is showing.
        /// </summary>
        private void ProcessLoginRes(HttpErrorCode errorCode, object res)
        {
            if (errorCode == HttpErrorCode.None)
            {
                HTTP_LoginRes loginRes = (HTTP_LoginRes)res;
                TSingleton<HttpManager>.instance.UpdateTokenInfo(loginRes.token, loginRes.ttl);
                LobbyManager.instance.UserNickname = loginRes.nickname;
                AvatarEyeID = loginRes.eye_id;
                AvatarSkinID = loginRes.skin_id;
                AvatarHairID = loginRes.hair_id;
                AvatarClothesID = loginRes.clothes_id;
                Gender = loginRes.gender;
                List<HeroData> dataList = TSingleton<ConfigDataManager>.instance.GetDataList<HeroData>();
                // Gender 0 selects the HeroData entry at index 1 and any other gender the entry at
                // index 2, so the hero config list must hold at least three entries.
                if (Gender == 0)
                {
                    LobbyManager.instance.SetSelectHero(dataList[1]);
                }
                else
                {
                    LobbyManager.instance.SetSelectHero(dataList[2]);
                }
                Debug.Log("eye is " + AvatarEyeID + ", skin is " + AvatarSkinID + ", Hair is " + AvatarHairID + ", clothes is " + AvatarClothesID);
                GameFacade.LocalPlayerUserID = loginRes.account_id;
                LobbyManager.instance.SetLobbyLoginInfo(loginRes);
                ProcessSuccessfulLogin(loginRes);
                LobbyManager.instance.LocalSaveUserInfo();
                // Listeners get PropID_LoginRetOK with the location_id as the single argument.
                // They use it to decide where the player lands.
                NotifyDataChanged(PropID_LoginRetOK, new object[]
                {
                    loginRes.location_id
                });
            }
            else if (errorCode == HttpErrorCode.NotFound)
            {
                // NotFound means the server has no account for this identity.
                // PropID_LoginRetNewUser tells the UI to start registration, which ends by
                // calling RequestLogin again.
                NotifyDataChanged(PropID_LoginRetNewUser, new object[0]);
            }
            else if (errorCode == HttpErrorCode.Forbidden)
            {
                // Forbidden is shown as a banned account, and the user is not sent into
                // registration.
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_LOGIN_ACCOUNT_BANNED"));
            }
            else if (errorCode == HttpErrorCode.BadRequest)
            {
                string lastErrorMessage = TSingleton<HttpManager>.instance.LastErrorMessage;
                switch (lastErrorMessage)
                {
                    case "BR_ACCOUNT_INCOMPATIBLE_VERSION":
                        PopupWrongVersionMessage();
                        break;
                    case "BR_PLATFORM_INVALID_OPENID":
                        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_LOGIN_AUTH_INVALID_OPENID_FAILD"));
                        break;
                    case "BR_PLATFORM_INVALID_PLATFORM":
                        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_LOGIN_AUTH_INVALID_PLATFORM_FAILD"));
                        break;
                    case "TXT_ACCOUNT_DIRTY_NAME":
                        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_DIRTY_NAME"));
                        break;
                    case "TXT_ACCOUNT_DUP_NAME":
                        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_DUP_NAME"));
                        break;
                    default:
                        Debug.LogError("bad login request, error message " + lastErrorMessage);
                        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_LOGIN_ERROR_DLG_MESSAGE"));
                        break;
                }
            }
            else
            {
                // Any code not handled above, such as a timeout, gets the common network error
                // dialog.
                DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("TXT_COMMON_NETWORKERROR"));
            }
            if (m_LoginQueuePopupController != null && m_LoginQueuePopupController.IsVisible())
            {
                m_LoginQueuePopupController.Close();
            }
        }

        /// <summary>
        /// Applies server-side session settings. If a notification channel is present but cannot be
        /// parsed into address and port, the method returns early, before the lobby connect, the UI
        /// model setup and the push token upload.
        /// </summary>
        private void ProcessSuccessfulLogin(HTTP_LoginRes loginRes)
        {
            if (loginRes.event_log_url != null)
            {
                Debugger.Log("eventlog url" + loginRes.event_log_url);
                GameConfig.LogServerAddr = loginRes.event_log_url;
            }
            m_IsLogin = true;
            Debugger.Log("login ok, account " + loginRes.account_id);
            // The server time is stored as an offset so client time calculations follow the server
            // clock.
            DateTimeUtil.SetServerTimeDelta(loginRes.server_time);
            if (loginRes.notification_channel != null)
            {
                string url;
                int port;
                if (!NetworkUtils.ParseUrlAddrAndPort(loginRes.notification_channel, out url, out port))
                {
                    Debugger.Log("parse addr failed, " + loginRes.notification_channel);
                    return;
                }
                SingletonModule<ServiceConnectionManager>.instance.ConnectToLobby(url, port);
            }
            InitUIModelOnLogin(loginRes);
            // The push token is sent only when one is already known and not empty; the reply is
            // only logged.
            if (GameConfig.PushNotificationToken != null && GameConfig.PushNotificationToken != string.Empty)
            {
                UpdatePushNotificationToken(loginRes.account_id, GameConfig.PushNotificationToken);
            }
        }

        /// <summary>
        /// Calling GetModel for these four models makes sure each exists before UserLogin goes out,
        /// so they all receive the login data.
        /// </summary>
        private void InitUIModelOnLogin(HTTP_LoginRes loginRes)
        {
            SingletonModule<UIModelManager>.instance.GetModel<UIModelChat>();
            SingletonModule<UIModelManager>.instance.GetModel<UIModelMessaging>();
            SingletonModule<UIModelManager>.instance.GetModel<UIModelRanking>();
            SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>();
            SingletonModule<UIModelManager>.instance.UserLogin(new object[]
            {
                loginRes
            });
            AppsFlyerMgr.trackEventLogin(loginRes, m_CurrentPlatform == PlatformType.Guest);
        }

        /// <summary>
        /// Looks up the game server for an account; the result arrives as a FIND_GS_RESULT event
        /// sent from ProcessFindGameServerRes.
        /// </summary>
        public void RequestGameServerInfoByUserId(ulong userId)
        {
            AccountIDReq accountIDReq = new AccountIDReq();
            accountIDReq.account_id = userId;
            Debugger.Log("RequestGameServerInfoByUserId(): " + accountIDReq.account_id);
            TSingleton<HttpManager>.instance.RequestPost<HTTP_FindGameServerRes>(GameConfig.ServerAddr, ServiceMessageTypeHTTP.FindGameServer.ToString(), accountIDReq, delegate (HttpErrorCode errorCode, object res)
            {
                ProcessFindGameServerRes(errorCode, res);
            }, 10f);
        }

        /// <summary>
        /// A Manually logout clears local state on both success and failure of the server call.
        /// Failure also shows an error box, so the client never stays half logged in.
        /// </summary>
        public void RequestLogout(ELogoutType type, bool logoutSdk = true)
        {
            if (type == ELogoutType.Exception)
            {
                ClearAfterLogout();
                return;
            }
            if (!m_IsLogin)
            {
                return;
            }
            HTTP_LogoutReq logoutReq = new HTTP_LogoutReq();
            TSingleton<HttpManager>.instance.RequestPost<HTTP_LogoutRes>(GameConfig.ServerAddr, ServiceMessageTypeHTTP.Logout.ToString(), logoutReq, delegate (HttpErrorCode errorCode, object res)
            {
                if (errorCode == HttpErrorCode.None)
                {
                    ClearAfterLogout();
                    Debug.Log("logout ok");
                    return;
                }
                string text = TSingleton<LocManager>.instance.DoLoc("TXT_SETTING_FAIL_LOGOUT");
                GameFacade.CurrentUIScene().ShowStandardMessageBox(text, UIPopupMessageBoxController.EStandardMessageBoxType.Error);
                Debug.LogError("failed to logout, errorcode is: " + errorCode + ", res is: " + res);
                ClearAfterLogout();
            }, 10f);
        }

        /// <summary>
        /// Tells every UI model about the logout, then closes the lobby service connection if a
        /// client exists.
        /// </summary>
        private void ClearAfterLogout()
        {
            SingletonModule<UIModelManager>.instance.UserLogout(new object[0]);
            if (SingletonModule<ServiceConnectionManager>.instance.Client != null)
            {
                SingletonModule<ServiceConnectionManager>.instance.Close();
            }
        }

        /// <summary>
        /// Shown when the server rejects the client version. OK opens the app store page and this
        /// code does not close the game.
        /// </summary>
        private void PopupWrongVersionMessage()
        {
            UIPopupMessageBoxController.MessageBoxInfo messageBoxInfo = new UIPopupMessageBoxController.MessageBoxInfo();
            messageBoxInfo.Title = TSingleton<LocManager>.instance.DoLoc("TXT_LAUNCHER_MESSAGEBOX_INFO");
            messageBoxInfo.Info = TSingleton<LocManager>.instance.DoLoc("TXT_LAUNCHER_MSG_COLDUPDATE");
            messageBoxInfo.OKText = TSingleton<LocManager>.instance.DoLoc("TXT_LAUNCHER_MESSAGE_OK");
            messageBoxInfo.ButtonStyle = UIPopupMessageBoxController.EButtonStyle.OKOnly;
            messageBoxInfo.OnOK = delegate
            {
                Application.OpenURL(GameConfig.AppStoreAddr);
            };
            GameFacade.CurrentUIScene().ShowUIController<UIPopupMessageBoxController>().ShowMessageBox(messageBoxInfo);
        }

        /// <summary>
        /// Moves the player to a location ID. Asking for one's own home while already in game does
        /// nothing. Otherwise the target owner is stored, and the player either leaves the current
        /// match and loads a new battle or enters an online room from the lobby.
        /// </summary>
        public void LoadAndConnectToGameServer(ulong locationId)
        {
            if (GameFacade.IsUserHome(locationId) && LobbyManager.instance.LobbyStageId == ELobbyStage.ELobbyStage_InGame)
            {
                Debug.Log("LoadAndConnectToGameServer(), trying to access self home while ingame, userId/locationId = " + locationId);
            }
            else
            {
                GameConfig.GameServerMatchOwnerID = locationId;
                if (LobbyManager.instance.LobbyStageId == ELobbyStage.ELobbyStage_InGame)
                {
                    // Leaving the match, resetting the farm and saving the player must all finish
                    // before CutInAndLoad, because that call replaces the running match.
                    GameFacade.LeaveServerNotify();
                    Winter.FarmManager.instance.ResetOnQuiteMatch();
                    Player player = GameFacade.CurrentLocalPlayer();
                    MatchGameInitParam matchGameInitParam = new MatchGameInitParam();
                    matchGameInitParam.PrecacheHeroIDs.Add(GameFacade.CurrentLocalPlayer().HeroID);
                    // InfoVersion is raised before saving, so the saved copy counts as newer than
                    // any earlier one.
                    player.InfoVersion++;
                    Winter.SaveLoadManager.instance.SavePlayerInfoToDisk(player, false);
                    matchGameInitParam.SpawnerID = 3;
                    GameFacade.CutInAndLoad(typeof(MultiplePlayerGameBattle), matchGameInitParam);
                }
                else
                {
                    LobbyManager.instance.EnterOnlineGameRoom();
                }
            }
        }

        /// <summary>
        /// Always sends exactly one FIND_GS_RESULT event. It is true only when the request
        /// succeeded and the address parsed into host and port; an error code or a parse failure
        /// sends false.
        /// </summary>
        private void ProcessFindGameServerRes(HttpErrorCode errorCode, object res)
        {
            Debugger.Log("errorcode = " + errorCode);
            if (errorCode == HttpErrorCode.None)
            {
                HTTP_FindGameServerRes findGameServerRes = (HTTP_FindGameServerRes)res;
                string serverAddr;
                int serverPort;
                if (NetworkUtils.ParseUrlAddrAndPort(findGameServerRes.server_addr, out serverAddr, out serverPort))
                {
                    GameConfig.GameServerAddr = serverAddr;
                    GameConfig.GameServerPort = serverPort;
                    GameConfig.GameServerMatchID = findGameServerRes.match_id;
                    // A match_user_id of 0 leaves the owner ID set earlier unchanged. For example,
                    // 250000 lies inside 100000..1000000 and switches the selected map to
                    // BigMarket, while 2000000 keeps the current map.
                    if (findGameServerRes.match_user_id > 0uL)
                    {
                        GameConfig.GameServerMatchOwnerID = findGameServerRes.match_user_id;
                        if (GameConfig.GameServerMatchOwnerID >= sBigMarketUserIDMin && GameConfig.GameServerMatchOwnerID <= sBigMarketUserIDMax)
                        {
                            TSingleton<GameMapsManager>.instance.SetSelectedMapByName("BigMarket");
                        }
                    }
                    Debugger.Log(string.Concat(new object[]
                    {
                        "enter game, addr ",
                        serverAddr,
                        "current player ",
                        GameFacade.LocalPlayerUserID,
                        ", home owner ",
                        findGameServerRes.match_user_id
                    }));
                    GameFacade.DispatchEvent(EventID.FIND_GS_RESULT, new object[]
                    {
                        true
                    });
                    return;
                }
                Debugger.Log("failed to parse gameserver addr and port, server_addr_str = " + findGameServerRes.server_addr);
            }
            GameFacade.DispatchEvent(EventID.FIND_GS_RESULT, new object[]
            {
                false
            });
        }

        /// <summary>
        /// Only works while in game; from the lobby it does nothing. It points both owner and match
        /// ID at the market ID, 100000 by default, and reloads the battle.
        /// </summary>
        public void SwitchToMarketGame()
        {
            if (LobbyManager.instance.LobbyStageId == ELobbyStage.ELobbyStage_InGame)
            {
                TSingleton<GameMapsManager>.instance.SetSelectedMapByName("BigMarket");
                GameConfig.GameServerMatchOwnerID = sBigMarketUserIDMin;
                GameConfig.GameServerMatchID = sBigMarketUserIDMin;
                GameFacade.LeaveServerNotify();
                Winter.FarmManager.instance.ResetOnQuiteMatch();
                MatchGameInitParam matchGameInitParam = new MatchGameInitParam();
                matchGameInitParam.SpawnerID = -2;
                GameFacade.CutInAndLoad(typeof(MultiplePlayerGameBattle), matchGameInitParam);
            }
        }

        /// <summary>
        /// Copies the device and environment fields from GameEventLogger.LoginInfo into the
        /// request. account_id is forced to 0 and region to empty, because the account is not known
        /// before login.
        /// </summary>
        private void CreateLoginReqInfoData(ref HTTP_LoginReq req)
        {
            GameEventLogger.EventLoginInfo eventLoginInfo = GameEventLogger.LoginInfo();
            req.account_id = 0uL;
            req.game_server_id = eventLoginInfo.game_server_id;
            req.event_time = eventLoginInfo.event_time;
            req.game_id = eventLoginInfo.game_id;
            req.zone_area_id = eventLoginInfo.zone_area_id;
            req.client_version = eventLoginInfo.client_version;
            req.system_software = eventLoginInfo.system_software;
            req.system_hardware = eventLoginInfo.system_hardware;
            req.telecom_oper = eventLoginInfo.telecom_oper;
            req.network = eventLoginInfo.network;
            req.screen_width = eventLoginInfo.screen_width;
            req.screen_hight = eventLoginInfo.screen_hight;
            req.dpi = eventLoginInfo.dpi;
            req.cpu_hardware = eventLoginInfo.cpu_hardware;
            req.memory = eventLoginInfo.memory;
            req.gl_render = eventLoginInfo.gl_render;
            req.gl_version = eventLoginInfo.gl_version;
            req.device_id = eventLoginInfo.device_id;
            req.client_ip = eventLoginInfo.client_ip;
            req.language = eventLoginInfo.language;
            req.open_id = eventLoginInfo.open_id;
            req.open_id_type = eventLoginInfo.open_id_type;
            req.device_type = eventLoginInfo.device_type;
            req.device_model = eventLoginInfo.device_model;
            req.region = string.Empty;
            req.others = eventLoginInfo.others;
            req.serial_a = eventLoginInfo.serial_a;
            req.board_a = eventLoginInfo.board_a;
            req.brand_a = eventLoginInfo.brand_a;
            req.fingerprint_a = eventLoginInfo.fingerprint_a;
            req.hardware_a = eventLoginInfo.hardware_a;
            req.manufacturer_a = eventLoginInfo.manufacturer_a;
            req.network_operator_a = eventLoginInfo.network_operator_a;
            req.network_type_a = eventLoginInfo.network_type_a;
            req.imei_a = eventLoginInfo.imei_a;
            req.meid_a = eventLoginInfo.meid_a;
            req.subscriber_a = eventLoginInfo.subscriber_a;
            req.line_1_num_a = eventLoginInfo.line_1_num_a;
            req.bootloader_a = eventLoginInfo.bootloader_a;
            req.device_a = eventLoginInfo.device_a;
            req.product_a = eventLoginInfo.product_a;
            req.model_a = eventLoginInfo.model_a;
            req.check_emulator_files_a = eventLoginInfo.check_emulator_files_a;
            req.check_emulator_packages_a = eventLoginInfo.check_emulator_packages_a;
            req.check_emulator_properties_a = eventLoginInfo.check_emulator_properties_a;
            req.check_emulator_files_list_a = eventLoginInfo.check_emulator_files_list_a;
            req.check_emulator_packages_list_a = eventLoginInfo.check_emulator_packages_list_a;
            req.check_emulator_properties_list_a = eventLoginInfo.check_emulator_properties_list_a;
        }

        /// <summary>
        /// Registers the device push token for an account; both success and failure are only logged
        /// and do not change any state.
        /// </summary>
        public void UpdatePushNotificationToken(ulong userId, string token)
        {
            UpdatePushNotificationTokenReq updatePushNotificationTokenReq = new UpdatePushNotificationTokenReq();
            updatePushNotificationTokenReq.account_id = userId;
            updatePushNotificationTokenReq.token = token;
            Debugger.Log("UpdatePushNotificationToken(): " + updatePushNotificationTokenReq.account_id);
            TSingleton<HttpManager>.instance.RequestPost<GeneralRes>(GameConfig.ServerAddr, ServiceMessageTypeHTTP.UpdatePushNotificationToken.ToString(), updatePushNotificationTokenReq, delegate (HttpErrorCode errorCode, object res)
            {
                if (errorCode == HttpErrorCode.None)
                {
                    GeneralRes generalRes = (GeneralRes)res;
                    Debugger.Log("UpdatePushNotificationToken(): " + generalRes.result);
                }
                else
                {
                    Debugger.Log("UpdatePushNotificationToken() fail: " + errorCode);
                }
            }, 0f);
        }
    }
}
