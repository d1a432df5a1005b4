/*
 * Drives the lobby as a set of stage components. A stage switch happens on the frame after a
 * request, or, when a different game type is requested, only after that game's scene has loaded.
 * RequestChangeStage records the wish in m_scheduleNextLobbyInfo and enables the component. Update
 * then leaves the current stage and either loads the game, parking the target in
 * LobbyStageIdForPostLoad until OnNotifyGameSceneLoaded, or enters the stage at once. It also
 * holds the account, nickname, selected hero and team data, wraps a lobby-wide event dispatcher
 * behind the static instance, and starts resident tasks that live on the same GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneZa;
using message;

namespace COW
{
    class LobbyManager : MonoBehaviour
    {
        protected EventDispatcher LobbyEventDispatcher;
        /// <summary>
        /// Set in Awake. Every static member below goes through it, so calling them before any
        /// LobbyManager has woken throws a NullReferenceException.
        /// </summary>
        public static LobbyManager instance;

        /// <summary>
        /// Filled once in Init with one component per stage id. GetStageById returns null for any
        /// other id.
        /// </summary>
        Dictionary<ELobbyStage, LobbyStageBase> m_dictIdToStage = new Dictionary<ELobbyStage, LobbyStageBase>();

        public SolneZa.BaseGame LobbyGameIns { get; set; }
        public ELobbyStage LobbyStageId { get; set; }

        /// <summary>
        /// The stage left most recently. DeactivateStage sets it, and ActivateStage sends it with
        /// LOBBY_STAGE_ENTERED as the previous stage.
        /// </summary>
        public ELobbyStage LastLobbyStageId { get; set; }
        
        public LobbyStageBase LobbyStageIns { get; set; }

        /// <summary>
        /// Key under which LocalSaveUserInfo stores the nickname in PlayerPrefs.
        /// </summary>
        public static string PERF_STR_NICKNAME_KEY = "Lobby.Nickname";
        /// <summary>
        /// Prefix of the random default nickname built by
        /// RandomNicknameForDicectConnectedMultiplayer.
        /// </summary>
        public static string USER_NICKNAME_DEFAULT_PREFIX = "Hero";

        bool m_bInited = false;

        /// <summary>
        /// One-shot message for the next stage. GetNextStagePopupMessage hands it out and resets it
        /// to an empty string.
        /// </summary>
        string m_strScheduleNextStagePopupMessage;


        /// <summary>
        /// When true, EnterOnlineGame skips the matchmaking stage and goes straight to the online
        /// game room.
        /// </summary>
        bool IsDevOfflineVersion = false;

        public bool LoginedAsFbUser;

        public string UserNickname;
        public string UserPassword;

        public HeroData UserSelectedHeroData;
        
        public bool CanAppSwitchToBackground;

        private void Awake()
        {
            // Assigned before Init so that resident tasks started inside Init can already reach
            // LobbyManager.instance; LobbyTaskNetworkGuard.OnStart registers its events through
            // it.
            instance = this;
            if (m_bInited == false)
            {
                Init();
            }
        }

        private void Init()
        {
            if (m_bInited)
                return;
            m_bInited = true;

            LobbyEventDispatcher = new EventDispatcher();

            // Every stage is a component on this same GameObject, and the dictionary key is how
            // the scheduling code finds each one.
            m_dictIdToStage.Add(ELobbyStage.ELobbyStage_Login, gameObject.AddComponent<LobbyStageLogin>());
            m_dictIdToStage.Add(ELobbyStage.ELobbyStage_Main, gameObject.AddComponent<LobbyStageMain>());
            m_dictIdToStage.Add(ELobbyStage.ELobbyStage_InGame, gameObject.AddComponent<LobbyStageInGame>());
            m_dictIdToStage.Add(ELobbyStage.ELobbyStage_DevHelper, gameObject.AddComponent<LobbyStageDevHelper>());
            m_dictIdToStage.Add(ELobbyStage.ELobbyStage_MatchMaking, gameObject.AddComponent<LobbyStageMatchMaking>());

            // Starting at None means the first EnterLobby goes to Login, and the first
            // ActivateStage is never rejected as a repeat of the current stage.
            LobbyStageId = ELobbyStage.ELobbyStage_None;
            LastLobbyStageId = ELobbyStage.ELobbyStage_None;

            LobbyStageIns = null;
            LobbyGameIns = null;

            // add resident tasks
            AddResidentTask(typeof(LobbyTaskNetworkGuard));
            AddResidentTask(typeof(LobbyTaskPowerManagement));

            IsDevOfflineVersion = false;

            // A nickname already set before Init, for example a serialized value, is kept; only a
            // null or empty one is replaced.
            if (UserNickname == null || UserNickname == string.Empty)
            {
                RandomNicknameForDicectConnectedMultiplayer();
            }
        }

        public void RandomNicknameForDicectConnectedMultiplayer()
        {
            // Random.Range with int arguments excludes the upper bound, so the suffix runs from 1
            // to 9999, giving names such as Hero1 or Hero9999.
            UserNickname = string.Concat(USER_NICKNAME_DEFAULT_PREFIX.Clone(), UnityEngine.Random.Range(1, 10000).ToString());
        }

        public void LocalSaveUserInfo()
        {
            PlayerPrefs.SetString(PERF_STR_NICKNAME_KEY, UserNickname);
            PlayerPrefs.SetString("local_password", UserPassword);
        }

        public void ShutDown()
        {
            HttpManager.instance.Clear();

            ClearAllTasks();
        }

        void Update()
        {
            UpdateLobbyStage();
        }

        #region LobbyEvent
        /// <summary>
        /// The event id enum is passed on as its uint value. The return value is whatever the
        /// shared dispatcher reports.
        /// </summary>
        public static bool DispatchEvent(EventID eventID, params object[] data)
        {
            return instance.LobbyEventDispatcher.DispatchEvent((uint)eventID, data);
        }

        public static void RegisterEvent(EventID eventID, EventDispatcher.EventHandler eventHandler)
        {
            instance.LobbyEventDispatcher.RegisterEvent((uint)eventID, eventHandler);
        }

        public static void UnregisterEvent(EventID eventID, EventDispatcher.EventHandler eventHandler)
        {
            instance.LobbyEventDispatcher.UnRegisterEvent((uint)eventID, eventHandler);
        }
        #endregion

        public static void UnregisterHandler<T>(uint cmd, NetworkMessageDispatcher.NetworkMessageHandler<T> handler)
        {
            // When the connection manager has no client, nothing is unregistered and the call
            // simply returns.
            ServiceClient client = SingletonModule<ServiceConnectionManager>.instance.Client;
            if (client != null)
            {
                client.UnregisterHandler(cmd, handler);
            }
        }

        public static bool ParseUrlAddrAndPort(string InUrl, out string OutAddr, out int OutPort)
        {
            return NetworkUtils.ParseUrlAddrAndPort(InUrl, out OutAddr, out OutPort);
        }

        public bool IsLobbyDevOfflineVersion()
        {
            return IsDevOfflineVersion;
        }

        public void SkipLoginAndChangeToDevOffline()
        {
            // The flag stays set even if RequestChangeStage drops the change because another one
            // is still pending.
            IsDevOfflineVersion = true;
            RequestChangeStage(ELobbyStage.ELobbyStage_Main);
        }

        public bool SetLobbyLoginInfo(HTTP_LoginRes InLogRes)
        {
            if (InLogRes == null)
            {
                return false;
            }
            // Copies the login reply into an account record, narrowing level and exp to int with
            // explicit casts. It is stored as a login, which also updates UserNickname and
            // GameFacade.LocalPlayerUserID.
            HTTP_AccountInfo accountInfo = new HTTP_AccountInfo();
            accountInfo.account_id = InLogRes.account_id;
            accountInfo.nickname = InLogRes.nickname;
            accountInfo.level = (int)InLogRes.level;
            accountInfo.experience = (int)InLogRes.exp;
            accountInfo.gender = InLogRes.gender;
            return SetAccountInfo(accountInfo, true);
        }

        public void LobbyLogout(string InStrPopupMsgLocId = "", bool force = false)
        {
            BSLog.GeneralLogWithFlush("[LobbyManager] Lobby Logout...");
            // A forced logout loads FrontEndGame straight away and writes the schedule directly,
            // bypassing RequestChangeStage's pending-change check. Login is then entered from
            // OnNotifyGameSceneLoaded once the scene has loaded.
            if (force)
            {
                GameFacade.CutInAndLoad(typeof(FrontEndGame), null);
                m_scheduleNextLobbyInfo.LobbyStageIdForPostLoad = ELobbyStage.ELobbyStage_Login;
                m_scheduleNextLobbyInfo.NextLobbyStageId = ELobbyStage.ELobbyStage_None;

                m_scheduleNextLobbyInfo.NextGameType = null;
                
                if (InStrPopupMsgLocId != null && InStrPopupMsgLocId != String.Empty)
                {
                    SetNextStagePopupMessage(LocManager.instance.DoLoc(InStrPopupMsgLocId));
                }
            }
            else
            {
                // Only an active stage is switched to Login. With no stage, the message, if any,
                // is just shown in a dialog.
                if (LobbyStageId != ELobbyStage.ELobbyStage_None)
                {
                    if (InStrPopupMsgLocId != null && InStrPopupMsgLocId != String.Empty)
                    {
                        SetNextStagePopupMessage(LocManager.instance.DoLoc(InStrPopupMsgLocId));
                    }
                    // bInGame is true in the InGame stage or when no game instance exists.
                    // FrontEndGame is then requested, and UpdateLobbyStage loads it unless it is
                    // already the running game type. Otherwise Login is entered within the current
                    // game.
                    bool bInGame = LobbyStageId == ELobbyStage.ELobbyStage_InGame || LobbyGameIns == null;
                    RequestChangeStage(ELobbyStage.ELobbyStage_Login, bInGame ? typeof(FrontEndGame) : null);
                }
                else
                {
                    if (InStrPopupMsgLocId != null && InStrPopupMsgLocId != String.Empty)
                    {
                        DialogManager.ShowUIDialogInfo(null, LocManager.instance.DoLoc(InStrPopupMsgLocId));
                    }
                }
            }
        }

        /// <summary>
        /// Null until SetAccountInfo receives a non-null record; until then GetAccountId reports 0.
        /// </summary>
        HTTP_AccountInfo m_AccountInfo;

        /// <summary>
        /// Keeps the local account; from a login it also becomes the local player's id and name.
        /// </summary>
        public bool SetAccountInfo(HTTP_AccountInfo InAccountInfo, bool InFromLogin = false, bool InRefreshBackpack = false)
        {
            if (InAccountInfo == null)
            {
                return false;
            }
            m_AccountInfo = InAccountInfo;
            if (InFromLogin)
            {
                UserNickname = InAccountInfo.nickname;
                UpdateLocalUserID();
            }
            return true;
        }

        public HTTP_AccountInfo GetAccountInfo()
        {
            return m_AccountInfo;
        }

        public UInt64 GetAccountId()
        {
            return m_AccountInfo != null ? m_AccountInfo.account_id : 0uL;
        }

        public void UpdateLocalUserID()
        {
            IsLobbyDevOfflineVersion();
            // Pushes the stored account id to GameFacade, or 0 when no account is stored, so game
            // code sees the same id as the lobby.
            GameFacade.LocalPlayerUserID = GetAccountId();
        }

        public void StartLobbyClient()
        {
            throw new Exception("StartLobbyClient() not implemented.");
        }

        public string GenerateRandomNickname()
        {
            return PlayerNickNameGen.GetRandomNickName();
        }
        
        public void SetSelectHero(HeroData InHeroData)
        {
            UserSelectedHeroData = InHeroData;
        }

        public HeroData GetSelectHeroData()
        {
            return UserSelectedHeroData;
        }
        
        /// <summary>
        /// Plain storage filled by SetTeamGroupId and SetTeamAccountInfo. The array reference is
        /// kept as passed, not copied.
        /// </summary>
        UInt64 m_TeamGroupId;
        HTTP_AccountInfo[] m_ArrTeamAccountInfo;

        public UInt64 GetTeamGroupId()
        {
            return m_TeamGroupId;
        }
        
        public void SetTeamGroupId(UInt64 InId)
        {
            m_TeamGroupId = InId;
        }
        
        public void SetTeamAccountInfo(HTTP_AccountInfo[] InArrTeamAccountInfo)
        {
            m_ArrTeamAccountInfo = InArrTeamAccountInfo;
        }

        public class TeamMemberInfo
        {
            public HTTP_AccountInfo accountInfo;
            public UInt32 heroId;
        }
        
        public List<TeamMemberInfo> GetTeamMemberInfoList()
        {
            throw new Exception("GetTeamMemberInfoList() not implemented.");
        }
        
        public bool IsTeamLeaderForLocalAccount()
        {
            throw new Exception("IsTeamLeaderForLocalAccount() not implemented.");
        }
        
        public void UpdateMaplistLockStatus(HTTP_MapStatus[] InMaps)
        {
            throw new Exception("UpdateMaplistLockStatus() not implemented.");
        }

        #region Lobby Stage
        public void SetNextStagePopupMessage(string InMessage)
        {
            m_strScheduleNextStagePopupMessage = InMessage;
        }

        /// <summary>
        /// Reading consumes the message. After SetNextStagePopupMessage("x"), the first call
        /// returns "x" and the next returns an empty string. Before any message is set, the field's
        /// default null is returned.
        /// </summary>
        public string GetNextStagePopupMessage()
        {
            string strRet = m_strScheduleNextStagePopupMessage;
            m_strScheduleNextStagePopupMessage = string.Empty;
            return strRet;
        }

        /// <summary>
        /// Holds one pending stage change in two phases: NextLobbyStageId waits for the next
        /// Update, and LobbyStageIdForPostLoad waits for a game scene to finish loading. Both at
        /// None means nothing is pending.
        /// </summary>
        class ScheduleNextLobbyStageInfo
        {
            public ELobbyStage NextLobbyStageId;
            public Type NextGameType;
            public object[] OptionalParams;

            public ELobbyStage LobbyStageIdForPostLoad;

            public ScheduleNextLobbyStageInfo()
            {
                Reset();
            }

            public void Reset()
            {
                SetInfo(ELobbyStage.ELobbyStage_None, null, null);
            }

            public void SetInfo(ELobbyStage InStageId, Type InType, object[] InOptionalParams)
            {
                // Any new schedule drops a parked post-load stage, so a change set through SetInfo
                // never sits alongside one waiting for a load.
                LobbyStageIdForPostLoad = ELobbyStage.ELobbyStage_None;

                NextLobbyStageId = InStageId;
                NextGameType = InType;
                OptionalParams = InOptionalParams;
            }
        }
        ScheduleNextLobbyStageInfo m_scheduleNextLobbyInfo = new ScheduleNextLobbyStageInfo();

        public void RequestChangeStage(ELobbyStage InNextStageId, Type InNextGameType = null, params object[] InParams)
        {
            // Only one change may be pending at a time, whether it waits for Update or for a scene
            // load. A second request is logged and dropped; for example, EnterSingleGame right
            // after EnterLobby is ignored until the first change completes.
            if(m_scheduleNextLobbyInfo.NextLobbyStageId != ELobbyStage.ELobbyStage_None ||
                m_scheduleNextLobbyInfo.LobbyStageIdForPostLoad != ELobbyStage.ELobbyStage_None)
            {
                BSLog.GeneralError("[LobbyManager] Improper invoking of 'RequestChangeStage'! ");
                return;
            }

            m_scheduleNextLobbyInfo.SetInfo(InNextStageId, InNextGameType, InParams);

            // Update, and with it UpdateLobbyStage, only runs while the component is enabled, so
            // enabling it makes sure the change gets applied.
            this.enabled = true;
        }

        void UpdateLobbyStage()
        {
            if (m_scheduleNextLobbyInfo.NextLobbyStageId != ELobbyStage.ELobbyStage_None)
            {
                // The current stage is left first, so during a scene load LobbyStageId is None and
                // IsInGameStage returns false.
                DeactivateStage();

                // A load happens only for a requested game type that differs from the running
                // game's type. Requesting FrontEndGame while FrontEndGame runs switches the stage
                // directly.
                if (m_scheduleNextLobbyInfo.NextGameType != null && 
                    (LobbyGameIns == null || LobbyGameIns.GetType() != m_scheduleNextLobbyInfo.NextGameType))
                {
                    // A MatchGame subclass needs a selected hero, so with none chosen the entry at
                    // index 1 of the HeroData config list is used.
                    if(m_scheduleNextLobbyInfo.NextGameType.IsSubclassOf(typeof(MatchGame)) && 
                        UserSelectedHeroData == null)
                    {
                        List<HeroData> listHeroData = ConfigDataManager.instance.GetDataList<HeroData>();
                        UserSelectedHeroData = listHeroData[1];
                    }
                    
                    GameFacade.CutInAndLoad(m_scheduleNextLobbyInfo.NextGameType, null);

                    // The target stage moves to the post-load slot while OptionalParams stay in
                    // place for OnNotifyGameSceneLoaded. Clearing NextLobbyStageId stops this
                    // branch from running again next frame.
                    m_scheduleNextLobbyInfo.LobbyStageIdForPostLoad = m_scheduleNextLobbyInfo.NextLobbyStageId;
                    m_scheduleNextLobbyInfo.NextLobbyStageId = ELobbyStage.ELobbyStage_None;
                    m_scheduleNextLobbyInfo.NextGameType = null;
                }
                else
                {
                    ELobbyStage scheduleNextLobbyStage = m_scheduleNextLobbyInfo.NextLobbyStageId;
                    object[] optionalParams = m_scheduleNextLobbyInfo.OptionalParams;

                    // Reset runs before ActivateStage so a stage that requests another change
                    // inside OnEnter passes the pending-change check.
                    m_scheduleNextLobbyInfo.Reset();
                    ActivateStage(scheduleNextLobbyStage, null, optionalParams);
                }
            }
        }

        public LobbyStageBase GetStageById(ELobbyStage InId)
        {
            LobbyStageBase ret = null;
            if (m_dictIdToStage.TryGetValue(InId, out ret))
            {
                return ret;
            }

            return null;
        }

        bool ActivateStage(ELobbyStage InStageId, SolneZa.BaseGame InNewGame = null, object[] InParams = null)
        {
            // Activating the stage that is already current is refused and returns false, leaving
            // it untouched.
            if (InStageId == LobbyStageId)
                return false;

            LobbyStageId = InStageId;
            // The id must be one of the five registered in Init. An unknown id leaves
            // LobbyStageIns null, and the OnEnter call below then throws.
            LobbyStageIns = GetStageById(InStageId);

            // A game instance is only passed in after a scene load; a direct switch keeps the
            // existing LobbyGameIns.
            if (InNewGame != null)
            {
                LobbyGameIns = InNewGame;
            }

            LobbyStageIns.OnEnter(InParams);

            // Listeners get (new stage, previous stage) after OnEnter and before OnPostEnter, so
            // they see the stage already entered, and OnPostEnter runs after they have reacted.
            LobbyManager.DispatchEvent(EventID.LOBBY_STAGE_ENTERED, InStageId, LastLobbyStageId);

            LobbyStageIns.OnPostEnter();

            return true;
        }

        void DeactivateStage()
        {
            // Does nothing when no stage is active, so LastLobbyStageId keeps its earlier value.
            if (LobbyStageIns != null)
            {
                LobbyStageIns.OnLeave();
                LobbyStageIns = null;

                LastLobbyStageId = LobbyStageId;
                LobbyStageId = ELobbyStage.ELobbyStage_None;
            }
        }

        public ELobbyStage GetScheduleNextStageId()
        {
            return m_scheduleNextLobbyInfo.NextLobbyStageId;
        }

        public bool IsInGameStage()
        {
            return LobbyStageId == ELobbyStage.ELobbyStage_InGame;
        }

        public void EnterLobby(string InSchedulePopupMessage = "")
        {
            // Acts only from no stage, which leads to Login, or from InGame, which leads back to
            // Main. In any other stage the call does nothing and the popup message is not stored.
            if (LobbyStageId == ELobbyStage.ELobbyStage_None ||
                LobbyStageId == ELobbyStage.ELobbyStage_InGame)
            {
                if (InSchedulePopupMessage != null && InSchedulePopupMessage != String.Empty)
                {
                    SetNextStagePopupMessage(InSchedulePopupMessage);
                }

                RequestChangeStage
                    (
                        (LobbyStageId == ELobbyStage.ELobbyStage_None) ? ELobbyStage.ELobbyStage_Login : ELobbyStage.ELobbyStage_Main,
                        typeof(FrontEndGame)
                    );
            }
        }

        public void EnterSingleGame()
        {
            // Setting type only, params set after load completed in 'OnNotifyGameSceneLoaded()'.
            RequestChangeStage(ELobbyStage.ELobbyStage_InGame, typeof(SingleplayerGame));
        }

        public void EnterOnlineGame()
        {
            if (IsDevOfflineVersion)
            {
                // Dev version, connect to dev mode directly.
                EnterOnlineGameRoom();
            }
            else
            {
                // No game type is passed, so matchmaking runs as a stage inside the current game
                // without a scene load.
                RequestChangeStage(ELobbyStage.ELobbyStage_MatchMaking, null);
            }
        }

        public void EnterOnlineGameRoom()
        {
            // Setting type only, params set after load completed in 'OnNotifyGameSceneLoaded()'.
            RequestChangeStage(ELobbyStage.ELobbyStage_InGame, typeof(MultiplePlayerGameBattle));
        }

        public void EnterGameResult(bool win, bool lose)
        {
            throw new Exception("EnterGameResult() not implemented.");
        }

        /// <summary>
        /// Finishes a change that waited for a load: the parked stage is cleared first, then
        /// entered with the loaded game and the stored params. If nothing was parked, the call does
        /// nothing.
        /// </summary>
        public void OnNotifyGameSceneLoaded(SolneZa.BaseGame InGame)
        {
            object[] param = m_scheduleNextLobbyInfo.OptionalParams;
            ELobbyStage postStage = m_scheduleNextLobbyInfo.LobbyStageIdForPostLoad;
            if (postStage != ELobbyStage.ELobbyStage_None)
            {
                m_scheduleNextLobbyInfo.LobbyStageIdForPostLoad = ELobbyStage.ELobbyStage_None;
                ActivateStage(postStage, InGame, param);
            }
        }
        #endregion

        #region Network & Lobby Messages
        /// <summary>
        /// Asks for a map's leaderboard, answered by UI_LOBBY_LEADERBOARD_RESULT_READY; false when no
        /// request went out, and the page then shows its no-content message. The login service has
        /// no leaderboard command (GetRankings ranks accounts by popularity, with no map, wins or
        /// games played), so none goes out.
        /// </summary>
        public bool LeaderBoard_GetResult(string InMapName)
        {
            return false;
        }

        public enum EFriendListType
        {
            None = -1,

            Facebook,
            Gamer,
            FriendRequest,
            SearchResult,

            GamerForBuildingTeam,

            MAX,
        }

        public bool Friend_GetList(EFriendListType InListType, params object[] InParams)
        {
            throw new Exception("Friend_GetList() not implemented.");
        }

        public bool Friend_DoItemAction(FriendItemAction InAction, Action<FriendItemAction> InActionDoneCallback = null)
        {
            throw new Exception("Friend_DoItemAction() not implemented.");
        }

        public bool HasFriendNotification(EFriendNotification InNotificationType, bool InToResetStatus = true)
        {
            throw new Exception("HasFriendNotification() not implemented.");
        }

        public void RaiseFriendNotification(EFriendNotification InNotificationType)
        {
            throw new Exception("RaiseFriendNotification() not implemented.");
        }

        public enum EFriendNotification
        {
            AddNewFriendRequest,
            AddNewFriendRequestConfirmed,

            MAX,
        }

        // team invatition
        public bool StartTeamInvitationShakingHands()
        {
            throw new Exception("StartTeamInvitationShakingHands() not implemented.");
        }

        public bool EndTeamInvitationShakingHands()
        {
            throw new Exception("EndTeamInvitationShakingHands() not implemented.");
        }

        public bool IsTeamInvitaionShakingHands()
        {
            throw new Exception("IsTeamInvitaionShakingHands() not implemented.");
        }
        #endregion

        #region Lobby Resident Task
        
        List<LobbyResidentTask> m_listResidentTasks = new List<LobbyResidentTask>();
        
        public bool AddResidentTask(Type InTaskType)
        {
            // IsSubclassOf is strict, so LobbyResidentTask itself is rejected, as are null and
            // unrelated types.
            if(InTaskType == null || InTaskType.IsSubclassOf(typeof(LobbyResidentTask)) == false)
            {
                return false;
            }

            // The task becomes a component on the lobby GameObject, so Unity also sends it Update
            // and other messages while it is enabled.
            LobbyResidentTask task = gameObject.AddComponent(InTaskType) as LobbyResidentTask;
            if(task == null)
            {
                BSLog.GeneralError("[LobbyTask] Failed to add resident task, type:" + InTaskType.Name);
                return false;
            }

            // OnStart runs before the task is listed. Duplicates are not checked, so adding the
            // same type twice starts two components.
            task.OnStart();
            m_listResidentTasks.Add(task);
            return true;
        }

        public void ClearAllTasks(bool InIncludingResidentTasks = false)
        {
            // Without the flag nothing is cleared. With it, each task gets OnEnd in list order and
            // the list is emptied, but the components stay on the GameObject.
            if (InIncludingResidentTasks)
            {
                for (int i = 0; i < m_listResidentTasks.Count; ++i)
                {
                    m_listResidentTasks[i].OnEnd();
                }

                m_listResidentTasks.Clear();
            }
        }
        #endregion
        #region Network Requests

        /// <summary>
        /// Posts a request already written as JSON to the login service under the command
        /// InStrCmd; the answer reaches onFinished as JSON data.
        /// </summary>
        public static void SendHttpRequest(string InStrCmd, string InStrReq, System.Action<HttpErrorCode, object> onFinished = null, uint InHeaderFlags = 7u)
        {
            // A null or empty request string sends no body object; any other string is parsed into
            // JsonData with LitJson.
            object req = string.IsNullOrEmpty(InStrReq) ? null : LitJson.JsonMapper.ToObject(InStrReq);
            // Without a callback, the post goes through the non-generic overload and no answer is
            // delivered.
            if (onFinished == null)
            {
                HttpManager.instance.RequestPost(GameConfig.ServerAddr, InStrCmd, req);
                return;
            }
            HttpManager.instance.RequestPost<LitJson.JsonData>(GameConfig.ServerAddr, InStrCmd, req, onFinished);
        }

        public static void SendTcpRequest(ELobbyProtoCommand InProtoEnum, object InObject)
        {
            throw new Exception("SendTcpRequest() not implemented");
        }
        #endregion

        public Texture GetMyPortrait()
        {
            // Only a Facebook login yields a portrait; in every other case this returns null.
            if (LoginedAsFbUser)
            {
                return FaceBookManager.Instance().MyProfilePic;
            }
            return null;
        }
    }
}
