using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using message;

namespace SolneZa
{
    /// <summary>
    /// The game server connection over UDP, reliable where asked. A datagram starts with its kind:
    /// CONNECT / CONNECT_ACK open the session; DATA carries one message (UInt32 id, then its
    /// bytes) that may be lost; RELIABLE carries a UInt16 sequence number before the id, is acked
    /// (ACK, the number) and resent until acked, and is handed over in sequence order; CONNECT and
    /// a reliable message are resent every RESEND_INTERVAL up to UDPParameters.MAX_RESEND_COUNT
    /// times, then the session is lost, as it is after DEFAULT_DEACTIVE_TIME without a datagram;
    /// a quiet session sends a ping message to stay alive; DISCONNECT ends it (one byte, the reason).
    /// Everything, the handlers' calls too, happens in Update, on the engine loop.
    /// </summary>
    public class MatchGameClient
    {
        public const byte CONNECT = 1;
        public const byte CONNECT_ACK = 2;
        public const byte DATA = 3;
        public const byte RELIABLE = 4;
        public const byte ACK = 5;
        public const byte DISCONNECT = 7;

        private const double RESEND_INTERVAL = 0.2;
        private const double HEARTBEAT_INTERVAL = 1.0;

        private class Pending
        {
            public byte[] Datagram;
            public double SentAt;
            public int Resends;
        }

        private readonly ISessionHanlder m_Handler;
        private readonly NetworkMessageDispatcher m_Dispatcher = new NetworkMessageDispatcher();
        private readonly Stopwatch m_Clock = Stopwatch.StartNew();
        private UdpClient m_Udp;
        private bool m_Connecting;
        private int m_ConnectResends;
        private bool m_Connected;
        private double m_LastReceivedAt;
        private double m_LastSentAt;
        private ushort m_NextSendSeq;
        private ushort m_NextRecvSeq;
        private readonly Dictionary<ushort, Pending> m_Pending = new Dictionary<ushort, Pending>();
        private readonly Dictionary<ushort, byte[]> m_Early = new Dictionary<ushort, byte[]>();

        public MatchGameClient(ISessionHanlder handler)
        {
            m_Handler = handler;
        }

        public bool IsConnected()
        {
            return m_Connected;
        }

        private double Now
        {
            get { return m_Clock.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Starts the session; the result reaches the handler's OnConnected from Update. False when
        /// the address cannot be used.
        /// </summary>
        public bool Connect(string ip, int port)
        {
            Close();
            try
            {
                m_Udp = new UdpClient();
                m_Udp.Connect(ip, port);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("MatchGameClient connect " + ip + ":" + port + " failed: " + e.Message);
                m_Udp = null;
                return false;
            }
            m_Connecting = true;
            m_ConnectResends = 0;
            m_NextSendSeq = 0;
            m_NextRecvSeq = 0;
            m_Pending.Clear();
            m_Early.Clear();
            m_LastReceivedAt = Now;
            SendRaw(new byte[] { CONNECT });
            return true;
        }

        public void RegisterHandler<T>(uint msgId, NetworkMessageDispatcher.NetworkMessageHandler<T> handler)
        {
            m_Dispatcher.RegisterHandler(msgId, handler);
        }

        /// <summary>
        /// Sends msg under msgId; sendOption ChannelType.ReliableSequenced (2) or above sends it
        /// reliably, lower values as one datagram. False when there is no session.
        /// </summary>
        public bool Send(uint msgId, UDPClientMessageBase msg, byte sendOption = 0)
        {
            if (!m_Connected)
            {
                return false;
            }
            bool reliable = sendOption >= (byte)ChannelType.ReliableSequenced;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(reliable ? RELIABLE : DATA);
            if (reliable)
            {
                writer.Write(m_NextSendSeq);
            }
            writer.Write(msgId);
            msg.Serialize(writer);
            writer.Flush();
            byte[] datagram = stream.ToArray();
            if (reliable)
            {
                m_Pending[m_NextSendSeq] = new Pending { Datagram = datagram, SentAt = Now };
                m_NextSendSeq++;
                NetworkStats.CountSent();
            }
            SendRaw(datagram);
            return true;
        }

        public void Update()
        {
            if (m_Udp == null)
            {
                return;
            }
            try
            {
                while (m_Udp != null && m_Udp.Available > 0)
                {
                    System.Net.IPEndPoint from = null;
                    byte[] datagram = m_Udp.Receive(ref from);
                    m_LastReceivedAt = Now;
                    Receive(datagram);
                }
            }
            catch (SocketException)
            {
                // A refused datagram (nobody listening yet) surfaces here; the session goes on
                // trying until its time runs out.
            }
            if (m_Udp == null)
            {
                return;
            }

            double now = Now;
            if (now - m_LastReceivedAt > UDPParameters.DEFAULT_DEACTIVE_TIME)
            {
                Lose(DisconnectedReason.TimeOut);
                return;
            }
            if (m_Connecting)
            {
                if (now - m_LastSentAt > RESEND_INTERVAL)
                {
                    // CONNECT is resent as a reliable message is, within the same limit.
                    if (UDPParameters.MAX_RESEND_COUNT >= 0 && m_ConnectResends >= UDPParameters.MAX_RESEND_COUNT)
                    {
                        Lose(DisconnectedReason.TimeOut);
                        return;
                    }
                    m_ConnectResends++;
                    SendRaw(new byte[] { CONNECT });
                }
                return;
            }
            foreach (Pending pending in m_Pending.Values)
            {
                if (now - pending.SentAt < RESEND_INTERVAL)
                {
                    continue;
                }
                if (UDPParameters.MAX_RESEND_COUNT >= 0 && pending.Resends >= UDPParameters.MAX_RESEND_COUNT)
                {
                    Lose(DisconnectedReason.TimeOut);
                    return;
                }
                pending.Resends++;
                pending.SentAt = now;
                NetworkStats.CountLost();
                SendRaw(pending.Datagram);
            }
            if (now - m_LastSentAt > HEARTBEAT_INTERVAL)
            {
                Send((uint)MatchUDPMessageID.UDP_PING, new C2S_UDP_Ping_Req { SendTickCount = Environment.TickCount });
            }
        }

        /// <summary>
        /// Ends the session, telling the server; the handler is not called.
        /// </summary>
        public void Close()
        {
            if (m_Udp == null)
            {
                return;
            }
            if (m_Connected)
            {
                SendRaw(new byte[] { DISCONNECT, (byte)DisconnectedReason.Unknown });
            }
            m_Udp.Close();
            m_Udp = null;
            m_Connected = false;
            m_Connecting = false;
        }

        private void Lose(DisconnectedReason reason)
        {
            bool wasConnected = m_Connected;
            m_Connected = false;
            m_Udp.Close();
            m_Udp = null;
            if (m_Connecting)
            {
                m_Connecting = false;
                m_Handler.OnConnected(false);
            }
            else if (wasConnected)
            {
                m_Handler.OnDisconnected(reason);
            }
        }

        private void Receive(byte[] datagram)
        {
            if (datagram.Length == 0)
            {
                return;
            }
            switch (datagram[0])
            {
                case CONNECT_ACK:
                    if (m_Connecting)
                    {
                        m_Connecting = false;
                        m_Connected = true;
                        m_Handler.OnConnected(true);
                    }
                    break;
                case DATA:
                    if (m_Connected && datagram.Length >= 5)
                    {
                        Deliver(datagram, 1);
                    }
                    break;
                case RELIABLE:
                    if (m_Connected && datagram.Length >= 7)
                    {
                        ReceiveReliable(BitConverter.ToUInt16(datagram, 1), datagram);
                    }
                    break;
                case ACK:
                    if (datagram.Length >= 3)
                    {
                        m_Pending.Remove(BitConverter.ToUInt16(datagram, 1));
                    }
                    break;
                case DISCONNECT:
                    if (m_Connected)
                    {
                        Lose(datagram.Length > 1 ? (DisconnectedReason)datagram[1] : DisconnectedReason.ServerByeBye);
                    }
                    break;
            }
        }

        /// <summary>
        /// Acks every reliable datagram (a lost ack brings it again), hands over the expected one
        /// and the ones kept that follow it, keeps those that came early and drops repeats.
        /// </summary>
        private void ReceiveReliable(ushort seq, byte[] datagram)
        {
            byte[] ack = new byte[3];
            ack[0] = ACK;
            BitConverter.GetBytes(seq).CopyTo(ack, 1);
            SendRaw(ack);

            short ahead = (short)(seq - m_NextRecvSeq);
            if (ahead < 0)
            {
                return;
            }
            if (ahead > 0)
            {
                m_Early[seq] = datagram;
                return;
            }
            // Each is counted before it is handed over, so a handler that throws does not hold
            // back the ones after it (they are acked and would not come again).
            m_NextRecvSeq++;
            Deliver(datagram, 3);
            byte[] next;
            while (m_Udp != null && m_Early.TryGetValue(m_NextRecvSeq, out next))
            {
                m_Early.Remove(m_NextRecvSeq);
                m_NextRecvSeq++;
                Deliver(next, 3);
            }
        }

        private void Deliver(byte[] datagram, int offset)
        {
            uint msgId = BitConverter.ToUInt32(datagram, offset);
            int start = offset + 4;
            int length = datagram.Length - start;
            bool handled = m_Dispatcher.Dispatch(msgId, type =>
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(datagram, start, length, false));
                if (type == typeof(BinaryReader))
                {
                    return reader;
                }
                UDPClientMessageBase msg = (UDPClientMessageBase)Activator.CreateInstance(type, true);
                msg.UnSerialize(reader);
                return msg;
            });
            if (!handled)
            {
                UnityEngine.Debug.Log("MatchGameClient: no handler for message " + msgId);
            }
        }

        private void SendRaw(byte[] datagram)
        {
            if (m_Udp == null)
            {
                return;
            }
            try
            {
                m_Udp.Send(datagram, datagram.Length);
                m_LastSentAt = Now;
            }
            catch (SocketException)
            {
            }
        }
    }
}
