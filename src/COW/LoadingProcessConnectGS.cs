/*
 * Connects the match client to the game server address and port in GameConfig as one loading step.
 * OnStartProcess registers the connect-result handler, starts the connection and sets a deadline.
 * OnUpdateProcess keeps updating the client until the handler reports success. A failed connect, a
 * negative result or the passed deadline turns the step into an exception instead. OnCleanProcess
 * removes the handler.
 */
using System;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
	/// <summary>
	/// Load game server config and connect
	/// </summary>
	class LoadingProcessConnectGS : LoadingProcess
	{
		/// <summary>
		/// Length of the connect window, in the units of TTimeUtil.GetNowTimeS(). It is static, so
		/// a change applies to every later start.
		/// </summary>
		public static float ConnectTimeout = 10f;

		MatchGameClient m_GameClient;
		bool m_ConnectFailed = false;
		bool m_Connected = false;

		double m_ConnectTimeout;

		public LoadingProcessConnectGS(MatchGameClient gameClient)
		{
			m_GameClient = gameClient;
		}

		public override bool IsMainProcess()
		{
			return true;
		}

		protected override void OnStartProcess()
		{
			GameFacade.CurrentGameEventDispatcher().RegisterEvent((uint)EventID.CONNECT_GS_RESULT, OnGSConnectResult);

			string ip = GameConfig.GameServerAddr;
			int port = GameConfig.GameServerPort;
			try
			{
				if (!m_GameClient.Connect(ip, port))
				{
					m_ConnectFailed = true;
				}
			}
			catch (Exception exp)
			{
				BSLog.GeneralError("connect gs fail: " + exp);
				m_ConnectFailed = true;
			}

			m_ConnectTimeout = TTimeUtil.GetNowTimeS() + ConnectTimeout;
		}

		protected override EProcessStatus OnUpdateProcess()
		{
			if (TTimeUtil.GetNowTimeS() > m_ConnectTimeout)
			{
				UnityEngine.Debug.LogWarning("LoadingProcessConnectGS timeout=" + LoadingProcessConnectGS.ConnectTimeout);
				m_ConnectFailed = true;
			}

			if (m_ConnectFailed)
			{
				return EProcessStatus.Exception;
			}

			m_GameClient.Update();

			return m_Connected ? EProcessStatus.Finished : EProcessStatus.Running;
		}

		protected override void OnCleanProcess()
		{
			GameFacade.CurrentGameEventDispatcher().UnRegisterEvent((uint)EventID.CONNECT_GS_RESULT, OnGSConnectResult);
		}

		void OnGSConnectResult(params object[] data)
		{
			bool success = (bool)data[0];
			if (!success)
			{
				m_ConnectFailed = true;
				return;
			}

			m_Connected = true;
		}

	}
}
