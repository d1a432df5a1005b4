/*
 * Keeps per-map lists of live game objects (animals, pickups, fields, furniture, minerals,
 * buildings, interact triggers) that other code fills through the Add and Remove methods, and
 * turns them into SL_* message objects written as one binary file per map. A map is saved only
 * after AddMatchGrid has created its SL_Map entry, because Save returns early without one. Loading
 * reads a file back into an SL_Map and rebuilds its objects on the matching MatchGrid in a fixed
 * order, so that later steps such as storage boxes, trigger targets and field pickups find objects
 * created earlier. Player data takes a separate path: it is built into an SL_Player, written to a
 * Player file under the data root, and merged with a server copy by comparing version numbers. The
 * house layout goes to homeInfo.json, and global unique ids are handed out from fixed numeric
 * bands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Winter;
using message;
using COW;
using SolneZa;
using LitJson;
using TsiU;
using UnityEngine;

namespace Winter
{
	/// <summary>
	/// SaveLoadManager brief overview:
	/// 
	/// stores all the serialized object info with keys which are used to save and load
	/// because the c# object are generated dynamically, each time when save happen, we will create the message and store it into the dictionary
	/// </summary>
	class SaveLoadManager
	{
		/// <summary>
		/// Backing field for the lazily created single instance.
		/// </summary>
		private static SaveLoadManager _instance;

		/// <summary>
		/// The first read constructs the instance and runs Init, so the dictionaries exist before
		/// any Add call. Init is private and only this getter calls it, so an instance made with
		/// the public constructor directly has null dictionaries.
		/// </summary>
		public static SaveLoadManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SaveLoadManager();
					_instance.Init();
				}
				return _instance;
			}
		}

        /// <summary>
        /// Band starts indexed by EGlobalUniqueIDType: band i covers ids from
        /// GlobalUniqueIDStarts[i] up to but not including GlobalUniqueIDStarts[i+1]. The last
        /// entry only serves as the upper bound of the band before it.
        /// </summary>
        private static ushort[] GlobalUniqueIDStarts = new ushort[] {
            1000,
            2000,
            3000,
            4000,
            5000,
            6000,
            7000,
            8000,
            9000
        };

        /// <summary>
        /// Holds the last id handed out in each band, indexed by EGlobalUniqueIDType. Each counter
        /// starts at its band start, so the first id given is start + 1. The counters are static
        /// and only advanced in memory here.
        /// </summary>
        private static ushort[] GlobalUniqueIDGen = new ushort[] {
            1000,
            2000,
            3000,
            4000,
            5000,
            6000,
            7000,
            8000,
        };

        /// <summary>
        /// Finds the first band start greater than the id and returns the band before it. Example:
        /// 2500 stops at i = 2 (3000 &gt; 2500) and returns type 1; 1000 stops at i = 1 and returns
        /// type 0. Ids below 1000 stop at i = 0, and ids of 9000 or more finish the loop; both
        /// return Invalid.
        /// </summary>
        public static EGlobalUniqueIDType GetGlobalUniqueIDType(ushort uID)
        {
            for (int i = 0 ; i < GlobalUniqueIDStarts.Length ; i++)
            {
                if (GlobalUniqueIDStarts[i] > uID)
                {
                    if (i < 1)
                    {
                        return EGlobalUniqueIDType.UniqueIDType_Invalid;
                    }
                    else
                    {
                        return (EGlobalUniqueIDType)(i-1);
                    }
                }
            }
            return EGlobalUniqueIDType.UniqueIDType_Invalid;
        }

        /// <summary>
        /// Advances the band counter one step at a time until it reaches an id that no box element
        /// on MatchGridManager uses. Example: with counter 3000 for type 2 it tries 3001, then 3002
        /// if 3001 is taken, and so on. Reaching 4000, the next band's start, logs an error and
        /// returns 0. Skipped ids stay consumed because the counter is stored before each lookup.
        /// </summary>
        public static ushort GetNextGlobalUniqueID(EGlobalUniqueIDType idType)
        {
            ushort newID = 0;
            while (true)
            {
                newID = (ushort)(GlobalUniqueIDGen[(int)idType] + 1);
                // The next band's start is the exclusive upper limit, so an id never spills into
                // the following band.
                if (newID >= GlobalUniqueIDStarts[(int)idType + 1])
                {
                    BSLog.GeneralError("[GetNextGlobalUniqueID]too many boxes of type:",idType.ToString());
                    return 0;
                }
                else
                {
                    // The counter is stored before the lookup so that an id found to be taken is
                    // not tried again on the next call.
                    GlobalUniqueIDGen[(int)idType] = newID;
                    // Only box elements are checked here; an id counts as free when GetBoxElement
                    // finds nothing for it.
                    if (TSingleton<MatchGridManager>.instance.GetBoxElement(newID) == null)
                    {
                        break;
                    }
                }
            }
            return newID;
        }

		public SaveLoadManager()
		{
		}

		/// <summary>
		/// Every dictionary is keyed by map id. Maps holds the serialized form, and the others hold
		/// the live objects read at save time.
		/// </summary>
		private void Init()
		{
			Maps = new Dictionary<int, SL_Map>();
			AnimalLists = new Dictionary<int, List<Animal>>();
			PickupLists = new Dictionary<int, List<PickupEntity>>();
			FieldList = new Dictionary<int, List<BoxElement>>();
			FurnitureList = new Dictionary<int, List<BoxElement>>();
			MineralList = new Dictionary<int, List<BoxElement>>();
			BuildingList = new Dictionary<int, List<BoxElement>>();
			InteractTriggerList = new Dictionary<int, List<InteractTrigger>>();
		}

        /// <summary>
        /// Set by Load(MatchGrid, SL_Map) for the whole rebuild and cleared afterwards, even when
        /// an exception was caught, so other code can tell that objects are being created from a
        /// save.
        /// </summary>
        public bool IsLoadingGrid;

        /// <summary>
        /// One SL_Map per registered grid, reused across saves. Having a key here is the condition
        /// every Save step checks before writing.
        /// </summary>
        private Dictionary<int, SL_Map> Maps;
		/// <summary>
		/// Per-map lists of live objects, filled by the Add methods and shrunk by the Remove
		/// methods. The Save steps read these lists to build each section of the SL_Map.
		/// </summary>
		private Dictionary<int, List<Animal>> AnimalLists;
		private Dictionary<int, List<PickupEntity>> PickupLists;
		private Dictionary<int, List<BoxElement>> FieldList;
		private Dictionary<int, List<BoxElement>> FurnitureList;
		private Dictionary<int, List<BoxElement>> MineralList;
		private Dictionary<int, List<BoxElement>> BuildingList;
		private Dictionary<int, List<InteractTrigger>> InteractTriggerList;

        /// <summary>
        /// Suffix stripped from Application.dataPath in the editor to reach the project root.
        /// </summary>
        private const string EDITOR_DATA_PATH_REMOVE = "/Assets";

        /// <summary>
        /// Empties the object lists but keeps Maps, so grid registrations and their headers
        /// survive. A save after Clear writes an empty array for each kind of object.
        /// </summary>
        public void Clear()
        {
            AnimalLists.Clear();
            PickupLists.Clear();
            FieldList.Clear();
            FurnitureList.Clear();
            MineralList.Clear();
            BuildingList.Clear();
            InteractTriggerList.Clear();
        }

        /// <summary>
        /// In the editor, Application.dataPath ends with "/Assets", and cutting that many
        /// characters leaves the project folder. Example: "C:/Proj/Assets" becomes "C:/Proj". Other
        /// platforms use persistentDataPath unchanged.
        /// </summary>
        public static string GetDataFolderPath()
        {
            string dataPath = string.Empty;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                dataPath = Application.dataPath;
                // Cuts by length without checking the text, so it relies on dataPath ending with
                // the suffix.
                dataPath = dataPath.Substring(0, dataPath.Length - EDITOR_DATA_PATH_REMOVE.Length);   
            }
            else
            {
                dataPath = Application.persistentDataPath;
            }
            return dataPath;
        }

        /// <summary>
        /// Returns &lt;root&gt;/Data/&lt;save folder name from GameMapsManager&gt; and creates it
        /// if missing. Map files and homeInfo.json live here.
        /// </summary>
        public static string GetSaveDataFolder()
        {
            string dataPath = GetDataFolderPath();
            dataPath = Path.Combine(dataPath, "Data");
            dataPath = Path.Combine(dataPath, TSingleton<GameMapsManager>.instance.GetSaveFoderName());
			if (!Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}
            return dataPath;
        }
        /// <summary>
        /// Same root without the per-save subfolder. The Player file lives here, so one player file
        /// is shared by every save folder.
        /// </summary>
        public static string GetSaveDataFolderRoot()
        {
            string dataPath = GetDataFolderPath();
            dataPath = Path.Combine(dataPath, "Data");
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            return dataPath;
        }

        /// <summary>
        /// Has two modes. At home it writes home info, the farm, then every enabled room of every
        /// house. While exploring it saves each current grid with floor and room 0.
        /// </summary>
        public void SaveCurrentMaps()
        {
            if (!TSingleton<ExploreManager>.instance.IsExploring())
            {
                // Home info is written first.
                SaveHomeInfo();
                // The farm is saved under the currently selected map id. The file name depends
                // only on the type, so any selected id writes Farm.s.
                int mapID = TSingleton<GameMapsManager>.instance.GetSelectedMapID();
                Save(mapID, EMapType.Farm, 0, 0);
                foreach (House h in FarmManager.instance.HouseList)
                {
                    foreach (Floor fr in h.FloorList)
                    {
                        if (fr.Enable)
                        {
                            List<uint> roomList = fr.GetEnabledRoomList();
                            List<uint> mapIDList = fr.GetRoomMapIDList();
                            // roomList and mapIDList are parallel lists: index i pairs a room
                            // index with the map id of that room's grid.
                            for (int i = 0; i < roomList.Count; i++)
                            {
                                // The house decides the map type, and the floor and room make the
                                // file name unique, for example House_1_2.s.
                                Save((int)mapIDList[i], h.GetMapType(), fr.FloorIndex, (int)roomList[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                // Exploring grids pass floor and room 0, so the file name comes from the map type
                // alone. Two grids of the same type write the same path, and the one written last
                // remains.
                List<MatchGrid> grids = TSingleton<MatchGridManager>.instance.GetMatchGrids();
                foreach (MatchGrid grid in grids)
                {
                    Save(grid.MapID, grid.MapType, 0, 0);
                }
            }
        }

        /// <summary>
        /// The returned name becomes the file name prefix. Any other type gives null, which
        /// GetMapSavePath passes on so that Save and Load stop.
        /// </summary>
        string FromMapTypeToName(EMapType mapType)
        {
            switch (mapType)
            {
                case EMapType.Farm: return "Farm";
                case EMapType.Barn: return "Barn";
                case EMapType.House: return "House";
                case EMapType.Cave: return "Cave";
                default: return null;
            }
        }

        /// <summary>
        /// Builds the per-map file path. Examples: Farm gives "Farm.s"; House with floor 1 and room
        /// 2 gives "House_1_2.s"; House with 0 and 0 gives "House.s". Floor and room are appended
        /// only for House and Barn, so Cave and Farm ignore them.
        /// </summary>
        private string GetMapSavePath(EMapType mapType, int floor, int room)
        {
            string dataPath = GetSaveDataFolder();
            string saveFileName = FromMapTypeToName(mapType);
            if (saveFileName == null)
            {
                return null;
            }
            if (mapType == EMapType.House || mapType == EMapType.Barn)
            {
                if (floor != 0 || room != 0)
                {
                    saveFileName = saveFileName + "_" + floor.ToString() + "_" + room.ToString();
                }
                
            }
            saveFileName = saveFileName + ".s";
            string path = Path.Combine(dataPath, saveFileName);
            return path;
        }
		/// <summary>
		/// Refreshes each section of the cached SL_Map from the live lists and then serializes the
		/// whole map, overwriting the file. It needs an SL_Map registered through AddMatchGrid;
		/// without one nothing is written.
		/// </summary>
		protected void Save(int mapID, EMapType mapType, int floor, int room)
		{
            if (!Maps.ContainsKey(mapID))
            {
                //if there is nothing to save, skip it
                return;
            }

            // The path is checked before any section is rebuilt, so an unknown map type leaves the
            // cached SL_Map untouched.
            string path = GetMapSavePath(mapType, floor, room);
            if (path == null)
            {
                BSLog.GeneralError("[GetMapSavePath]wrong map type {0}", mapType.ToString());
                return;
            }

			//save the msg for animals
			SaveAnimals(mapID);
			//save the msg for pickup
			SavePickups(mapID);
            //save fields
            SaveFields(mapID);
            //save furnitures
            SaveFurnitures(mapID);
            //save minerals
            SaveMinerals(mapID);
            //save buildings
            SaveBuildings(mapID);
            //save wild fish
            SaveWildFishes(mapID);
            //save storage boxes
            SaveStorageBoxes(mapID);
            //save interact triggers
            SaveInteractTriggers(mapID);

            // The shop and interactor-info sections are reset to empty arrays on each save.
            SaveShops(mapID);

            SaveInteractorListInfos(mapID);
			// FileMode.Create truncates any existing file. The grid header inside the SL_Map comes
			// from the last AddMatchGrid call for this id.
			using (BinaryWriter w = new BinaryWriter(File.Open(path, FileMode.Create)))
			{
				SL_Map map = Maps[mapID];
				map.Serialize(w);
			}
		}

        /// <summary>
        /// Sets the interactor info section of the map to an empty array on every call.
        /// </summary>
        private void SaveInteractorListInfos(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            map.InteractorInfos = new SL_InteractorListInfo[0];
        }

		/// <summary>
		/// Writes one SL_Animal per registered animal, in list order. A map with no animal list
		/// gets an empty array and stops here.
		/// </summary>
		private void SaveAnimals(int mapID)
		{
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
			SL_Map map = Maps[mapID];
			List<Animal> al=null;
			if (AnimalLists.ContainsKey(mapID))
			{
				al = AnimalLists[mapID];
                map.Animals = new SL_Animal[al.Count];
			}
			else
			{
                map.Animals = new SL_Animal[0];
                return;
			}
			for (int i = 0; i < al.Count; i++)
			{
				Animal animal = al[i];

				SL_Animal sl_animal = new SL_Animal();
				sl_animal.UniqueID = animal.GlobalUniqueID;
                // SetFreeStartTime is written as 0, so CreateAndLoadAnimal does not call
                // SetInFreeList for animals saved by this method.
                sl_animal.NickName = animal.GetNickName();
                sl_animal.SetFreeStartTime = 0;
                // Floats go through ProtoUtil.PackFloat, and CreateAndLoadAnimal reverses them
                // with UnPackFloat.
                sl_animal.Impression = ProtoUtil.PackFloat(animal.Impression);
                sl_animal.PropMaxImpression = ProtoUtil.PackFloat(animal.PropImpressionMax);
                sl_animal.PropSize = ProtoUtil.PackFloat(animal.PropSize);
                sl_animal.InteractEntityInfo = new SL_InteractEntity();
                // Stored relative to the grid's CoordinateCenter, and loading adds the target
                // grid's center back. Example: an animal at (12,0,5) on a grid centered at
                // (10,0,0) is stored as (2,0,5).
                sl_animal.Position = ProtoUtil.PackVector3(animal.Position - animal.GetMatchGrid().CoordinateCenter);
                // The bool is stored as the byte 1 or 0, and loading treats any nonzero value as
                // true.
                sl_animal.IsHungry = (byte)(animal.IsHungry ? 1 : 0);
                SL_SaveInteractEntity(animal.GetInteractEntity(), sl_animal.InteractEntityInfo);
                map.Animals[i] = sl_animal;
			}
		}

		/// <summary>
		/// Pickups use the same pattern: no list gives an empty array, otherwise one SL_Pickup per
		/// entry built by SL_SavePickupInfo.
		/// </summary>
		private void SavePickups(int mapID)
		{
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
			SL_Map map = Maps[mapID];
			List<PickupEntity> pl = null;
			if (PickupLists.ContainsKey(mapID))
			{
				pl = PickupLists[mapID];
                map.Pickups = new SL_Pickup[pl.Count];
			}
			else
			{
                map.Pickups = new SL_Pickup[0];
                return;
			}
			for (int i = 0; i < pl.Count; i++)
			{
				PickupEntity item = pl[i];
                map.Pickups[i] = new SL_Pickup();
                SL_SavePickupInfo(item, map.Pickups[i]);
			}
		}

        /// <summary>
        /// Each field stores its box data plus its Plant as the interact entity. A field with no
        /// plant gets ID UInt16.MaxValue, which CreateAndLoadField reads as a bare field.
        /// </summary>
        private void SaveFields(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<BoxElement> fl = null;
            if (FieldList.ContainsKey(mapID))
            {
                fl = FieldList[mapID];
                map.Fields = new SL_Field[fl.Count];
            }
            else
            {
                map.Fields = new SL_Field[0];
                return;
            }
            for (int i = 0; i < map.Fields.Length; i++)
            {
                // The entries come from AddBoxElement's PlantField case, and the cast assumes they
                // are Fields.
                Field field = fl[i] as Field;
                map.Fields[i] = new SL_Field();
                map.Fields[i].BoxElementInfo = new SL_BoxElement();
                SL_SaveBoxElementInfo(field, map.Fields[i].BoxElementInfo);
                map.Fields[i].InteractEntityInfo = new SL_InteractEntity();
                SL_SaveInteractEntity(field.Plant, map.Fields[i].InteractEntityInfo);
                map.Fields[i].Level = field.Level;
                // The holder array is sized to the current stage's PickUpHolderCapacity, with
                // every slot written as id 0. A field without content gets an empty array.
                int count = 0;
                if (field.Content!=null)
                {
                    count = field.Content.CurrentStage.mStageDefData.PickUpHolderCapacity;
                }
                map.Fields[i].HoldingPickupID = new UInt16[count];
                for (int j = 0; j < count; ++j)
                {
                    map.Fields[i].HoldingPickupID[j] = 0;
                }
            }
        }

        /// <summary>
        /// Furniture stores box data plus the holder's Content entity, in the same list order as
        /// FurnitureList.
        /// </summary>
        private void SaveFurnitures(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<BoxElement> fl = null;
            if (FurnitureList.ContainsKey(mapID))
            {
                fl = FurnitureList[mapID];
                map.Furnitures = new SL_Furniture[fl.Count];
            }
            else
            {
                map.Furnitures = new SL_Furniture[0];
                return;
            }
            for (int i = 0; i < map.Furnitures.Length; i++)
            {
                FurnitureHolder furniture = fl[i] as FurnitureHolder;
                map.Furnitures[i] = new SL_Furniture();
                map.Furnitures[i].BoxElementInfo = new SL_BoxElement();
                SL_SaveBoxElementInfo(furniture, map.Furnitures[i].BoxElementInfo);
                map.Furnitures[i].InteractEntityInfo = new SL_InteractEntity();
                SL_SaveInteractEntity(furniture.Content, map.Furnitures[i].InteractEntityInfo);
            }
        }

        /// <summary>
        /// Minerals are kept as plain BoxElements, so no cast is needed before reading Content.
        /// </summary>
        private void SaveMinerals(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<BoxElement> fl = null;
            if (MineralList.ContainsKey(mapID))
            {
                fl = MineralList[mapID];
                map.Minerals = new SL_Mineral[fl.Count];
            }
            else
            {
                map.Minerals = new SL_Mineral[0];
                return;
            }
            for (int i = 0; i < map.Minerals.Length; i++)
            {
                BoxElement mineral = fl[i];
                map.Minerals[i] = new SL_Mineral();
                map.Minerals[i].BoxElementInfo = new SL_BoxElement();
                SL_SaveBoxElementInfo(mineral, map.Minerals[i].BoxElementInfo);
                map.Minerals[i].InteractEntityInfo = new SL_InteractEntity();
                SL_SaveInteractEntity(mineral.Content, map.Minerals[i].InteractEntityInfo);
            }
        }

        /// <summary>
        /// Buildings also store BuildingDataID, which CreateAndLoadBuilding passes to
        /// SpawnBuilding.
        /// </summary>
        private void SaveBuildings(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<BoxElement> fl = null;
            if (BuildingList.ContainsKey(mapID))
            {
                fl = BuildingList[mapID];
                map.Buildings = new SL_Building[fl.Count];
            }
            else
            {
                map.Buildings = new SL_Building[0];
                return;
            }
            for (int i = 0; i < map.Buildings.Length; i++)
            {
                Building building = fl[i] as Building;
                map.Buildings[i] = new SL_Building();
                map.Buildings[i].BoxElementInfo = new SL_BoxElement();
                // Casting to byte keeps only the low 8 bits, so a data id of 300 would be stored
                // as 44.
                map.Buildings[i].BuildingDataID = (byte)building.BuildingDataID;
                SL_SaveBoxElementInfo(building, map.Buildings[i].BoxElementInfo);
                map.Buildings[i].InteractEntityInfo = new SL_InteractEntity();
                SL_SaveInteractEntity(building.Content, map.Buildings[i].InteractEntityInfo);
            }
        }

        /// <summary>
        /// Storage boxes are the subset of the map's furniture whose IsStorageBox is true. Each box
        /// stores its unique id and every item slot, and FillStorageBox later finds it again by
        /// that id.
        /// </summary>
        private void SaveStorageBoxes(int mapID)
        {
            if (! Maps.ContainsKey(mapID))
            {
                return;   
            }
            if (! FurnitureList.ContainsKey(mapID))
            {
                Maps[mapID].StorageBoxes = new SL_StorageBox[0];
                return;
            }
            List<FurnitureHolder> storageFurniturations = new List<FurnitureHolder>();
            foreach (var box in FurnitureList[mapID])
            {
                // The cast assumes every FurnitureList entry is a FurnitureHolder.
                FurnitureHolder h = box as FurnitureHolder;
                if (h.IsStorageBox())
                {
                    storageFurniturations.Add(h);
                }
            }

            int numStorageFurnitures = storageFurniturations.Count;
            Maps[mapID].StorageBoxes = new SL_StorageBox[numStorageFurnitures];

            for (int i = 0 ; i < numStorageFurnitures ; i++)
            {
                FurnitureHolder fHolder = storageFurniturations[i];
                ItemBase[] itemSlots = fHolder.GetAllItemSlots();
                SL_StorageBox storagebox = new SL_StorageBox();
                storagebox.UniqueID = fHolder.GlobalUniqueID;
                // The array has one entry per slot, and SaveInventory fills every index, including
                // empty slots.
                storagebox.InventoryItems = new SL_InventoryItem[itemSlots.Length];
                SaveInventory(storagebox.InventoryItems, itemSlots);
                Maps[mapID].StorageBoxes[i] = storagebox;
            }
        }

        /// <summary>
        /// The fish come from FishingManager's single list, which is not filtered by map id, so
        /// each saved map receives the same full list. Each fish's position is stored relative to
        /// its own OwnerGrid.
        /// </summary>
        private void SaveWildFishes(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<WildFish> fishes = FishingManager.instance.mWildFishes;
            map.WildFishes = new SL_WildFish[fishes.Count];
            for (int i = 0 ; i < fishes.Count ; i++)
            {
                WildFish f = fishes[i];
                SL_WildFish slWildFish = new SL_WildFish();
                slWildFish.UniqueID = f.GlobalUniqueID;
                slWildFish.FishType = (byte)f.mFishType;
                slWildFish.CenterPosition = ProtoUtil.PackVector3(f.Position - f.OwnerGrid.CoordinateCenter);
                map.WildFishes[i] = slWildFish;
            }
        }

		/// <summary>
		/// Mirrors SaveCurrentMaps. At home it reads homeInfo.json, rebuilds houses, floors and
		/// rooms, then loads the farm and every room. While exploring it loads each current grid.
		/// File.ReadAllText throws if homeInfo.json is missing.
		/// </summary>
		public void LoadCurrentMaps()
        {
            if (!TSingleton<ExploreManager>.instance.IsExploring())
            {
                string dataPath = GetSaveDataFolder();
                string path = Path.Combine(dataPath, "homeInfo.json");
                string json = File.ReadAllText(path);
                JsonData homeInfo = JsonMapper.ToObject(json);

                // LitJson numbers are read as int and then narrowed, so the byte cast keeps the
                // low 8 bits.
                TSingleton<MatchGridManager>.instance.NextRoomMapID = (byte)(int)homeInfo["NextRoomMapID"];

                JsonData houses = homeInfo["houses"];
                for (int i = 0; i < houses.Count; i++)
                {
                    JsonData jsonHouse = houses[i];
                    ushort buildingID = (ushort)(int)jsonHouse["BuildingID"];
                    int buildingDataID = (int)jsonHouse["BuildingDataID"];
					uint newLv = (uint)(int)jsonHouse["HouseLevel"];
                    // A house entry with BuildingID 0 is skipped entirely, floors included.
                    if (buildingID == 0)
                    {
                        continue;
                    }
                    House house = FarmManager.instance.CreateHouse(buildingID, buildingDataID);
                    if (house != null)
                    {
                        // Floors and rooms are restored only when CreateHouse returns a house; a
                        // null result skips the entry.
                        JsonData floorList = jsonHouse["FloorList"];
                        for (int j = 0; j < floorList.Count; j++)
                        {
                            JsonData jsonFloor = floorList[j];
                            int floorIndex = (int)jsonFloor["FloorIndex"];
                            house.EnableFloor(floorIndex);
                            JsonData roomList = jsonFloor["RoomList"];
                            JsonData roomMapIDList = jsonFloor["RoomMapIDList"];
                            for (int k = 0; k < roomList.Count; k++)
                            {
                                uint roomIndex = (uint)(int)roomList[k];
                                uint mapID = (uint)(int)roomMapIDList[k];
                                // The loop below walks the houses' enabled floors and rooms, so
                                // this rebuild has to come before those room loads.
                                house.EnableRoom(floorIndex, roomIndex, mapID, 0, 0);
                            }
                        }
                    }
                }

                // The farm file is Farm.s whatever the id. The id 1 only selects the grid through
                // FindMatchGridByMapID.
                Load(1, EMapType.Farm, 0, 0);
                foreach (House h in FarmManager.instance.HouseList)
                {
                    foreach (Floor fr in h.FloorList)
                    {
                        if (fr.Enable)
                        {
                            List<uint> roomList = fr.GetEnabledRoomList();
                            List<uint> mapIDList = fr.GetRoomMapIDList();
                            for (int i = 0; i < roomList.Count; i++)
                            {
                                Load((int)mapIDList[i], h.GetMapType(), fr.FloorIndex, (int)roomList[i]);
                            }
                        }
                    }
                }
            }
            else
            {
                List<MatchGrid> grids = TSingleton<MatchGridManager>.instance.GetMatchGrids();
                foreach (MatchGrid grid in grids)
                {
                    Load(grid.MapID, grid.MapType, 0, 0);
                }
            }
		}

		/// <summary>
		/// A missing file means nothing to load. The file holds a whole SL_Map, and the mapID picks
		/// the grid it is applied to.
		/// </summary>
		protected void Load(int mapID, EMapType mapType, int floor, int room)
        {
            string path = GetMapSavePath(mapType, floor, room);
            if (!File.Exists(path))
            {
                //nothing to load
                return;   
            }

            using (BinaryReader r = new BinaryReader(File.Open(path, FileMode.Open)))
            {
                SL_Map map = new SL_Map();
                map.UnSerialize(r);
                MatchGrid matchGrid = TSingleton<MatchGridManager>.instance.FindMatchGridByMapID(mapID);
                Load(matchGrid, map);
            }
        }

        /// <summary>
        /// Rebuilds one field in one of two ways, depending on whether a plant was saved. Both end
        /// with OnCreationDone and an OnHoe event on the field's cell.
        /// </summary>
        public void CreateAndLoadField(MatchGrid matchGrid, SL_Field sl_field,bool spawnEffect = true)
        {
            UInt16 interactDataID = sl_field.InteractEntityInfo.ID;
            int stageIndex = sl_field.InteractEntityInfo.StageIndex;
            Vector3 pos = ProtoUtil.UnPackVector3(sl_field.BoxElementInfo.CenterPosition)
                                + matchGrid.CoordinateCenter;
            // UInt16.MaxValue is the marker SL_SaveInteractEntity writes for a field with no
            // plant, so an empty field is created directly.
            if (interactDataID == UInt16.MaxValue)
            {
                Field field = Field.CreateField(sl_field.BoxElementInfo.UniqueID,matchGrid, pos, false, spawnEffect);
                field.Level = sl_field.Level;
				// Buffs are re-added with source NotSet. Files written by SL_SaveBoxElementInfo
				// hold an empty BuffList, so for them this loop does not run.
				for (int bi = 0; bi < sl_field.BoxElementInfo.BuffList.Length; ++bi)
				{
					field.AddInteractBuff(sl_field.BoxElementInfo.BuffList[bi].BuffDataID,EInteractBuffSource.NotSet,0);
				}
                field.OnCreationDone();
                MatchGrid.Cell destCell = matchGrid.GetCellWithGridCoord(field.mGridX, field.mGridZ);
                if (destCell != null)
                {
                    // The OnHoe event is raised only when the field's grid coordinates resolve to
                    // a cell.
                    destCell.InvokeEvent(EInteractType.OnHoe);
                }
            }
            else
            {
                // A planted field is spawned through FarmManager with its stored plant data id,
                // stage index, level and elite item id. A null result abandons this field.
                InteractEntity ent = FarmManager.instance.SpawnField(sl_field.BoxElementInfo.UniqueID,pos, (EBoxRotType)sl_field.BoxElementInfo.RotType, interactDataID
                , stageIndex, sl_field.Level, null, sl_field.InteractEntityInfo.EliteItemID);
                if (ent == null)
                {
                    return;
                }
                // The saved value is the stage's full LengthSeconds, taken from the stage
                // definition at save time.
                ent.SetCurrentStageLifeTime((float)sl_field.InteractEntityInfo.StageLifeTime);
                Field field = ent.EntityHolder as Field;
                SL_LoadBoxElementInfo(field, sl_field.BoxElementInfo);
                // Pickups are attached by holder slot index. Pickups are loaded before fields in
                // Load, so they already exist here, and a slot whose id finds no pickup stays
                // empty.
                for (int i = 0; i < sl_field.HoldingPickupID.Length; i++)
                {
                    PickupEntity pe = PickupEntity.GetPickup(sl_field.HoldingPickupID[i]);
                    if (pe!=null)
                    {
                        ent.CurrentStage.AttachPickupToHolder(i, pe, false);
                    }
                }
                field.OnCreationDone();
                MatchGrid.Cell destCell = matchGrid.GetCellWithGridCoord(field.mGridX, field.mGridZ);
                if (destCell != null)
                {
                    destCell.InvokeEvent(EInteractType.OnHoe);
                }
            }
        }

        /// <summary>
        /// The same spawn-then-apply pattern as minerals and buildings: spawn from the stored id
        /// and stage, copy the box info, then OnCreationDone. A null spawn is skipped.
        /// </summary>
        public void CreateAndLoadFurniture(MatchGrid matchGrid, SL_Furniture sl_furniture)
        {
            UInt16 interactDataID = sl_furniture.InteractEntityInfo.ID;
            int stageIndex = sl_furniture.InteractEntityInfo.StageIndex;
            Vector3 pos = ProtoUtil.UnPackVector3(sl_furniture.BoxElementInfo.CenterPosition)
                                + matchGrid.CoordinateCenter;
            InteractEntity ent = FarmManager.instance.SpawnInteract(sl_furniture.BoxElementInfo.UniqueID, pos, (EBoxRotType)sl_furniture.BoxElementInfo.RotType, interactDataID
                , stageIndex);
            if (ent == null)
            {
                return;
            }
            FurnitureHolder furniture = ent.EntityHolder as FurnitureHolder;
            SL_LoadBoxElementInfo(furniture, sl_furniture.BoxElementInfo);
			furniture.OnCreationDone();
        }

        /// <summary>
        /// Minerals are spawned through SpawnInteract like furniture, and their holder is handled
        /// as a plain BoxElement.
        /// </summary>
        public void CreateAndLoadMineral(MatchGrid matchGrid, SL_Mineral sl_mineral)
        {
            UInt16 interactDataID = sl_mineral.InteractEntityInfo.ID;
            int stageIndex = sl_mineral.InteractEntityInfo.StageIndex;
            Vector3 pos = ProtoUtil.UnPackVector3(sl_mineral.BoxElementInfo.CenterPosition)
                                + matchGrid.CoordinateCenter;
            InteractEntity ent = FarmManager.instance.SpawnInteract(sl_mineral.BoxElementInfo.UniqueID, pos, (EBoxRotType)sl_mineral.BoxElementInfo.RotType, interactDataID
                , stageIndex);
            if (ent == null)
            {
                return;
            }
            BoxElement mineral = ent.EntityHolder as BoxElement;
            SL_LoadBoxElementInfo(mineral, sl_mineral.BoxElementInfo);
			mineral.OnCreationDone();
        }

        /// <summary>
        /// Buildings use SpawnBuilding, which also receives the stored BuildingDataID.
        /// </summary>
        public void CreateAndLoadBuilding(MatchGrid matchGrid, SL_Building sl_building)
        {
            UInt16 interactDataID = sl_building.InteractEntityInfo.ID;
            int stageIndex = sl_building.InteractEntityInfo.StageIndex;
            Vector3 pos = ProtoUtil.UnPackVector3(sl_building.BoxElementInfo.CenterPosition)
                                + matchGrid.CoordinateCenter;
            InteractEntity ent = FarmManager.instance.SpawnBuilding(sl_building.BoxElementInfo.UniqueID,pos, (EBoxRotType)sl_building.BoxElementInfo.RotType, interactDataID
                , stageIndex, sl_building.BuildingDataID);
            if (ent == null)
            {
                return;
            }
            BoxElement ele = ent.EntityHolder as BoxElement;
            SL_LoadBoxElementInfo(ele, sl_building.BoxElementInfo);
			ele.OnCreationDone();
        }

        /// <summary>
        /// Wild fish are rebuilt from id, type and the grid-relative center through FishingManager.
        /// </summary>
        public void CreateAndLoadWildFish(MatchGrid matchGrid, SL_WildFish sl_wildfish)
        {
            Vector3 pos = ProtoUtil.UnPackVector3(sl_wildfish.CenterPosition)
                                + matchGrid.CoordinateCenter;
            EFishType fishType = (EFishType)sl_wildfish.FishType;
            ushort uniqueID = sl_wildfish.UniqueID;
            FishingManager.instance.CreateWildFish(uniqueID,fishType,matchGrid,pos);
        }

        /// <summary>
        /// Rebuilds an animal from its stored data id, stage, size and maximum impression, then
        /// restores its name, impression and hunger.
        /// </summary>
        public void CreateAndLoadAnimal(MatchGrid matchGrid, SL_Animal sl_animal)
		{
            UInt16 interactDataID = sl_animal.InteractEntityInfo.ID;
            int stageIndex = sl_animal.InteractEntityInfo.StageIndex;
            string nickName = sl_animal.NickName;
            Vector3 pos = ProtoUtil.UnPackVector3(sl_animal.Position) + matchGrid.CoordinateCenter;
            float maxImpression = ProtoUtil.UnPackFloat(sl_animal.PropMaxImpression);
            float size = ProtoUtil.UnPackFloat(sl_animal.PropSize);
            Animal animal = BarnManager.instance.SpawnAnimalUnchecked(pos, EPickupType.EAnimal, interactDataID
                , maxImpression, size, stageIndex, sl_animal.UniqueID);
            animal.SetNickName(nickName, false);
            animal.Impression = ProtoUtil.UnPackFloat(sl_animal.Impression);
            animal.IsHungry = (sl_animal.IsHungry!=0);
            // A nonzero SetFreeStartTime puts the animal in the free list.
            if (sl_animal.SetFreeStartTime != 0)
            {
                animal.SetInFreeList();
            }
		}

		/// <summary>
		/// create a pickup from the message and drop it on the grid
		/// </summary>
		/// <param name="sl_pickup"></param>
		public void CreateAndLoadPickup(MatchGrid matchGrid, SL_Pickup sl_pickup)
		{
            // The position is set on the pickup before DropPickup places it on the grid.
            PickupEntity pickup = PickupEntity.CreatePickup(sl_pickup.UniqueID, sl_pickup.ItemDataID, sl_pickup.Count, sl_pickup.LevelList,sl_pickup.CountList);
            Vector3 pos = ProtoUtil.UnPackVector3(sl_pickup.Position) + matchGrid.CoordinateCenter;
            pickup.Position = pos;
            matchGrid.DropPickup(pickup, pos);
		}

        /// <summary>
        /// Builds a pickup and throws it from a point one unit above its stored position. The
        /// direction is the player's forward rotated by angle about the up axis. Far throws use
        /// Throw and the player's hold height, other throws use Drop. The owner is the box with
        /// ownerUniqueID if found, else the player.
        /// </summary>
        public void CreatePickupDynamic(MatchGrid matchGrid, SL_Pickup sl_pickup
        , Player p, bool autoGather, ushort ownerUniqueID ,bool isFar, int angle)
        {
            PickupEntity pickup = PickupEntity.CreatePickup(sl_pickup.UniqueID, sl_pickup.ItemDataID, sl_pickup.Count, sl_pickup.LevelList, sl_pickup.CountList);
            Vector3 pos = ProtoUtil.UnPackVector3(sl_pickup.Position) + matchGrid.CoordinateCenter;
            pos.y += 1;
            if (autoGather)
            {
                pickup.AutoGatherer = p;
            }
            Vector3 holdForward = Vector3.forward;
            if (p != null)
            {
                if (isFar)
                {
                    // A far throw replaces the raised height with the hold group's height.
                    pos.y = p.GetHoldGroup().Position.y;
                }
                holdForward = Quaternion.AngleAxis(angle, Vector3.up) * p.Forward;
                pickup.OwnerPlayer = p;
            }
            else
            {
                BSLog.GeneralError("[CreatePickupDynamic]player is null!");
                // Without a player, world forward is rotated instead; angle 90 gives
                // Vector3.right.
                holdForward = Quaternion.AngleAxis(angle, Vector3.up) * holdForward;
            }
            // The box found by ownerUniqueID takes precedence over the player as the owner.
            BoxElement ownerBox = TSingleton<MatchGridManager>.instance.GetBoxElement(ownerUniqueID);
            if (ownerBox != null)
            {
                pickup.OwnerEntity = ownerBox.gameObject;
            }
            else if (p != null)
            {
                pickup.OwnerEntity = p.gameObject;
            }
            pickup.ThrowOut(pos,holdForward , isFar? PickupEntity.EFallingType.Throw:PickupEntity.EFallingType.Drop);
        }

        /// <summary>
        /// Returns null for ids that IsValidItemID rejects. Tools get durability and size from
        /// Param1 and Param2, and other items get Param1 as the count plus their level and count
        /// lists. No owner is passed.
        /// </summary>
        public ItemBase LoadItemBaseFromMsg(SL_InventoryItem sl_item)
        {
            //load the items
            if (ItemBase.IsValidItemID(sl_item.ItemDataID))
            {
                ItemBase item = null;
                if (ItemBase.IsToolID(sl_item.ItemDataID))
                {
                    item = ItemManager.instance.CreateTool(sl_item.ItemDataID, null, sl_item.Param1, sl_item.Param2);
                }
                else
                {
                    ItemEntity ie = ItemManager.instance.CreateItem(sl_item.ItemDataID, null, sl_item.Param1, 1);
                    ie.SetLevelCountList(sl_item.LevelList, sl_item.CountList);
                    item = ie;
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Finds the furniture by its saved unique id, which works because Load rebuilds furniture
        /// before storage boxes. Every slot is set, and slots whose id is rejected by IsValidItemID
        /// get null.
        /// </summary>
        public void FillStorageBox(SL_StorageBox sl_storagebox)
        {
            //find the furniture with the id
            BoxElement be = TSingleton<MatchGridManager>.instance.GetBoxElement(sl_storagebox.UniqueID);
            FurnitureHolder fHolder = be as FurnitureHolder;
            for (int i = 0 ; i < sl_storagebox.InventoryItems.Length ; i++)
            {
                SL_InventoryItem sl_item = sl_storagebox.InventoryItems[i];
                ItemBase item = LoadItemBaseFromMsg(sl_item);
                fHolder.SetItemDirect(item, i);
            }
            fHolder.DisplayInventory();
        }

        /// <summary>
        /// The order matters: pickups come before fields so fields can attach them, furniture
        /// before storage boxes so FillStorageBox can find them, and all box elements before
        /// trigger targets. An exception is logged, objects created before it stay, and the flag is
        /// still reset.
        /// </summary>
        public void Load(MatchGrid matchGrid, SL_Map map)
        {
            IsLoadingGrid = true;
            try
            {
                BSLog.GeneralLog("Start loading SL_Map for grid {0}", matchGrid.MapID);

                foreach (SL_Pickup sl_pickup in map.Pickups)
                {
                    CreateAndLoadPickup(matchGrid, sl_pickup);
                }

                foreach (SL_Field sl_field in map.Fields)
                {
                    CreateAndLoadField(matchGrid, sl_field, false);
                }

                foreach (SL_Furniture sl_furniture in map.Furnitures)
                {
                    CreateAndLoadFurniture(matchGrid, sl_furniture);
                }

                foreach (SL_Mineral sl_mine in map.Minerals)
                {
                    CreateAndLoadMineral(matchGrid, sl_mine);
                }

                foreach (SL_Building sl_building in map.Buildings)
                {
                    CreateAndLoadBuilding(matchGrid, sl_building);
                }

                foreach (SL_Animal sl_animal in map.Animals)
                {
                    CreateAndLoadAnimal(matchGrid, sl_animal);
                }

                foreach (SL_WildFish sl_wildfish in map.WildFishes)
                {
                    CreateAndLoadWildFish(matchGrid, sl_wildfish);
                }

                foreach (SL_StorageBox sl_storagebox in map.StorageBoxes)
                {
                    FillStorageBox(sl_storagebox);
                }

                //after all the boxelements / interact entities are loaded
                foreach (SL_InteractTrigger sl_trigger in map.InteractTriggers)
                {
                    LoadInteractTriggerTargets(matchGrid, sl_trigger);
                }

                foreach (SL_Shop sl_shop in map.Shops)
                {
                    LoadShop(matchGrid, sl_shop);
                }
            }
            catch (Exception e)
            {
                BSLog.GeneralError("[SaveLoadManager.Load]exception: {0}, {1}", e.Message, e.StackTrace);
            }
            
            IsLoadingGrid = false;
		}

		/// <summary>
		/// Creates or reuses the SL_Map for the id and refreshes its grid header on every call.
		/// Cell bounds are narrowed to sbyte, which holds -128 to 127, and the half sizes to byte.
		/// </summary>
		public void AddMatchGrid(int mapID, MatchGrid matchGrid)
		{
			SL_Map sl_map = null;
			if (Maps.ContainsKey(mapID))
			{
				sl_map = Maps[mapID];
			}
			else
			{
				sl_map = new SL_Map();
                sl_map.MatchGrid = new SL_MatchGrid();
				Maps.Add(mapID, sl_map);
			}
            sl_map.MatchGrid.GridType = (byte)(int)matchGrid.MapType;
            sl_map.MatchGrid.CellSize = (short)matchGrid.CellSize;
            MatchGrid.Cell bl = matchGrid.GetBottomLeftCell();
            MatchGrid.Cell ur = matchGrid.GetUpperRightCell();
            sl_map.MatchGrid.XHalf = (byte)matchGrid.XHalf;
            sl_map.MatchGrid.ZHalf = (byte)matchGrid.ZHalf;
            sl_map.MatchGrid.Left = (sbyte)bl.x;
            sl_map.MatchGrid.Bottom = (sbyte)bl.z;
            sl_map.MatchGrid.Right = (sbyte)ur.x;
            sl_map.MatchGrid.Upper = (sbyte)ur.z;
            sl_map.MatchGrid.CoordCenter = ProtoUtil.PackVector3(matchGrid.CoordinateCenter);
		}

		/// <summary>
		/// Removing the SL_Map makes later Save calls for this id return without writing.
		/// </summary>
		public void RemoveMatchGrid(int mapID)
		{
			if (Maps.ContainsKey(mapID))
			{
				Maps.Remove(mapID);
			}
			if (FieldList.ContainsKey(mapID))
			{
				FieldList.Remove(mapID);
			}
            if (MineralList.ContainsKey(mapID))
            {
                MineralList.Remove(mapID);
            }
            if (FurnitureList.ContainsKey(mapID))
            {
                FurnitureList.Remove(mapID);
            }
			if (AnimalLists.ContainsKey(mapID))
			{
				AnimalLists.Remove(mapID);
			}
            if (BuildingList.ContainsKey(mapID))
            {
                BuildingList.Remove(mapID);
            }
		}

		/// <summary>
		/// Creates the list on first use. There is no duplicate check, so an animal added twice is
		/// saved twice.
		/// </summary>
		public void AddAnimal(int mapID, Animal animal)
		{
			if (! AnimalLists.ContainsKey(mapID))
			{
				List<Animal> animals = new List<Animal>();
				AnimalLists.Add(mapID, animals);
			}
			AnimalLists[mapID].Add(animal);
		}

		/// <summary>
		/// List.Remove takes out only the first matching entry and ignores animals that are not in
		/// the list.
		/// </summary>
		public void RemoveAnimal(int mapID, Animal animal)
		{
			if (! AnimalLists.ContainsKey(mapID))
			{
				return;
			}
			AnimalLists[mapID].Remove(animal);
		}

		/// <summary>
		/// Same create-on-demand pattern as AddAnimal, with no duplicate check.
		/// </summary>
		public void AddPickup(int mapID, PickupEntity pickup)
		{
			if (! PickupLists.ContainsKey(mapID))
			{
				List<PickupEntity> pickups = new List<PickupEntity>();
				PickupLists.Add(mapID, pickups);
			}
			PickupLists[mapID].Add(pickup);
		}

		public void RemovePickup(int mapID, PickupEntity pickup)
		{
			if (! PickupLists.ContainsKey(mapID))
			{
				return;
			}
			PickupLists[mapID].Remove(pickup);
		}

		/// <summary>
		/// Routes the box by BoxType. Types other than these four are not tracked, so no Save step
		/// writes them.
		/// </summary>
		public void AddBoxElement(int mapID, BoxElement box)
		{
			switch (box.BoxType)
			{
				case EBoxElementType.PlantField:
					if (!FieldList.ContainsKey(mapID))
					{
						List<BoxElement> elements = new List<BoxElement>();
						FieldList.Add(mapID, elements);
					}
					FieldList[mapID].Add(box);
					break;
				case EBoxElementType.FurnitureHolder:
					if (!FurnitureList.ContainsKey(mapID))
					{
						List<BoxElement> elements = new List<BoxElement>();
						FurnitureList.Add(mapID, elements);
					}
					FurnitureList[mapID].Add(box);
					break;
				case EBoxElementType.Mineral:
					if (!MineralList.ContainsKey(mapID))
					{
						List<BoxElement> elements = new List<BoxElement>();
						MineralList.Add(mapID, elements);
					}
					MineralList[mapID].Add(box);
					break;
                case EBoxElementType.Building:
                    if (!BuildingList.ContainsKey(mapID))
                    {
                        List<BoxElement> elements = new List<BoxElement>();
                        BuildingList.Add(mapID, elements);
                    }
                    BuildingList[mapID].Add(box);
                    break;
				default:
					break;
			}
		}

		/// <summary>
		/// Mirrors AddBoxElement. A missing list returns early, and untracked types are ignored.
		/// </summary>
		public void RemoveBoxElement(int mapID, BoxElement box)
		{
			switch (box.BoxType)
			{
				case EBoxElementType.PlantField:
					if (!FieldList.ContainsKey(mapID))
					{
						return;
					}
					FieldList[mapID].Remove(box);
					break;
				case EBoxElementType.FurnitureHolder:
					{
						if (!FurnitureList.ContainsKey(mapID))
						{
							return;
						}
						FurnitureList[mapID].Remove(box);
						break;
					}
				case EBoxElementType.Mineral:
					{
						if (!MineralList.ContainsKey(mapID))
						{
							return;
						}
						MineralList[mapID].Remove(box);
						break;
					}
                case EBoxElementType.Building:
                    {
                        if (!BuildingList.ContainsKey(mapID))
                        {
                            return;
                        }
                        BuildingList[mapID].Remove(box);
                        break;
                    }
				default:
					break;
			}
		}

		/// <summary>
		/// A null entity writes only the MaxValue marker, leaving the other fields at whatever the
		/// new object holds. Otherwise it stores the data id, the stage index, the stage's full
		/// length in seconds, and zeroes.
		/// </summary>
		private void SL_SaveInteractEntity(InteractEntity ent, SL_InteractEntity entityInfo)
		{
			if (ent == null)
			{
				entityInfo.ID = UInt16.MaxValue;
			}
			else
			{
				entityInfo.ID = ent.DataID;
				// The stage index is narrowed to byte.
				entityInfo.StageIndex = (byte)ent.CurrentStage.Index;
				entityInfo.StageLifeTime = (uint)ent.CurrentStage.mStageDefData.LengthSeconds;
				entityInfo.IntParam0 = 0;
                entityInfo.EliteItemID = 0;
			}
		}

		private void SL_LoadInteractEntity(InteractEntity ent, SL_InteractEntity entityInfo)
		{
			
		}

		/// <summary>
		/// Stores the unique id, the position relative to the owner grid, the rotation and an empty
		/// buff list. It also stores the ids of the trigger's other targets. Example: a box B
		/// sharing a trigger with A, B and C stores [A.id, C.id].
		/// </summary>
		private void SL_SaveBoxElementInfo(BoxElement box, SL_BoxElement boxInfo)
		{
			boxInfo.UniqueID = box.GlobalUniqueID;
            boxInfo.CenterPosition = ProtoUtil.PackVector3(box.Position - box.OwnerGrid.CoordinateCenter);
			boxInfo.RotType = (byte)box.RotType;
			boxInfo.BuffList = new SL_BuffInfo[0];
            if (box.Trigger == null)
            {
                boxInfo.TriggerBoxElementIDs = new ushort[0];
            }
            else
            {
                List<ushort> triggerBoxes = new List<ushort>();
                for (int i = 0; i < box.Trigger.InteractTargetsReal.Count; ++i)
                { 
                    //no need to store itself as id
                    if(box.Trigger.InteractTargetsReal[i] != box)
                    {
                        triggerBoxes.Add(box.Trigger.InteractTargetsReal[i].GlobalUniqueID);
                    }
                }
                boxInfo.TriggerBoxElementIDs = new ushort[triggerBoxes.Count];
                triggerBoxes.CopyTo(boxInfo.TriggerBoxElementIDs);
            }
		}

		/// <summary>
		/// Applies the stored ids, rotation and buffs, then hands the partner ids to
		/// InitBoxTrigger.
		/// </summary>
		private void SL_LoadBoxElementInfo(BoxElement box, SL_BoxElement boxInfo)
		{
            box.GlobalUniqueID = boxInfo.UniqueID;
			box.RotType = (EBoxRotType)boxInfo.RotType;
            box.GlobalUniqueID = boxInfo.UniqueID;
			for (int i = 0; i < boxInfo.BuffList.Length; ++i)
			{
				box.AddInteractBuff(boxInfo.BuffList[i].BuffDataID, (EInteractBuffSource)boxInfo.BuffList[i].SourceType, 0);
			}
            box.InitBoxTrigger(boxInfo.TriggerBoxElementIDs);
		}

		/// <summary>
		/// The count is narrowed to byte. A level list of exactly [1] is written as two empty
		/// arrays; anything else, such as [1,2], is copied with its count list.
		/// </summary>
		private void SL_SavePickupInfo(PickupEntity pickupEntity, SL_Pickup pickupInfo)
		{
            pickupInfo.UniqueID = pickupEntity.GlobalUniqueID;
			pickupInfo.ItemDataID = (UInt16)(pickupEntity.ItemID);
            pickupInfo.Count = (byte)(pickupEntity.Count);
            pickupInfo.Position = ProtoUtil.PackVector3(pickupEntity.Position - pickupEntity.OwnerGrid.CoordinateCenter);
            int numLevelItems = pickupEntity.LevelList.Count;
            if (numLevelItems == 1 && pickupEntity.LevelList[0] == 1)
            {
                pickupInfo.LevelList = new byte[0];
                pickupInfo.CountList = new byte[0];
            }
            else
            {
                pickupInfo.LevelList = pickupEntity.LevelList.ToArray();
                pickupInfo.CountList = pickupEntity.CountList.ToArray();
            }
		}

		private void SL_LoadPickupInfo(PickupEntity pickupEntity, SL_Pickup pickupInfo)
		{
            pickupEntity.GlobalUniqueID = pickupInfo.UniqueID;
		}

        /// <summary>
        /// Resolves to &lt;root&gt;/Data/Player.s, outside any per-save folder.
        /// </summary>
        private string GetPlayerSaveDataPath()
        {
            string dataPath = GetSaveDataFolderRoot();
            string saveFileName = "Player";
            saveFileName = saveFileName + ".s";
            string path = Path.Combine(dataPath, saveFileName);
            return path;
        }
        /// <summary>
        /// Fills every index of the target array, reading the slot at the same index, so slots must
        /// be at least as long. An empty slot gets ItemDataID MaxValue and empty lists.
        /// </summary>
        private void SaveInventory(SL_InventoryItem[] sl_InventoryItems, ItemBase[] slots)
        {
            for (int i = 0 ; i < sl_InventoryItems.Length ; i++)
            {
                SL_InventoryItem sl_item = new SL_InventoryItem();
                sl_item.Param1 = 0;
                sl_item.Param2 = 0;
                if (slots[i] == null)
                {
                    sl_item.ItemDataID = UInt16.MaxValue;
                    sl_item.LevelList = new byte[0];
                    sl_item.CountList = new byte[0];
                }
                else
                {
                    sl_item.ItemDataID = (UInt16)slots[i].GetDataID();
                    if (slots[i].GetItemType() == EItemType.EItem_Tool)
                    {
                        ToolEntity te = slots[i] as ToolEntity;
                        // Durability goes into Param1 as a byte. Param2 carries the size only for
                        // watering cans and stays 0 for other tools.
                        sl_item.Param1 = (byte)te.Durability;
                        if (te.GetData().ToolType == EToolType.ETool_WaterCan)
                        {
                            sl_item.Param2 = (byte)te.Size;
                        }
                        sl_item.LevelList = new byte[0];
                        sl_item.CountList = new byte[0];
                    }
                    else
                    {
                        // For items, Param1 is the count, so counts above 255 wrap. When loading
                        // the player, a Param1 of 0 leaves the slot untouched.
                        sl_item.Param1 = (byte)(slots[i].GetCount(0));

                        ItemEntity ie = slots[i] as ItemEntity;
                        int numLevelItems = ie.LevelList.Count;
                        // The default level list [1] is written as empty arrays, the same
                        // shortening SL_SavePickupInfo uses.
                        if (numLevelItems == 1 && ie.LevelList[0] == 1)
                        {
                            sl_item.LevelList = new byte[0];
                            sl_item.CountList = new byte[0];
                        }
                        else
                        {
                            sl_item.LevelList = ie.LevelList.ToArray();
                            sl_item.CountList = ie.CountList.ToArray();
                        }
                    }
                }
                sl_InventoryItems[i] = sl_item;
            }
        }

        /// <summary>
        /// Gathers stats, skills, inventory, unlocks, tasks and farm dex into one SL_Player. The
        /// same builder feeds both the Player file and the server push.
        /// </summary>
        private SL_Player GenerateSLPlayer(Player p,bool saveNewFarmDexItems = false)
        {
            SL_Player slPlayer = new SL_Player();
            slPlayer.UserID = p.UserID;
            slPlayer.HP = p.CurHP;
            slPlayer.SP = p.CurSP;
            slPlayer.Gold = p.Gold;
            slPlayer.Version = p.InfoVersion;
            slPlayer.CurrentInventorySlot = (byte)(p.GetInventory().CurrentSelect);
            // Unlike map objects, the player position is absolute, not relative to a grid.
            slPlayer.Position = ProtoUtil.PackVector3(p.Position);

            PlayerSkillSet skillSet = p.SkillSet;
            int numSkills = skillSet.SkillCount;
            // One experience value per skill index.
            slPlayer.SkillsExp = new UInt32[numSkills];
            for (int i = 0 ; i < numSkills ; i++)
            {
                slPlayer.SkillsExp[i] = skillSet.GetSkillExp(i);
            }

            // Narrowed to byte.
            slPlayer.LastCaveLevel = (byte)(TSingleton<ExploreManager>.instance.LastExploreLevel);

            Inventory pInv = p.GetInventory();
            slPlayer.InventoryItems = new SL_InventoryItem[pInv.Capacity];
            SaveInventory(slPlayer.InventoryItems, pInv.GetAllItemSlots());
            slPlayer.UnlockedItemIDs = p.GetUnlockedItemIDsArray();
            slPlayer.UnlockedChemReactionIDs = p.GetUnlockedChemReactionIDsArray();

            SaveGameTasks(slPlayer,p);
            SaveActiveChemReactions(slPlayer);

            slPlayer.SeedChargeDefItemID = p.SeedChargeDefItemID;
            // The farm dex is stored as a zero- or one-element array, and
            // LoadPlayerInfoFromMessage reads it only when the length is above 0.
            if (saveNewFarmDexItems)
            {
                SL_FarmDex farmDex = new SL_FarmDex();
                farmDex.ItemIDs = p.FarmDex.GetOfflineNewItemList().ToArray();
                // Animal ids are written as an empty array; only item ids are carried.
                farmDex.AnimalIDs = new ushort[0];
                slPlayer.FarmDex = new SL_FarmDex[1];
                slPlayer.FarmDex[0] = farmDex;
            }
            else
            {
                slPlayer.FarmDex = new SL_FarmDex[0];
            }

            return slPlayer;
        }

        /// <summary>
        /// Copies the main task id and each daily task. Idx records the list position, which
        /// AddDailyTask receives again on load.
        /// </summary>
        private void SaveGameTasks(SL_Player sl_player,Player p)
        {
            sl_player.GameTasksInfo = new SL_GameTasksInfo();
            sl_player.GameTasksInfo.MainTaskID = p.GetMainTaskID();
            sl_player.GameTasksInfo.DailyTaskInfo = new SL_DailyTaskInfo();
            
            int numTasks = p.TaskInfo.DailyTasks.Count;
            sl_player.GameTasksInfo.DailyTaskInfo.DailyTasks = new SL_SingleDailyTask[numTasks];
            for (int i = 0 ; i < numTasks ; i++)
            {
                SL_SingleDailyTask slTask = new SL_SingleDailyTask();
                sl_player.GameTasksInfo.DailyTaskInfo.DailyTasks[i] = slTask;
                SingleDailyTask task = p.TaskInfo.DailyTasks[i];
                slTask.Idx = (byte)i;
                slTask.P1ID = task.P1ID;
                slTask.P1Level = task.P1Level;
                slTask.P1Count = task.P1Count;

                slTask.P2ID = task.P2ID;
                slTask.P2Level = task.P2Level;
                slTask.P2Count = task.P2Count;

                slTask.RewardGold = task.RewardGold;
                slTask.RewardExp = task.RewardExp;
            }
        }

        /// <summary>
        /// Writes an empty list on every call.
        /// </summary>
        private void SaveActiveChemReactions(SL_Player sl_player)
        {
            SL_ActiveChemReaction[] reactions = new SL_ActiveChemReaction[0];
            sl_player.ActiveChemReactionList = reactions;
        }

        /// <summary>
        /// Writes homeInfo.json, what LoadCurrentMaps reads back: the next room map id and each
        /// house with its enabled floors and rooms.
        /// </summary>
        protected void SaveHomeInfo()
        {
            MatchGridManager grids = TSingleton<MatchGridManager>.instance;
            // The getter hands out an id and moves on, so the id read is put back.
            byte nextRoomMapID = grids.NextRoomMapID;
            grids.NextRoomMapID = nextRoomMapID;
            // Values are stored as int because LoadCurrentMaps reads each one with an (int) cast
            // before narrowing.
            var houses = new List<Dictionary<string, object>>();
            foreach (House h in FarmManager.instance.HouseList)
            {
                var floors = new List<Dictionary<string, object>>();
                foreach (Floor fr in h.FloorList)
                {
                    // Only enabled floors are written, and LoadCurrentMaps enables each listed
                    // floor.
                    if (fr.Enable)
                    {
                        floors.Add(new Dictionary<string, object> {
                            { "FloorIndex", fr.FloorIndex },
                            { "RoomList", fr.GetEnabledRoomList().ConvertAll(x => (int)x) },
                            { "RoomMapIDList", fr.GetRoomMapIDList().ConvertAll(x => (int)x) } });
                    }
                }
                // BuildingID, BuildingDataID and HouseLevel are the keys LoadCurrentMaps reads for
                // each house.
                houses.Add(new Dictionary<string, object> {
                    { "BuildingID", (int)h.BuildingID },
                    { "BuildingDataID", (int)h.GetData().ID },
                    { "HouseLevel", (int)h.Level },
                    { "FloorList", floors } });
            }
            var homeInfo = new Dictionary<string, object> { { "NextRoomMapID", (int)nextRoomMapID }, { "houses", houses } };
            // WriteAllText overwrites any previous file in the current save folder.
            File.WriteAllText(Path.Combine(GetSaveDataFolder(), "homeInfo.json"), JsonMapper.ToJson(homeInfo));
        }
        /// <summary>
        /// FileMode.Create replaces the previous Player file with the new snapshot.
        /// </summary>
        public void SavePlayerInfoToDisk(Player p,bool saveNewFarmDexItems = false)
        {
            SL_Player slPlayer = GenerateSLPlayer(p,saveNewFarmDexItems);
            string path = GetPlayerSaveDataPath();
            using (BinaryWriter w = new BinaryWriter(File.Open(path, FileMode.Create)))
            {
                slPlayer.Serialize(w);
            }
        }

        /// <summary>
        /// Applies a stored player to p, or to the local player when p is null. A player with
        /// UserID 0 adopts the stored id, and a message for a different user is ignored entirely.
        /// ignoreTasks keeps the current tasks.
        /// </summary>
        private void LoadPlayerInfoFromMessage(SL_Player sl_player, Player p = null, bool ignoreTasks = false)
        {
            if (p == null)
            {
                p = GameFacade.CurrentLocalPlayer();
            }

            //because when enter game we do not have user id, so we assign it when we found it in the data file
            if (p.UserID == 0)
            {
                p.UserID = sl_player.UserID;
                if (!GameFacade.IsOnlineGameFlag)
                {
                    // In an offline game the farm owner is set to the same adopted id.
                    FarmManager.instance.OwnerUserID = sl_player.UserID;
                }
            }

            //if the sl_player file is not the right file for this player, ignore it
            if (p.UserID != sl_player.UserID)
            {
                return;
            }

            
            // Stats are copied directly.
            p.CurHP = sl_player.HP;
            p.CurSP = sl_player.SP;
            p.Gold = sl_player.Gold;
            p.LastEnergyGenTime = sl_player.LastEnergyGenTime;
            p.InfoVersion = sl_player.Version;
            p.SkillSet.InitPlayerSkills(sl_player.SkillsExp);

            TSingleton<ExploreManager>.instance.LastExploreLevel = sl_player.LastCaveLevel;

            Inventory pInv = p.GetInventory();
            for (int i = 0; i < sl_player.InventoryItems.Length; ++i)
            {
                SL_InventoryItem sl_item = sl_player.InventoryItems[i];
                //load the items
                if (sl_item.ItemDataID != UInt16.MaxValue)
                {
                    ItemBase item = null;
                    // A Param1 of 0 leaves the slot as it was. For tools Param1 is durability, so
                    // a tool saved with durability 0 is also skipped.
                    if (sl_item.Param1 == 0)
                    {
                        continue;
                    }
                    if (ItemBase.IsToolID(sl_item.ItemDataID))
                    {
                        item = ItemManager.instance.CreateTool(sl_item.ItemDataID, p, sl_item.Param1, sl_item.Param2);
                    }
                    else
                    {
                        ItemEntity ie = ItemManager.instance.CreateItem(sl_item.ItemDataID, p, sl_item.Param1, 1);
                        ie.SetLevelCountList(sl_item.LevelList, sl_item.CountList);
                        item = ie;
                    }
                    pInv.SetItemDirect(item, i);
                }
                else
                {
                    pInv.SetItemDirect(null, i);
                }
            }
            // The selection is restored and an INVENTORY_CHANGE_SELECT event is dispatched with
            // the slot index.
            pInv.Select((int)sl_player.CurrentInventorySlot);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((UInt32)EventID.INVENTORY_CHANGE_SELECT, (UInt32)sl_player.CurrentInventorySlot);
            p.InitUnlockedItemIDs(sl_player.UnlockedItemIDs);
            p.InitUnlockedChemReactionIDs(sl_player.UnlockedChemReactionIDs);

            // OnReceivedSLPlayerFromGameServer passes true when a newer local file is applied over
            // server data, so the server's tasks are kept.
            if (!ignoreTasks)
            {
                p.SetMainTask(sl_player.GameTasksInfo.MainTaskID);
                for (int i = 0 ; i < sl_player.GameTasksInfo.DailyTaskInfo.DailyTasks.Length ; i++)
                {
                    SL_SingleDailyTask slTask = sl_player.GameTasksInfo.DailyTaskInfo.DailyTasks[i];
                    p.AddDailyTask(slTask.Idx, slTask.P1ID, slTask.P1Count, slTask.P1Level, slTask.P2ID, slTask.P2Count, slTask.P2Level, slTask.RewardGold, slTask.RewardExp);
                }

                p.SetDailyTaskForceRefreshTokenCount(sl_player.GameTasksInfo.DailyTaskInfo.ForceRefreshTokenCount);
                if (p.IsLocalHosted)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent((UInt32)EventID.GAME_TASK_ADD);
                }
            }

            p.ServerTimeOnCreationInSeconds = sl_player.ServerTime;

            // Files written through GenerateSLPlayer carry an empty list, so this loop runs only
            // for messages that hold reactions.
            for (int i = 0 ; i < sl_player.ActiveChemReactionList.Length ; i++)
            {
                SL_ActiveChemReaction sl_reaction = sl_player.ActiveChemReactionList[i];
                ChemReactionManager.Instance.UpdateActiveChemReaction(sl_reaction.WorkStationID,
                    sl_reaction.ChemReactionID, sl_reaction.StartTime,sl_reaction.FinishTime,
                    sl_reaction.PendingCount,sl_reaction.FinishedCount);
            }


            p.SeedChargeDefItemID = sl_player.SeedChargeDefItemID;

            // Only the first farm dex entry is read.
            if (sl_player.FarmDex.Length > 0)
            {
                p.FarmDex.LoadItemList(sl_player.FarmDex[0].ItemIDs);
                p.FarmDex.LoadAnimalList(sl_player.FarmDex[0].AnimalIDs);
            }
              
        }

        /// <summary>
        /// Does nothing when no Player file exists.
        /// </summary>
        public void LoadPlayerInfoFileToPlayer(Player p)
        {
            string path = GetPlayerSaveDataPath();
            if (! File.Exists(path))
            {
                return;
            }

            using (BinaryReader r = new BinaryReader(File.Open(path, FileMode.Open)))
            {
                SL_Player slPlayer = new SL_Player();
                slPlayer.UnSerialize(r);
                LoadPlayerInfoFromMessage(slPlayer,p);
            }
        }

        //called when player is successfully enterd to game
		public void OnReceivedSLPlayerFromGameServer(SL_Player sl_player_from_server)
        {
            // Server data is applied first. A local file then overrides it only if it belongs to
            // the same user and has a higher version.
            Player localPlayer = GameFacade.CurrentLocalPlayer();
            //player info from the server is always loaded first
            LoadPlayerInfoFromMessage(sl_player_from_server, localPlayer);
            
            //if we have a newer local save, update player info with local player
            string path = GetPlayerSaveDataPath();
            if (File.Exists(path))
            {
                try
                {
                    using (BinaryReader r = new BinaryReader(File.Open(path, FileMode.Open)))
                    {
                        SL_Player slPlayer = new SL_Player();
                        slPlayer.UnSerialize(r);
                        Debug.Log("LocalPlayerInfoVer and ServerPlayerInfoVer: " + slPlayer.Version + " : " + sl_player_from_server.Version);
                        // Example: server version 5 with local version 7 applies the local data
                        // without tasks and sends it back; local version 5 is ignored.
                        if (slPlayer.UserID == localPlayer.UserID && slPlayer.Version > sl_player_from_server.Version)
                        {
                            LoadPlayerInfoFromMessage(slPlayer, localPlayer,true);

                            // Reactions are cleared before the message is sent.
                            slPlayer.ActiveChemReactionList = new SL_ActiveChemReaction[0];
                            
                            //Need to push local info to game server
                            C2S_RUDP_Offline_Earnings_NTF msg = new C2S_RUDP_Offline_Earnings_NTF();
                            msg.PlayerInfo = slPlayer;

                            // The barn's animal inventory goes with the message and is then
                            // cleared locally.
                            msg.AnimalDataIDs = BarnManager.instance.AnimalInventoryIDs;
                            msg.AnimalNames = BarnManager.instance.AnimalInventoryNames;
                            msg.AnimalMaxImpressions = BarnManager.instance.AnimalInventoryMaxImpressions;
                            msg.AnimalSizes = BarnManager.instance.AnimalInventorySizes;
                            BarnManager.instance.ClearAnimalInventory();
                            GameFacade.Send((int)MatchUDPMessageID.RUDP_OFFLINE_EARNINGS_NTF, msg,(int)ChannelType.ReliableSequenced);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any read or parse failure is only logged; the server data applied above
                    // stays in place.
                    UnityEngine.Debug.Log("Failed to load local player info: " + path+" exception: "+e);
                }
            }
        }

        /// <summary>
        /// Only in online games: builds the player snapshot, sends it with the barn's animal
        /// inventory on a reliable sequenced channel, then clears that inventory.
        /// </summary>
        public void PushPlayerInfo2Server(Player p)
        {
            if (GameFacade.IsOnlineGame())
            {
                SL_Player slPlayer = GenerateSLPlayer(p);
                
                //Need to push local info to game server
                C2S_RUDP_Offline_Earnings_NTF msg = new C2S_RUDP_Offline_Earnings_NTF();
                msg.PlayerInfo = slPlayer;

                msg.AnimalDataIDs = BarnManager.instance.AnimalInventoryIDs;
                msg.AnimalNames = BarnManager.instance.AnimalInventoryNames;
                msg.AnimalMaxImpressions = BarnManager.instance.AnimalInventoryMaxImpressions;
                msg.AnimalSizes = BarnManager.instance.AnimalInventorySizes;
                GameFacade.Send((int)MatchUDPMessageID.RUDP_OFFLINE_EARNINGS_NTF, msg, (int)ChannelType.ReliableSequenced);

                BarnManager.instance.ClearAnimalInventory();
            }
        }

        /// <summary>
        /// Only in online games: sends one storage box in the same SL_StorageBox form
        /// SaveStorageBoxes writes.
        /// </summary>
        public void PushStorageBox2Server(FurnitureHolder fHolder)
        {
            if (GameFacade.IsOnlineGame())
            {
                ItemBase[] itemSlots = fHolder.GetAllItemSlots();
                SL_StorageBox storagebox = new SL_StorageBox();
                storagebox.UniqueID = fHolder.GlobalUniqueID;
                storagebox.InventoryItems = new SL_InventoryItem[itemSlots.Length];
                SaveInventory(storagebox.InventoryItems, itemSlots);
                GameFacade.Send((int)MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE, storagebox, (int)ChannelType.ReliableSequenced);
            }
        }

        /// <summary>
        /// Only farm grids save their grass spawn weights.
        /// </summary>
        public void SaveGrassRateData()
        {
            List<MatchGrid> grids = TSingleton<MatchGridManager>.instance.GetMatchGrids();
            foreach (MatchGrid grid in grids)
            {
                if (grid.MapType == EMapType.Farm)
                {
                    grid.SaveGrassSpawnWeight();
                }
            }
        }

        /// <summary>
        /// Triggers are grouped by their own MapID, not by a map id passed in.
        /// </summary>
        public void AddInteractTrigger(InteractTrigger trigger)
        {
            int mapID = trigger.MapID;
            if (!InteractTriggerList.ContainsKey(mapID))
            {
                List<InteractTrigger> triggers = new List<InteractTrigger>();
                InteractTriggerList.Add(mapID, triggers);
            }
            InteractTriggerList[mapID].Add(trigger);
        }

        /// <summary>
        /// Stores each trigger's LocalID, narrowed to byte, and the unique ids of all its targets.
        /// Unlike SL_SaveBoxElementInfo, nothing is filtered out.
        /// </summary>
        public void SaveInteractTriggers(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            List<InteractTrigger> l = null;
            if (InteractTriggerList.ContainsKey(mapID))
            {
                l = InteractTriggerList[mapID];
                map.InteractTriggers = new SL_InteractTrigger[l.Count];
            }
            else
            {
                map.InteractTriggers = new SL_InteractTrigger[0];
                return;
            }
            for (int i = 0; i < map.InteractTriggers.Length; i++)
            {
                InteractTrigger trigger = l[i];
                map.InteractTriggers[i] = new SL_InteractTrigger();
                map.InteractTriggers[i].LocalID = (byte)(trigger.LocalID);
                map.InteractTriggers[i].BoxElementIDs = new UInt16[trigger.InteractTargetsReal.Count];
                for (int j = 0; j < map.InteractTriggers[i].BoxElementIDs.Length; j++)
                {
                    map.InteractTriggers[i].BoxElementIDs[j] = trigger.InteractTargetsReal[j].GlobalUniqueID;
                }
            }
        }

        /// <summary>
        /// Finds the first registered trigger on the grid's map with the same LocalID and gives it
        /// the saved target ids. If none match, nothing happens. The triggers must already be
        /// registered, because the dictionary indexer throws when the map has no list, and Load's
        /// catch then logs it.
        /// </summary>
        private void LoadInteractTriggerTargets(MatchGrid matchGrid, SL_InteractTrigger sl_interactTrigger)
        {
            int mapID = matchGrid.MapID;
            for (int i = 0; i < InteractTriggerList[mapID].Count; ++i)
            {
                InteractTrigger trigger = InteractTriggerList[mapID][i];
                if (trigger.LocalID == sl_interactTrigger.LocalID)
                {
                    trigger.InitOnlineTargets(false, sl_interactTrigger.BoxElementIDs);
                    break;
                }
            }
        }

        /// <summary>
        /// The shop section is written as an empty array on every call.
        /// </summary>
        public void SaveShops(int mapID)
        {
            if (!Maps.ContainsKey(mapID))
            {
                return;
            }
            SL_Map map = Maps[mapID];
            map.Shops = new SL_Shop[0];
        }

        /// <summary>
        /// Reuses the grid's shop for the owner id or creates a new one, then copies fields, trade
        /// records and the inventory backup. Only a newly created shop is passed to
        /// UpgradeShopInfo.
        /// </summary>
        public void LoadShop(MatchGrid matchGrid, SL_Shop sl_shop)
        {
            ShopInfo shopInfo = matchGrid.GetShopInfoByUserID(sl_shop.ShopOwnerID);
            bool bNew = false;
            if (shopInfo == null)
            {
                shopInfo = new ShopInfo();
                bNew = true;
            }
            //set data
            shopInfo.BoxGlobalUniqueID = sl_shop.UniqueID;
            shopInfo.ShopName = sl_shop.ShopName;
            shopInfo.OwnerUserID = sl_shop.ShopOwnerID;
            shopInfo.IsOpen = sl_shop.IsOpen;
            shopInfo.Prices = sl_shop.Prices;
            shopInfo.StartTime = sl_shop.StartTime;
            shopInfo.EndTime = sl_shop.EndTime;
            // Each record's item is rebuilt through LoadItemBaseFromMsg and may be null.
            shopInfo.TradeRecords = new ShopTradeRecord[sl_shop.TradeRecords.Length];

            for (int i = 0 ; i < shopInfo.TradeRecords.Length ; i++)
            {
                shopInfo.TradeRecords[i] = new ShopTradeRecord();
                shopInfo.TradeRecords[i].ItemSlot = sl_shop.TradeRecords[i].ItemSlot;
                shopInfo.TradeRecords[i].Price = sl_shop.TradeRecords[i].Price;
                shopInfo.TradeRecords[i].TradeTime = sl_shop.TradeRecords[i].TradeTime;
                shopInfo.TradeRecords[i].BuyerID = sl_shop.TradeRecords[i].BuyerID;
                shopInfo.TradeRecords[i].MoneyCollected = sl_shop.TradeRecords[i].MoneyCollected;
                ItemBase tradeItemBase = LoadItemBaseFromMsg(sl_shop.TradeRecords[i].ItemInfo);
                shopInfo.TradeRecords[i].TradeItemBase = tradeItemBase;
            }
            //load inventory backups
            shopInfo.InventoryBackup = new InventoryImp(sl_shop.InventoryBackup.Length);
            for (int i = 0 ; i < sl_shop.InventoryBackup.Length ; i++)
            {
                SL_InventoryItem sl_item = sl_shop.InventoryBackup[i];
                ItemBase item = LoadItemBaseFromMsg(sl_item);
                if (item != null)
                {
                    shopInfo.SetItemDirect(item, i);
                }
            }
            if (bNew)
            {
                matchGrid.UpgradeShopInfo(shopInfo);
            }
        }

        /// <summary>
        /// Returns 0 for a map with no animal list.
        /// </summary>
        public int GetNumAnimalsInMap(int mapID)
        {
            if (AnimalLists.ContainsKey(mapID))
            {
                return AnimalLists[mapID].Count;
            }
            return 0;
        }

        /// <summary>
        /// The rectangle is inclusive on every edge. Example: bounds 0,0 to 4,4 count a trough at
        /// (4,4) but not one at (5,0).
        /// </summary>
        public int GetNumFeedingTroughInMap_Zone(int mapID, int BLX, int BLZ, int TRX, int TRZ)
        {
            int num = 0;
            if (FurnitureList.ContainsKey(mapID))
            {
                foreach (var box in FurnitureList[mapID])
                {
                    if (box.IsFeedingTrough() && box.mGridX >= BLX && box.mGridX <= TRX && box.mGridZ >= BLZ && box.mGridZ <= TRZ)
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Counts every feeding trough in the map's furniture list, with no area limit.
        /// </summary>
        public int GetNumFeedingTroughInMap(int mapID)
        {
            int num = 0;
            if (FurnitureList.ContainsKey(mapID))
            {
                foreach (var box in FurnitureList[mapID])
                {
                    if (box.IsFeedingTrough())
                    {
                        num++;
                    }
                }
            }
            return num;
        }
	}
}
