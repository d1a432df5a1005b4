using System.Collections.Generic;
using COW;

namespace Winter
{
    /// <summary>
    /// The definition of one interact entity (plant, mineral, animal, monster, furniture or
    /// building) from Config/InteractData. Its footprint ("shapes") is two centre flags then an
    /// x,z offset per grid box; without one the entity stands in a single cell.
    /// </summary>
    public class InteractEntityData : IShapeData
    {
        public ushort id;
        public string name;
        public string startStage;
        public bool fixRotation;
        public EBoxElementLayer layer;
        public EInteractEntityType type;
        public sbyte[] ShapeCoords;
        public List<StageData> stages;

        private int mWidthX = 1;
        private int mWidthZ = 1;

        /// <summary>
        /// Works out the footprint's extent in cells along x and z from ShapeCoords.
        /// </summary>
        public void InitWidths()
        {
            mWidthX = 1;
            mWidthZ = 1;
            int count = GetBoxCount();
            if (count == 0)
            {
                return;
            }
            int minX = int.MaxValue, maxX = int.MinValue, minZ = int.MaxValue, maxZ = int.MinValue;
            for (int i = 0; i < count; i++)
            {
                int x = ShapeCoords[2 + i * 2];
                int z = ShapeCoords[3 + i * 2];
                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (z < minZ) minZ = z;
                if (z > maxZ) maxZ = z;
            }
            mWidthX = maxX - minX + 1;
            mWidthZ = maxZ - minZ + 1;
        }

        /// <summary>
        /// The footprint's extent in cells along the facing of rotType (z when unturned).
        /// </summary>
        public float GetWidth(EBoxRotType rotType)
        {
            if (!fixRotation && (rotType == EBoxRotType.Rot_90 || rotType == EBoxRotType.Rot_270))
            {
                return mWidthX;
            }
            return mWidthZ;
        }

        /// <summary>
        /// -1 when no stage has that name.
        /// </summary>
        public int GetStageIndex(string stageName)
        {
            if (stages == null)
            {
                return -1;
            }
            for (int i = 0; i < stages.Count; i++)
            {
                if (stages[i].name == stageName)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool CenterAtCrossX()
        {
            return ShapeCoords != null && ShapeCoords[0] > 0;
        }

        public bool CenterAtCrossZ()
        {
            return ShapeCoords != null && ShapeCoords[1] > 0;
        }

        public int GetBoxCount()
        {
            return ShapeCoords == null ? 0 : (ShapeCoords.Length - 2) / 2;
        }

        public bool GetBoxAt(int i, ref sbyte x, ref sbyte z)
        {
            if (i < 0 || i >= GetBoxCount())
            {
                return false;
            }
            x = ShapeCoords[2 + i * 2];
            z = ShapeCoords[3 + i * 2];
            return true;
        }

        public bool IsFixRotation()
        {
            return fixRotation;
        }
    }
}
