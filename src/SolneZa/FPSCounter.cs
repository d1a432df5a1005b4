/*
 * Counts frames against unscaled time, so pausing or slowing the game does not change the rate. A
 * rolling half-second window refreshes the value that GetCurrentFPS returns. A second tally runs
 * between MatchStarted and MatchEnded, and MatchEnded logs its average.
 */
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Frames per second, measured over half-second windows, and the average over a match
    /// (logged when the match ends). Lives on the boot object; instance is the last one made.
    /// </summary>
    public class FPSCounter : MonoBehaviour
    {
        private const float WINDOW_SECONDS = 0.5f;

        public static FPSCounter instance { get; private set; }

        private int m_CurrentFPS;
        private int m_WindowFrames;
        private float m_WindowTime;
        private bool m_InMatch;
        private int m_MatchFrames;
        private float m_MatchTime;

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            m_WindowFrames++;
            m_WindowTime += Time.unscaledDeltaTime;
            if (m_WindowTime >= WINDOW_SECONDS)
            {
                // The rate is the frames divided by the real window length, which can run past
                // half a second. For example, 31 frames over 0.52 s gives 59.6, which rounds to
                // 60.
                m_CurrentFPS = Mathf.RoundToInt(m_WindowFrames / m_WindowTime);
                m_WindowFrames = 0;
                m_WindowTime = 0f;
            }
            if (m_InMatch)
            {
                m_MatchFrames++;
                m_MatchTime += Time.unscaledDeltaTime;
            }
        }

        public int GetCurrentFPS()
        {
            return m_CurrentFPS;
        }

        public void MatchStarted()
        {
            m_InMatch = true;
            // A second start without an end resets the totals, so the average covers only the
            // latest start.
            m_MatchFrames = 0;
            m_MatchTime = 0f;
        }

        public void MatchEnded()
        {
            // An end without a start, or a repeated end, logs nothing.
            if (!m_InMatch)
            {
                return;
            }
            m_InMatch = false;
            // If no Update ran during the match, the time is zero and the division is skipped.
            if (m_MatchTime > 0f)
            {
                BSLog.GeneralWarning("[FPSCounter] match average {0:N1} FPS over {1:N0} s", m_MatchFrames / m_MatchTime, m_MatchTime);
            }
        }
    }
}
