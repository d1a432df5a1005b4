using UnityEngine;
using COW;

namespace Winter
{
    /// <summary>
    /// Keeps the ground and grass of a MatchGrid's cells: the server ground type, the client
    /// ground type drawn for it, the grass on it and its road sprite, and the tuning the ground
    /// and grass blocks are drawn with.
    /// </summary>
    public class GrassManager : MonoBehaviour
    {
        /// <summary>UVs of a long grass cluster (bottom to top on each side).</summary>
        public static Vector2[] UVTemplateLong = new Vector2[]
        {
            new Vector2(0, 1), new Vector2(0, 0.5f), new Vector2(0, 0),
            new Vector2(1, 0), new Vector2(1, 0.5f), new Vector2(1, 1)
        };
        /// <summary>UVs of a short grass cluster (two triangles).</summary>
        public static Vector2[] UVTemplateShort = new Vector2[]
        {
            new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1),
            new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1)
        };

        public int MaxCellCountPerEntity = 8;
        public EGrassType DefaultGrassType = EGrassType.ELong;
        /// <summary>Ground bytes of the map (one EServerGroundType a cell, row-major).</summary>
        public TextAsset GroundConfig;

        public Mesh GroundMesh;
        public Mesh LongGrassMesh;
        public Mesh ShortGrassMesh;
        public float HighGrassHeight = 0.6f;
        public float ShortGrassHeight = 0.3f;
        public float HighMaxYawDegree = 30.0f;
        public float ShortMaxYawDegree = 30.0f;
        public float MinPitchDegree = -10.0f;
        public float MaxPitchDegree = 10.0f;
        public float FlowerRate = 0.05f;
        public float MaxOffsetScale = 0.3f;
        public float GrassOffset = 0.2f;
        public float GrassPlayerAffectedSpeed = 2.0f;

        public MatchGrid OwnerMatchGrid { get; set; }

        /// <summary>Water and empty cells have no ground quad.</summary>
        public static bool NeedDrawVertices(EGroundType groundType)
        {
            return groundType != EGroundType.EEmpty && groundType != EGroundType.EWater;
        }

        public int GetGroundTypeCount()
        {
            return GroundEntity.GetGroundTypeCount(OwnerMatchGrid.MapType);
        }

        /// <summary>With initGrass the map's ground config (if any) replaces the defaults.</summary>
        public void Init(MatchGrid grid, bool initGrass)
        {
            OwnerMatchGrid = grid;
            if (initGrass && GroundConfig != null)
            {
                byte[] buf = null;
                LoadConfig(ref buf);
                grid.InitGroundInfo(buf);
            }
        }

        /// <summary>The ground sent by the server for the whole map.</summary>
        public void InitOnline(byte[] data)
        {
            if (data != null)
            {
                OwnerMatchGrid.InitGroundInfo(data);
            }
        }

        /// <summary>
        /// The map's ground bytes: the config when set, otherwise the cells' current server
        /// ground types, row-major with x fastest.
        /// </summary>
        public void LoadConfig(ref byte[] buf)
        {
            if (GroundConfig != null && GroundConfig.bytes != null)
            {
                buf = GroundConfig.bytes;
                return;
            }
            MatchGrid grid = OwnerMatchGrid;
            int xCount = grid.GetXCellCount();
            int zCount = grid.GetZCellCount();
            buf = new byte[xCount * zCount];
            MatchGrid.Cell first = grid.GetBottomLeftCell();
            for (int z = 0; z < zCount; z++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    MatchGrid.Cell c = grid.GetCellWithGridCoord(first.x + x, first.z + z);
                    buf[z * xCount + x] = c == null ? (byte)0 : (byte)c.svrgroundType;
                }
            }
        }

        public void CellSvrGroundChange(int x, int z, EServerGroundType svrGroundType, EServerGroundChangeReason reason)
        {
            MatchGrid.Cell cell = OwnerMatchGrid.GetCellWithGridCoord(x, z);
            if (cell != null)
            {
                CellSvrGroundChange(cell, svrGroundType, reason);
            }
        }

        /// <summary>Sets the server type and the client ground and grass it stands for.</summary>
        public void CellSvrGroundChange(MatchGrid.Cell cell, EServerGroundType svrGroundType, EServerGroundChangeReason reason)
        {
            cell.svrgroundType = svrGroundType;
            EGroundType ground = cell.groundType;
            EGrassType grass = EGrassType.ENone;
            switch (svrGroundType)
            {
                case EServerGroundType.ENoGrass:
                case EServerGroundType.EDark:
                    ground = EGroundType.EGrass;
                    break;
                case EServerGroundType.ESand:
                case EServerGroundType.ELight:
                    ground = EGroundType.ENoGrass;
                    break;
                case EServerGroundType.EWater:
                case EServerGroundType.EWater2:
                case EServerGroundType.EWater3:
                    ground = EGroundType.EWater;
                    break;
                case EServerGroundType.EGrass:
                    ground = EGroundType.EGrass;
                    grass = EGrassType.ELong;
                    break;
                case EServerGroundType.EEmpty:
                    ground = EGroundType.EEmpty;
                    break;
                case EServerGroundType.EFloor0:
                    ground = EGroundType.FarmGround_Count;
                    break;
                case EServerGroundType.EFloor1:
                    ground = EGroundType.EFloor1;
                    break;
            }
            cell.groundType = ground;
            SetGrass(cell, grass);
        }

        public void CellGroundChange(int x, int z, EGroundType newType, EServerGroundChangeReason reason)
        {
            MatchGrid.Cell cell = OwnerMatchGrid.GetCellWithGridCoord(x, z);
            if (cell != null)
            {
                CellGroundChange(cell, newType, reason);
            }
        }

        /// <summary>
        /// A change made on the client (hoeing, a plant gone): the ground, and the server type
        /// that matches it. A hoed cell keeps its server type (the field is a box element).
        /// </summary>
        public void CellGroundChange(MatchGrid.Cell cell, EGroundType newType, EServerGroundChangeReason reason)
        {
            cell.groundType = newType;
            if (newType == EGroundType.ENoGrass)
            {
                cell.svrgroundType = OwnerMatchGrid.MapType == EMapType.Cave ? EServerGroundType.ELight : EServerGroundType.ESand;
                SetGrass(cell, EGrassType.ENone);
            }
            else if (newType == EGroundType.EGrass)
            {
                cell.svrgroundType = OwnerMatchGrid.MapType == EMapType.Cave ? EServerGroundType.EDark
                    : (cell.curGrassType == EGrassType.ELong ? EServerGroundType.EGrass : EServerGroundType.ENoGrass);
            }
            else if (newType == EGroundType.EHoedField)
            {
                SetGrass(cell, EGrassType.ENone);
            }
        }

        /// <summary>Long grass is cut short, short grass is cut away.</summary>
        public void CellGrassCut(int x, int z)
        {
            MatchGrid.Cell cell = OwnerMatchGrid.GetCellWithGridCoord(x, z);
            if (cell == null || cell.curGrassType == EGrassType.ENone)
            {
                return;
            }
            SetGrass(cell, cell.curGrassType == EGrassType.ELong ? EGrassType.EShort : EGrassType.ENone);
            if (cell.svrgroundType == EServerGroundType.EGrass)
            {
                cell.svrgroundType = EServerGroundType.ENoGrass;
            }
        }

        public void CellGrassRemove(int x, int z)
        {
            MatchGrid.Cell cell = OwnerMatchGrid.GetCellWithGridCoord(x, z);
            if (cell == null)
            {
                return;
            }
            SetGrass(cell, EGrassType.ENone);
            if (cell.svrgroundType == EServerGroundType.EGrass)
            {
                cell.svrgroundType = EServerGroundType.ENoGrass;
            }
        }

        public void CellRoadChange(int x, int z, string roadName)
        {
            MatchGrid.Cell cell = OwnerMatchGrid.GetCellWithGridCoord(x, z);
            if (cell == null || string.IsNullOrEmpty(roadName))
            {
                return;
            }
            if (cell.groundGroup != null)
            {
                cell.groundGroup.OnCellRoadChange(cell, roadName);
            }
            else
            {
                cell.CachedSpriteName = roadName;
            }
        }

        protected void SetGrass(MatchGrid.Cell cell, EGrassType grass)
        {
            if (cell.curGrassType == grass)
            {
                return;
            }
            if (cell.grassGroup != null)
            {
                cell.grassGroup.OnCellChange(cell, grass);
            }
            cell.curGrassType = grass;
        }
    }
}
