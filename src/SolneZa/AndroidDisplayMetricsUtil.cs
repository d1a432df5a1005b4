using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The screen density as Android's DisplayMetrics reports it. Off Android the player has no
    /// DisplayMetrics, so every value is the engine's Screen.dpi.
    /// </summary>
    public static class AndroidDisplayMetricsUtil
    {
        public static int DensityDPI
        {
            get { return Mathf.RoundToInt(Screen.dpi); }
        }

        public static float XDPI
        {
            get { return Screen.dpi; }
        }

        public static float YDPI
        {
            get { return Screen.dpi; }
        }
    }
}
