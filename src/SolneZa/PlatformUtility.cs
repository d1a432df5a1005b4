using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Facts about the device the game runs on.
    /// </summary>
    public static class PlatformUtility
    {
        /// <summary>
        /// The device's own id, the guest account's identity.
        /// </summary>
        public static string DeviceIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }

        /// <summary>
        /// The mobile carrier's name. The platform offers no telephony to ask, so there is none.
        /// </summary>
        public static string GetNetworkName()
        {
            return string.Empty;
        }
    }
}
