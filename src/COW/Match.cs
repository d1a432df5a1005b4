/*
 * Holds one match: its players keyed by PlayerID, a state machine that runs NotStarted, Started,
 * Running or WaitingForReviving, then MatchEnd, and handlers for server messages. Init creates the
 * container object, builds the per-player updater table and enters Started. OnMatchStart arms a
 * pending delay that RunOneFrame counts down before calling Start to reach Running. SimulationTick
 * runs five updater passes over every player in a fixed order. EndMatch only raises a request
 * flag, and the next RunOneFrame shows the end popup and locks the state in MatchEnd, after which
 * ChangeMatchState ignores every further change. Most other handlers look up a player by id and
 * forward server data to it, logging and returning when the id is unknown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TsiU;
using SolneZa;
using Winter;

namespace COW
{
	class Match 
	{
		/// <summary>
		/// Localization key used by OnDelayGameEnd, which formats it with the delay in whole
		/// seconds.
		/// </summary>
		public const string DelayMatchEndMsg = "TXT_DELAY_MATCH_END";
		
		/// <summary>
		/// Declaration order matters: RegisterMatchStartCallback compares these values as integers,
		/// treating anything after Started as already started.
		/// </summary>
		protected enum MatchState
		{
			NotStarted,
			Started,
			Running,
			WaitingForReviving,
			MatchEnd,
		}
		
		/// <summary>
		/// Indexes into m_PlayerUpdaters; NB sizes that array, so it must stay last and new passes
		/// go before it.
		/// </summary>
		protected enum EPlayerUpdater
		{
			Controller,
			AI,
			Behavior,
			Kinematics,
			Post,
			
			NB
		};
		
		/// <summary>
		/// Ping change in milliseconds that must be exceeded before OnPingRecved reports a new ping
		/// to the server.
		/// </summary>
		public static int BroadcastPingThreshold = 10;
		
		protected MatchState				m_State;
		/// <summary>
		/// Seconds left before Start; -1 means OnMatchStart has not arrived yet, and RunOneFrame
		/// keeps waiting in Started.
		/// </summary>
		protected float						m_PendingStartTime;
		/// <summary>
		/// Created on first queued callback; drained and cleared when the state first becomes
		/// Running.
		/// </summary>
		protected List<Action>				m_MatchStartCallbacks;
		protected TeamManager				m_TeamManager					= new TeamManager();
		/// <summary>
		/// Stays Invalid until EndMatch copies the winner from the server message.
		/// </summary>
		private ETeamID						m_WinningTeam					= ETeamID.Invalid;
		protected GameObject				m_MatchContainer;
		protected Player					m_LocalPlayer;
		protected Dictionary<PlayerID, Player> m_Players;
		public ETeamID						LocalTeamID;
		protected EGameModeType				ModeType;
		protected GameModeConfig			ModeConfig;
		protected UIModelMatch				m_UIModelMatch;
		/// <summary>
		/// One-shot flags for the close-to-end and end countdown helpers; once set, those helpers
		/// do nothing.
		/// </summary>
		protected bool						m_HasWarnedClostToMatchEnd;
		protected bool						m_HasStartedCountDown;
		public static float					EndGamePullCameraScale			= 1.2f;
		
		/// <summary>
		/// Set by EndMatch and consumed by RunOneFrame; it makes IsMatchEnded true before the state
		/// has changed.
		/// </summary>
		private bool						m_HasMatchEndRequest;

		/// <summary>
		/// Filled by InitPlayerUpdater during Init, so SimulationTick requires Init to have run
		/// first.
		/// </summary>
		protected PlayerUpdater[]           m_PlayerUpdaters;

        protected delegate void PlayerUpdater(Player p, float gameTime, float deltaTime);
		
		/// <summary>
		/// Baseline for the threshold test in OnPingRecved; it is updated on every call, not just
		/// when a report is sent.
		/// </summary>
		public int							m_LastPingMs					= 0;
		
		#region Public Methods
		/// <summary>
		/// Protected, so instances come from CreateMatch&lt;T&gt; through a subclass with a public
		/// parameterless constructor.
		/// </summary>
		protected Match()
		{
			m_Players			= new Dictionary<PlayerID, Player>();
			m_LocalPlayer		= null;
			
			m_State				= MatchState.NotStarted;
			m_PendingStartTime	= -1.0f;
		}
		
		public void SetLocalTeamID(ETeamID id)
		{
			LocalTeamID = id;
		}
		
		public void SetModeAndConfig(EGameModeType mode, GameModeConfig config)
		{
			ModeType	= mode;
			ModeConfig	= config;
		}
		
		/// <summary>
		/// m_UIModelMatch is assigned only by the countdown helpers in this class, so one of them
		/// must have run before this is called.
		/// </summary>
		public float GetMatchTimeMS()
		{
			return m_UIModelMatch.MatchTimeMS;
		}
		#endregion

		#region Public Events
		public event Action<float, float>	OnPreSimulationTick;
		#endregion

		#region Public Properties
		public bool IsMatchEnded 
		{
			// Turns true as soon as EndMatch flags a request, one frame before RunOneFrame
			// switches the state to MatchEnd.
			get { return m_HasMatchEndRequest || m_State == MatchState.MatchEnd; }
		}
		
		public bool LocalPlayerWins
		{
			get { return m_WinningTeam == LocalTeamID; }
		}
		#endregion

		#region Public Funcitons
		/// <summary> Static creation function </summary>
		public static Match CreateMatch<T>() where T : Match, new()
		{
			return new T();
		}
		
		/// <summary> Interface beginning the match </summary>
		public virtual void Init()
		{
			m_HasMatchEndRequest = false;
		
			m_MatchContainer	= new GameObject("MatchContainer");
			
			FarmManager farmManager = FarmManager.instance;
			farmManager.InitOnMapLoaded();
			
			InitPlayerUpdater();
			ChangeMatchState(MatchState.Started);
			
			GameFacade.DispatchEvent(EventID.MATCH_INIT);
		}
		
		public virtual void Start()
		{
			ChangeMatchState(MatchState.Running);
		}
		
		/// <summary>
		/// After this, m_Players is null, so the lookup and iteration methods must not be called
		/// again.
		/// </summary>
		public void Destroy()
		{
			if (m_Players != null)
			{
				m_Players.Clear();
				m_Players = null;
			}
			
			if (m_MatchContainer != null)
			{
				GameObject.Destroy(m_MatchContainer);
				m_MatchContainer = null;
			}
		}
		
		/// <summary>True if match state is running or waitingforreviving</summary>
		public bool IsRunning()
		{
			return (m_State == MatchState.Running || m_State == MatchState.WaitingForReviving);
		}
		
		public bool HasStarted()
		{
			return (m_State != MatchState.NotStarted);
		}
		
		/// <summary>True if match has been initialized(match state >= started) and hasn't end(match state < matchend)</summary>
		public bool IsStartedOrRunning()
		{
			return (m_State == MatchState.Started || IsRunning());
		}
		
		/// <summary>True if match state is running</summary>
		public bool IsInGame()
		{
			return (m_State == MatchState.Running);
		}
		
		/// <summary>True if match state is waitingforreviving</summary>
		public bool IsWaitingForReviving()
		{
			return (m_State == MatchState.WaitingForReviving);
		}
		
		/// <summary>True if match state is matchend</summary>
		public bool IsMatchEnd()
		{
			return (m_State == MatchState.MatchEnd);
		}
		
		/// <summary>
		/// MatchEnd is terminal and same-state calls are no-ops, so the Running side effects happen
		/// once. For example, a second Start call returns early without resetting timers again.
		/// </summary>
		protected void ChangeMatchState(MatchState newState)
		{
			if (m_State == MatchState.MatchEnd || m_State == newState)
			{
				return;
			}
			
			// Timers, reconnect tick, queued callbacks, the counters and the farm are all handled
			// while m_State still holds the old value; it is assigned only at the end.
			if (newState == MatchState.Running)
			{
				GameFacade.CurrentGame.ResetGameTimers();
				GameFacade.CurrentGameSimulationTimer().ResetReconnectTick();
				
				if (m_MatchStartCallbacks != null)
				{
					foreach (Action callback in m_MatchStartCallbacks)
					{
						callback.Invoke();
					}
					m_MatchStartCallbacks.Clear();
				}

				SolneZa.FPSCounter.instance.MatchStarted();
				SolneZa.PingCounter.instance.MatchStarted();

				FarmManager.instance.OnMatchStart();
			}
			
			m_State = newState;
		}
		
		/// <summary>Callback to be called immediately if the match has started, else the next time the match starts</summary>
		public void RegisterMatchStartCallback(Action callback)
		{
			// Running, WaitingForReviving and MatchEnd all compare greater than Started, so in
			// those states the callback runs at once; in NotStarted or Started it is queued until
			// Running.
			if ((int)m_State > (int)MatchState.Started)
			{
				callback();
			}
			else
			{
				if (m_MatchStartCallbacks == null)
				{
					m_MatchStartCallbacks = new List<Action>();
				}
			
				m_MatchStartCallbacks.Add(callback);
			}
		}
		
		public Player GetLocalPlayer()
		{
			return m_LocalPlayer;
		}
		
		public Dictionary<PlayerID, Player> GetPlayers()
		{
			return m_Players;
		}
		

		/// <summary>
		/// INVALID short-circuits to null; any other unknown id also yields null through
		/// TryGetValue.
		/// </summary>
		public Player GetPlayer(PlayerID playerID)
		{
			if (playerID == PlayerID.INVALID)
			{
				return null;
			}

			Player player = null;
			m_Players.TryGetValue(playerID, out player);
			return player;
		}
		
		public int GetPlayerCount()
		{
			return m_Players.Count;
		}

		/// <summary>
		/// Updates all match objects
		/// </summary>
		public virtual void SimulationTick(float gameTime, float deltaTime)
		{
			if (OnPreSimulationTick != null)
			{
				OnPreSimulationTick(gameTime, deltaTime);
			}
			
			IteratePlayerDo(gameTime, deltaTime, m_PlayerUpdaters[(int)EPlayerUpdater.Controller]);
			IteratePlayerDo(gameTime, deltaTime, m_PlayerUpdaters[(int)EPlayerUpdater.AI]);
			IteratePlayerDo(gameTime, deltaTime, m_PlayerUpdaters[(int)EPlayerUpdater.Behavior]);
			IteratePlayerDo(gameTime, deltaTime, m_PlayerUpdaters[(int)EPlayerUpdater.Kinematics]);
			IteratePlayerDo(gameTime, deltaTime, m_PlayerUpdaters[(int)EPlayerUpdater.Post]);
		}
		
		#endregion

		#region Private Functions

		/// <summary>
		/// Remaining time is max(0, MatchTimeMS/1000 - server time), and under one second counts as
		/// a timeout. For example, MatchTimeMS 120000 at server time 119.5 leaves 0.5 and shows the
		/// timeout text, while server time 100 leaves 20 and shows the match-over text. The current
		/// UI scene must be a UIInGameScene.
		/// </summary>
		private void ProcessEndMatchRequest()
		{
			if (m_State != MatchState.MatchEnd)
			{
				float currentTime = GameFacade.CurrentServerTime();
				float deltaTime = Mathf.Max(0.0f, m_UIModelMatch.MatchTimeMS / 1000f - GameFacade.CurrentServerTime());

				bool isTimeout = deltaTime < 1.0f;

				string txtKey = isTimeout ? "TXT_MATCH_END_TIMEOUT" : "TXT_MATCH_END_MATCHOVER";

				(GameFacade.CurrentUIScene() as UIInGameScene).ShowPopupMessage(TSingleton<LocManager>.instance.DoLoc(txtKey));

				ChangeMatchState(MatchState.MatchEnd);
			}
		}
		
		/// <summary>
		/// Fires the game-over COUNT_DOWN once, when remaining time is at most GameEndCountDownTime
		/// + 1.85. With a configured 10 it fires at 11.85 seconds left. A non-positive config just
		/// sets the flag without an event.
		/// </summary>
		private void TryStartMatchEndCountDown()
		{
			if (!m_HasStartedCountDown)
			{
				if (m_UIModelMatch == null)
				{
					m_UIModelMatch	= SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
				}
				
				float deltaTime		= Mathf.Max(0.0f, m_UIModelMatch.MatchTimeMS / 1000f - GameFacade.CurrentServerTime());
				
				if (!m_HasStartedCountDown)
				{
					if (ModeConfig.GameEndCountDownTime > 0)
					{
						if (deltaTime <= ModeConfig.GameEndCountDownTime + 1.85)
						{
							GameFacade.DispatchEvent(EventID.COUNT_DOWN, deltaTime, true, EUICountDownStyle.GameOver);
							m_HasStartedCountDown = true;
						}
					}
					else
					{
						m_HasStartedCountDown = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Once remaining time drops to WarnCloseToEndTime, starts raising the music pitch over
		/// BgmPitchTime, converted from milliseconds to seconds. A non-positive config marks the
		/// warning done without any effect.
		/// </summary>
		private void TryStartCloseToMatchEndCountDown()
		{
			if (!m_HasWarnedClostToMatchEnd)
			{
				if (m_UIModelMatch == null)
				{
					m_UIModelMatch	= SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
				}
				
				float deltaTime		= Mathf.Max(0.0f, m_UIModelMatch.MatchTimeMS / 1000f - GameFacade.CurrentServerTime());
				
				if (!m_HasWarnedClostToMatchEnd)
				{
					if (ModeConfig.WarnCloseToEndTime > 0)
					{
						if (deltaTime <= ModeConfig.WarnCloseToEndTime)
						{
							SceneBgm bgm = SceneBgm.Instance;
							if (bgm != null && bgm.enabled)
							{
								bgm.StartIncreasePitchInTime(ModeConfig.BgmPitchTime / 1000f);
							}
							m_HasWarnedClostToMatchEnd = true;
						}
					}
					else
					{
						m_HasWarnedClostToMatchEnd = true;
					}
				}
			}	
		}
		
		/// <summary>
		/// In Started, this waits until OnMatchStart sets a non-negative delay, then subtracts
		/// deltaTime each frame and calls Start when it reaches zero. A delay of 3.0 with
		/// 0.5-second frames starts on the sixth frame. A delay of 0 starts on the first frame.
		/// </summary>
		public virtual void RunOneFrame(float gameTime, float deltaTime)
		{
			if (m_State == MatchState.Started)
			{
				if (m_PendingStartTime < 0.0f)
				{
					return;
				}
				
				m_PendingStartTime -= deltaTime;
				if (m_PendingStartTime <= 0.0f)
				{
					Start();
				}
				else
				{
					return;
				}
				
				gameTime = 0.0f;
			}

			// End requests are handled here rather than in EndMatch. The flag is cleared
			// afterwards so the popup appears once.
			if (m_HasMatchEndRequest)
			{
				ProcessEndMatchRequest();
				
				m_HasMatchEndRequest = false;
			}
		}
		#endregion

		#region EndMatch
		/// <summary>
		/// Coroutine that waits delay seconds before entering the result screen.
		/// </summary>
		IEnumerator WaitAndEndGame(float delay, bool win, bool lose)
		{
			yield return new WaitForSeconds(delay);
			LobbyManager.instance.EnterGameResult(win, lose);
		}

		/// <summary>
		/// Ignored unless the match is Started, Running or WaitingForReviving. It records the
		/// winner and flags the request; the state change happens in the next RunOneFrame.
		/// </summary>
		public void EndMatch(message.S2C_RUDP_MatchEnd_Res msg)
		{
			Debugger.Log("@@@@ Match.EndMatch() state=" + m_State + ", time="+ Time.time);

			if (!IsStartedOrRunning())
			{
				return;
			}

			m_HasMatchEndRequest = true;
			m_WinningTeam		= (ETeamID)msg.WinningTeam;

			SolneZa.FPSCounter.instance.MatchEnded();
			SolneZa.PingCounter.instance.MatchEnded();
		}

		public void UpdateTeamScore()
		{

		}

		/// <summary> Interface ending the match </summary>
		public void ExitMatch()
		{
			ChangeMatchState(MatchState.MatchEnd);
		}
		#endregion
		
		#region Player Management
		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so callers check ContainsKey first. PLAYER_ADD
		/// is dispatched after insertion, so listeners can already find the player through
		/// GetPlayer.
		/// </summary>
		private void SetPlayerCommon(Player p)
		{
			p.EnableController();
			
			PlayerID newPlayerID		= p.PlayerID;

			m_TeamManager.AddPlayer(p);
			m_Players.Add(newPlayerID, p);

			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.PLAYER_ADD, newPlayerID, p);
		}

		/// <summary>
		/// Creates a PlayerBlind with all appearance values zero; a duplicate id logs a warning and
		/// returns null.
		/// </summary>
		public Player AddBlindPlayer(ulong userID, PlayerID playerID, ETeamID teamID, ushort heroID)
		{
			if (m_Players.ContainsKey(playerID))
			{
				Debugger.LogWarning("Duplicated player id");
				return null;
			}

			Player player = Player.CreatePlayer<PlayerBlind>(GetContainer(), userID, playerID, teamID, heroID, 0, 0, 0, 0, 0);

			SetPlayerCommon(player);

			return player;
		}

		/// <summary>Adds a new player into the match, by an id, pod and team, and sets it to be the local player if so</summary>
		public Player AddPlayer(ulong userID, PlayerID playerID, ETeamID teamID, ushort heroID, object syncInfo = null)
		{
			if (m_Players.ContainsKey(playerID))
			{
				Debugger.LogWarning("Duplicated player id");
				return null;
			}

			bool isLocal				= Player.IsLocalPlayer(userID, playerID);
			Player newPlayer;

			if (GameFacade.IsOnlineGame())
			{
				var syncPlayerInfo		= (message.S2C_RUDP_PlayerJoin_Res)syncInfo;
				newPlayer				= Player.CreatePlayer<PlayerNetwork>(GetContainer(), userID, playerID, teamID, heroID,
					syncPlayerInfo.Player.Gender, syncPlayerInfo.Player.EyeID, syncPlayerInfo.Player.SkinID, syncPlayerInfo.Player.HairID, syncPlayerInfo.Player.ClothesID);
			}
			else
			{
				UIModelLogin loginModel	= SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
				newPlayer				= Player.CreatePlayer<Player>(GetContainer(), userID, playerID, teamID, heroID,
					loginModel.Gender, loginModel.AvatarEyeID, loginModel.AvatarSkinID, loginModel.AvatarHairID, loginModel.AvatarClothesID);
			}

			// Sync-capable players receive the raw syncInfo with isGotUserInfo false.
			if (newPlayer is IPlayerNetworkSyncModule)
			{
				bool isGotUserInfo = false;
				((IPlayerNetworkSyncModule)newPlayer).SyncProperties(syncInfo, isGotUserInfo);
			}

			// The local player becomes the camera target, and the camera snaps to it at once.
			if (isLocal)
			{
				m_LocalPlayer = newPlayer;

				FollowCamera camera		= FollowCamera.instance;
				camera.Target			= m_LocalPlayer.gameObject.transform;
				camera.SnapToTarget();
			}

			SetPlayerCommon(newPlayer);

			return newPlayer;
		}

		/// <summary>
		/// PLAYER_DEL is dispatched before removal so listeners can still look the player up. The
		/// player is then marked dead, removed from the dictionary and its GameObject destroyed.
		/// Returns false for an unknown id.
		/// </summary>
		public bool DelPlayer(PlayerID playerID)
		{
			Player playerToDestroy;
			if (!m_Players.TryGetValue(playerID, out playerToDestroy))
			{
				SolneZa.BSLog.GeneralError("DelPlayer: no player found");
				return false;
			}
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.PLAYER_DEL, playerID, playerToDestroy);
				playerToDestroy.Dead();
			m_Players.Remove(playerID);
			GameObject.Destroy(playerToDestroy.gameObject);

			return true;
		}

		public void OnPlayerDead(PlayerID playerID)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("OnPlayerDead: no player found");
				return;
			}
			targetPlayer.Dead();
		}

		public void OnPlayerRespawned(uint tickCount, PlayerID playerID, Vector3 InPosition)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("OnPlayerRespawned: no player found");
				return;
			}

			targetPlayer.OnRespawn(tickCount, InPosition);
		}

		public void PushPlayerSyncedStateData(message.PSyncedPlayerState syncedState, uint tickCount)
		{
			IPlayerNetworkSyncModule playerSynMod = GetSyncModuleFromID(syncedState.PlayerID);
			if (playerSynMod == null)
			{
				SolneZa.BSLog.GeneralError("[PushPlayerSyncedStateData]wrong id:{0}", syncedState.PlayerID);
				return;
			}

			playerSynMod.PushPlayerSyncedStateData(syncedState, tickCount);
		}
		#endregion  //Player

		#region Player iteration
		/// <summary>
		/// Each slot wraps one Player update method; the array is sized by NB.
		/// </summary>
		private void InitPlayerUpdater()
		{
			m_PlayerUpdaters = new PlayerUpdater[(int)EPlayerUpdater.NB];
			m_PlayerUpdaters[(int)EPlayerUpdater.Controller]	= (Player p, float gameTime, float deltaTime) => { p.UpdateController(gameTime, deltaTime); };
			m_PlayerUpdaters[(int)EPlayerUpdater.AI]			= (Player p, float gameTime, float deltaTime) => { p.UpdateAI(gameTime, deltaTime); };
			m_PlayerUpdaters[(int)EPlayerUpdater.Behavior]		= (Player p, float gameTime, float deltaTime) => { p.UpdateBehavior(gameTime, deltaTime); };
			m_PlayerUpdaters[(int)EPlayerUpdater.Kinematics]	= (Player p, float gameTime, float deltaTime) => { p.UpdateKinematics(gameTime, deltaTime); };
			m_PlayerUpdaters[(int)EPlayerUpdater.Post]			= (Player p, float gameTime, float deltaTime) => { p.PostUpdate(gameTime, deltaTime); };
		}

		/// <summary>
		/// Enumerates the dictionary, so an updater must not add or remove players; Dictionary
		/// throws InvalidOperationException if it is modified during enumeration.
		/// </summary>
		protected void IteratePlayerDo(float gameTime, float deltaTime, PlayerUpdater updater)
		{
			foreach (KeyValuePair<PlayerID, Player> p in m_Players)
			{
				updater(p.Value, gameTime, deltaTime);
			}
		}

		public void IteratePlayerDo(Action<Player> action)
		{
			foreach (KeyValuePair<PlayerID, Player> p in m_Players)
			{
				action(p.Value);
			}
		}

		private Transform GetContainer()
		{
			return m_MatchContainer.transform;
		}
		#endregion  //Player

		#region S2C Facade
		public void OnPlayerJoinDone(message.S2C_RUDP_PlayerJoin_Done_Res msg)
		{
			// Compares against the local player's id as a byte, so a local player must already
			// have been added.
			if (msg.PlayerID == (byte)GetLocalPlayer().PlayerID)
			{
				GameFacade.DispatchEvent(EventID.PLAYER_JOIN_DONE);
                SolneZa.BSLog.GeneralLog("join done!!!");
            }
		}

		/// <summary>
		/// Converts milliseconds to seconds, for example 2500 becomes 2.5, and this arms the
		/// countdown in RunOneFrame. Zero still arms an immediate start, but no pending event is
		/// dispatched. A positive server tick count realigns the simulation timer for a reconnect.
		/// </summary>
		public void OnMatchStart(uint pendingMs, int serverTickCount)
		{
			m_PendingStartTime = (float)pendingMs / 1000.0f;

			if (m_PendingStartTime > 0.0f)
			{
				GameFacade.DispatchEvent(EventID.MATCH_PENDING_START, m_PendingStartTime);
			}

			if (serverTickCount > 0)
			{
				GameFacade.CurrentGameSimulationTimer().ReconnectTick(serverTickCount);
			}
		}

		/// <summary>
		/// Ignores other users' AI; for the local user it only checks that the player exists.
		/// </summary>
		public void OnAddAI(ulong userID, PlayerID playerID)
		{
			if (userID != GameFacade.LocalPlayerUserID)
			{
				return;
			}

			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("no player found {0}", playerID);
				return;
			}
		}

		/// <summary>
		/// Same check as OnAddAI: only the local user's players are looked up, and a missing one is
		/// logged.
		/// </summary>
		public void OnDelAI(ulong userID, PlayerID playerID)
		{
			if (userID != GameFacade.LocalPlayerUserID)
			{
				return;
			}

			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("no player found {0}", playerID);
				return;
			}
		}

        /// <summary>
        /// Uses 2D distance against the search radius plus the target's attackable radius. With
        /// radius 2 and attackable 0.5, a player 2.4 away is included.
        /// </summary>
        public void IteratePlayerInRange(Vector3 pos, float radius, Action<Player> callback)
        {
            foreach (KeyValuePair<PlayerID, Player> p in m_Players)
            {
                if (MathUnity.GetDistance2D(pos, p.Value.Position) <= (radius + p.Value.GetAttackableRadius()))
                {
                    callback(p.Value);
                }
            }
        }

        /// <summary>
        /// Returns null for ids above MAXPLAYERID, for unknown players and for players that do not
        /// implement the sync interface. It reads the current match rather than this instance.
        /// </summary>
        public static IPlayerNetworkSyncModule GetSyncModuleFromID(byte id)
		{
			IPlayerNetworkSyncModule playerSynMod = null;
			if (id <= (byte)PlayerID.MAXPLAYERID)
			{
				Player targetPlayer = GameFacade.CurrentMatch().GetPlayer((PlayerID)id);
				if (targetPlayer != null)
				{
					playerSynMod = targetPlayer as IPlayerNetworkSyncModule;
				}
			}
			return playerSynMod;
		}

		/// <summary>
		/// timeMs/1000 is integer division, so 2500 ms appears as 2 seconds.
		/// </summary>
		public void OnDelayGameEnd(uint timeMs)
		{
			GameFacade.DispatchEvent(EventID.DELAY_GAMEEND, timeMs);

			string msg = TSingleton<LocManager>.instance.DoLoc(DelayMatchEndMsg, timeMs / 1000);
			GameFacade.DispatchEvent(EventID.RECEIVED_GAME_MESSAGE, GameMessageType.Default, msg);
		}



		/// <summary>
		/// Reports only changes greater than the threshold. With a last ping of 40, a new 55 is
		/// sent because the change is 15, while 48 is not sent but still becomes the new baseline.
		/// The value is capped at 65535 to fit the ushort field.
		/// </summary>
		public void OnPingRecved(int pingValue)
		{
			if (Mathf.Abs(m_LastPingMs - pingValue) > BroadcastPingThreshold)
			{
				message.C2S_UDP_PING_TIME msg = new message.C2S_UDP_PING_TIME() { TimeMs = (ushort)Mathf.Min(pingValue, 65535) };
				GameFacade.Send((ushort)message.MatchUDPMessageID.UDP_UPDATE_PING_TIME, msg);
			}
			
			m_LastPingMs = pingValue;
		}

		/// <summary>
		/// Locally hosted players always show a ping of 0.
		/// </summary>
		public void OnUpdatePingTime(PlayerID playerID, ushort timeMs)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("no player found {0}", playerID);
				return;
			}

			targetPlayer.PingTime = targetPlayer.IsLocalHosted ? (ushort)0 : timeMs;
		}


		/// <summary>
		/// Any exception is logged and stops the loop, so slots after a failing one stay unchanged.
		/// </summary>
		public void OnPlayerInventoryChangeNTF(PlayerID playerID, message.Inventory_Slot_Item[] slots)
		{
			try
			{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("[OnPlayerInventoryChangeNTF]no player found {0}", playerID);
				return;
			}
			
			for (int i=0;i<slots.Length;++i)
			{
				targetPlayer.GetInventory().SetItemDirect((int)slots[i].Slot, (uint)slots[i].InventoryItem.ItemDataID, (uint)slots[i].InventoryItem.Param1, slots[i].InventoryItem.LevelList, slots[i].InventoryItem.CountList);
			}
			}
			catch (Exception ex)
			{
				SolneZa.BSLog.GeneralError("[OnPlayerInventoryChangeNTF]{0}, {1}", ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// If the id does not resolve to a FurnitureHolder, fh is null and the resulting exception
		/// is logged by the catch.
		/// </summary>
		public void OnFurnitureInventoryChangeNTF(ushort InteractGlobalUniqueID, message.Inventory_Slot_Item[] slots)
		{
			try
			{
				FurnitureHolder fh = InteractEntity.GetInteractEntityHolder(InteractGlobalUniqueID) as FurnitureHolder;
			for (int i = 0; i<slots.Length; ++i)
			{
				fh.SetInventoryItemDirect(slots[i].Slot, slots[i].InventoryItem.ItemDataID, slots[i].InventoryItem.Param1, slots[i].InventoryItem.LevelList, slots[i].InventoryItem.CountList);
			}
			}
			catch (Exception ex)
			{
				SolneZa.BSLog.GeneralError("[OnFurnitureInventoryChangeNTF]{0}, {1}", ex.Message, ex.StackTrace);
			}

		}

		/// <summary>
		/// An item in use is scheduled for destruction once its use ends. Otherwise the slot is
		/// rewritten with the same data id and the new durability as its parameter.
		/// </summary>
		public void OnPlayerInventoryDurabilityChangeNTF(PlayerID playerID, byte slot, byte durability)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("[OnPlayerInventoryDurabilityChangeNTF]no player found {0}", playerID);
				return;
			}

			ItemBase item = targetPlayer.GetInventory().GetBySlot(slot);
			if (item.IsBeingUsed())
			{
				item.DestroyAfterUseDone();
			}
			else
			{
				targetPlayer.GetInventory().SetItemDirect((int)slot, (uint)item.GetDataID(), (uint)durability, null, null);
			}
		}

		/// <summary>
		/// Only locally hosted players refill their can; the slot must hold a ToolEntity.
		/// </summary>
		public void OnPlayerWaterCanFilled(PlayerID playerID, uint slot)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("[OnPlayerWaterCanFilled]no player found {0}", playerID);
				return;
			}

			if (!targetPlayer.IsLocalHosted)
			{
				return;
			}

			ToolEntity tooObj = targetPlayer.GetInventory().GetBySlot((int)slot) as ToolEntity;
			if (tooObj == null)
			{
				SolneZa.BSLog.GeneralError("[OnPlayerWaterCanFilled]wrong tool slot {0}", slot);
				return;
			}

			tooObj.RecoverSizeToCapacity();
		}

		/// <summary>
		/// Rotation comes from the direction from the player to the drop position. An unknown
		/// building id does nothing. Network players get their third-person hand item shown again.
		/// </summary>
		public void OnPlayerDropBuilding(PlayerID playerID, ushort UniqueID, Vector3 pos)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralError("[OnPlayerDropBuilding]no player found {0}", playerID);
				return;
			}

			Building pBuilding = TSingleton<MatchGridManager>.instance.GetBoxElement(UniqueID) as Building;
			if (pBuilding != null)
			{
				EBoxRotType rot = BoxElement.GetRotTypeByForward(pos - targetPlayer.Position);
				pBuilding.OnDropDown(pos, rot);
				targetPlayer.GetHoldGroup().Clear();

				var playerNetwork = targetPlayer as PlayerNetwork;
				if (playerNetwork != null)
				{
					playerNetwork.SetItemIn3PHandActive(true);
				}
			}
		}

		/// <summary>
		/// Only remote players are updated here, since the local player has already changed grid on
		/// its side.
		/// </summary>
		public void OnPlayerMapChange(PlayerID playerID, byte mapID)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("[OnPlayerMapChange]no player found {0}", playerID);
				return;
			}

			if (targetPlayer.IsLocalHosted)
			{
				return;			//victim player has done locally
			}

			targetPlayer.CurrentMatchGrid = TSingleton<MatchGridManager>.instance.FindMatchGridByMapID(mapID);
		}

		/// <summary>
		/// Each entry passes both the new and the old experience to the skill set.
		/// </summary>
		public void OnPlayerSkillChange(message.S2C_RUDP_UpdateSkills msg)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue((PlayerID)msg.PlayerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("[OnPlayerSkillChange]no player found {0}", msg.PlayerID);
				return;
			}
			
			foreach (message.PSingleSkillExp skExp in msg.SkillsValue)
			{
				targetPlayer.SkillSet.SetSkillExpForAdding(skExp.ExpID, skExp.ExpValue, skExp.ExpValueOld);
			}
		}

		/// <summary>
		/// Forwards the text to the player's local talk display.
		/// </summary>
		public void OnGSTalk(PlayerID playerID, string Content)
		{
			Player targetPlayer;
			if (!m_Players.TryGetValue(playerID, out targetPlayer))
			{
				SolneZa.BSLog.GeneralWarning("[OnGSTalk]no player found {0}", playerID);
				return;
			}

			targetPlayer.GSTalkLocal(Content);
		}
		#endregion  //S2C Facade
	}
}
