using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using message;
using Player;
using Servers;
using SolneZa;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The online play issue: MatchGameClient's framing against a bare UDP socket, then the jobs
    /// against the stand-in login service and game server (in-process, free ports).
    /// </summary>
    [Collection("Player")]
    public class OnlinePlayTests : IDisposable
    {
        sealed class Session : ISessionHanlder
        {
            public readonly List<bool> Connected = new List<bool>();
            public readonly List<DisconnectedReason> Lost = new List<DisconnectedReason>();
            public void OnConnected(bool result) { Connected.Add(result); }
            public void OnDisconnected(DisconnectedReason reason) { Lost.Add(reason); }
        }

        readonly int m_MaxResends = UDPParameters.MAX_RESEND_COUNT;
        readonly double m_DeactiveTime = UDPParameters.DEFAULT_DEACTIVE_TIME;
        readonly UdpClient m_Raw = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        IPEndPoint m_Client;

        public void Dispose()
        {
            UDPParameters.MAX_RESEND_COUNT = m_MaxResends;
            UDPParameters.DEFAULT_DEACTIVE_TIME = m_DeactiveTime;
            m_Raw.Close();
        }

        static void Until(Func<bool> done, string what, Action each)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for " + what);
                each();
                Thread.Sleep(2);
            }
        }

        /// <summary>The next datagram the bare socket gets, the client updating meanwhile.</summary>
        byte[] Next(MatchGameClient client, byte kind)
        {
            while (true)
            {
                Until(() => m_Raw.Available > 0, "a datagram", client.Update);
                byte[] datagram = m_Raw.Receive(ref m_Client);
                if (datagram[0] == kind) return datagram;
            }
        }

        void RawSend(params byte[] datagram)
        {
            m_Raw.Send(datagram, datagram.Length, m_Client);
        }

        static byte[] Reliable(ushort seq, byte msgId)
        {
            byte[] seqBytes = BitConverter.GetBytes(seq);
            return new byte[] { MatchGameClient.RELIABLE, seqBytes[0], seqBytes[1], 118, 0, 0, 0, 1, msgId };
        }

        MatchGameClient Connect(Session session)
        {
            var client = new MatchGameClient(session);
            Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)m_Raw.Client.LocalEndPoint).Port));
            Next(client, MatchGameClient.CONNECT);
            RawSend(MatchGameClient.CONNECT_ACK);
            Until(() => session.Connected.Count > 0, "the connect", client.Update);
            Assert.Equal(new[] { true }, session.Connected);
            return client;
        }

        [Fact]
        public void AReliableMessageIsResentUntilAcknowledged()
        {
            MatchGameClient client = Connect(new Session());
            Assert.True(client.Send((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, new C2S_RUDP_Send_Message { MsgID = 7 }, (byte)ChannelType.ReliableSequenced));
            byte[] first = Next(client, MatchGameClient.RELIABLE);
            Assert.Equal(new byte[] { MatchGameClient.RELIABLE, 0, 0, 118, 0, 0, 0, 7 }, first);
            Assert.Equal(first, Next(client, MatchGameClient.RELIABLE));

            RawSend(MatchGameClient.ACK, 0, 0);
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(1))
            {
                client.Update();
                IPEndPoint from = null;
                while (m_Raw.Available > 0) Assert.NotEqual(MatchGameClient.RELIABLE, m_Raw.Receive(ref from)[0]);
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ReliableMessagesAreAcknowledgedAndDeliveredOnceInOrder()
        {
            var session = new Session();
            MatchGameClient client = Connect(session);
            var delivered = new List<byte>();
            client.RegisterHandler<S2C_RUDP_Send_Message>((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, msg => delivered.Add(msg.MsgID));

            RawSend(Reliable(1, 2));
            client.Update();
            Assert.Equal(new byte[] { MatchGameClient.ACK, 1, 0 }, Next(client, MatchGameClient.ACK));
            Assert.Empty(delivered);
            RawSend(Reliable(0, 1));
            RawSend(Reliable(0, 1));
            RawSend(Reliable(1, 2));
            foreach (byte seq in new byte[] { 0, 0, 1 }) Assert.Equal(new byte[] { MatchGameClient.ACK, seq, 0 }, Next(client, MatchGameClient.ACK));
            Assert.Equal(new byte[] { 1, 2 }, delivered);
            Assert.Empty(session.Lost);
        }

        [Fact]
        public void ASessionIsLostAfterItsResendLimit()
        {
            // Before the connect, MultiplePlayerGame allows 5 resends: a server that never answers
            // fails the connect after the first CONNECT and 5 more.
            UDPParameters.MAX_RESEND_COUNT = 5;
            var refused = new Session();
            var client = new MatchGameClient(refused);
            client.Connect("127.0.0.1", ((IPEndPoint)m_Raw.Client.LocalEndPoint).Port);
            for (int i = 0; i < 6; i++) Next(client, MatchGameClient.CONNECT);
            Until(() => refused.Connected.Count > 0, "the failed connect", client.Update);
            Assert.Equal(new[] { false }, refused.Connected);

            // Once connected it allows 8: a reliable message never acknowledged loses the session.
            var session = new Session();
            client = Connect(session);
            UDPParameters.MAX_RESEND_COUNT = 8;
            client.Send((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, new C2S_RUDP_Send_Message { MsgID = 7 }, (byte)ChannelType.ReliableSequenced);
            for (int i = 0; i < 9; i++) Next(client, MatchGameClient.RELIABLE);
            Until(() => session.Lost.Count > 0, "the lost session", client.Update);
            Assert.Equal(new[] { DisconnectedReason.TimeOut }, session.Lost);
            Assert.False(client.IsConnected());
        }
    }
}
