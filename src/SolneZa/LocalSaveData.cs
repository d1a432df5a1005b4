/*
 * Keeps one instance of T and writes it to, or reads it from, one JSON file per slot under the
 * persistent data folder. The file is named after T and the slot, so slot 3 of a type named
 * Profile goes to Profile_3.json. Save and Load report success as a bool instead of throwing.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Data kept on the device, one JSON file a slot in the data folder. A failed save is reported
    /// through SaveFailedAction.
    /// </summary>
    public class LocalSaveData<T> where T : class, new()
    {
        public event Action SaveFailedAction;

        public T Data = new T();

        public bool Save(int slot)
        {
            try
            {
                File.WriteAllText(GetPath(slot), JsonMapper.ToJson(Data));
                return true;
            }
            catch (Exception e)
            {
                BSLog.GeneralError("[LocalSaveData] Save failed: {0}", e.Message);
                if (SaveFailedAction != null)
                {
                    SaveFailedAction();
                }
                return false;
            }
        }

        public bool Load(int slot)
        {
            string path = GetPath(slot);
            // A missing file leaves Data untouched and returns false, so the current values stay
            // in place.
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                // On a read or parse error, Data is reset to a fresh T in the catch; a null result
                // is kept and reported as false.
                Data = JsonMapper.ToObject<T>(File.ReadAllText(path));
                return Data != null;
            }
            catch (Exception e)
            {
                BSLog.GeneralError("[LocalSaveData] Load failed: {0}", e.Message);
                Data = new T();
                return false;
            }
        }

        private static string GetPath(int slot)
        {
            return Path.Combine(Application.persistentDataPath, typeof(T).Name + "_" + slot + ".json");
        }
    }
}
