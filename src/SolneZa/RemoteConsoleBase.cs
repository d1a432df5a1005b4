using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Debug console: a text line "name param" runs the console's Cmd&lt;name&gt;(string param)
    /// method (name in any case). Lines come over TCP to LocalAddr (127.0.0.1 and a free port). The
    /// console is the game's one subclass of this, made on first use of instance.
    /// </summary>
    public abstract class RemoteConsoleBase : MonoBehaviour
    {
        private static RemoteConsoleBase s_Instance;

        private TcpListener m_Listener;
        private List<TcpClient> m_Clients = new List<TcpClient>();
        private Dictionary<TcpClient, StringBuilder> m_Lines = new Dictionary<TcpClient, StringBuilder>();

        public static RemoteConsoleBase instance
        {
            get
            {
                if (s_Instance == null)
                {
                    foreach (Type type in typeof(RemoteConsoleBase).Assembly.GetTypes())
                    {
                        if (type.IsSubclassOf(typeof(RemoteConsoleBase)) && !type.IsAbstract)
                        {
                            GameObject go = new GameObject(type.Name);
                            DontDestroyOnLoad(go);
                            s_Instance = go.AddComponent(type) as RemoteConsoleBase;
                            break;
                        }
                    }
                }
                return s_Instance;
            }
        }

        public string LocalAddr { get; private set; }

        public abstract void Send(string msg);

        protected abstract void CmdServerCommand(string param);

        protected abstract void InitializeConsoleCommands();

        /// <summary>
        /// Runs one command line; false when no command has that name.
        /// </summary>
        public bool ExecuteCommand(string line)
        {
            string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
            if (parts[0].Length == 0)
            {
                return false;
            }
            MethodInfo method = GetType().GetMethod("Cmd" + parts[0],
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase,
                null, new Type[] { typeof(string) }, null);
            if (method == null)
            {
                Send("Unknown command: " + parts[0]);
                return false;
            }
            try
            {
                method.Invoke(this, new object[] { parts.Length > 1 ? parts[1] : string.Empty });
            }
            catch (TargetInvocationException e)
            {
                Send("Command failed: " + e.InnerException.Message);
            }
            return true;
        }

        private void Awake()
        {
            s_Instance = this;
            InitializeConsoleCommands();
            try
            {
                m_Listener = new TcpListener(IPAddress.Loopback, 0);
                m_Listener.Start();
                LocalAddr = m_Listener.LocalEndpoint.ToString();
            }
            catch (SocketException e)
            {
                m_Listener = null;
                LocalAddr = "-";
                BSLog.GeneralWarning("[RemoteConsole] No listener: {0}", e.Message);
            }
        }

        private void Update()
        {
            if (m_Listener == null)
            {
                return;
            }
            while (m_Listener.Pending())
            {
                TcpClient client = m_Listener.AcceptTcpClient();
                m_Clients.Add(client);
                m_Lines[client] = new StringBuilder();
            }
            for (int i = m_Clients.Count - 1; i >= 0; i--)
            {
                TcpClient client = m_Clients[i];
                if (!client.Connected)
                {
                    m_Clients.RemoveAt(i);
                    m_Lines.Remove(client);
                    continue;
                }
                if (client.Available > 0)
                {
                    byte[] buffer = new byte[client.Available];
                    int read = client.GetStream().Read(buffer, 0, buffer.Length);
                    StringBuilder text = m_Lines[client].Append(Encoding.UTF8.GetString(buffer, 0, read));
                    int end;
                    while ((end = text.ToString().IndexOf('\n')) >= 0)
                    {
                        string line = text.ToString(0, end);
                        text.Remove(0, end + 1);
                        ExecuteCommand(line);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            foreach (TcpClient client in m_Clients)
            {
                client.Close();
            }
            m_Clients.Clear();
            if (m_Listener != null)
            {
                m_Listener.Stop();
                m_Listener = null;
            }
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }
    }
}
