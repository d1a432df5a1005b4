namespace SolneZa
{
    /// <summary>
    /// A game clock advanced by ticks: the frame clock with each frame's delta, the simulation clock
    /// with the fixed step. A reconnect tick given by the server is kept until the clock is reset,
    /// so a rejoined match resumes at the server's tick.
    /// </summary>
    public class TimeService
    {
        private float m_GameTime = 0f;
        private float m_DeltaTime = 0f;
        private uint m_TickCount = 0;
        private int m_ReconnectTick = 0;

        public float GameTime
        {
            get { return m_GameTime; }
        }

        public float DeltaTime
        {
            get { return m_DeltaTime; }
        }

        public uint TickCount
        {
            get { return m_TickCount; }
        }

        public void Tick(float deltaTime)
        {
            m_DeltaTime = deltaTime;
            m_GameTime += deltaTime;
            m_TickCount++;
        }

        public void Reset()
        {
            m_GameTime = 0f;
            m_TickCount = 0;
        }

        public void ReconnectTick(int serverTickCount)
        {
            m_ReconnectTick = serverTickCount;
        }

        public void ResetReconnectTick()
        {
            if (m_ReconnectTick > 0)
            {
                m_TickCount = (uint)m_ReconnectTick;
                m_GameTime = m_TickCount * m_DeltaTime;
            }
            m_ReconnectTick = 0;
        }
    }
}
