/*
 * Keeps one TCP client session to the lobby service and retries failed connections with a growing
 * delay. ConnectToLobby stores the address and starts an attempt. The client reports back through
 * OnConnected and OnDisconnected, which set the connected, connecting, retry-count and logout
 * flags. Update must be called regularly: it ticks the client, starts a reconnect once its
 * scheduled time has passed, and when logout is flagged it dispatches the return-to-lobby event
 * and drops the client. After a successful connect, the first thing sent is the login token.
 */
using System.Text;
using UnityEngine;
using SolneZa;

namespace COW
{
    class ServiceConnectionManager : SingletonModule<ServiceConnectionManager>, ISessionHanlder
    {
        private ServiceClient m_Client = null;
        private string m_Addr;
        private int m_Port;
        private bool m_NeedLogout;
        private DisconnectedReason m_DisconnectReason;
        private bool m_Connected;
        private bool m_Connecting;
        private int m_MaxReconnectCount;
        private int m_ConnectCount;
        /// <summary>
        /// Time after which Update may start the next reconnect attempt; set by SetReconnectData
        /// from Time.time.
        /// </summary>
        private float m_ConnectAt;

        protected override void OnInit()
        {
            m_NeedLogout = false;
            m_DisconnectReason = DisconnectedReason.Unknown;
            m_Connecting = false;
            m_Connected = false;
            m_MaxReconnectCount = 5;
        }

        protected override void OnCleanup()
        {
            Debugger.Log("serviceConnectionManager.OnCleanup()");
            if (m_Client != null)
            {
                Close();
            }
        }

        public ServiceClient Client
        {
            get
            {
                return m_Client;
            }
        }

        /// <summary>
        /// Resetting the count gives a fresh lobby connection the full number of retry attempts.
        /// </summary>
        public bool ConnectToLobby(string addr, int port)
        {
            m_Addr = addr;
            m_Port = port;
            ResetReconnectData();
            return Connect();
        }

        private bool Connect()
        {
            if (m_Client == null)
            {
                m_Client = new ServiceClient(this);
            }
            // A true result only means the attempt has started; the outcome arrives later through
            // OnConnected.
            if (!m_Client.Connect(m_Addr, m_Port))
            {
                Debugger.LogWarning("connect failed immediately, try reconnect later...");
                SetReconnectData();
                return false;
            }
            m_Connecting = true;
            return true;
        }

        private void SetReconnectData()
        {
            m_Connecting = false;
            m_ConnectCount++;
            // The delay grows linearly with failures: after the first failure the count is 1 and
            // the retry waits 2 seconds, after the third it waits 6 seconds.
            m_ConnectAt = Time.time + 2f * m_ConnectCount;
        }

        private void ResetReconnectData()
        {
            m_ConnectCount = 0;
        }

        public bool IsConnected()
        {
            return m_Connected;
        }

        public bool SendMessage(message.ServiceMessageTypeTCP cmdType, TCPClientMessageBase message)
        {
            // When disconnected, this shows the network error box and returns false; a failed send
            // while connected returns false with no message.
            if (m_Connected)
            {
                byte[] bytes = message.Serialize();
                bool ret = m_Client.Send((byte)cmdType, bytes, bytes.Length);
                if (ret)
                {
                    return true;
                }
            }
            else
            {
                GameFacade.CurrentUIScene().ShowNetworkErrorMessageBox();
            }
            return false;
        }

        public bool SendBytes(byte cmd, byte[] data)
        {
            // Unlike SendMessage, this has no connected check and needs m_Client to be non-null.
            bool ret = m_Client.Send(cmd, data, data.Length);
            if (ret)
            {
                return true;
            }
            return false;
        }

        public void Update(float gameTime)
        {
            if (m_Client == null)
            {
                return;
            }

            // Logout returns before ticking the client. Clearing m_Client makes later Updates
            // return early until ConnectToLobby creates a new client.
            if (m_NeedLogout)
            {
                // 通知要退出游戏
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.RETURN_TO_LOBBY, new object[] { 0f });
                Winter.FarmManager.instance.ResetOnQuiteMatch();
                m_Client = null;
                m_NeedLogout = false;
                return;
            }

            // 正在尝试连接时不重连
            if (!m_Connecting && !m_Connected)
            {
                // Once the count reaches five, logout is flagged; the connect check below still
                // runs in the same frame, and the next Update performs the logout.
                if (m_ConnectCount >= m_MaxReconnectCount)
                {
                    Debugger.LogWarning("maximum connect attampts reached, give it up.");
                    m_NeedLogout = true;
                }

                // gameTime is compared with a value built from Time.time, so the caller must pass
                // time on that same clock.
                if (gameTime > m_ConnectAt)
                {
                    Debugger.Log("reconnecting... attempts #" + m_ConnectCount);
                    Connect();
                }
            }
            m_Client.Update();
        }

        public bool NeedLogout()
        {
            return m_NeedLogout;
        }

        public DisconnectedReason GetDisconnectionReason()
        {
            return m_DisconnectReason;
        }
        public void Close()
        {
            m_Client.Close(false);
            m_Client = null;
        }
        public void DebugDisconnect()
        {
            m_Client.Close(true);
        }
        // HANDLE TCP EVENTS
        public virtual void OnConnected(bool result)
        {
            Debugger.Log("ServiceConnectionHandler.OnConnected() result = " + result);
            if (!result)
            {
                SetReconnectData();
            }
            else
            {
                m_Connected = true;
                // 连接到服务器后做第一件事，吧token发给服务器。
                string token = HttpManager.instance.GetToken();
                byte[] msg = Encoding.UTF8.GetBytes(token);
                SendBytes((byte)message.ServiceMessageTypeTCP.MTC_LoginChecking, msg);
                ResetReconnectData();
            }
            m_Connecting = false;
        }

        public virtual void OnDisconnected(DisconnectedReason reason)
        {
            Debugger.Log("ServiceConnectionHandler.OnDisConnected() reason = " + reason);
            m_Connected = false;
            m_DisconnectReason = reason;
            // Only an Unknown reason leads to a retry. MultiLogin, InvalidClientVersion and every
            // other reason flag logout, which Update then carries out.
            switch (m_DisconnectReason)
            {
                case DisconnectedReason.Unknown:
                    SetReconnectData();
                    break;
                case DisconnectedReason.MultiLogin:
                case DisconnectedReason.InvalidClientVersion:
                    m_NeedLogout = true;
                    break;
                default:
                    Debugger.LogError("unknown disconnected reason " + reason);
                    m_NeedLogout = true;
                    break;
            }
        }
    }
}
