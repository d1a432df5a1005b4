using System;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// Calls the handlers registered for an event id, in registration order, with the values given
    /// to DispatchEvent. Ids are uints; enum ids (EventID) are taken by their numeric value.
    /// </summary>
    public class EventDispatcher
    {
        public delegate void EventHandler(params object[] data);

        private readonly Dictionary<uint, List<EventHandler>> m_Handlers = new Dictionary<uint, List<EventHandler>>();

        /// <summary>
        /// A handler registered twice for one id is called twice.
        /// </summary>
        public void RegisterEvent(uint eventID, EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            List<EventHandler> list;
            if (!m_Handlers.TryGetValue(eventID, out list))
            {
                list = new List<EventHandler>();
                m_Handlers.Add(eventID, list);
            }
            list.Add(handler);
        }

        public void RegisterEvent(Enum eventID, EventHandler handler)
        {
            RegisterEvent(Convert.ToUInt32(eventID), handler);
        }

        /// <summary>
        /// Removes one registration of the handler.
        /// </summary>
        public void UnRegisterEvent(uint eventID, EventHandler handler)
        {
            List<EventHandler> list;
            if (m_Handlers.TryGetValue(eventID, out list))
            {
                list.Remove(handler);
            }
        }

        public void UnRegisterEvent(Enum eventID, EventHandler handler)
        {
            UnRegisterEvent(Convert.ToUInt32(eventID), handler);
        }

        /// <summary>
        /// Handlers added or removed by a handler take effect from the next dispatch. Returns
        /// false when no handler is registered for the id.
        /// </summary>
        public bool DispatchEvent(uint eventID, params object[] data)
        {
            List<EventHandler> list;
            if (!m_Handlers.TryGetValue(eventID, out list) || list.Count == 0)
            {
                return false;
            }
            if (data == null)
            {
                data = new object[] { null };
            }
            EventHandler[] handlers = list.ToArray();
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i](data);
            }
            return true;
        }

        public bool DispatchEvent(Enum eventID, params object[] data)
        {
            return DispatchEvent(Convert.ToUInt32(eventID), data);
        }

        /// <summary>
        /// Dispatches an event that carries no values.
        /// </summary>
        public bool DispatchSimpleEvent(uint eventID)
        {
            return DispatchEvent(eventID, new object[0]);
        }

        public bool DispatchSimpleEvent(Enum eventID)
        {
            return DispatchSimpleEvent(Convert.ToUInt32(eventID));
        }
    }
}
