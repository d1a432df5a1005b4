using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Counts the game server's datagrams sent and lost (reported by the network layer) for the
    /// debug overlay's loss ratio.
    /// </summary>
    public class NetworkStats : MonoBehaviour
    {
        public static NetworkStats instance { get; private set; }

        private static int s_Sent;
        private static int s_Lost;

        private void Awake()
        {
            instance = this;
        }

        public static void CountSent()
        {
            s_Sent++;
        }

        public static void CountLost()
        {
            s_Lost++;
        }

        /// <summary>
        /// Lost over sent, from 0 to 1; 0 before anything is sent.
        /// </summary>
        public float GetPacketLostRatio()
        {
            return s_Sent == 0 ? 0f : Mathf.Clamp01((float)s_Lost / s_Sent);
        }

        public void Clear()
        {
            s_Sent = 0;
            s_Lost = 0;
        }
    }
}
