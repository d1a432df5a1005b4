using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The notification channel: one TCP connection to the lobby service. A frame is the command
    /// byte, the payload length (Int32, little-endian) and the payload; the server's payloads are
    /// JSON messages, handed to the handlers registered for their command. A server that ends the
    /// session sends MTC_Disconnect with the reason byte first. Connecting, receiving and the
    /// handler's callbacks all happen in Update, on the engine loop.
    /// </summary>
    public class ServiceClient
    {
        public const int HeaderSize = 5;

        private readonly ISessionHanlder m_Handler;
        private readonly NetworkMessageDispatcher m_Dispatcher = new NetworkMessageDispatcher();
        private TcpClient m_Tcp;
        private Task m_ConnectTask;
        private bool m_Connected;
        private DisconnectedReason m_ByeReason = DisconnectedReason.Unknown;
        private readonly MemoryStream m_Received = new MemoryStream();
        private readonly byte[] m_Buffer = new byte[8192];

        public ServiceClient(ISessionHanlder handler)
        {
            m_Handler = handler;
        }

        /// <summary>
        /// Starts connecting; the result reaches the handler's OnConnected from Update. False when
        /// the attempt cannot even start.
        /// </summary>
        public bool Connect(string addr, int port)
        {
            Close(false);
            try
            {
                m_Tcp = new TcpClient();
                m_Tcp.NoDelay = true;
                m_ConnectTask = m_Tcp.ConnectAsync(addr, port);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ServiceClient connect " + addr + ":" + port + " failed: " + e.Message);
                m_Tcp = null;
                m_ConnectTask = null;
                return false;
            }
            m_ByeReason = DisconnectedReason.Unknown;
            m_Received.SetLength(0);
            return true;
        }

        public bool Send(byte cmd, byte[] data, int length)
        {
            if (!m_Connected)
            {
                return false;
            }
            byte[] frame = new byte[HeaderSize + length];
            frame[0] = cmd;
            BitConverter.GetBytes(length).CopyTo(frame, 1);
            Array.Copy(data, 0, frame, HeaderSize, length);
            try
            {
                m_Tcp.Client.Send(frame);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("ServiceClient send failed: " + e.Message);
                return false;
            }
        }

        public void RegisterHandler<T>(uint cmd, NetworkMessageDispatcher.NetworkMessageHandler<T> handler)
        {
            m_Dispatcher.RegisterHandler(cmd, handler);
        }

        public void UnregisterHandler<T>(uint cmd, NetworkMessageDispatcher.NetworkMessageHandler<T> handler)
        {
            m_Dispatcher.UnregisterHandler(cmd, handler);
        }

        public void Update()
        {
            if (m_ConnectTask != null)
            {
                // The frame waits for the connection up to its own length, as HttpManager does
                // for its answers.
                if (!((IAsyncResult)m_ConnectTask).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Time.unscaledDeltaTime)))
                {
                    return;
                }
                bool ok = m_ConnectTask.Status == TaskStatus.RanToCompletion && m_Tcp.Connected;
                m_ConnectTask = null;
                if (!ok)
                {
                    m_Tcp.Close();
                    m_Tcp = null;
                }
                m_Connected = ok;
                m_Handler.OnConnected(ok);
                return;
            }
            if (!m_Connected)
            {
                return;
            }
            bool closed = false;
            try
            {
                Socket socket = m_Tcp.Client;
                while (socket.Poll(0, SelectMode.SelectRead))
                {
                    int n = socket.Receive(m_Buffer);
                    if (n <= 0)
                    {
                        closed = true;
                        break;
                    }
                    m_Received.Write(m_Buffer, 0, n);
                }
            }
            catch (Exception)
            {
                closed = true;
            }
            DispatchFrames();
            if (closed && m_Connected)
            {
                DisconnectedReason reason = m_ByeReason;
                Close(false);
                m_Handler.OnDisconnected(reason);
            }
        }

        /// <summary>
        /// Closes the connection; with notify the handler is told as of a dropped connection
        /// (Unknown), which is how a lost channel is tried out.
        /// </summary>
        public void Close(bool notify)
        {
            bool wasConnected = m_Connected;
            m_Connected = false;
            m_ConnectTask = null;
            if (m_Tcp != null)
            {
                m_Tcp.Close();
                m_Tcp = null;
            }
            if (notify && wasConnected)
            {
                m_Handler.OnDisconnected(DisconnectedReason.Unknown);
            }
        }

        private void DispatchFrames()
        {
            byte[] data = m_Received.GetBuffer();
            int total = (int)m_Received.Length;
            int offset = 0;
            while (m_Connected && total - offset >= HeaderSize)
            {
                byte cmd = data[offset];
                int length = BitConverter.ToInt32(data, offset + 1);
                if (total - offset - HeaderSize < length)
                {
                    break;
                }
                string json = Encoding.UTF8.GetString(data, offset + HeaderSize, length);
                offset += HeaderSize + length;
                if (cmd == (byte)message.ServiceMessageTypeTCP.MTC_Disconnect)
                {
                    m_ByeReason = length > 0 ? (DisconnectedReason)data[offset - length] : DisconnectedReason.ServerByeBye;
                    continue;
                }
                if (!m_Dispatcher.Dispatch(cmd, t => JsonMapper.ToObject(json, t)))
                {
                    Debug.Log("ServiceClient: no handler for command " + cmd);
                }
            }
            byte[] rest = new byte[total - offset];
            Array.Copy(data, offset, rest, 0, rest.Length);
            m_Received.SetLength(0);
            m_Received.Write(rest, 0, rest.Length);
        }
    }
}
