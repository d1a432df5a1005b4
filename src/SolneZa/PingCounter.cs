/*
 * Keeps the last five ping times in a ring buffer for a running average. Between MatchStarted and
 * MatchEnded it also keeps a sum, a count and a maximum for the match. PushPingValue feeds both,
 * and MatchEnded logs the match figures once and stops collecting until the next MatchStarted.
 */
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Round-trip times of the game server's pings: the current value is the average of the last
    /// few, and a match's average and worst are logged when it ends.
    /// </summary>
    public class PingCounter : MonoBehaviour
    {
        private const int RECENT_COUNT = 5;

        public static PingCounter instance { get; private set; }

        private readonly int[] m_Recent = new int[RECENT_COUNT];
        private int m_RecentCount;
        private int m_RecentNext;
        private bool m_InMatch;
        private long m_MatchSum;
        private int m_MatchCount;
        private int m_MatchMax;

        private void Awake()
        {
            instance = this;
        }

        public void PushPingValue(int milliseconds)
        {
            m_Recent[m_RecentNext] = milliseconds;
            // The write index wraps, so after the fifth push the oldest value is overwritten:
            // pushes 10, 20, 30, 40, 50, 60 leave 60, 20, 30, 40, 50.
            m_RecentNext = (m_RecentNext + 1) % RECENT_COUNT;
            if (m_RecentCount < RECENT_COUNT)
            {
                m_RecentCount++;
            }
            if (m_InMatch)
            {
                m_MatchSum += milliseconds;
                m_MatchCount++;
                m_MatchMax = Mathf.Max(m_MatchMax, milliseconds);
            }
        }

        /// <summary>
        /// Milliseconds; 0 before any ping.
        /// </summary>
        public int CurrentPingValue()
        {
            if (m_RecentCount == 0)
            {
                return 0;
            }
            int sum = 0;
            // Summing the first m_RecentCount slots covers the right values because the buffer
            // fills from slot 0 and, once full, every slot holds one of the last five. Integer
            // division truncates, so 10 and 15 average to 12.
            for (int i = 0; i < m_RecentCount; i++)
            {
                sum += m_Recent[i];
            }
            return sum / m_RecentCount;
        }

        public void Clear()
        {
            // Only the recent average is reset; the match figures keep running.
            m_RecentCount = 0;
            m_RecentNext = 0;
        }

        public void MatchStarted()
        {
            m_InMatch = true;
            m_MatchSum = 0;
            m_MatchCount = 0;
            m_MatchMax = 0;
        }

        public void MatchEnded()
        {
            if (!m_InMatch)
            {
                return;
            }
            m_InMatch = false;
            if (m_MatchCount > 0)
            {
                BSLog.GeneralWarning("[PingCounter] match average {0} ms, worst {1} ms", m_MatchSum / m_MatchCount, m_MatchMax);
            }
        }
    }
}
