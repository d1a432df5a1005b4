using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// A building of the building table: the map it opens (MapType, the map prefab MapRes) and
    /// its rooms, four numbers per room: the cells of the bottom-left and top-right corners
    /// (x, z, x, z).
    /// </summary>
    public class BuildingData : CSVBaseData
    {
        public uint ID;
        public string Name;
        public EMapType MapType = EMapType.House;
        public ResourceID MapRes = ResourceID.INVALID;
        public int[] RoomZones;

        public override uint GetID()
        {
            return ID;
        }

        public override string GetName()
        {
            return Name;
        }

        public override string GetPrimaryKey()
        {
            return ID.ToString();
        }

        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = ReadUInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            MapType = (EMapType)System.Enum.Parse(typeof(EMapType), ReadString("map_type", headers, values, "House"));
            string res = ReadString("map_res", headers, values);
            if (!string.IsNullOrEmpty(res))
            {
                MapRes = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), res, false);
            }
            RoomZones = ReadIntArray("room_zones", headers, values);
        }
    }
}
