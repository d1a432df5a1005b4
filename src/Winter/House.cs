/*
 * Represents a building instance made of floors and rooms, keyed by a building data ID and a
 * building ID. Init sets its identity, level and position. Floors are found by their FloorIndex,
 * and most queries walk FloorList and room map IDs to count animals and feeding troughs or to
 * locate rooms. Room zones in the building data are stored as groups of four numbers (min X, min
 * Z, max X, max Z), which tie cell coordinates and enabled rooms to areas inside a map.
 */
using UnityEngine;
using System.Collections.Generic;
using COW;

namespace Winter
{
    public class House : MonoBehaviour
    {
        protected int mDataID;
        /// <summary>
        /// 65535 until Init assigns the real ID.
        /// </summary>
        protected ushort mBuildingID = 65535;

        public static ushort DEFAULT_WALLPAPER_ITEM_ID = 15001;
        public static ushort DEFAULT_GROUNDPAPER_ITEM_ID = 15100;

        public int DataID
        {
            get
            {
                return mDataID;
            }
        }

        public BuildingData GetData()
        {
            // Looked up on every call; GetMapType and the trough count depend on it.
            return FarmManager.instance.GetBuildingData(mDataID);
        }

        public ushort BuildingID
        {
            get
            {
                return mBuildingID;
            }
        }

        public uint Level;
        public DoorEntity[] DoorList;
        public Floor[] FloorList;

        /// <summary>
        /// Must run before the data-based queries, since mDataID starts at 0.
        /// </summary>
        public void Init(ushort buildingID, int buildingDataID, uint level, Vector3 pos)
        {
            this.mDataID = buildingDataID;
            this.mBuildingID = buildingID;
            this.Level = level;

            transform.position = pos;
        }

        public EMapType GetMapType()
        {
            var data = GetData();
            return data.MapType;
        }

        public bool ContainMap(uint mapID)
        {
            foreach (var floor in FloorList)
                if (floor.ContainMap(mapID))
                    return true;

            return false;
        }

        /// <summary>
        /// Searches by FloorIndex rather than array position and returns null when no floor has
        /// that index.
        /// </summary>
        public Floor GetFloor(int floorIndex)
        {
            for (int i = 0; i < FloorList.Length; ++i)
                if (FloorList[i].FloorIndex == floorIndex)
                    return FloorList[i];
            return null;
        }

        /// <summary>
        /// After enabling the floor, it links stairs with the floor below and the floor above, but
        /// only if that neighbour is already enabled and both facing stairs exist. The lower floor
        /// of each pair gets true and the upper gets false, each paired with the other floor's
        /// stair.
        /// </summary>
        public void EnableFloor(int floorIndex)
        {
            Floor floor = GetFloor(floorIndex);
            if (floor != null)
            {
                floor.EnableFloor();
                //enable stairs as well
                int downIndex = floorIndex - 1;
                var downFloor = GetFloor(downIndex);
                if (downFloor != null && downFloor.Enable && downFloor.StairUp != null && floor.StairDown != null)
                {
                    downFloor.EnableStair(true, floor.StairDown);
                    floor.EnableStair(false, downFloor.StairUp);
                }

                // The same variable now holds the floor above.
                downIndex = floorIndex + 1;
                downFloor = GetFloor(downIndex);
                if (downFloor != null && downFloor.Enable && downFloor.StairDown != null && floor.StairUp != null)
                {
                    downFloor.EnableStair(false, floor.StairUp);
                    floor.EnableStair(true, downFloor.StairDown);
                }
            }
        }

        /// <summary>
        /// Room 0 enables without raising Level; each later room adds one, so enabling rooms 1 and
        /// 2 raises Level from 1 to 3.
        /// </summary>
        public void EnableRoom(int floorIndex, uint roomIndex, uint mapID,
            ushort wallPaperItemID = 0, ushort groundPaperItemID = 0)
        {
            Floor floor = GetFloor(floorIndex);
            if (floor != null)
            {
                floor.EnableRoom(roomIndex, mapID, GetMapType(), wallPaperItemID, groundPaperItemID);
                if (roomIndex > 0)
                {
                    //enable a room will add level
                    Level++;
                }
            }
        }

        /// <summary>
        /// Returns the room from the first floor whose rooms include mapID. On a miss, floorIndex
        /// is 0 and -1 is returned.
        /// </summary>
        public int GetRoomByMapID(uint mapID, out int floorIndex)
        {
            foreach (var floor in FloorList)
            {
                int roomID = floor.GetRoomIDByMapID(mapID);
                if (roomID != -1)
                {
                    floorIndex = floor.FloorIndex;
                    return roomID;
                }
            }
            floorIndex = 0;
            return -1;
        }

        public bool ChangeRoomWallPaper(uint mapID, ushort itemDataID)
        {
            // Wallpaper changes only in an online game; offline this returns false.
            if (!GameFacade.IsOnlineGame())
            {
                return false;
            }
            int floorIndex = 0;

            int roomID = GetRoomByMapID(mapID, out floorIndex);
            if (roomID == -1)
            {
                return false;
            }
            var floor = GetFloor(floorIndex);
            return floor.ChangeRoomWallPaper((uint)roomID, itemDataID);
        }

        /// <summary>
        /// Sums the saved animal counts over every room map on every floor.
        /// </summary>
        public int GetNumAnimalsCount()
        {
            int count = 0;
            foreach (var floor in FloorList)
                foreach (var mapID in floor.GetRoomMapIDList())
                {
                    count += SaveLoadManager.instance.GetNumAnimalsInMap((int)mapID);
                }
            return count;
        }

        /// <summary>
        /// Free slots are the configured maximum for the current level minus the animals present,
        /// which can go negative. Non-barn buildings report 0.
        /// </summary>
        public int GetAvailableBarnSlot()
        {
            if (GetMapType() == EMapType.Barn)
            {
                int animalCount = GetNumAnimalsCount();
                int level = (int)this.Level;
                int max = GameFacade.GetGameConfig().GetBarnAnimalCountMax(level);
                return max - animalCount;
            }
            else
                return 0;
        }

        /// <summary>
        /// Without room zones, it counts troughs over whole room maps. With zones, it counts only
        /// inside the rectangle of each enabled room.
        /// </summary>
        public int GetNumFeedingTrough()
        {
            BuildingData buildingData = this.GetData();
            int troughCount = 0;
            foreach (var floor in FloorList)
            {
                List<uint> enabledRooms = floor.GetEnabledRoomList();
                List<uint> mapIDs = floor.GetRoomMapIDList();
                if (buildingData.RoomZones == null || buildingData.RoomZones.Length == 0)
                {
                    for (int j = 0; j < mapIDs.Count; ++j)
                    {
                        // 255 marks a room without its own map, so it is skipped.
                        if (mapIDs[j] < 255)
                            troughCount += SaveLoadManager.instance.GetNumFeedingTroughInMap((int)mapIDs[j]);
                    }
                }
                else
                {
                    // A room whose map is 255 is counted inside the first room's map.
                    int oldMapID = 255;
                    for (int j = 0; j < enabledRooms.Count; ++j)
                    {
                        if (j == 0)
                        {
                            oldMapID = (int)mapIDs[j];
                        }
                        // This guard tests j, and the lookup below indexes by zoneIndex, so the
                        // enabled room ID is checked against RoomZones as well.
                        if (j * 4 + 3 < buildingData.RoomZones.Length && (long)enabledRooms[j] * 4 + 3 < buildingData.RoomZones.Length)
                        {
                            // The zone index is the enabled room ID, so room 1 reads RoomZones 4
                            // to 7. The map comes from the same position j in mapIDs, so mapIDs
                            // must be at least as long as enabledRooms.
                            int zoneIndex = (int)enabledRooms[j];
                            int mapID = (int)mapIDs[j];
                            if (mapID == 255)
                            {
                                mapID = oldMapID;
                            }
                            troughCount += SaveLoadManager.instance.GetNumFeedingTroughInMap_Zone(mapID,
                                buildingData.RoomZones[zoneIndex * 4], buildingData.RoomZones[zoneIndex * 4 + 1],
                                buildingData.RoomZones[zoneIndex * 4 + 2], buildingData.RoomZones[zoneIndex * 4 + 3]);
                        }
                    }
                }
            }
            return troughCount;
        }

        /// <summary>
        /// Barns allow another trough only while troughs are fewer than the animal cap for the
        /// current level; other map types always allow it.
        /// </summary>
        public bool CanDropFeedingTrough()
        {
            if (GetMapType() == EMapType.Barn)
            {
                int level = (int)this.Level;
                return GetNumFeedingTrough() < GameFacade.GetGameConfig().GetBarnAnimalCountMax(level);
            }
            return true;
        }

        /// <summary>
        /// Without data or zones, it returns the map-based room. Otherwise it returns the position
        /// of the first zone that contains the cell, with inclusive bounds. For example, RoomZones
        /// {0,0,9,9, 10,0,19,9} and cell (12,3) fail the first zone (12 &gt; 9) and match the
        /// second, giving 1. floorIndex comes from the map lookup in both cases.
        /// </summary>
        public int GetRoomByCellCoordinate(byte mapID, int cellX, int cellZ, out int floorIndex)
        {
            int roomIndex = GetRoomByMapID(mapID, out floorIndex);
            var buildingData = GetData();
            if (buildingData == null || buildingData.RoomZones == null)
            {
                return roomIndex;
            }
            roomIndex = 0;
            for (int j = 0; j < buildingData.RoomZones.Length; j += 4)
            {
                if ((cellX >= buildingData.RoomZones[j 
                    ] && cellZ >= buildingData.RoomZones[j + 1]) && (cellX <= buildingData.RoomZones[j + 2] && cellZ <= buildingData.RoomZones[j + 3]))
                {
                    return roomIndex;
                }
                ++roomIndex;
            }
            return -1;
        }

        /// <summary>
        /// Returns false for a missing or disabled floor before asking the floor about the room.
        /// </summary>
        public bool IsRoomEnabled(int floorIndex, uint roomID)
        {
            var floor = GetFloor(floorIndex);
            if (floor == null || !floor.Enable)
            {
                return false;
            }
            return floor.IsRoomEnabled(roomID);
        }
    }
}
