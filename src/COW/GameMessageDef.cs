/*
 * Parses message table rows into an ID, a localisation key and a message type, and serves lookups
 * over them from a static dictionary keyed by ID. The dictionary is built on the first lookup from
 * the list ConfigDataManager holds and is never rebuilt, so rows loaded after that first call are
 * not seen.
 */
using SolneZa;
using TsiU;
using System;
using System.Collections.Generic;

namespace COW {
    internal class GameMessageDef : CSVBaseData {
        public uint ID;
        public string MsgLocID;
        public GameMessageType MsgType;

        public GameMessageDef() {
        }

        public override uint GetID() {
            return ID;
        }

        public override string GetName() {
            return MsgLocID;
        }

        public override string GetPrimaryKey() {
            return ID.ToString();
        }

        public override void ParseData(long index, int fieldCount, string[] headers, string[] values) {
            ID = (uint)ReadInt("id", headers, values);
            MsgLocID = ReadString("MsgLocID", headers, values, string.Empty);
            string typeStr = ReadString("MsgType", headers, values);
            // An empty MsgType cell falls back to the Default member. Any other text must match a
            // GameMessageType name exactly, or Enum.Parse throws and the row fails to parse.
            if(typeStr == string.Empty) {
                typeStr = "Default";
            }
            MsgType = (GameMessageType)Enum.Parse(typeof(GameMessageType), typeStr);
        }

        private static Dictionary<int, GameMessageDef> GameMessageDict = null;

        private static void EnsureInited() {
            if (GameMessageDict == null) {
                List<GameMessageDef> source = TSingleton<ConfigDataManager>.instance.GetDataList<GameMessageDef>();
                GameMessageDict = new Dictionary<int, GameMessageDef>();
                // When IDs repeat, the first row in list order is kept and later ones are logged
                // and skipped.
                foreach (GameMessageDef data in source) {
                    int key = (int)data.ID;
                    if (GameMessageDict.ContainsKey(key)) {
                        Debugger.LogError("GameMessage duplicated id: " + key);
                        continue;
                    }
                    GameMessageDict[key] = data;
                }
            }
        }

        public static string GetMessageLocID(int msgID) {
            EnsureInited();
            try {
                // A missing ID raises KeyNotFoundException, which is caught here to return an
                // empty string.
                return GameMessageDict[msgID].MsgLocID;
            } catch {
                return string.Empty;
            }
        }

        public static GameMessageDef GetMessage(int msgID) {
            EnsureInited();
            return ((!GameMessageDict.ContainsKey(msgID)) ? null : GameMessageDict[msgID]);
        }

        public static void GetMessageIDs(GameMessageType type, List<int> list) {
            EnsureInited();
            // Appends to the caller's list without clearing it, in dictionary enumeration order.
            foreach (var kv in GameMessageDict) {
                if (kv.Value.MsgType == type) {
                    list.Add(kv.Key);
                }
            }
        }
    }
}
