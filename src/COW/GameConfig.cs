/*
 * Holds process-wide settings as public static fields that any code can read or overwrite, with no
 * checks, so each value is whatever was last assigned. The match, server and token fields start
 * empty or zero until something assigns them.
 */
using UnityEngine;

namespace COW {
    public static class GameConfig {
        public static float PlayerSpeedFactor = 1.15f;
        public static string CDNAddr;
        public static int HTTP_ServerTimeOutInSecs = 30;
        public static int TCP_ServerReconnectTimes = 5;
        public static int TCP_ServerReconnectInteval = 5; // 5 secs
        /// <summary>
        /// The in-game reconnect settings are kept apart from the general ones: two attempts
        /// instead of five, at the same interval.
        /// </summary>
        public static int TCP_ServerReconnectTimesInGame = 2;
        public static int TCP_ServerReconnectIntevalInGame = 5; // 5 secs
        public static string GameServerAddr;
        public static int GameServerPort;
        public static ulong GameServerMatchID;
        public static ulong GameServerMatchOwnerID;
        public static string GameServerBattleToken;
        public static string ServerAddr;
        public static bool MuteSound;
        public static string DevID;
        public static string RegionTag;
        public static string AppStoreAddr;
        public static string GameServerVersion;
        public static bool DebugMode;
        public static bool ShowDebugInfo;
        public static string GameID;
        public static string LoggerServerAddr;
        public static bool EnableEventLogger;
        public static string LogServerAddr;
        public static ETeamID TeamID;
        public static bool HideAllUIs;

        /// <summary>
        /// Starts as an empty string, while the other string fields start as null.
        /// </summary>
        public static string PushNotificationToken = string.Empty;
    }
}
