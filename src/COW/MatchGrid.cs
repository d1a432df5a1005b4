/*
 * Keeps a square-celled placement grid for one map, centred on the object's transform, and stores
 * per cell its ground type, grass state, up to four layered box elements and dropped pickups.
 * Cells use signed grid coordinates from -XHalf/-ZHalf, and the pathfinding side uses zero-based
 * array indices; GetArrayIndexByCord converts between them. Init must run before any cell query:
 * OnStart calls it only for maps whose id is below MatchGridManager.MinRoomMapID. Registering and
 * unregistering box elements, and loading ground data, keep the cells and the PathFind.Grid's
 * walkable flags in step. The grid also serves pathfinding through IGridInfoProvider and holds
 * pickups and shop records for the map.
 */
using System.Collections.Generic;
using UnityEngine;
using PathFind;
using Winter;
using TsiU;

namespace COW {
    public class MatchGrid : SolneZa.Entity, IGridInfoProvider {
        /// <summary>
        /// One grid square. x and z are signed grid coordinates, not array indices, so they can be
        /// negative.
        /// </summary>
        public class Cell {
            /// <summary>
            /// Listeners get the same object array that InvokeEvent was given.
            /// </summary>
            public delegate void CellInteractEvent(params object[] data);
            
            public int x;
            public int z;
            /// <summary>
            /// Holds one slot per layer, indexed by casting EBoxElementLayer to int, so a cell has
            /// at most one element per layer. A higher index counts as higher in the stack for the
            /// boxElement property and for the placement checks.
            /// </summary>
            public BoxElement[] boxElements = new BoxElement[4];
            /// <summary>
            /// Cache for the boxElement property. It is cleared by ResetFirstBoxElement whenever a
            /// slot changes.
            /// </summary>
            protected BoxElement topBoxElement;
            /// <summary>
            /// Created on the first AddPickup, so it may be null when the cell never had a pickup.
            /// </summary>
            public List<PickupEntity> DroppedPickup;
            public EServerGroundType svrgroundType;
            public EGroundType groundType;
            public GroundEntity groundGroup;
            public EGrassType curGrassType;
            public GrassEntity grassGroup;
            public bool isMeshBlock;
            public string CachedSpriteName = string.Empty;
            protected CellInteractEvent mInteractEvent;
            
            public Cell(int _x, int _z) {
                x = _x;
                z = _z;
            }

            public bool ContainBoxElement(BoxElement box) {
                for (int i = 0; i < boxElements.Length; ++i) {
                    if (box == boxElements[i]) {
                        return true;
                    }
                }
                return false;
            }
            public void ResetFirstBoxElement() {
                topBoxElement = null;
            }
            /// <summary>
            /// Returns the filled slot with the highest index, meaning the topmost element. A hit
            /// is cached until the next reset. When every slot is empty, the cache stays null and
            /// each read scans all four slots again.
            /// </summary>
            public BoxElement boxElement {
                get {
                    if (topBoxElement != null) {
                        return topBoxElement;
                    }
                    for (int i = boxElements.Length - 1; i >= 0; --i) {
                        if (boxElements[i] != null) {
                            topBoxElement = boxElements[i];
                            break;
                        }
                    }
                    
                    return topBoxElement;
                }
            }
            /// <summary>
            /// Gives the data id of the topmost element's content, or InteractEntity.InvalidID when
            /// the cell is empty or that element has no content.
            /// </summary>
            public ushort InteractID {
                get {
                    BoxElement box = boxElement;
                    if (box != null && box.Content != null) {
                        return box.Content.DataID;
                    }
                
                    return InteractEntity.InvalidID;
                }
            }
            public void AddPickup(PickupEntity entity) {
                if (DroppedPickup == null) {
                    DroppedPickup = new List<PickupEntity>();
                }

                DroppedPickup.Add(entity);
            }

            /// <summary>
            /// Clears the entity's grid link only when this cell has a pickup list. This happens
            /// even if the entity was not in the list.
            /// </summary>
            public void RemovePickup(PickupEntity entity) {
                if (DroppedPickup != null) {
                    DroppedPickup.Remove(entity);
                    entity.SetGridInfo(null, 0, 0);
                }
            }
            
            /// <summary>
            /// Checks in a fixed order, and the first failing rule rejects the drop. The cell must
            /// have no pickups, no grass, non-empty ground and no mesh block. The layer must be
            /// valid, and any target layer other than None must have a free slot. The item's ground
            /// requirement must match water or land. Finally, the layer-specific stacking rules
            /// below apply.
            /// </summary>
            public bool CanDropFurniture(EBoxElementLayer layer, int itemDataID) {
                if (DroppedPickup != null && DroppedPickup.Count > 0) {
                    return false;
                }

                if (curGrassType != EGrassType.ENone || groundType == EGroundType.EEmpty) {
                    return false;
                }

                if (isMeshBlock)
                    return false;

                if (layer == EBoxElementLayer.Invalid) {
                    SolneZa.BSLog.GeneralError("InteractEntity's layer is Invalid!");
                    return false;
                }

                if (layer != EBoxElementLayer.None && boxElements[(int)layer] != null) {
                    return false;
                }

                // If the item has no config entry, both ground-requirement checks are skipped.
                ItemData itemData = SolneZa.ConfigDataManager.instance.GetDataItemById<ItemData>((uint)itemDataID);
                if (itemData != null) {
                    // On open water, with nothing already on the cell, the item is accepted only
                    // if it states a ground requirement. On land, an item that requires water is
                    // rejected.
                    if (IsWater() && boxElement == null && itemData.GroundRequirement == EBoxElementGroundReq.None) {
                        return false;
                    }
                    
                    if (!IsWater() && itemData.GroundRequirement == EBoxElementGroundReq.Water) {
                        return false;
                    }
                }

                if (layer == EBoxElementLayer.None) {
                    // Reads the boxElement property, which refills the cache after a reset.
                    BoxElement top = boxElement;
                    // A None-layer item can't go under anything that sits on a higher layer.
                    if (top != null && top.Layer > EBoxElementLayer.None) {
                        return false;
                    }

                    // Rejects placing an item whose id equals the harvest item of what already
                    // occupies the None slot.
                    BoxElement none = boxElements[(int)EBoxElementLayer.None];
                    if (none != null) {
                        if (none.Content.HarvestItemID == itemDataID)
                            return false;
                    }
                }

                // A carpet is rejected when the topmost element sits above the Carpet layer.
                if (layer == EBoxElementLayer.Carpet &&
                    boxElement != null && boxElement.Layer > EBoxElementLayer.Carpet) {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Returns true at once when this building already fills the Building slot, so
            /// re-checking a building's own cells passes. Otherwise the cell needs no grass, no
            /// mesh block, and empty slots from the Carpet index upward. Ground type and pickups
            /// are not checked here.
            /// </summary>
            public bool CanDropBuilding(Building building) {
                if(boxElements[(int)EBoxElementLayer.Building] == building ) {
                    return true;
                }
                if (curGrassType != EGrassType.ENone) {
                    return false;
                }

                if (isMeshBlock)
                    return false;

                for (int i = (int)EBoxElementLayer.Carpet; i < boxElements.Length; ++i) {
                    if (boxElements[i] != null) {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Reads the client groundType, while IsWater reads the server type. Both come from the
            /// same server value through UpdateCellClientGroundType.
            /// </summary>
            public bool CanFillWaterCan() {
                return boxElement == null && groundType == EGroundType.EWater;
            }

            public bool IsWater() {
                return svrgroundType == EServerGroundType.EWater || svrgroundType == EServerGroundType.EWater2 || svrgroundType == EServerGroundType.EWater3;
            }

            /// <summary>
            /// Land that is not empty is walkable. Any cell with an element on it is also walkable,
            /// so a box on water makes that water cell passable.
            /// </summary>
            public bool CanWalk() {
                return (!IsWater() && groundType != EGroundType.EEmpty) || boxElement != null;
            }
        
            /// <summary>
            /// Scans every layer for a FurnitureHolder that has the animal set-free flag.
            /// </summary>
            public bool IsAnimalSetFreeFacility() {
                foreach (BoxElement box in boxElements) {
                    if (box != null && box.BoxType == EBoxElementType.FurnitureHolder) {
                        FurnitureHolder fh = box as FurnitureHolder;
                        if (fh.IsAnimalSetFreeFacility) {
                            return true;
                        }
                    }
                }

                return false;
            }
        
            /// <summary>
            /// The first listener is assigned directly and later ones are combined with +=. Adding
            /// the same delegate twice makes it run twice.
            /// </summary>
            public void AddEventListener(CellInteractEvent action) {
                if (mInteractEvent == null)
                    mInteractEvent = action;
                else
                    mInteractEvent += action;
            }
        
            public void RemoveEventListener(CellInteractEvent action) {
                if (mInteractEvent == null)
                    return;
            
                mInteractEvent -= action;
            }
        
            /// <summary>
            /// Does nothing when no listener is attached.
            /// </summary>
            public void InvokeEvent(params object[] data) {
                if (mInteractEvent == null)
                    return;
            
                mInteractEvent(data);
            }
        
        }
        
        public EMapType MapType;
        
        /// <summary>
        /// Added and initialised by Init only while the application is playing. Box registration
        /// and ground loading call it without a null check.
        /// </summary>
        public PathFind.Grid mPathFindGrid;
        public PathRequestManager mPathRequestManager;

        public bool DrawGrid;
        /// <summary>
        /// Array dimensions are GetXCellCount() by GetZCellCount(). It stays null until Init runs,
        /// so queries that index it need Init first.
        /// </summary>
        private Cell[,] m_Cells;

        /// <summary>
        /// Parent transform for dropped pickups. It is created in OnAwake, which a fake grid skips.
        /// </summary>
        protected Transform mPickupParentTF;
        protected GrassManager mGrassManager;
        /// <summary>
        /// When set, the grid skips manager registration in OnAwake and all cleanup in OnOnDestroy.
        /// </summary>
        public bool FakeGrid;

        public static int INVALID = 999999;

        public float CameraXMin = -9999.0f;
        public float CameraXMax = 9999.0f;
        public float CameraZMin = -9999.0f;
        public float CameraZMax = 9999.0f;

        /// <summary>
        /// -1 until assigned. OnStart treats ids below MatchGridManager.MinRoomMapID as needing
        /// self-initialisation and a lookup from the scene name.
        /// </summary>
        protected int mMapID = -1;
        public int MapID { get { return mMapID; } set { mMapID = value; } }

        /// <summary>
        /// The world position of the corner shared by cells (0,0), (-1,0), (0,-1) and (-1,-1).
        /// Every cell position is measured from it.
        /// </summary>
        public Vector3 CoordinateCenter
        {
            get
            {
                return CachedTransform.position;
            }
        }

        public Transform PickupParentTF {
            get { return mPickupParentTF; }
        }

        public GrassManager GrassMgr {
            get { return mGrassManager; }
        }

        /// <summary>
        /// A flat list of every pickup dropped through DropPickup, next to each cell's own list.
        /// </summary>
        public List<PickupEntity> mAllPickups = new List<PickupEntity>();
        /// <summary>
        /// Keyed by owner user id. Each owner keeps at most one record, and a later update replaces
        /// the earlier one.
        /// </summary>
        public Dictionary<ulong, ShopInfo> mShopInfoDict = new Dictionary<ulong, ShopInfo>();

        /// <summary>
        /// Flat blocker flags indexed as arrayX * zCount + arrayZ. Init reads them when it builds
        /// cells, then sets them to null while playing.
        /// </summary>
        public bool[] BlockerInfo;
        
        /// <summary>
        /// Registers with MatchGridManager and creates the "Pickups" child at the grid origin, so
        /// dropped pickups have a shared parent.
        /// </summary>
        protected override void OnAwake() {
            if (FakeGrid) {
                return;
            }
            
            MatchGridManager.instance.RegisterMatchGrid(this);
            GameObject pickuops = new GameObject("Pickups");
            mPickupParentTF = pickuops.transform;
            mPickupParentTF.parent = CachedTransform;
            mPickupParentTF.localPosition = Vector3.zero;
        }
    
        /// <summary>
        /// Stops with an error if either half-size is not positive. Grids whose map id is below
        /// MatchGridManager.MinRoomMapID initialise themselves and take their id from the scene
        /// name. Others skip Init here. Either way, the grid is registered with SaveLoadManager
        /// under the resulting id.
        /// </summary>
        protected override void OnStart() {
            if (XHalf <= 0 || ZHalf <= 0) {
                Debugger.LogError("MatchGrid RowNum or ColNum not set correctly");
                return;
            }
            
            if (mMapID < MatchGridManager.MinRoomMapID) {
                Init(true);
                UnityEngine.SceneManagement.Scene scene = gameObject.scene;
                mMapID = GameMapsManager.instance.GetMapIDFromName(scene.name);
            }

            SaveLoadManager.instance.AddMatchGrid(mMapID, this);
        }
    
        /// <summary>
        /// Tells every element in every slot that its grid is going away, then drops the grid from
        /// both managers. This walks m_Cells, so Init must have run.
        /// </summary>
        protected override void OnOnDestroy() {
            if (FakeGrid) {
                return;
            }
                
            for (int x = 0; x < m_Cells.GetLength(0); ++x) {
                for (int z = 0; z < m_Cells.GetLength(1); ++z) {
                    Cell cell = m_Cells[x, z];
                    for (int i = 0; i < cell.boxElements.Length; ++i) {
                        if (cell.boxElements[i] != null) {
                            cell.boxElements[i].OnOwnerGridDestroyed();
                        }
                    }
                }
            }
        
            MatchGridManager.instance.UnregisterMatchGrid(this);
            SaveLoadManager.instance.RemoveMatchGrid(mMapID);
        }

        /// <summary>
        /// Half-extent in cells. With XOdd the count is 2*XHalf+1, otherwise 2*XHalf. For example,
        /// XHalf 5 gives 11 or 10 columns.
        /// </summary>
        public int XHalf = 5;
        public int ZHalf = 5;

        public bool XOdd = true;
        public bool ZOdd = true;
    
        public float CellSize = 1.0f;

        /// <summary>
        /// Runs once and does nothing if the cells already exist. It picks default ground values
        /// first. With an enabled GrassManager, a Cave uses ELight/ENoGrass/no grass. Without one,
        /// House and Barn maps use EFloor0/FarmGround_Count/no grass. Every other case keeps
        /// ENoGrass/EGrass/long grass. Next it builds every cell with those values. While playing,
        /// it adds and initialises the pathfinding components. It sets up the grass manager last.
        /// </summary>
        public void Init(bool initGrass) {
            if (m_Cells != null) {
                return;
            }

            int xCount = GetXCellCount();
            int zCount = GetZCellCount();

            m_Cells = new Cell[xCount, zCount];

            EServerGroundType defaultSvrGroundType = EServerGroundType.ENoGrass;
            EGroundType defaultGroundType = EGroundType.EGrass;
            EGrassType defaultGrassType = EGrassType.ELong;
            
            GrassManager comGroundManager = gameObject.GetComponent<GrassManager>();
            if (comGroundManager != null && comGroundManager.enabled == true) {
                if (MapType == EMapType.Cave) {
                    defaultSvrGroundType = EServerGroundType.ELight;
                    defaultGroundType = EGroundType.ENoGrass;
                    defaultGrassType = EGrassType.ENone;
                }
            }
            else {
                if (MapType == EMapType.House || MapType == EMapType.Barn) {
                    defaultSvrGroundType = EServerGroundType.EFloor0;
                    defaultGroundType = EGroundType.FarmGround_Count;
                    defaultGrassType = EGrassType.ENone;
                }
            }
        
            for (int x = 0; x < xCount; ++x) {
                for (int z = 0; z < zCount; ++z) {
                    Cell c = new Cell(x - XHalf, z - ZHalf);
                    c.svrgroundType = defaultSvrGroundType;
                    c.groundType = defaultGroundType;
                    c.curGrassType = defaultGrassType;
                    // Reads BlockerInfo while it is still set. m_Cells is already allocated, so
                    // IsCellBlock can read its dimensions.
                    c.isMeshBlock = IsCellBlock(c.x, c.z);
                    m_Cells[x, z] = c;
                }
            }
        

            if (Application.isPlaying) {
                mPathFindGrid = gameObject.AddComponent<PathFind.Grid>();
                mPathRequestManager = gameObject.AddComponent<PathRequestManager>();
                Pathfinding pf = gameObject.AddComponent<Pathfinding>();
            
                mPathFindGrid.Init(this);
                mPathRequestManager.Init();
                pf.Init();

                // Cleared after the cells took their mesh-block flags and the path grid was
                // initialised. From then on, IsCellBlock and IsNodeBlocker return false.
                BlockerInfo = null;
            }

            if (comGroundManager != null && comGroundManager.enabled == true) {
                InitGroundManager(comGroundManager, initGrass);
            }

        }

        public void InitGroundManager(GrassManager groundManager, bool initGrass) {
            mGrassManager = groundManager;
            mGrassManager.Init(this, initGrass);
        }

        public float GetY() {
            return CoordinateCenter.y;
        }

        /// <summary>
        /// Gives the geometric centre. With an odd count the cells run from -XHalf to XHalf+1 in
        /// cell units. For example, XHalf 5 gives -5 to 6, so the midpoint is shifted half a cell
        /// on that axis.
        /// </summary>
        public Vector3 GetCenter() {
            float centerOffsetX = XOdd ? CellSize * 0.5f : 0.0f;
            float centerOffsetZ = ZOdd ? CellSize * 0.5f : 0.0f;
            return CoordinateCenter + new Vector3(centerOffsetX, 0, centerOffsetZ);
        }

        public int GetXCellCount() {
            return XOdd ? XHalf * 2 + 1 : XHalf * 2;
        }

        public int GetZCellCount() {
            return ZOdd ? ZHalf * 2 + 1 : ZHalf * 2;
        }

        public Vector3 GetCellCenter(Cell c) {
            return GetCellCenter(c.x, c.z);
        }

        /// <summary>
        /// Cell (x,z) spans CoordinateCenter + x*CellSize to one cell further. For example, with
        /// CellSize 1, cell (-2,3) is centred at offset (-1.5, 3.5). Unknown coordinates log an
        /// error and return Vector3.zero, not a position on the grid.
        /// </summary>
        public Vector3 GetCellCenter(int x, int z) {
            if (!CellExist(x, z)) {
                Debugger.LogError("Invalid cell coordinate: " + x + ", " + z);
                return Vector3.zero;
            }

            float cellOffsetX = x * CellSize + CellSize * 0.5f;
            float cellOffsetZ = z * CellSize + CellSize * 0.5f;
            Vector3 pos = CoordinateCenter;
            pos.x += cellOffsetX;
            pos.z += cellOffsetZ;
            return pos;
        } 

        public Vector3 GetCellBottomLeft(int x, int z) {
            if (!CellExist(x, z)) {
                Debugger.LogError("Invalid cell coordinate: " + x + ", " + z);
                return Vector3.zero;
            }
            Vector3 offset = new Vector3(x * CellSize, 0, z * CellSize);
            Vector3 v3Pos = CoordinateCenter + offset;
            return v3Pos;
        }

        public Vector3 GetCellUpperRight(int x, int z) {
            Vector3 bottomLeft = GetCellBottomLeft(x, z);
            Vector3 topRight = bottomLeft + new Vector3(CellSize, 0.0f, CellSize);
            return topRight;
        }

        /// <summary>
        /// Uses the grid's half-sizes directly, without checking cells, unlike GetCellBottomLeft.
        /// </summary>
        public Vector3 GetGridBottomLeft() {
            Vector3 offset = new Vector3(-XHalf * CellSize, 0, -ZHalf * CellSize);
            Vector3 v3Pos = CoordinateCenter + offset;
            return v3Pos;
        }

        public Vector3 GetGridUpperRight() {
            float XOffsetLen = XOdd ? (XHalf + 1) * CellSize : XHalf * CellSize;
            float ZOffsetLen = ZOdd ? (ZHalf + 1) * CellSize : ZHalf * CellSize;
            Vector3 offset = new Vector3(XOffsetLen, 0, ZOffsetLen);
            Vector3 V3Pos = CoordinateCenter + offset;
            return V3Pos;
        }

        /// <summary>
        /// Snaps to the nearest cell boundary line. For example, with CellSize 1 and centre x 0, a
        /// pos.x of 2.6 gives 3 and 2.4 gives 2.
        /// </summary>
        public float GetNearestCrossAtX(Vector3 pos) {
            float distFromCenter = pos.x - CoordinateCenter.x;
            float cellFromCenter = distFromCenter / CellSize;
            int roundCellFromCenter = Mathf.RoundToInt(cellFromCenter);
            return roundCellFromCenter * CellSize + CoordinateCenter.x;
        }

        public float GetNearestCrossAtZ(Vector3 pos) {
            float distFromCenter = pos.z - CoordinateCenter.z;
            float cellFromCenter = distFromCenter / CellSize;
            int roundCellFromCenter = Mathf.RoundToInt(cellFromCenter);
            return roundCellFromCenter * CellSize + CoordinateCenter.z;
        }

        /// <summary>
        /// Get gridCord info by the input worldPos, then check the cell exist or not.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="gridCordX"></param>
        /// <param name="gridCordZ"></param>
        /// <returns>return true if the cell exist</returns>
        public bool GetCellByPosition(Vector3 pos, out int gridCordX, out int gridCordZ) {
            // Casting to int truncates toward zero, so the next two checks floor negative values.
            Vector3 gridPos = pos - CoordinateCenter;
            int x = (int)(gridPos.x / CellSize);
            int z = (int)(gridPos.z / CellSize);
            // Floors a negative offset: with CellSize 1 and x offset -0.3, the cast gives 0 and
            // this makes it -1. The comparison is against the offset in cells.
            if (gridPos.x / CellSize < x) {
                x -= 1;
            }

            if (gridPos.z / CellSize < z) {
                z -= 1;
            }

            gridCordX = x;
            gridCordZ = z;
            // The out coordinates are set even when the cell does not exist, so callers must check
            // the return value.
            return CellExist(gridCordX, gridCordZ);
        }

        /// <summary>
        /// Get the cell by position, return null if the cell doesn't exist.
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public Cell GetCellByPosition(Vector3 pos) {
            if (!GetCellByPosition(pos, out int cordX, out int cordZ)) {
                return null;
            }
            return GetCellWithGridCoord(cordX, cordZ);
        }

        /// <summary>
        /// With an odd count the upper bound is inclusive, otherwise exclusive. For example, with
        /// XHalf 5, x runs from -5 to 5 when XOdd and from -5 to 4 when not.
        /// </summary>
        public bool CellExist(int x, int z) {
            bool XOddConvered = XOdd ? (x >= -XHalf && x <= XHalf) : (x >= -XHalf && x < XHalf);
            bool ZOddConvered = ZOdd ? (z >= -ZHalf && z <= ZHalf) : (z >= -ZHalf && z < ZHalf);
            return XOddConvered && ZOddConvered;
        }

        public Cell GetCellWithGridCoord(int gridCordX, int gridCordZ) {
            if (!CellExist(gridCordX, gridCordZ)) {
                return null;
            }

            GetArrayIndexByCord(gridCordX, gridCordZ, out int x, out int z);
     
            return m_Cells[x, z];
        }

        /// <summary>
        /// Shifts signed grid coordinates to zero-based array indices. For example, with XHalf 5, x
        /// -5 becomes index 0. These indices are what PathFind.Grid and BlockerInfo use.
        /// </summary>
        private void GetArrayIndexByCord(int gridCordX, int gridCordZ, out int indexX, out int indexZ) {
            indexX = gridCordX + XHalf;
            indexZ = gridCordZ + ZHalf;
        }
        public Cell GetBottomLeftCell() {
            int xCell = -XHalf;
            int zCell = -ZHalf;

            return GetCellWithGridCoord(xCell, zCell);
        }

        /// <summary>
        /// Gives the last valid coordinate on each axis, which is one less than the half-size when
        /// that axis has an even count.
        /// </summary>
        public Cell GetUpperRightCell() {
            int xCell = XOdd ? XHalf : XHalf - 1;
            int zCell = ZOdd ? ZHalf : ZHalf - 1;

            return GetCellWithGridCoord(xCell, zCell);
        }

        /// <summary>
        /// Finds the cell from the element's position when none is given. Placement fails if that
        /// cell is outside the grid, or if the element's layer slot is already taken. In that case
        /// the existing element stays and nothing else is updated. On success it applies any road
        /// sprite from the content's current stage. Unless the element is a door, a blocker marks
        /// the path node as not walkable.
        /// </summary>
        public bool RegisterBoxElement(BoxElement box, Cell cell = null, bool isDoor = false) {
            if(cell == null)
            {
                cell = GetCellByPosition(box.CachedTransform.position);
            }

            if (cell == null) {
                SolneZa.BSLog.GeneralError("RegisterBoxElement: failed to find cell at: " + box.Position);
                return false;
            }

            var message = default(string);
            if (cell.boxElements[(int)box.Layer] != null) {
                message = string.Format("Registering 2 BoxElement layered {0} in a cell: {1} {2}, {3}", box.Layer.ToString(), cell.x, cell.z, box.name);
            }
            else {
                cell.boxElements[(int)box.Layer] = box;
                // The new element may now be the topmost one, so the cached top is dropped.
                cell.ResetFirstBoxElement();
            }

			if (message != null) {
				SolneZa.BSLog.GeneralError(message);
				return false;
			}
        
            if (box.Content != null) {
                string roadName = box.Content.CurrentStage.mStageDefData.RoadSpriteName;
                if (!string.IsNullOrEmpty(roadName)) {
                    mGrassManager.CellRoadChange(cell.x, cell.z, roadName);
                }
            }
            
            if(box.IsBlocker && !isDoor)
            {
                int x, z;
                GetArrayIndexByCord(cell.x, cell.z, out x, out z);
                mPathFindGrid.UpdateNodeBlockInfo(x, z, false);
            }
            return true;
        }

        /// <summary>
        /// Clears only the slot that holds this element, and resets the road sprite to the default
        /// if the element carried one. The node becomes walkable again only when no remaining
        /// element in the cell is a blocker.
        /// </summary>
        public void UnregisterBoxElement(BoxElement box, Cell cell = null) {
            if(cell == null)
            {
                cell = GetCellByPosition(box.CachedTransform.position);
            }

            for (int i = 0; i < cell.boxElements.Length; ++i) {
                if (box == cell.boxElements[i]) {
                    cell.boxElements[i] = null;
                    cell.ResetFirstBoxElement();
                    break;
                }
            }

            if (box.Content != null) {
                string roadName = box.Content.CurrentStage.mStageDefData.RoadSpriteName;
                if (!string.IsNullOrEmpty(roadName)) {
                    mGrassManager.CellRoadChange(cell.x, cell.z, GroundAtlasManager.Instance().GetRoadDefaultName());
                }
            }
        
            if(box.IsBlocker)
            {
                //check if there is other blocking element in this cell (like double carpet)
                for(int i = 0; i < cell.boxElements.Length; ++i)
                {
                    if(cell.boxElements[i] != null && cell.boxElements[i].IsBlocker)
                        return;
                }
                int x, z;
                GetArrayIndexByCord(cell.x, cell.z, out x, out z);
                mPathFindGrid.UpdateNodeBlockInfo(x, z, true);
            }
        }

        /// <summary>
        /// Recomputes one node's walkable flag after an element's blocker state changes. If the
        /// element sits in its own layer slot, only the cell's contents count. If it does not, its
        /// own blocker flag is added to the cell's, so a blocking element that has not been
        /// registered still blocks.
        /// </summary>
        public void OnBoxElementBlockInfoChanged(BoxElement box, Cell cell = null) {
            if(cell == null)
            {
                cell = GetCellByPosition(box.CachedTransform.position);
            }
            int x, z;
            GetArrayIndexByCord(cell.x, cell.z, out x, out z);

            bool isCellBlock = false;

            if (cell.boxElements[(int)box.Layer] == box)
            {
                //check if there is other blocking element in this cell (like double carpet)
                for (int i = 0; i < cell.boxElements.Length; ++i)
                {
                    if (cell.boxElements[i] != null && cell.boxElements[i].IsBlocker)
                    {
                        isCellBlock = true;
                        break;
                    }
                }
            }
            else {
                for (int i = 0; i < cell.boxElements.Length; ++i) {
                    if (cell.boxElements[i] != null && cell.boxElements[i].IsBlocker) {
                        isCellBlock = true;
                        break;
                    }
                }

                if (!isCellBlock && box.IsBlocker) {
                    isCellBlock = true;
                }
            }

            mPathFindGrid.UpdateNodeBlockInfo(x, z, !isCellBlock);
        }

        /// <summary>
        /// Takes array indices, not grid coordinates. It inverts the flag because PathFind.Grid
        /// takes a walkable flag.
        /// </summary>
        public void SetCellBlock_ArrayIndex(int x, int y, bool isBlock) {
            mPathFindGrid.UpdateNodeBlockInfo(x, y, !isBlock);
        }

        /// <summary>
        /// Fails without side effects when the position is outside the grid. Otherwise it records
        /// the pickup in the global list, the cell, the entity's grid coordinates and the save
        /// data, in that order.
        /// </summary>
        public bool DropPickup(PickupEntity entity, Vector3 vPos) {
            Cell c = GetCellByPosition(vPos);
            if (c == null) {
                return false;
            }
        
            mAllPickups.Add(entity);
        
            c.AddPickup(entity);
            entity.SetGridInfo(this, c.x, c.z);
            
            SaveLoadManager.instance.AddPickup(MapID, entity);
            return true;
        }

        /// <summary>
        /// Uses the grid coordinates stored on the entity to find the cell. If that cell is
        /// missing, it only warns, and still removes the pickup from the list and the save data.
        /// </summary>
        public void RemovePickup(PickupEntity entity) {
            mAllPickups.Remove(entity);
        
            Cell c = GetCellWithGridCoord(entity.GridX, entity.GridZ);
            if (c != null) {
                c.RemovePickup(entity);
            }
            else {
                SolneZa.BSLog.GeneralWarning("cell is not found with pickupEntity grid index", entity.GridX, entity.GridZ);
            }

            SaveLoadManager.instance.RemovePickup(MapID, entity);
        }

        /// <summary>
        /// Positions outside the grid are returned as they are. Without shape data the result is
        /// the cell centre. With shape data, each axis snaps to the cell centre, or to the nearest
        /// boundary line when the shape is centred on a cross on that axis.
        /// </summary>
        protected Vector3 SnapToCenter(Vector3 pos, EBoxRotType rotType, IShapeData data) {
            Cell c = GetCellByPosition(pos);
            if (c == null) {
                return pos;
            }

            Vector3 v = pos;
            if (data != null) {
                Vector3 cellCenter = GetCellCenter(c.x, c.z);
                float posX = cellCenter.x;
                float posZ = cellCenter.z;


                bool adjustPosAtCrossX = data.CenterAtCrossX();
                bool adjustPosAtCrossZ = data.CenterAtCrossZ();

                //if shape is rotated 90deg or 270deg, their cross on x and z need to be swapped
                if (rotType == EBoxRotType.Rot_90 || rotType == EBoxRotType.Rot_270) {
                    bool swapBuf = adjustPosAtCrossX;
                    adjustPosAtCrossX = adjustPosAtCrossZ;
                    adjustPosAtCrossZ = swapBuf;
                }

                if (adjustPosAtCrossX) {
                    posX = GetNearestCrossAtX(pos);
                }

                if (adjustPosAtCrossZ) {
                    posZ = GetNearestCrossAtZ(pos);
                }

                v = new Vector3(posX, cellCenter.y, posZ);
            }
            else {
                v = GetCellCenter(c.x, c.z);
            }

            return v;
        }

        /// <summary>
        /// Each shape box offset is in half-cell units. For example, with CellSize 1, a box at
        /// (2,0) lies 1 unit along x. Offsets are rotated around the origin: Rot_90 maps (ox,oz) to
        /// (oz,-ox), Rot_180 to (-ox,-oz), and Rot_270 to (-oz,ox). Boxes whose GetBoxAt returns
        /// false are skipped. If nothing is produced, the origin alone is returned.
        /// </summary>
        public List<Vector3> GetPossessCellPositions(Vector3 vOrigin, EBoxRotType rotType, IShapeData data, bool autoSnapPos = false) {
            if (autoSnapPos) {
                vOrigin = SnapToCenter(vOrigin, rotType, data);
            }

            List<Vector3> ret = new List<Vector3>();
            if (data != null) {
                for (int i = 0; i < data.GetBoxCount(); ++i) {
                    sbyte x = 0;
                    sbyte z = 0;
                    if (data.GetBoxAt(i, ref x, ref z)) {
                        float offsetX = x * 0.5f * CellSize;
                        float offsetZ = z * 0.5f * CellSize;

                        // A fixed-rotation shape uses the value 0 in place of rotType for this
                        // switch.
                        switch ((EBoxRotType)(data.IsFixRotation() ? 0 : rotType)) {
                            case EBoxRotType.Rot_90: {
                                float buf = offsetX;
                                offsetX = offsetZ;
                                offsetZ = buf;
                                offsetZ *= -1.0f;
                                break;
                            }
                            case EBoxRotType.Rot_180: {
                                offsetX *= -1.0f;
                                offsetZ *= -1.0f;
                                break;
                            }
                            case EBoxRotType.Rot_270: {
                                float buf = offsetX;
                                offsetX = offsetZ;
                                offsetZ = buf;
                                offsetX *= -1.0f;
                                break;
                            }
                        }


                        Vector3 offset = new Vector3(offsetX, 0, offsetZ);
                        Vector3 cellCenter = vOrigin + offset;
                        ret.Add(cellCenter);
                    }
                }
            }

            if (ret.Count == 0) {
                ret.Add(vOrigin);
            }

            return ret;
        }

        /// <summary>
        /// The data is row-major with x changing fastest, i = z*xCount + x. For example, with 11
        /// columns, i 23 is cell x 1, z 2. Extra bytes beyond the last row are ignored. The client
        /// ground type is derived before the server type is stored.
        /// </summary>
        public void InitGroundInfo(byte[] groundInfo) {
            int x;
            int z;
            int xCount = GetXCellCount();
            int zCount = GetZCellCount();
            for (int i = 0; i < groundInfo.Length; i++) {
                byte svrGroundType = groundInfo[i];
                z = i / xCount;
                if (z >= zCount) {
                    //in case grid size is reduced and the save data still have save error data
                    return;
                }
                
                x = i % xCount;
                Cell c = m_Cells[x, z];
                EServerGroundType evSvr = (EServerGroundType)svrGroundType;
                UpdateCellClientGroundType(c, evSvr);
                c.svrgroundType = evSvr;

                // CanWalk reads the server type just stored. This pass only marks nodes blocked
                // and never clears a blocked node.
                bool isBlock = !c.CanWalk();
                if (isBlock) {
                    mPathFindGrid.UpdateNodeBlockInfo(x, z, false);
                }
            }
        }

        /// <summary>
        /// Updates a rectangle of cells. xStart and zStart are array indices. Data is row-major by
        /// xCount. When rotated, a row becomes the x offset and a column the z offset. For example,
        /// with xCount 3, i 5 is row 1, column 2, giving (xStart+2, zStart+1) normally or
        /// (xStart+1, zStart+2) when rotated. Only cells whose server type differs go to the grass
        /// manager.
        /// </summary>
        public void RefreshPartialGroundInfo(byte[] groundInfo, int xStart, int zStart, int xCount, int zCount, bool rotated) {
            for (int i = 0; i < groundInfo.Length; i++) {
                byte svrGroundType = groundInfo[i];
                int z = i / xCount; //row
                int x = i % xCount; //col
                if (rotated) {
                    int buf = x;
                    x = xStart + z;
                    z = zStart + buf;
                }
                else {
                    x += xStart;
                    z += zStart;
                }

                Cell c = m_Cells[x, z];
                EServerGroundType evSvr = (EServerGroundType)svrGroundType;
                if (evSvr != c.svrgroundType) {
                    mGrassManager.CellSvrGroundChange(c, evSvr, EServerGroundChangeReason.Init);
                }
            }
        }

        /// <summary>
        /// Maps a server ground value to the client ground and grass types. Values not listed leave
        /// the cell as it was.
        /// </summary>
        protected void UpdateCellClientGroundType(Cell cell, EServerGroundType svrGroundType) {
            switch (svrGroundType) {
                case EServerGroundType.ENoGrass:
                    cell.groundType = EGroundType.EGrass;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.ESand:
                    cell.groundType = EGroundType.ENoGrass;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.EWater:
                case EServerGroundType.EWater2:
                case EServerGroundType.EWater3:
                    cell.groundType = EGroundType.EWater;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.EGrass:
                    cell.groundType = EGroundType.EGrass;
                    cell.curGrassType = EGrassType.ELong;
                    break;
                case EServerGroundType.EEmpty:
                    cell.groundType = EGroundType.EEmpty;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.ELight:
                    cell.groundType = EGroundType.ENoGrass;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.EDark:
                    cell.groundType = EGroundType.EGrass;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.EFloor0:
                    cell.groundType = EGroundType.FarmGround_Count;
                    cell.curGrassType = EGrassType.ENone;
                    break;
                case EServerGroundType.EFloor1:
                    cell.groundType = EGroundType.EFloor1;
                    cell.curGrassType = EGrassType.ENone;
                    break;
            }
        }

        public void RequestPath(Vector3 pathStart, Vector3 pathEnd, System.Action<Vector3[], bool> callback) {
            mPathRequestManager.RequestPath(pathStart, pathEnd, callback);
        }

        /// <summary>
        /// x and y are array indices. The cell gives back its signed coordinates for GetCellCenter.
        /// </summary>
        public Vector3 GetNodeCenter(int x, int y) {
            Cell cell = m_Cells[x, y];
            return GetCellCenter(cell.x, cell.z);
        }

        public bool IsNodeBlocker(int x, int y) {
            if(BlockerInfo == null || BlockerInfo.Length == 0)
            {
                return false;
            }

            int row = x;
            int col = y;
            // BlockerInfo is indexed row-major over the array, with the x index as the row: index
            // = x*zCount + z. An out-of-range index is logged and counts as blocked.
            int index = row * m_Cells.GetLength(1) + col;
            if (index >= BlockerInfo.Length) {
                SolneZa.BSLog.GeneralWarning("why! " + x + " " + y + ", " + MapType.ToString());
                return true;
            }
            return BlockerInfo[index];
        }

        /// <summary>
        /// Path nodes map one-to-one to cells, so a node's diameter equals the cell size.
        /// </summary>
        public float GetNodeDiameter() {
            return CellSize;
        }

        public int GetNodeCountX() {
            return m_Cells.GetLength(0);
        }

        public int GetNodeCountY() {
            return m_Cells.GetLength(1);
        }

        /// <summary>
        /// Returns array indices, not grid coordinates. Outside the grid it returns false and
        /// (0,0).
        /// </summary>
        public bool GetNodeCoordFromWorldPoint(Vector3 worldPosition, out int x, out int y) {
            Cell cell = GetCellByPosition(worldPosition);
            if(cell != null)
            {
                GetArrayIndexByCord(cell.x, cell.z, out x, out y);
                return true;
            }
            x = y = 0;
            return false;
        }

        public void SaveGrassSpawnWeight() {
        }

        /// <summary>
        /// Same flat lookup as IsNodeBlocker, but it takes signed grid coordinates and returns true
        /// silently when past the end.
        /// </summary>
        public bool IsCellBlock(int cellX, int cellZ) {
            if(BlockerInfo == null || BlockerInfo.Length == 0)
            {
                return false;
            }

            int row = cellX + XHalf;
            int col = cellZ + ZHalf;
            int index = row * m_Cells.GetLength(1) + col;
            if (index >= BlockerInfo.Length) {
                return true;
            }
            return BlockerInfo[index];
        }

        /// <summary>
        /// Stores or replaces the record for the owner. For a shop that has not expired and is
        /// open, it also moves the holder's content to stage 1.
        /// </summary>
        public void UpgradeShopInfo(ShopInfo shopInfo)
        {
            mShopInfoDict[shopInfo.OwnerUserID] = shopInfo;
            if (!shopInfo.IsShopExpired) {
                FurnitureHolder holder = MatchGridManager.instance.GetBoxElement(shopInfo.BoxGlobalUniqueID) as FurnitureHolder;
                if (shopInfo.IsOpen)
                {
                    holder.Content.GotoStage(1, false);
                }
            }
        }

        public void DeleteShopInfo(ulong ownerUserID)
        {
            mShopInfoDict.Remove(ownerUserID);
        }

        /// <summary>
        /// Returns null when the user has no record.
        /// </summary>
        public ShopInfo GetShopInfoByUserID(ulong userID)
        {
            if (mShopInfoDict.ContainsKey(userID)) {
                return mShopInfoDict[userID];
            }
            return null;
        }

        /// <summary>
        /// Does a linear scan, matching on box id and skipping expired records. It returns null
        /// when none match.
        /// </summary>
        public ShopInfo GetShopInfoByBox(ushort boxID)
        {
            foreach (KeyValuePair<ulong, ShopInfo> kv in mShopInfoDict) {
                var shopInfo = kv.Value;
                if (shopInfo.BoxGlobalUniqueID == boxID)
                {
                    if (!shopInfo.IsShopExpired)
                    {
                        return shopInfo;
                    }
                }
            }
            return null;
        }

    }


}
