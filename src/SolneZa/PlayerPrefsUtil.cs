using UnityEngine;
using COW;

namespace SolneZa
{
    /// <summary>
    /// PlayerPrefs with an optional per-user key: when byUser is true the key is kept apart for
    /// each local user id, so two accounts on one device do not share the value.
    /// </summary>
    public static class PlayerPrefsUtil
    {
        private static string Key(string key, bool byUser)
        {
            return byUser ? GameFacade.LocalPlayerUserID + "." + key : key;
        }

        public static bool HasKey(string key, bool byUser)
        {
            return PlayerPrefs.HasKey(Key(key, byUser));
        }

        public static string GetString(string key, string defaultValue, bool byUser)
        {
            return PlayerPrefs.GetString(Key(key, byUser), defaultValue);
        }

        public static void DeleteKey(string key, bool byUser)
        {
            PlayerPrefs.DeleteKey(Key(key, byUser));
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
