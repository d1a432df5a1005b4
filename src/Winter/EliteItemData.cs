/*
 * ParseData fills one elite from a table row, reading columns by header name; the type column
 * becomes an EEliteType and the mesh name a resource id.
 */
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// An elite of the elite table: BaseID's rare variant ItemID (an item id, or an interact
    /// entity id for EInteractEntity), picked with weight Ratio, shown with Mesh.
    /// </summary>
    public class EliteItemData : CSVBaseData
    {
        public uint ID;
        public string Name;
        public EEliteType EliteType;
        public ushort BaseID;
        public ushort ItemID;
        public float Ratio;
        public ResourceID Mesh = ResourceID.INVALID;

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
            // Enum.Parse takes a case-sensitive member name such as EItem or EInteractEntity, or a
            // number, and throws ArgumentException on any other text; EItem is the fallback passed
            // for a missing column.
            EliteType = (EEliteType)System.Enum.Parse(typeof(EEliteType), ReadString("type", headers, values, "EItem"));
            // In the default unchecked context the int is narrowed to ushort, so a value outside 0
            // to 65535 wraps; for example, 65536 becomes 0.
            BaseID = (ushort)ReadInt("base_id", headers, values, 0);
            ItemID = (ushort)ReadInt("item_id", headers, values, 0);
            // A missing ratio column gives weight 1.
            Ratio = ReadFloat("ratio", headers, values, 1f);
            string mesh = ReadString("mesh", headers, values);
            if (!string.IsNullOrEmpty(mesh))
            {
                Mesh = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), mesh, false);
            }
        }
    }
}
