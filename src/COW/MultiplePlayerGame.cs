/*
 * Runs the client side of an online match. OnAwake creates the MatchGameClient and its message
 * handler, and the loading steps find and then connect to a game server. After the scene loads,
 * the join reply either sends the player back to the lobby or builds an MPMatch, opens the HUD and
 * starts the match clock; until then UpdatePostLoadedStatus holds loading at Initial. Fixed
 * updates pump the client before the simulation tick, and SyncServerTime stores the offset between
 * local and server ticks for GetServerGameTime. The battle subclass builds the join request from
 * config, farm and login data.
 */
using UnityEngine;
using SolneZa;
using message;
using Winter;
using System.Net.Sockets;

namespace COW
{
    /// <summary>
    /// 网络游戏的基类，只处理与GameServer的连接
    /// 在与GameServer连接成功后，向服务器发送入出游戏成功后，将Match对象初始化
    /// SyncServerTime方法用于网络同步，尽量使用会同步的对象做相关操作。
    /// </summary>
    abstract class MultiplePlayerGame : MatchGame, ISessionHanlder
    {
        /// <summary>
        /// Assigned in OnAwake. GetLoadingProcesses passes whatever this field holds at call time
        /// to LoadingProcessConnectGS, so it would get null if called earlier.
        /// </summary>
        protected MatchGameClient m_GameClient;
        protected MultiplePlayerGameMessageHandler m_GameMessageHandler;

        /// <summary>
        /// Zero means no server tick has arrived yet. ServerTickCountArrived tests against zero, so
        /// a real server tick of 0 would also read as not arrived.
        /// </summary>
        protected long m_ServerGameTickCount = 0; //游戏时钟基于游戏开始到退出，服务器从游戏开始到退出的Tick时间，0需要服务器告知
        /// <summary>
        /// Local simulation tick minus server tick, taken at sync time. For example, local 500 and
        /// server 380 give 120.
        /// </summary>
        protected long m_DeltaWithServerTick = 0; //本地模拟步长 + 图形标准，时钟与服务器时钟的差值，非常重要


        protected MultiplePlayerGame() : base()
        {
        }

        public override bool IsOnlineGame()
        {
            return true;
        }

        public MatchGameClient GetOnlineMatchClient()
        {
            return m_GameClient;
        }

        public override LoadingProcess[] GetLoadingProcesses()
        {

            // The order matters to OnLoadingFailed: a failure at index 0 reports that no server
            // was found, and any later index reports that the connect failed.
            return new LoadingProcess[]
            {
                new LoadingProcessFindGS(),
                new LoadingProcessConnectGS(m_GameClient),
            };
        }

        public override void OnLoadingFailed(int exceptionProcessIndex)
        {
            string errorText = exceptionProcessIndex == 0 ? "TXT_MATCHMAKING_NOGAMESERVER" : "TXT_GAME_CONNECT_FAILED";
            Debugger.LogError("Multi-game, OnLoadingFailed(), " + errorText);
            LobbyManager.DispatchEvent(EventID.UI_NET_GAME_SERVER_DISCONNECTED, EMatchGameServerDisconnectType.MatchLoadConnectFail, errorText);
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            // The resend limit is 5 while connecting and is raised in OnConnected once the
            // connection succeeds.
            if (!GameConfig.DebugMode)
            {
                UDPParameters.DEFAULT_DEACTIVE_TIME = 10.0;
            }
            UDPParameters.MAX_RESEND_COUNT = 5;
            m_GameClient = new MatchGameClient(this);
            m_GameMessageHandler = new MultiplePlayerGameMessageHandler(m_GameClient);
            m_GameMessageHandler.Init();
            GameEventDispatcher.RegisterEvent(1u, OnApplicationQuit);
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            LobbyManager.instance.OnNotifyGameSceneLoaded(this);
            // Until this handler builds m_Match, UpdatePostLoadedStatus keeps the game at Initial.
            GameEventDispatcher.RegisterEvent((uint)EventID.ON_JOIN_MATCH_RES, OnGameServerJoinMatch);
        }

        #region ISessionHanlder
        public void OnConnected(bool result)
        {
            GameEventDispatcher.DispatchEvent((uint)EventID.CONNECT_GS_RESULT, result);
            // On success the limit goes from OnAwake's 5 to 8, or to -1 in debug mode. A failed
            // connect leaves it at 5.
            if (result)
            {
                //连接成功，还原心跳超时次数
                if (GameConfig.DebugMode)
                {
                    UDPParameters.MAX_RESEND_COUNT = -1;
                }
                else
                {
                    UDPParameters.MAX_RESEND_COUNT = 8;
                }
            }
        }

        public void OnDisconnected(DisconnectedReason reason = DisconnectedReason.Unknown)
        {
            LobbyManager.DispatchEvent(EventID.UI_NET_GAME_SERVER_DISCONNECTED, EMatchGameServerDisconnectType.MatchInGameDisconnected, this.GetType());
            // Only a timeout or a server bye-bye shows the dialog and logs out. Other reasons only
            // raise the UI disconnect event.
            if (reason == DisconnectedReason.TimeOut || reason == DisconnectedReason.ServerByeBye)
            {
                //ByeBye是服务器释放资源（踢玩家下线）
                DialogManager.ShowUIDialogInfo((EUIDialogResult InResult) =>
                {
                    //记录一下是游戏过程中掉线的，下次回到Lobby再回滚（回滚过程要发协议，现在发肯定会被丢弃）
                    FarmManager.instance.ResetOnQuiteMatch();
                    LobbyManager.instance.LobbyLogout("TXT_COMMON_NETWORKE_FAIL_AND_TRY", true);
                }, LocManager.instance.DoLoc("TXT_COMMON_NETWORKE_FAIL_AND_TRY"));

            }
        }
        #endregion

        private void OnGameServerJoinMatch(params object[] data)
        {

            // A repeated join reply first tears down the current match and its UI scene.
            if (m_Match != null){
                m_Match.Destroy();
                m_UIScene.Destory();
            }
            (m_UIScene as UIInGameScene).ClosePopup();
            // data[0] must be the join response, or this cast throws.
            S2C_RUDP_JoinMatch_Res joinResult = (S2C_RUDP_JoinMatch_Res)data[0];
            // Any nonzero Reason is a failure. The player returns to the lobby with localized text
            // that includes the code, and no new match is built.
            if (joinResult.Reason != 0)
            {
                if (joinResult.Reason == MatchUDPMessageErrorCode.ERR_JOINMATCH_FAILED_ROOM_FULL)
                {
                    GameEventDispatcher.DispatchEvent((uint)EventID.RETURN_TO_LOBBY, 4f, LocManager.instance.DoLoc("UITXT_GENERAL_ROOM_FULL", joinResult.Reason));
                }
                GameEventDispatcher.DispatchEvent((uint)EventID.RETURN_TO_LOBBY, 2f, LocManager.instance.DoLoc("TXT_INGAME_JOINROOM_FAILED", joinResult.Reason));
                return;
            }

            // The team, mode and config are set and the HUD opened before Init runs.
            m_Match = Match.CreateMatch<MPMatch>();
            m_Match.SetLocalTeamID((ETeamID)joinResult.TeamID);
            m_Match.SetModeAndConfig(GameFacade.GetGameModeType(), GameFacade.GetGameConfig());
            ((UIInGameScene)m_UIScene).RegisterGameEventHandler();
            ((UIInGameScene)m_UIScene).OpenHud();
            m_Match.Init();



            UIModelMatch matchModel = SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
            matchModel.StartMatch();
            // The match clock starts from the elapsed time the server reports, not from zero.
            matchModel.UpdateMatchTime(joinResult.MatchTime);
        }

        private void OnApplicationQuit(params object[] data)
        {
            if (m_GameClient != null)
            {
                m_GameClient.Close();
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Render frames run while the match is started or running and use the render timer.
            // Simulation ticks need Running and use the simulation timer.
            if (m_Match != null && m_Match.IsStartedOrRunning())
            {
                m_Match.RunOneFrame(m_GameTimer.GameTime, m_GameTimer.DeltaTime);
            }
        }

        protected override void OnFixedUpdate()
        {
            //需要保证FixedUpdate被调用的次数足够
            if (m_GameClient != null)
            {
                // Pumping the client before the simulation tick lets messages received this step
                // take effect in the same tick.
                m_GameClient.Update();
            }

            base.OnFixedUpdate();

            if (m_Match != null && m_Match.IsRunning())
            {
                m_Match.SimulationTick(m_SimulationTimer.GameTime, m_SimulationTimer.DeltaTime);//保证同步的Update
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_GameClient != null)
            {
                m_GameClient.Close();
            }
        }

        //------------------------------

		public override int GetGameType()
        {
            return (int)COWGameBase.GameType.Win_Multiple;
        }


        //服务器消息时间同步，这里不能是placeholder，见GameServerSession.cs
        //placeholder会导致MatchGame进入Running状态，MPMatch等着，没有合适的机制通知MP相关对象可以开始工作了
        public void SyncServerTime(uint serverTick)
        {
            m_ServerGameTickCount = serverTick;
            // Both sides are cast to long so the difference can be negative.
            m_DeltaWithServerTick = (long)m_SimulationTimer.TickCount - (long)serverTick;
        }

        public bool ServerTickCountArrived()
        {
            return m_ServerGameTickCount != 0;
        }

        public long GetServerTickCount()
        {
            return m_ServerGameTickCount;
        }

        public float GetServerGameTime()
        {
            // Example: TickCount 600 with a delta of 120 gives tick 480; at a DeltaTime of 0.02
            // that is 9.6 seconds. Before the first sync the delta is 0, so this is local time.
            long tick = m_SimulationTimer.TickCount - m_DeltaWithServerTick;
            // A negative tick means the local clock is behind the synced point, so the time is
            // clamped to 0.
            if (tick < 0)
            {
                tick = 0;
            }
            return (float)(tick * m_SimulationTimer.DeltaTime);
        }

        public override System.Collections.Generic.List<ResourceID> GetPreloadResourceID()
        {
            System.Collections.Generic.List<ResourceID> rids = base.GetPreloadResourceID();
            ResourceID[] moreRids = ResourceManager.instance.GetPreloadResource((System.Enum)(COWGameBase.GameType)GetGameType());
            // The base list may be null, so a new list is built from the extra IDs instead of
            // appending to it.
            if (rids == null)
            {
                rids = new System.Collections.Generic.List<ResourceID>(moreRids);
            }
            else
            {
                rids.AddRange(moreRids);
            }

            return rids;
        }


        public override GamePostLoadedStatus UpdatePostLoadedStatus(float prevSceneUnloadProcess)
        {
            GamePostLoadedStatus status = base.UpdatePostLoadedStatus(prevSceneUnloadProcess);
            // Only ReadyToShow is held back; any other status passes through unchanged.
            if (status == GamePostLoadedStatus.ReadyToShow)
            {
                if (m_Match == null)
                {
                    status = GamePostLoadedStatus.Initial;//等待GameServer通过OnGameServerJoinMatch确认是否Join游戏
                }
            }
            return status;
        }
    }

    /// <summary>
    /// A concrete match type whose only addition is how it builds and sends the join request.
    /// </summary>
    internal class MultiplePlayerGameBattle : MultiplePlayerGame
    {
        public MultiplePlayerGameBattle()
            : base()
        {
        }

        protected override void SendJoinGame()
        {
            GameConfig.GameServerBattleToken = "12345678";
            C2S_RUDP_JoinMatch_Req joinMatch = new C2S_RUDP_JoinMatch_Req();
            joinMatch.UserID = GameFacade.LocalPlayerUserID;
            joinMatch.RoomID = GameConfig.GameServerMatchID;
            //Winter rpg leaderbord进入好友牧场，传入现在牧场主ID
            ulong hostUserID = FarmManager.instance.TargetUserIDOverride;
            // The host is the farm override if nonzero, else the match owner if nonzero, else the
            // local player.
            if (hostUserID == 0)
            {
                //如果有HISHOOWER，取HISHOOWER
                hostUserID = GameConfig.GameServerMatchOwnerID == 0 ? GameFacade.LocalPlayerUserID : GameConfig.GameServerMatchOwnerID;
            }
            joinMatch.HostUserID = hostUserID;
            joinMatch.NickName = LobbyManager.instance.UserNickname;
            joinMatch.Key = GameConfig.GameServerBattleToken;
			joinMatch.MapID = (byte)GetSelectedMapID();
            // The spawn position is packed for the wire, and the server derives activity data from
            // it.
            joinMatch.InitPosition = ProtoUtil.PackVector3(GetSpawnerPosition());

            //这些都丢给GameServer去精简活动类数据空间，用InitPosition解析对应数据
            var login= SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
            joinMatch.Gender = login.Gender;
            joinMatch.EyeID = login.AvatarEyeID;
            joinMatch.SkinID = login.AvatarSkinID;
            joinMatch.HairID = login.AvatarHairID;
            joinMatch.ClothesID = login.AvatarClothesID;
            //测试代码，这个是服务器选择，暂时客户端传输有解析BodyID
            if (login.Gender == 0)//BOY
            {
                joinMatch.HeroID = (int)EAvatarType.Dog;
            }
            else//Girl
            {
                joinMatch.HeroID = (int)EAvatarType.Cat;
            }
            //DEMO联网小猫传0，小狗传1
            joinMatch.CatOrDog = login.CatOrDog;
           
            //Language
            joinMatch.Language = (byte)login.Language;
            // The request is sent as RUDP_JOIN_MATCH; the reply arrives through ON_JOIN_MATCH_RES, which
            // OnGameServerJoinMatch handles.
            m_GameClient.Send((uint)MatchUDPMessageID.RUDP_JOIN_MATCH, joinMatch, (int)ChannelType.ReliableSequenced);
        }
    }
}
