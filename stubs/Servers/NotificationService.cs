// Stands in for the game's notification channel (TCP). Frames are the command byte, the payload
// length (Int32, little-endian) and the payload. A client's first frame is MTC_LoginChecking with
// its session token: an unknown token is sent away (MTC_Disconnect, ServerByeBye); a known one
// binds the connection to its account, and an older connection of the same account is sent away
// as MultiLogin. The login service pushes messages (JSON) to an online account through Push.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using message;
using SolneZa;

namespace Servers
{
    public class NotificationService
    {
        private const int HeaderSize = 5;

        private readonly AccountStore m_Store;
        private readonly TcpListener m_Listener;
        private readonly Dictionary<ulong, TcpClient> m_Sessions = new Dictionary<ulong, TcpClient>();

        public int Port { get; private set; }

        public NotificationService(AccountStore store, int port)
        {
            m_Store = store;
            Port = port;
            m_Listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "NotificationService" }.Start();
        }

        public void Stop()
        {
            m_Listener.Stop();
        }

        /// <summary>
        /// Whether the account has a connection that passed the login check.
        /// </summary>
        public bool IsOnline(ulong accountId)
        {
            lock (m_Sessions)
            {
                return m_Sessions.ContainsKey(accountId);
            }
        }

        /// <summary>
        /// Sends a message (JSON) to the account's connection; false when it is not online.
        /// </summary>
        internal bool Push(ulong accountId, ServiceMessageTypeTCP cmd, object msg)
        {
            TcpClient client;
            lock (m_Sessions)
            {
                if (!m_Sessions.TryGetValue(accountId, out client))
                {
                    return false;
                }
            }
            return Send(client, (byte)cmd, Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(msg)));
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            Account account = null;
            try
            {
                NetworkStream stream = client.GetStream();
                byte cmd;
                byte[] payload;
                while (ReadFrame(stream, out cmd, out payload))
                {
                    if (account == null)
                    {
                        account = CheckLogin(client, cmd, payload);
                        if (account == null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (account != null)
                {
                    lock (m_Sessions)
                    {
                        TcpClient current;
                        if (m_Sessions.TryGetValue(account.Id, out current) && current == client)
                        {
                            m_Sessions.Remove(account.Id);
                        }
                    }
                }
                client.Close();
            }
        }

        private Account CheckLogin(TcpClient client, byte cmd, byte[] payload)
        {
            Account account = null;
            if (cmd == (byte)ServiceMessageTypeTCP.MTC_LoginChecking)
            {
                lock (m_Store.Lock)
                {
                    account = m_Store.AccountOfToken(Encoding.UTF8.GetString(payload));
                }
            }
            if (account == null)
            {
                Console.WriteLine("notification channel: login check refused");
                SendAway(client, DisconnectedReason.ServerByeBye);
                return null;
            }
            TcpClient older;
            lock (m_Sessions)
            {
                m_Sessions.TryGetValue(account.Id, out older);
                m_Sessions[account.Id] = client;
            }
            if (older != null)
            {
                SendAway(older, DisconnectedReason.MultiLogin);
                older.Close();
            }
            Console.WriteLine("notification channel: account " + account.Id + " online");
            return account;
        }

        private static void SendAway(TcpClient client, DisconnectedReason reason)
        {
            Send(client, (byte)ServiceMessageTypeTCP.MTC_Disconnect, new[] { (byte)reason });
        }

        private static bool Send(TcpClient client, byte cmd, byte[] payload)
        {
            byte[] frame = new byte[HeaderSize + payload.Length];
            frame[0] = cmd;
            BitConverter.GetBytes(payload.Length).CopyTo(frame, 1);
            payload.CopyTo(frame, HeaderSize);
            try
            {
                client.GetStream().Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool ReadFrame(Stream stream, out byte cmd, out byte[] payload)
        {
            cmd = 0;
            payload = null;
            byte[] header = new byte[HeaderSize];
            if (!ReadFully(stream, header))
            {
                return false;
            }
            cmd = header[0];
            int length = BitConverter.ToInt32(header, 1);
            if (length < 0 || length > 1 << 20)
            {
                return false;
            }
            payload = new byte[length];
            return ReadFully(stream, payload);
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }
    }
}
