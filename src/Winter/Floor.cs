/*
 * Manages one house floor: it activates rooms, links neighbouring rooms' doors, applies wall and
 * ground materials, and opens stairs to other floors. Enabled rooms are kept in two parallel
 * lists, room index and map ID, so position i in one matches position i in the other. EnableRoom
 * creates those lists on first use, so the map lookups expect at least one room to have been
 * enabled.
 */
using System.Collections.Generic;
using SolneZa;
using UnityEngine;

namespace Winter
{
    public class Floor : MonoBehaviour
    {

        public int FloorIndex = 0;
        public bool Enable = false;

        // 房间解锁列表
        protected List<uint> mRoomEnabled;
        /// <summary>
        /// Same order as mRoomEnabled; GetRoomIDByMapID depends on that pairing.
        /// </summary>
        protected List<uint> mRoomMapIDList;

        public DoorEntity StairUp;
        public Transform StairUpBlocker;

        public DoorEntity StairDown;
        public Transform StairDownBlocker;

        // 其实main2x2不需要，但是为了通用性，只有main有配置。
        public ExploreLevelCell[] RoomList;

        /// <summary>
        /// 结构是 2*2=4行 x 4列
        /// 行存放了四个朝向的连接房间
        /// 左，右，下，上方向分别为-x,x,-z,z，也就是0-3列
        /// 一个Int存储，rooms[i][j]<br/>
        /// [0,-1,2,-1]<br/>
        /// [1,-1,3,-1]<br/>
        /// [-1,3,0,-1]<br/>
        /// [-1,-2,1,-1]<br/>
        /// </summary>
        public int[] RoomPattern;

        /// <summary>
        /// Returns the live list rather than a copy.
        /// </summary>
        public List<uint> GetEnabledRoomList()
        {
            return mRoomEnabled;
        }

        public List<uint> GetRoomMapIDList()
        {
            return mRoomMapIDList;
        }

        /// <summary>
        /// A floor that is not enabled never reports a map, even when it has rooms listed.
        /// </summary>
        public bool ContainMap(uint mapID)
        {
            if(!Enable)
            {
                return false;
            }

            for(int i=0; i<mRoomMapIDList.Count; i++)
            {
                if(mRoomMapIDList[i] == mapID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignores room indices outside RoomList or with no room assigned. A zero paper ID falls
        /// back to the house default wallpaper or ground paper before the room is built.
        /// </summary>
        public void EnableRoom(uint roomIndex, uint mapID, COW.EMapType mapType, ushort wallPaperItemID, ushort groundPaperItemID)
        {
            if(mRoomEnabled == null)
            {
                mRoomEnabled = new List<uint>();
                mRoomMapIDList = new List<uint>();
            }

            if(RoomList.Length > roomIndex && RoomList[roomIndex] != null)
            {
                if(wallPaperItemID == 0) wallPaperItemID = House.DEFAULT_WALLPAPER_ITEM_ID;
                if(groundPaperItemID == 0) groundPaperItemID = House.DEFAULT_GROUNDPAPER_ITEM_ID;

                EnableRoom_Inner(roomIndex, mapID, mapType, wallPaperItemID, groundPaperItemID);
            }
        }

        /// <summary>
        /// Spawns every trigger in the room, then every box element, and clears the triggers'
        /// editor boxes only after both spawn passes are done.
        /// </summary>
        protected void InitRoomMap(ExploreLevelCell room)
        {
            InteractTrigger[] sts = room.GetComponentsInChildren<InteractTrigger>();
            for(int j=0; j<sts.Length; j++)
            {
                sts[j].StartSceneSpawn();
            }

            COW.BoxElement[] bes = room.GetComponentsInChildren<COW.BoxElement>();
            for(int k=0; k<bes.Length; k++)
            {
                bes[k].StartSceneSpawn();
            }

            for(int j=0; j<sts.Length; j++)
            {
                sts[j].ClearEditorBoxes();
            }
        }

        /// <summary>
        /// Activates the room and records it, gives the room's local grid its map when mapID is not
        /// 255, and spawns its contents. It then opens doors toward neighbours that are already
        /// enabled and applies both paper materials.
        /// </summary>
        protected void EnableRoom_Inner(uint roomIndex, uint mapID, COW.EMapType mapType, ushort wallPaperItemID, ushort groundPaperItemID)
        {
            ExploreLevelCell room = RoomList[roomIndex];
            room.gameObject.SetActive(true);
            mRoomEnabled.Add(roomIndex);
            mRoomMapIDList.Add(mapID);

            if(room.LocalGrid != null && mapID != 255u)
            {
                room.LocalGrid.MapID = (int)mapID;
                room.LocalGrid.MapType = mapType;
                room.LocalGrid.Init(true);
            }

            InitRoomMap(room);

            for(int i=0; i<4; i++)
            {
                // RoomPattern has four entries per room, so room 1, direction 2 reads entry 6.
                // Entries below -1 are skipped by the range test.
                int index = (int)roomIndex*4 + i;
                if(RoomPattern.Length > index && RoomPattern[index] >= -1) // -1代表没有
                {
                    int targetRoomIndex = RoomPattern[index];   //对面一个房间的编号
                    // Doors open only when the neighbour is already enabled, so whichever of two
                    // adjacent rooms is enabled second opens the shared pair.
                    if(mRoomEnabled.Contains((uint)targetRoomIndex)) //判断对面一个房间是否开启
                    {
                        var targetRoom = RoomList[targetRoomIndex];
                        // Own door and neighbour door are opened in fixed pairs: 0 with 2, 1 with
                        // 3, 2 with 0, 3 with 1.
                        switch(i)
                        {
                            case 0:
                                targetRoom.OpenDoor(2, true);
                                room.OpenDoor(0, true);
                            break;
                            case 1:
                                targetRoom.OpenDoor(3, true);
                                room.OpenDoor(1, true);
                            break;
                            case 2:
                                targetRoom.OpenDoor(0, true);
                                room.OpenDoor(2, true);
                            break;
                            case 3:
                                targetRoom.OpenDoor(1, true);
                                room.OpenDoor(3, true);
                            break;
                        }
                    }
                }
            }

            // A material that fails to load leaves that surface unchanged.
            ItemData idata = ItemManager.instance.GetItemData(wallPaperItemID);
            ResourceID wallPaperRes = idata.WallPaperRes;
            var mat = ResourceManager.instance.GetResource(wallPaperRes) as Material;
            if(mat != null)
            {
                room.ChangeWallMaterial(mat);                
            }

            // The ground paper's material is also read from the item's WallPaperRes field.
            idata = ItemManager.instance.GetItemData(groundPaperItemID);
            wallPaperRes = idata.WallPaperRes;
            mat = ResourceManager.instance.GetResource(wallPaperRes) as Material;
            if(mat != null)
            {
                room.ChangeGroundMaterial(mat);                
            }
        }


        public void EnableFloor()
        {
            Enable = true;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the chosen stair and points it at the target door, then hides the matching
        /// blocker; each part is skipped when it is unassigned.
        /// </summary>
        public void EnableStair(bool up, DoorEntity target)
        {

            var stair = up ? StairUp : StairDown;
            var blocker = up ? StairUpBlocker : StairDownBlocker;
            if(stair != null)
            {
                stair.gameObject.SetActive(true);
                stair.Target = target;
            }

            if(blocker != null)
            {
                blocker.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns -1 when no enabled room has that map ID.
        /// </summary>
        public int GetRoomIDByMapID(uint mapID)
        {
            for(int i=0; i<mRoomMapIDList.Count; i++)
            {
                if(mRoomMapIDList[i] == mapID)
                {
                    return (int)mRoomEnabled[i];
                }
            }
                    
            return -1;
        }

        /// <summary>
        /// Items whose first AllowedItem entry is positive change the walls; any other item changes
        /// the ground. The result is whatever the room's change method returns.
        /// </summary>
        public bool ChangeRoomWallPaper(uint roomID, ushort itemDataID)
        {
            ExploreLevelCell room = RoomList[roomID];
            if(room == null)
            {
                return false;
            }

            ItemData idata = ItemManager.instance.GetItemData(itemDataID);
            ResourceID wallPaperRes = idata.WallPaperRes;
            var mat = ResourceManager.instance.GetResource(wallPaperRes) as Material;

            if(idata.AllowedItem[0] > 0)    //装饰墙
            {
                return room.ChangeWallMaterial(mat);    
            }
            else    //地板
            {
                return room.ChangeGroundMaterial(mat);
            }
        }
        /// <summary>
        /// A floor with no rooms enabled, or whose lists were never created, reports false.
        /// </summary>
        public bool IsRoomEnabled(uint roomID)
        {
            if(mRoomEnabled == null || mRoomEnabled.Count == 0)
            {
                return false;
            }
            return mRoomEnabled.Contains(roomID);
        }
    }

}
