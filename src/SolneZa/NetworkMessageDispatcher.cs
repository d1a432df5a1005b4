using System;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// Routes incoming messages by id to the handlers registered for that id. A handler names the
    /// type it wants; the client that dispatches turns the payload into each type asked for once.
    /// </summary>
    public class NetworkMessageDispatcher
    {
        public delegate void NetworkMessageHandler<T>(T msg);

        private class Entry
        {
            public Delegate Handler;
            public Type MessageType;
            public Action<object> Call;
        }

        private readonly Dictionary<uint, List<Entry>> m_Handlers = new Dictionary<uint, List<Entry>>();

        public void RegisterHandler<T>(uint id, NetworkMessageHandler<T> handler)
        {
            List<Entry> list;
            if (!m_Handlers.TryGetValue(id, out list))
            {
                list = new List<Entry>();
                m_Handlers.Add(id, list);
            }
            list.Add(new Entry { Handler = handler, MessageType = typeof(T), Call = o => handler((T)o) });
        }

        public void UnregisterHandler<T>(uint id, NetworkMessageHandler<T> handler)
        {
            List<Entry> list;
            if (m_Handlers.TryGetValue(id, out list))
            {
                list.RemoveAll(e => e.MessageType == typeof(T) && Equals(e.Handler, handler));
            }
        }

        /// <summary>
        /// Calls every handler of id with the payload decoded into its type. False when no handler
        /// wants the id.
        /// </summary>
        public bool Dispatch(uint id, Func<Type, object> decode)
        {
            List<Entry> list;
            if (!m_Handlers.TryGetValue(id, out list) || list.Count == 0)
            {
                return false;
            }
            Dictionary<Type, object> decoded = new Dictionary<Type, object>();
            foreach (Entry entry in list.ToArray())
            {
                object msg;
                if (!decoded.TryGetValue(entry.MessageType, out msg))
                {
                    msg = decode(entry.MessageType);
                    decoded.Add(entry.MessageType, msg);
                }
                entry.Call(msg);
            }
            return true;
        }
    }
}
