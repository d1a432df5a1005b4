/*
 * Static entry point through which game code reaches the running game. It holds the current
 * BaseGame, local user ID, host name and popularity, and forwards event dispatch, timers, match,
 * player and network calls to the current game. Most members dereference CurrentGame, so
 * SetCurrentGame must be called before them. Methods that check the game type return null, false,
 * 0 or a default when the game is not a match or multiplayer game. Camera helpers mirror
 * directions for Team2 when the mode config enables RotateScene, and GetRespawnTime ramps the
 * respawn delay over the match.
 */
using System;

using SolneZa;
using UnityEngine;

using TsiU;

namespace COW
{
    class GameFacade
    {
        public static bool enableShow2DAtlas = false;
        /// <summary>
        /// When true, D3P_Log forwards its messages to BSLog; otherwise they are dropped.
        /// </summary>
        public static bool dbg_3p = false;

        /// <summary>
        /// SaveLocalData and LoadLocalData both pass the argument 1 to this object, so they address
        /// the same stored data.
        /// </summary>
        public static LocalSaveData<GameSavedData> LocalSavedData = new LocalSaveData<GameSavedData>();

        public static BaseGame CurrentGame;
        public static ulong LocalPlayerUserID;

        /// <summary>
        /// Host name and popularity are only set through the setters below and are not derived from
        /// GameConfig.GameServerMatchOwnerID.
        /// </summary>
        public static string CurrentHomeOwner;
        public static int CurrentHomePopularity;

        /// <summary>
        /// A value of -1 means not yet computed. GetRespawnTime fills these on its first call that
        /// needs them, and this class never changes them afterwards.
        /// </summary>
        private static float respawnStartTime = -1f;
        private static float respawnEndTime = -1f;

        /// <summary>
        /// CutInAndLoad sets this to true; nothing in this class clears it.
        /// </summary>
        public static bool IsLoadingLevel = false;

        public GameFacade()
        {
        }

        public static void D3P_Log(string s)
        {
            if (dbg_3p)
            {
                BSLog.GeneralLog(s);
            }
        }

        public static void SetCurrentGame(BaseGame game)
        {
            CurrentGame = game;
        }

        /// <summary>
        /// Returns null when the current UI scene is not a UICOWBaseScene, because the cast uses
        /// "as".
        /// </summary>
        public static UICOWBaseScene CurrentUIScene()
        {
            return CurrentGame.UIScene as UICOWBaseScene;
        }

        public static TimeService CurrentGameTimer()
        {
            return CurrentGame.GameTimer;
        }

        public static bool IsLocalUser(UInt64 userId)
        {
            return userId == LocalPlayerUserID;
        }

        /// <summary>
        /// The local user is at home when their ID matches the owner of the server match.
        /// </summary>
        public static bool IsLocalUserHome()
        {
            return LocalPlayerUserID == GameConfig.GameServerMatchOwnerID;
        }

        public static bool IsUserHome(UInt64 userId)
        {
            return userId == GameConfig.GameServerMatchOwnerID;
        }

        public static UInt64 GetHostId()
        {
            return GameConfig.GameServerMatchOwnerID;
        }

        public static String GetHostName()
        {
            return CurrentHomeOwner;
        }

        public static void SetHostName(string name)
        {
            CurrentHomeOwner = name;
        }

        public static int GetHostPopularity()
        {
            return CurrentHomePopularity;
        }

        public static void SetHostPopularity(int v)
        {
            CurrentHomePopularity = v;
        }

        public static void DispatchEvent(EventID eventID, params object[] data)
        {
            CurrentGame.GameEventDispatcher.DispatchEvent((uint)eventID, data);
        }

        public static void RegisterEvent(EventID eventID, EventDispatcher.EventHandler eventHandler)
        {
            CurrentGame.GameEventDispatcher.RegisterEvent((uint)eventID, eventHandler);
        }

        public static void UnRegisterEvent(EventID eventID, EventDispatcher.EventHandler eventHandler)
        {
            CurrentGame.GameEventDispatcher.UnRegisterEvent((uint)eventID, eventHandler);
        }

        public static EventDispatcher CurrentGameEventDispatcher()
        {
            return CurrentGame.GameEventDispatcher;
        }

        public static TimeService CurrentGameSimulationTimer()
        {
            return CurrentGame.SimulationTimer;
        }

        /// <summary>
        /// Returns null unless the current game is a MatchGame.
        /// </summary>
        public static Match CurrentMatch()
        {
            if (CurrentGame is MatchGame)
            {
                return (CurrentGame as MatchGame).GetMatch();
            }
            return null;
        }

        public static UInt64 GetLocalPlayerUserID()
        {
            return LocalPlayerUserID;
        }

        /// <summary>
        /// Returns null when there is no MatchGame or it has no match yet.
        /// </summary>
        public static Player CurrentLocalPlayer()
        {
            if (CurrentGame is MatchGame && (CurrentGame as MatchGame).GetMatch() != null)
            {
                return (CurrentGame as MatchGame).GetMatch().GetLocalPlayer();
            }
            return null;
        }

        public static ETeamID LocalTeamID()
        {
            var match = CurrentMatch();
            if (match != null)
            {
                return match.LocalTeamID;
            }
            return ETeamID.Invalid;
        }

        /// <summary>
        /// Any team other than Team1, including Invalid, yields Team1. For example, an Invalid
        /// local team gives Team1 as the enemy.
        /// </summary>
        public static ETeamID EnemyTeamID()
        {
            ETeamID localTeam = LocalTeamID();
            if (localTeam == ETeamID.Team1)
                return ETeamID.Team2;
            else
                return ETeamID.Team1;        
        }          

        public static bool HasOnlineServiceFlag
        {
            get;
            set;
        }

        /// <summary>
        /// A plain settable flag with no link to IsOnlineGame(), which asks the MatchGame instead.
        /// </summary>
        public static bool IsOnlineGameFlag
        {
            get;
            set;
        }

        public static bool IsOnlineGame()
        {
            if (CurrentGame is MatchGame)
            {
                return (CurrentGame as MatchGame).IsOnlineGame();
            }
            return false;
        }

        /// <summary>
        /// Drops the message silently when there is no online client or it is not connected.
        /// </summary>
        public static void Send(uint messageID, UDPClientMessageBase msg, byte sendOption = 0)
        {
            var mgClient = CurretOnlineMatchClient();
            if (mgClient == null || !mgClient.IsConnected())
                return;

            mgClient.Send(messageID, msg, sendOption);
        }

        /// <summary>
        /// Only a Win_Multiple game has an online client; every other game type returns null.
        /// </summary>
        public static MatchGameClient CurretOnlineMatchClient()
        {
            if (CurrentGame.GetGameType() == (int)COWGameBase.GameType.Win_Multiple)
            {
                return (CurrentGame as MultiplePlayerGame).GetOnlineMatchClient();
            }
            return null;
        }

        /// <summary>
        /// Returns seconds: server game time in multiplayer, otherwise the local simulation timer's
        /// game time.
        /// </summary>
        public static float CurrentServerTime()
        {
            if (CurrentGame.GetGameType() == (int)COWGameBase.GameType.Win_Multiple)
            {
                return (CurrentGame as MultiplePlayerGame).GetServerGameTime();
            }
            return CurrentGameSimulationTimer().GameTime;
        }

        /// <summary>
        /// Outside multiplayer there is no server tick to wait for, so this is always true.
        /// </summary>
        public static bool ServerTickCountArrived()
        {
            if (CurrentGame.GetGameType() == (int)COWGameBase.GameType.Win_Multiple)
            {
                return (CurrentGame as MultiplePlayerGame).ServerTickCountArrived();
            }
            return true;
        }

        /// <summary>
        /// Seconds are scaled to milliseconds and truncated, so 12.3456 s gives 12345. The int cast
        /// only holds while the time stays below about 2,147,483 s.
        /// </summary>
        public static int CurrentServerTimeMs()
        {
            return (int)(CurrentServerTime() * 1000.0f);
        }
        
        public static bool SaveLocalData()
        {
            return LocalSavedData.Save(1);
        }

        public static bool LoadLocalData()
        {
            return LocalSavedData.Load(1);
        }

        // 返回 360 度表示的Y轴方向的角度。
        public static int GetCameraRotYAngle()
        {
            var gameConfig = GetGameConfig();
            if (gameConfig == null)
                return 0;

            if (!gameConfig.RotateScene)
                return 0;

            var team = LocalTeamID();
            if (team == ETeamID.Invalid)
                return -1;

            if (team == ETeamID.Team2)
                return 180;
            else
                return 0;
        }

        /// <summary>
        /// For Team2, x and z are negated and y is kept, so (10, 45, 5) becomes (-10, 45, -5).
        /// </summary>
        public static Vector3 UpdateFaceAngle(Vector3 angles)
        {
            var gameConfig = GetGameConfig();
            if (gameConfig == null)
                return angles;

            if (!gameConfig.RotateScene)
                return angles;

            var team = LocalTeamID();
            if (team == ETeamID.Invalid)
                return angles;

            if (team == ETeamID.Team2)
                return new Vector3(-angles.x, angles.y, -angles.z);
            else
                return angles;
        }

        /// <summary>
        /// With rotation on, an Invalid team returns Vector3.forward rather than a right vector,
        /// and Team2 gets Vector3.left.
        /// </summary>
        public static Vector3 GetCameraRight()
        {
            var gameConfig = GetGameConfig();
            if (gameConfig == null)
                return Vector3.right;

            if (!gameConfig.RotateScene)
                return Vector3.right;

            var team = LocalTeamID();
            if (team == ETeamID.Invalid)
                return Vector3.forward;
            if (team == ETeamID.Team2)
                return Vector3.left;
            else
                return Vector3.right;
        }

        /// <summary>
        /// With rotation on, Team2 looks along Vector3.back; every other case keeps
        /// Vector3.forward.
        /// </summary>
        public static Vector3 GetCameraForward()
        {
            var gameConfig = GetGameConfig();
            if (gameConfig == null)
                return Vector3.forward;

            if (!gameConfig.RotateScene)
                return Vector3.forward;

            var team = LocalTeamID();
            if (team == ETeamID.Invalid)
                return Vector3.forward;
            if (team == ETeamID.Team2)
                return Vector3.back;
            else
                return Vector3.forward;
        }

        public static FollowCamera GetLocalCamera()
        {
            return FollowCamera.instance;
        }

        /// <summary>
        /// When there is no game or the front end is running, the default mode config is used
        /// instead of the selected map's.
        /// </summary>
        public static GameModeConfig GetGameConfig()
        {
            if (CurrentGame == null || CurrentGame is FrontEndGame)
                return GameMapsManager.instance.GetDefaultModeConfig();

            return GameMapsManager.instance.GetSelectedModeConfig();
        }

        public static EGameModeType GetGameModeType()
        {
            if (CurrentGame == null || CurrentGame is FrontEndGame)
                return EGameModeType.None;

            return GameMapsManager.instance.GetSelectedGameMapModeType();
        }

        #region Scene Cut
        /// <summary>
        /// Clears the grid, barn, pickup, save and reaction managers, marks loading, and pauses the
        /// network session if a dispatcher exists. If there is no dispatcher or cut-in plus cut-out
        /// time is under 0.001 s, the game loads at once. Otherwise loading waits for the cut-in
        /// callback; for example, 0.3 s plus 0.2 s gives 0.5 s, so the cut scene plays.
        /// </summary>
        public static void CutInAndLoad(Type type, object param = null)
        {
            MatchGridManager.instance.ClearBoxElementMap();
            Winter.BarnManager.instance.ClearAnimalMap();
            Winter.PickupEntity.ClearPickupMap();
            Winter.SaveLoadManager.instance.Clear();
            Winter.ChemReactionManager.Instance.Clear();

            IsLoadingLevel = true;
            var eventDispatcher = CurrentGame == null ? null : CurrentGameEventDispatcher();
            if (eventDispatcher != null)
                eventDispatcher.DispatchEvent((uint)EventID.USER_INTERFACE_NETWORK_SESSION_PAUSE);

            var totalTime = GetGameConfig().SceneCutInTime + GetGameConfig().SceneCutOutTime;
            if (eventDispatcher == null || totalTime < 0.001f) // do not need cut
            {
                GameEngine.instance.LoadAndRun(type, param);
            }
            else
            {
                ShowCutScene(true, UIBaseScene.SceneUIRoot, delegate() 
                {
                    GameEngine.instance.LoadAndRun(type, param);
                }
                );
            }
        }

        /// <summary>
        /// If no UI root can be found even after falling back to SceneUIRoot, the callback runs
        /// immediately, so a pending load still happens.
        /// </summary>
        public static void ShowCutScene(bool cutIn, Transform uiRoot, System.Action callback)
        {
            if (uiRoot == null)
                uiRoot = UIBaseScene.SceneUIRoot;

            if (uiRoot == null)
                callback();
            else if(cutIn)
                UICutSceneController.Instance.ShowCutIn(uiRoot, GetGameConfig().SceneCutInTime, callback);
            else
                UICutSceneController.Instance.ShowCutOut(uiRoot, GetGameConfig().SceneCutOutTime, callback);
        }
        #endregion


        /// <summary>
        /// The ID is truncated to a byte, so 300 is sent as 44. It goes on the reliable sequenced
        /// channel.
        /// </summary>
        public static void SendGameMessage(int msgID)
        {
            message.C2S_RUDP_Send_Message req = new message.C2S_RUDP_Send_Message()
            {
                MsgID = (byte)msgID,
            };

            GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_SEND_MESSAGE, req, (byte)message.ChannelType.ReliableSequenced);
        }

        /// <summary>
        /// With MaxRespawnTime at or below 0 the fixed RespawnTime is used. Otherwise, take a
        /// 600000 ms match, scale start 0.5, scale end 1.0, RespawnTime 5 and Max 15. This gives a
        /// window from 300 s to 600 s; at 450 s the ratio is 0.5, the lerp gives 10 and the floor
        /// keeps 10. The first scaled call needs a non-null CurrentMatch.
        /// </summary>
        public static float GetRespawnTime()
        {
            if (GetGameConfig().MaxRespawnTime <= 0f)
            {
                return GetGameConfig().RespawnTime;
            }

            if (respawnStartTime < 0f)
            {
                respawnStartTime = GetGameConfig().respawnTimeScaleStart*CurrentMatch().GetMatchTimeMS()/1000f;
            }

            if (respawnEndTime < 0f)
            {
                respawnEndTime = GetGameConfig().respawnTimeScaleEnd*CurrentMatch().GetMatchTimeMS()/1000f;
            }

            float respawnTime = GetGameConfig().RespawnTime;
            if (GameFacade.CurrentServerTime() > respawnStartTime && respawnEndTime > respawnStartTime)
            {
                float ratio = (GameFacade.CurrentServerTime() - respawnStartTime)/(respawnEndTime - respawnStartTime);
                ratio = Mathf.Clamp01(ratio);

                respawnTime = Mathf.Floor(Mathf.Lerp(respawnTime, GetGameConfig().MaxRespawnTime, ratio));
            }

            return respawnTime;
        }

        /// <summary>
        /// Does nothing unless the current game is a MatchGame.
        /// </summary>
        public static void LeaveServerNotify()
        {
            if (CurrentGame is MatchGame)
            {
                (CurrentGame as MatchGame).LeaveServerNotify();
            }
        }

        public static int GetHomePopularValue()
        {
            if (CurrentGame is MatchGame)
            {
                return (CurrentGame as MatchGame).GetHomePopularValue();
            }
            return 0;
        }

        /// <summary>
        /// Shows the localized "not enough SP" tip, then triggers a simple in-game survey.
        /// </summary>
        public static void OnNotEnoughSp()
        {
            CurrentGameEventDispatcher().DispatchEvent((uint)EventID.USER_INTERFACE_CENTER_TIP_MESSAGE, LocManager.instance.DoLoc("WTXT_NOT_ENOUGH_SP"));
            CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TRIGGER_IN_GAME_SURVEY, SurveyType.Simple);
        }
    }
}
