/*
 * Runs typed debug commands on the console instance: ExecuteCommand finds a method by name through
 * reflection and invokes it with the rest of the line. Awake registers the instance, lets the
 * subclass set up its commands and opens a loopback TCP listener. Update then accepts clients each
 * frame, buffers their bytes per client and runs each newline-ended line. Stop closes every client
 * and the listener on quit or destroy.
 */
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
    /// method (name in any case). Lines come over TCP to LocalAddr (127.0.0.1 and Port, 0 for a free
    /// port). The console is the game's one subclass of this, made at start or on first use of instance.
    /// </summary>
    public abstract class RemoteConsoleBase : MonoBehaviour
    {
        /// <summary>
        /// Read in Awake, so a change only affects instances made afterwards; 0 lets the system
        /// pick a port, which LocalAddr then shows.
        /// </summary>
        public static int Port = 18085;

        private static RemoteConsoleBase s_Instance;

        private TcpListener m_Listener;
        private List<TcpClient> m_Clients = new List<TcpClient>();
        private Dictionary<TcpClient, StringBuilder> m_Lines = new Dictionary<TcpClient, StringBuilder>();

        public static RemoteConsoleBase instance
        {
            get
            {
                // The first concrete subclass found in this assembly is created on a new object
                // that is kept across scene loads; with none found, null is returned.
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
            // Splitting into at most two parts keeps spaces inside the parameter, so "speed 2 3"
            // gives the command "speed" and the parameter "2 3". A blank line gives an empty first
            // part and is rejected here.
            if (parts[0].Length == 0)
            {
                return false;
            }
            // The lookup needs an instance method, public or not, that takes exactly one string;
            // IgnoreCase lets "SPEED" find CmdSpeed.
            MethodInfo method = GetType().GetMethod("Cmd" + parts[0],
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase,
                null, new Type[] { typeof(string) }, null);
            if (method == null)
            {
                Debug.LogWarning("[RemoteConsole] Unknown command: " + parts[0]);
                Send("Unknown command: " + parts[0]);
                return false;
            }
            try
            {
                // Exceptions thrown inside the command arrive wrapped in
                // TargetInvocationException; the catch reports the inner message, and the call
                // still counts as found.
                method.Invoke(this, new object[] { parts.Length > 1 ? parts[1] : string.Empty });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogWarning("[RemoteConsole] " + parts[0] + " failed: " + e.InnerException.Message);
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
                // Bound to loopback, so only processes on this device can connect; a port already
                // in use lands in the catch and leaves the console without a listener.
                m_Listener = new TcpListener(IPAddress.Loopback, Port);
                m_Listener.Start();
                LocalAddr = m_Listener.LocalEndpoint.ToString();
                Debug.Log("[RemoteConsole] Listening on " + LocalAddr);
            }
            catch (SocketException e)
            {
                m_Listener = null;
                LocalAddr = "-";
                Debug.LogWarning("[RemoteConsole] No listener: " + e.Message);
            }
        }

        private void Update()
        {
            if (m_Listener == null)
            {
                return;
            }
            // Pending and Available keep Update from blocking the frame: only connections already
            // waiting are accepted, and only bytes already received are read.
            while (m_Listener.Pending())
            {
                TcpClient client = m_Listener.AcceptTcpClient();
                m_Clients.Add(client);
                m_Lines[client] = new StringBuilder();
            }
            for (int i = m_Clients.Count - 1; i >= 0; i--)
            {
                TcpClient client = m_Clients[i];
                // A client that has left reads as ready with nothing to read.
                if (!client.Connected || (client.Available == 0 && client.Client.Poll(0, SelectMode.SelectRead)))
                {
                    client.Close();
                    m_Clients.RemoveAt(i);
                    m_Lines.Remove(client);
                    continue;
                }
                if (client.Available > 0)
                {
                    byte[] buffer = new byte[client.Available];
                    int read = client.GetStream().Read(buffer, 0, buffer.Length);
                    // A line split across reads is joined in the per-client builder until its
                    // newline arrives; text after the last newline stays for the next frame.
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

        private void OnApplicationQuit()
        {
            Stop();
        }

        private void OnDestroy()
        {
            Stop();
            // Only the current instance clears the static slot, so destroying an extra copy does
            // not lose the live console.
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        private void Stop()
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
        }
    }
}
