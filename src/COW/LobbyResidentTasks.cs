/*
 * Defines the base for lobby tasks that live as components on the LobbyManager GameObject, and a
 * task that reacts to game-server disconnects. LobbyTaskNetworkGuard listens to lobby events and
 * keeps one state per network event type. It enables itself only while an event needs handling, so
 * its Update runs just then. A raised in-game disconnect offers a reconnect dialog, while a
 * refusal turns into a fatal stop that shows a failure message and logs out. Entering a stage from
 * or to no stage resets all of this.
 */
using System;
using System.Linq;
using UnityEngine;
using SolneZa;

namespace COW
{
    /// <summary>
    /// The hooks do nothing by default. LobbyManager.AddResidentTask calls OnStart, and
    /// ClearAllTasks(true) calls OnEnd.
    /// </summary>
    public class LobbyResidentTask : MonoBehaviour
    {
        public virtual ELobbyTaskType GetTaskType()
        {
            return ELobbyTaskType.None;
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnEnd()
        {
        }
    }

	class LobbyTaskNetworkGuard : LobbyResidentTask
    {
		enum ENetEventType
		{
			RUDP_GameServerDisconnect = 0,

			MAX
		}

		/// <summary>
		/// Normal means nothing to do, Raised means a dialog is still to be shown, Waiting means
		/// the dialog is open, and Failed leads to logout on the next Update.
		/// </summary>
		enum ENetState
		{
			Normal = 0,
			Raised,
			Waiting,
			Failed,
			
			MAX
		}

		struct SNetState
		{
			public ENetState NetState;
			public object[] RaiseEventParams;
		}

		/// <summary>
		/// One slot per event type, indexed by enum value and sized by ENetEventType.MAX, so a type
		/// added before MAX gets its own slot.
		/// </summary>
		SNetState[] m_arrNetEvtState = new SNetState[(int)ENetEventType.MAX];
		bool m_bIsFatal = false;
		int m_iTcpReconnectTriedTimes = 0;
		float m_fTcpReconnectElapsedTime = 0;
		
		public override ELobbyTaskType GetTaskType()
		{
			return ELobbyTaskType.Network;
		}

		ENetState GetNetStatus(ENetEventType InEventType)
		{
			return m_arrNetEvtState[(int)InEventType].NetState;
		}

		object[] GetNetEventParam(ENetEventType InEventType)
		{
			return m_arrNetEvtState[(int)InEventType].RaiseEventParams;
		}

		void SetNetStatus(ENetEventType InEventType, ENetState InStatus, object[] InRaiseEventParams = null)
		{
			m_arrNetEvtState[(int)InEventType].NetState = InStatus;
			// Params are replaced only when raising; every other state keeps the params last
			// raised.
			if(InStatus == ENetState.Raised)
			{
				m_arrNetEvtState[(int)InEventType].RaiseEventParams = InRaiseEventParams;
			}
		}
        
        void RaiseNetEvent(ENetEventType InEventType, bool InForceRetriggerEventProcess = false, params object[] InRaiseEventParams)
		{
			BSLog.GeneralLogWithFlush("[LobbyTaskNetworkGuard] Network event raised, type: " + InEventType);
			SetNetStatus(InEventType, ENetState.Raised, InRaiseEventParams);
			if(InForceRetriggerEventProcess && m_bIsFatal)
			{
				m_bIsFatal = false;
			}
			// Enabling the component is what gets Update to run on the raised state. The force
			// flag also lifts a fatal stop, which would otherwise make Update return at once.
			base.enabled = true;
		}

		void ResetAllNetStatus()
		{
			for (uint i = 0; i < (uint)m_arrNetEvtState.Length; ++i)
			{
				SetNetStatus((ENetEventType)i, ENetState.Normal);
			}

			m_bIsFatal = false;
			m_iTcpReconnectTriedTimes = 0;
			m_fTcpReconnectElapsedTime = 0;
		}

		public override void OnStart()
		{
			base.OnStart();

			LobbyManager.RegisterEvent(EventID.LOBBY_STAGE_ENTERED, OnLobbyStageChanged);
			LobbyManager.RegisterEvent(EventID.UI_NET_GAME_SERVER_DISCONNECTED, OnNetGameServerDisconnected);
            
            ResetAllNetStatus();

			// Starts disabled, since nothing is raised yet; RaiseNetEvent turns it on.
			base.enabled = false;
		}

		public override void OnEnd()
		{
			base.OnEnd();

			LobbyManager.UnregisterEvent(EventID.LOBBY_STAGE_ENTERED, OnLobbyStageChanged);
			LobbyManager.UnregisterEvent(EventID.UI_NET_GAME_SERVER_DISCONNECTED, OnNetGameServerDisconnected);
		}

		public void Update()
		{
			if (m_bIsFatal)
				return;

			// While a level loads or a cut scene is shown, the frame is skipped but the component
			// stays enabled, so the event is handled once they end.
			if (GameFacade.IsLoadingLevel || UICutSceneController.Instance.IsActive())
				return;

			bool bToShowNetFailUIAndLogout = false;
			bool bIsAsyncEvtState = true;
			string strLogoutReason = null;
			
			for(ENetEventType eEvtType = ENetEventType.RUDP_GameServerDisconnect; eEvtType < ENetEventType.MAX; ++eEvtType)
			{
				ENetState eState = GetNetStatus(eEvtType);
				if(eState == ENetState.Normal)
				{
					continue;
				}

				object[] InRaiseEventParams = GetNetEventParam(eEvtType);
                // Any state other than Normal keeps the component enabled for the next frame,
                // including Waiting while the dialog is open.
                bIsAsyncEvtState = false;
				switch(eEvtType)
				{
				case ENetEventType.RUDP_GameServerDisconnect:

                    switch (eState)
                    {
                    case ENetState.Raised:
                        // params[0] is the game type to reload; it is the disconnect event's
                        // second argument, passed on by OnNetGameServerDisconnected.
                        Type typeGame = InRaiseEventParams[0] as Type;
                        DialogManager.ShowUIDialogConfirm(result =>
                        {
                            if (result == EUIDialogResult.UIDialogResult_YES)
                            {
                                GameEngine.instance.LoadAndRun(typeGame, null);
                                SetNetStatus(ENetEventType.RUDP_GameServerDisconnect, ENetState.Normal);
                            }
                            else
                            {
                                SetNetStatus(ENetEventType.RUDP_GameServerDisconnect, ENetState.Failed);
                            }
                        }, LocManager.instance.DoLoc("TXT_INGAME_GAMESERVER_RECONNECT_Q"));
                        // Set to Waiting right after opening the dialog so later frames do not
                        // open it again. The answer then moves the state to Normal after reloading
                        // the game, or to Failed.
                        SetNetStatus(ENetEventType.RUDP_GameServerDisconnect, ENetState.Waiting);
                        break;
                    case ENetState.Failed:
                        // A refused reconnect reaches here one frame after the answer, following
                        // Raised, then Waiting, then Failed, and stops the loop with a logout.
                        bToShowNetFailUIAndLogout = true;
                        break;
                    }
					break;
				}
                if (bToShowNetFailUIAndLogout)
                {
                    SetNetStatus(eEvtType, ENetState.Failed);
                    break;
                }
			}
			
			if(bToShowNetFailUIAndLogout)
			{
				m_bIsFatal = true;
				// No case above sets a reason, so the common network-failure text id is used.
				if(strLogoutReason == null)
				{
					strLogoutReason = "TXT_COMMON_NETWORKE_FAIL_AND_TRY";
				}
				ShowNetFailureMsgAndLogout(strLogoutReason);
				base.enabled = false;
			}
			else if(bIsAsyncEvtState)
			{
				base.enabled = false;
			}
		}

		void OnLobbyStageChanged(params object[] InParams)
		{
			ELobbyStage eCurrStageId = (ELobbyStage)InParams[0];
			ELobbyStage ePrevStageId = (ELobbyStage)InParams[1];

			// A change from or to no stage puts every event back to Normal and lifts the fatal
			// stop, so the next session starts with no leftover state.
			if(eCurrStageId == ELobbyStage.ELobbyStage_None ||
				ePrevStageId == ELobbyStage.ELobbyStage_None)
			{
				ResetAllNetStatus();
			}
		}

		void ShowNetFailureMsgAndLogout(string InStrMsgLocId)
		{
			// In game, the player first sees an info dialog and is logged out when it closes.
			// Elsewhere, LobbyLogout schedules Login and shows the message there.
			if (LobbyManager.instance.IsInGameStage())
			{
				DialogManager.ShowUIDialogInfo(OnInGameNetFailDialogCallback, LocManager.instance.DoLoc(InStrMsgLocId));
			}
			else
			{
				LobbyManager.instance.LobbyLogout(InStrMsgLocId);
			}
		}

		void OnInGameNetFailDialogCallback(EUIDialogResult InDlgResult)
		{
			LobbyManager.instance.LobbyLogout();
		}

		void OnNetGameServerDisconnected(params object[] InParams)
		{
			// The first argument picks the case. For MatchLoadConnectFail the second argument is a
			// localisation id for a forced logout; for MatchInGameDisconnected everything after
			// the first argument becomes the raise params.
			switch ((EMatchGameServerDisconnectType)InParams[0])
			{
			case EMatchGameServerDisconnectType.MatchLoadConnectFail:
				string StrLogoutReason = (string)InParams[1];
				LobbyManager.instance.LobbyLogout(StrLogoutReason, true);
				break;

			case EMatchGameServerDisconnectType.MatchInGameDisconnected:
				RaiseNetEvent(ENetEventType.RUDP_GameServerDisconnect, false, InParams.Skip(1).ToArray());
				break;
			}
		}
	}
}
