using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Which kind of network the device reaches the internet through.
    /// </summary>
    public static class NetworkInternetStats
    {
        public static bool IsUsingWIFI()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public static bool IsUsingCarrierDataNetwork()
        {
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
    }
}
