/*
 * Keeps the registry of MatchGrid maps and tracks which one the local player is in. Grids register
 * themselves and are found by position, map type or ID. SwitchToMatchGrid makes one current: it
 * changes the camera view and the active GridTrigger, tells the server when online, and toggles
 * the other grids' parent objects. CurrentGrid falls back to a position lookup when nothing is
 * current. A second registry maps box unique IDs to BoxElements; it is filled only in save-load or
 * online play, and CollectBoxElements runs its spawn steps before any save is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using Winter;
using TsiU;

namespace COW
{
    public class MatchGridManager : TSingleton<MatchGridManager>
    {
        List<MatchGrid> mMatchGrids = new List<MatchGrid>();
        MatchGrid mCurrentGrid; //当前位于哪个地图中
        protected GridTrigger mCurGridTrigger;
        /// <summary>
        /// Counter handed out through NextRoomMapID; room IDs start at 101.
        /// </summary>
        protected byte mNextRoomMapID = 101;
        public static byte MinRoomMapID = 101;
        public static byte InvalidRoomMapID = 255;

        /// <summary>
        /// Each read returns the current value and then advances it: starting at 101, two reads
        /// give 101 and 102. A read at 255 returns 255 and, in an unchecked context, wraps the
        /// counter to 0.
        /// </summary>
        public byte NextRoomMapID { get { byte id = mNextRoomMapID; mNextRoomMapID++; return id; } set { mNextRoomMapID = value; } }

        public static float MinHouseYPos = 50;

        /// <summary>
        /// Stacks houses 50 units apart in height: index 0 gives 50, index 2 gives 150. That
        /// spacing exceeds the 4-unit height window used by GetMatchGridByPos.
        /// </summary>
        public float GetNextHouseYPos(int hosueIndex)
        {
            return MinHouseYPos + hosueIndex * 50f;
        }
        public List<MatchGrid> GetMatchGrids()
        {
            return mMatchGrids;
        }
        public void RegisterMatchGrid(MatchGrid grid)
        {
            mMatchGrids.Add(grid);
        }
        /// <summary>
        /// Clears the current-grid cache first so it never points at a grid that has been removed.
        /// </summary>
        public void UnregisterMatchGrid(MatchGrid grid)
        {
            if (mCurrentGrid == grid)
            {
                mCurrentGrid = null;
            }
            mMatchGrids.Remove(grid);
        }

        /// <summary>
        /// Order matters: triggers spawn first, then the BoxElements found after that step are
        /// spawned, and only then are the triggers' editor boxes cleared.
        /// </summary>
        public void CollectBoxElements()
        {
            InteractTrigger[] triggers = Object.FindObjectsOfType<InteractTrigger>();
            for (int i = 0; i < triggers.Length; ++i)
            {
                triggers[i].StartSceneSpawn();
            }
            BoxElement[] boxes = Object.FindObjectsOfType<BoxElement>();// find the instantiated boxes
            for (int j = 0; j < boxes.Length; ++j)
            {
                boxes[j].StartSceneSpawn();
            }
            for (int i = 0; i < triggers.Length; ++i)
            {
                triggers[i].ClearEditorBoxes();
            }

            if (!GameFacade.IsOnlineGame() && GameFacade.GetGameConfig().LoadMapFromSave)
            {// save load need to do after boxes instantiated in Scene.
                SaveLoadManager.instance.LoadCurrentMaps();
            }
        }

        /// <summary>
        /// Returns the first registered grid, in registration order, that lies within 4 units of
        /// the position's height and whose GetCellByPosition accepts the position; null when none
        /// does. E.g. a point at y 52 can match a grid centred at y 50 but not one at y 100.
        /// </summary>
        public MatchGrid GetMatchGridByPos(Vector3 pos)
        {
            foreach (MatchGrid grid in mMatchGrids)
            {
                if (Mathf.Abs(grid.CoordinateCenter.y - pos.y) > 4f)// must in the same layer. if not meet this condition, is should not be in this grid..
                {
                    continue;
                }
                int xGrid, zGrid;
                if(grid.GetCellByPosition(pos, out xGrid, out zGrid))
                {
                    return grid;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan; when several grids share a map type the first registered one wins.
        /// </summary>
        public MatchGrid FindMatchGridOfUsage(EMapType mapID)
        {
            foreach (MatchGrid grid in mMatchGrids)
            {
                if (grid.MapType == mapID)
                {
                    return grid;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches on MapID; null when no registered grid has it.
        /// </summary>
        public MatchGrid FindMatchGridByMapID(int mapID)
        {
            foreach (MatchGrid grid in mMatchGrids)
            {
                if (grid.MapID == mapID)
                {
                    return grid;
                }
            }
            return null;
        }
        /// <summary>
        /// Makes grid current; vPos is only sent to the server. A null grid clears the current grid
        /// and skips the camera change and the message. When grids are toggled, it also switches
        /// off every grid's parent.
        /// </summary>
        public void SwitchToMatchGrid(MatchGrid grid, Vector3 vPos, GridTrigger gridTrigger = null)
        {
            MatchGrid preGrid = mCurrentGrid;
            mCurrentGrid = grid;

            if (mCurrentGrid != null)// change View
            {
                // The camera style changes only on the first switch or when the map type differs,
                // so moving between two grids of the same type keeps the view.
                if (preGrid == null || (mCurrentGrid != preGrid && mCurrentGrid.MapType != preGrid.MapType))
                {
                    if (mCurrentGrid.MapType == EMapType.Barn || mCurrentGrid.MapType == EMapType.House)
                    {
                        FollowCamera.instance.ToggleViewStyle(FollowCamera.VIEWSTYLE_INDOOR, null, true);
                    }
                    else
                    {
                        FollowCamera.instance.ToggleViewStyle(FollowCamera.VIEWSTYLE_GENERAL, null, true);
                    }
                }
            }

            // The outgoing trigger is told to deactivate before it is replaced; passing the same
            // trigger again, or null twice, does nothing.
            if (mCurGridTrigger != gridTrigger)
            {
                if (mCurGridTrigger != null)
                {
                    mCurGridTrigger.DeactivateOld();
                }

                mCurGridTrigger = gridTrigger;
            }
           
            if (GameFacade.IsOnlineGame() && mCurrentGrid != null)
            {
                message.C2S_RUDP_MapChange_Req req = new message.C2S_RUDP_MapChange_Req();
                // The map ID is sent as a byte, so IDs above 255 are cut down. A null grid sends
                // nothing.
                req.MapID = (byte)mCurrentGrid.MapID;
                req.InitPosition = message.ProtoUtil.PackVector3(vPos);
                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_PLAYER_MAP_CHANGE, req, (int)message.ChannelType.ReliableSequenced);
            }

            if (!GameFacade.IsOnlineGameFlag && !GameFacade.GetGameConfig().LoadMapFromSave)
            {// 只激活当前grid的供应商.同名东西都会被激活，因此频繁激活和卸载一些供应商，不考虑网络模式只是为了省事，
                return;// 网络模式就不能激活和卸载grid，因为网游中不一定是神族求生大世界，很可能是贝古中，就五个方块组成.此时卸载了供应商就会找不到.
            }
            // The target's parent is switched on, then each other grid's parent is switched off.
            Transform parent = grid != null ? grid.CachedTransform.parent : null;
            if (parent != null)
                parent.gameObject.SetActive(true);
            foreach (MatchGrid otherGrid in mMatchGrids)
            {
                if (otherGrid == grid)
                {
                    continue;
                }
                Transform otherParent = otherGrid.CachedTransform.parent;
                if (otherParent != null)
                {
                    otherParent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns the cached grid, or else looks up the local player's position and caches a hit.
        /// If that also fails, the first registered grid is returned without being cached, so the
        /// lookup is retried on the next read. With no grids it returns null.
        /// </summary>
        public MatchGrid CurrentGrid
        {
            get
            {
                if (mCurrentGrid != null)
                {
                    return mCurrentGrid;
                }

                Player player = GameFacade.CurrentLocalPlayer();
                if (player != null)// 本地主角.
                {
                    mCurrentGrid = GetMatchGridByPos(player.Position);
                }
                if (mCurrentGrid != null)
                {
                    return mCurrentGrid;
                }
                if (mMatchGrids.Count > 0)
                {// else return the first matcheGrid!!! debugging!
                    return mMatchGrids[0];
                }
                return null;
            }
        }

        public void ToggleViewStyle()
        {
            FollowCamera.instance.ToggleViewStyle(-1, null, false);
        }

        /// <summary>
        /// Only registers in save-load or online mode; otherwise GetBoxElement never finds the box.
        /// Dictionary.Add throws if another box already holds the same GlobalUniqueID.
        /// </summary>
        public void AddBoxElement(BoxElement box)
        {
            if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame())
            {
                mBoxesMap.Add(box.GlobalUniqueID, box);
            }
        }
        public void RemoveBoxElement(BoxElement box)
        {
            if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame())
            {
                mBoxesMap.Remove(box.GlobalUniqueID);
            }
        }
        public void ClearBoxElementMap()
        {
            mBoxesMap.Clear();
        }
        /// <summary>
        /// Null for unknown IDs, including every box in a plain offline game where nothing is
        /// registered.
        /// </summary>
        public BoxElement GetBoxElement(ushort uniqueID)
        {
            if (mBoxesMap.ContainsKey(uniqueID))
            {
                return mBoxesMap[uniqueID];
            }
            return null;
        }

        Dictionary<ushort, BoxElement> mBoxesMap = new Dictionary<ushort, BoxElement>();

        /// <summary>
        /// Searches outward in square rings of radius 1 to 5 around pos, in 1-unit steps on x and z
        /// with y kept, for a point that falls inside a grid. Ring r tests 8r points: the top and
        /// bottom rows x = -r..r, then the side columns z = -r+1..r-1. So radius 1 tests 8 points
        /// and all five rings test 120. pos itself is not tested. On a hit, pos is overwritten with
        /// the matching point; on a miss it is left unchanged and null is returned.
        /// </summary>
        public MatchGrid GetNearestGrid(ref Vector3 pos)
        {
            Vector3 src = pos;
            MatchGrid retVal = null;
            //sqrt circle 
            for (float radius = 1.0f; radius <= 5.0f; radius += 1.0f)
            {
                for (float x1 = -radius; x1 <= radius; x1 += 1.0f)
                {
                    src.x = pos.x + x1;
                    src.z = pos.z - radius;
                    retVal = GetMatchGridByPos(src);
                    if (retVal != null)
                    {
                        pos = src;
                        return retVal;
                    }
                    src.z = pos.z + radius;
                    retVal = GetMatchGridByPos(src);
                    if (retVal != null)
                    {
                        pos = src;
                        return retVal;
                    }
                }
                for (float z1 = -radius + 1; z1 <= radius - 1; z1 += 1.0f)
                {
                    src.z = pos.z + z1;
                    src.x = pos.x - radius;
                    retVal = GetMatchGridByPos(src);
                    if (retVal != null)
                    {
                        pos = src;
                        return retVal;
                    }
                    src.x = pos.x + radius;
                    retVal = GetMatchGridByPos(src);
                    if (retVal != null)
                    {
                        pos = src;
                        return retVal;
                    }
                }
            }
            return null;
        }
    }
}
