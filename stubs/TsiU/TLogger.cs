// Stand-in for TsiU's logger: TLogger hands each message to its listeners (TILoggerListener);
// TAIToolkit.Init/Uninit start and stop the toolkit.
using System.Collections.Generic;

namespace TsiU
{
    public interface TILoggerListener
    {
        void log(string msg);
    }

    public class TLogger
    {
        readonly List<TILoggerListener> m_Listeners = new List<TILoggerListener>();

        public void AddLogListener(TILoggerListener listener)
        {
            if (listener != null && !m_Listeners.Contains(listener))
            {
                m_Listeners.Add(listener);
            }
        }

        public void Log(string msg)
        {
            for (int i = 0; i < m_Listeners.Count; ++i)
            {
                m_Listeners[i].log(msg);
            }
        }
    }

    public static class TAIToolkit
    {
        public static void Init()
        {
            TSingleton<TLogger>.instance.Log("TAIToolkit init");
        }

        public static void Uninit()
        {
            TSingleton<TLogger>.instance.Log("TAIToolkit uninit");
        }
    }

    /// <summary>An agent's memory beside its behaviour tree; the game only makes one.</summary>
    public class TBlackBoard
    {
    }
}
