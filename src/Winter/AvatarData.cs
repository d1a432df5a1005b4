using SolneZa;
using COW;
using UnityEngine;

namespace Winter
{
    /// <summary>
    /// A choice of the avatar table: for Part, choice SubID is the colour PartColor (eye, skin,
    /// hair) or the clothes material ClothesMatRes.
    /// </summary>
    public class AvatarData : CSVBaseData
    {
        public uint ID;
        public EAvatarPart Part;
        public uint SubID;
        public Color PartColor = Color.black;
        public ResourceID ClothesMatRes = ResourceID.INVALID;

        public override uint GetID()
        {
            return ID;
        }

        public override string GetName()
        {
            return Part + "_" + SubID;
        }

        public override string GetPrimaryKey()
        {
            return ID.ToString();
        }

        /// <summary>
        /// The color column is "r,g,b" from 0 to 255.
        /// </summary>
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = ReadUInt("id", headers, values, 1);
            Part = (EAvatarPart)System.Enum.Parse(typeof(EAvatarPart), ReadString("part", headers, values, "Eye"));
            SubID = ReadUInt("sub_id", headers, values, 0);
            float[] rgb = ReadFloatArray("color", headers, values);
            if (rgb != null && rgb.Length >= 3)
            {
                PartColor = new Color(rgb[0] / 255f, rgb[1] / 255f, rgb[2] / 255f, 1f);
            }
            string res = ReadString("clothes_res", headers, values);
            if (!string.IsNullOrEmpty(res))
            {
                ClothesMatRes = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), res, false);
            }
        }
    }
}
