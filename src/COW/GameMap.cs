/*
 * Loads the list of playable maps from JSON config once and tracks which map is selected. Init
 * builds a default mode config, then creates a GameMap for each entry in the map definition,
 * giving each map a config and a zero server ID. The selection is an index into that list, set
 * through clamped setters by index, ID, name or mode. The selected-map getters index the list
 * directly, so Init must have loaded at least one map before they are called. Lookups by ID or
 * name scan the list and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using LitJson;
using TsiU;
using System;

namespace COW
{
    public class GameMap
    {
        public string Name;
        public int ID;
        public EGameModeType ModeType;
        public ResourceID ResID;
        public uint ServerID;
        public GameModeConfig Config;
        public bool Locked;
        public string Msg;
    }

	public class GameMapsManager : TSingleton<GameMapsManager>
    {
        private GameModeConfig m_defaultConfig = null;
        List<GameMap> maps = new List<GameMap>();
        public void Init()
        {
            // Repeat calls do nothing once maps are loaded.
            if (maps.Count > 0) return;
            var gameConfigJson = TSingleton<ResourceManager>.instance.LoadJsonResouce(ResourceIDDef.CONFIG_GAMECONFIG);
            m_defaultConfig = new GameModeConfig();
            m_defaultConfig.Init(gameConfigJson, "default" ,"default");
            var data = TSingleton<ResourceManager>.instance.LoadJsonResouce(ResourceIDDef.CONFIG_MAPDEF);
            var Maps = data["Maps"];
            for(int i = 0; i < Maps.Count; ++i)
            {
                var inJson = Maps[i];
                string name = inJson["Name"].ToString();
                ResourceID resID = TSingleton<ResourceManager>.instance.GetResourceIDByName(typeof(ResourceIDDef), inJson["ResID"].ToString(), true);
                string mode = inJson["GameMode"].ToString();
                // Enum.Parse throws for a GameMode string that names no EGameModeType value, which
                // ends Init.
                EGameModeType type = (EGameModeType)Enum.Parse(typeof(EGameModeType), mode);
                var gmap = new GameMap();
                gmap.ID = (int)inJson["ID"];
                gmap.ModeType = type;
                gmap.Name = name;
                gmap.ResID = resID;
                gmap.ServerID = 0;
                // GetConfig matches map names. A mode string equal to the name of a map loaded
                // earlier reuses that map's config; otherwise a new config is built from the
                // mode's section layered over default.
                gmap.Config = GetConfig(mode);
                if(gmap.Config == null)
                {
                    gmap.Config = new GameModeConfig();
                    gmap.Config.Init(gameConfigJson, mode);
                }
                maps.Add(gmap);
            }
            // cave levels
            int CaveLevels = GameFacade.GetGameConfig().ExploreLevelCount;
            int[] caveLevelIndices = new int[CaveLevels];
            List<GameMap> CaveMaps = new List<GameMap>();
            for(int i = 0; i < maps.Count; ++i)
            {
                if(maps[i].ModeType == EGameModeType.Cave)
                {
                    CaveMaps.Add(maps[i]);
                }
            }
            int CaveIndex = 0;
            // Assigns one cave map ID to each cave level, stepping through cave maps in list order
            // and repeating the last one once they run out. Example: cave IDs 7, 8, 9 and 5 levels
            // give 7, 8, 9, 9, 9.
            for(int i = 0; i < CaveLevels; ++i)
            {
                caveLevelIndices[i] = CaveMaps[CaveIndex].ID;
                CaveIndex = Math.Min(CaveMaps.Count - 1, CaveIndex + 1);
            }
        }
        public GameModeConfig GetConfig(string mapName)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].Name == mapName)
                {
                    return maps[i].Config;
                }
            }
            return null;
        }
        public List<GameMap> GetGameMaps()
        {
            return maps;
        }

        public int SelectedMapIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Selects the first map with this mode; with no match the selection stays unchanged.
        /// </summary>
        public void SelectMapByMode(EGameModeType mode)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].ModeType == mode)
                {
                    SetSelectedMapIndex(i);
                    break;
                }
            }
        }

        public void SetSelectedMapIndex(int index)
        {
            // Example: with 5 maps, 9 becomes 4 and -2 becomes 0; with no maps the index is 0.
            SelectedMapIndex = Mathf.Clamp(index, 0, Mathf.Max(0, maps.Count - 1));
        }

        public string GetLocalizedGameModeName(EGameModeType InGM)
        {
		    // Builds the key from the upper-cased enum name, so Farm gives
		    // TXT_LOBBY_GAMEMODE_FARM_DESC_BIG.
		    return LocManager.instance.DoLoc("TXT_LOBBY_GAMEMODE_" + InGM.ToString().ToUpper() + "_DESC_BIG");
        }

        protected int GetGameMapIndexByMapID(int mapID)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].ID == mapID)
                {
                    return i;
                }
            }

            return -1;
        }

        public EGameModeType GetGameMapModeType(int mapID)
        {
            int mapIndex = GetGameMapIndexByMapID(mapID);
            return maps[mapIndex].ModeType;
        }

        public EGameModeType GetSelectedGameMapModeType()
        {
            return maps[SelectedMapIndex].ModeType;
        }

		public int GetSelectedMapID()
        {
		    return maps[SelectedMapIndex].ID;
        }

        public EGameModeType GetSelectedModeType()
        {
            return maps[SelectedMapIndex].ModeType;
        }

        public ResourceID GetSelectedMapResID()
        {
            return maps[SelectedMapIndex].ResID;
        }

        public GameModeConfig GetSelectedModeConfig()
        {
            return maps[SelectedMapIndex].Config;
        }

        public GameModeConfig GetDefaultModeConfig()
        {
            return m_defaultConfig;
        }

        public GameMap GetModeForServerID(uint id)
        {
            // Returns null when no map has this ID. Init sets every ServerID to 0, so id 0 yields
            // the first map.
            return maps.Find(t => t.ServerID == id);
        }

        public void SetSelectedMapByID(int ID)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].ID == ID)
                {
                    SetSelectedMapIndex(i);
                    break;
                }
            }
        }

        public void SetSelectedMapByName(string name)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].Name == name)
                {
                    SetSelectedMapIndex(i);
                    break;
                }
            }
        }

        public ResourceID GetMapResID(int ID)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].ID == ID)
                {
                    return maps[i].ResID;
                }
            }

            // ResourceID.INVALID marks an unknown map ID, as -1 does in GetMapIDFromName.
            return ResourceID.INVALID;
        }

        public int GetMapIDFromName(string name)
        {
            for (int i = 0; i < maps.Count; ++i)
            {
                if (maps[i].Name == name)
                {
                    return maps[i].ID;
                }
            }
            return -1;
        }

        public string GetSaveFoderName()
        {
            // Cave, farm and big-market maps get their own save folder names; every other mode
            // shares notset.
            switch (GetSelectedGameMapModeType())
            {
                case EGameModeType.Farm: return "farm";
                case EGameModeType.Cave: return "cave";
                case EGameModeType.BigMarket: return "bigmarket";
                default: return "notset";
            }
        }
    }
}
