/*
 * ParseData fills one buff from a table row, reading each column by header name with a fallback.
 * ReadResID turns the three effect columns into resource ids.
 */
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// A buff of the buff table: while it lasts it changes the carrier's field ParamName by
    /// ParamValue (added when IsAdd, else multiplied). LifeTime 0 or less lasts until removed.
    /// </summary>
    public class BuffData : CSVBaseData
    {
        public uint ID;
        public string Name;
        public string ParamName;
        public float ParamValue;
        public bool IsAdd;
        public float LifeTime;
        public bool CanAccumulate;
        public ResourceID BuffSpawnEffect = ResourceID.INVALID;
        public ResourceID BuffEffect = ResourceID.INVALID;
        public ResourceID BuffDieEffect = ResourceID.INVALID;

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
            ParamName = ReadString("param_name", headers, values, string.Empty);
            ParamValue = ReadFloat("param_value", headers, values, 0f);
            // Fallbacks: a row without is_add adds its value, one without life_time gets 0 and so
            // lasts until removed, and can_accumulate defaults to false.
            IsAdd = ReadBoolean("is_add", headers, values, true);
            LifeTime = ReadFloat("life_time", headers, values, 0f);
            CanAccumulate = ReadBoolean("can_accumulate", headers, values, false);
            BuffSpawnEffect = ReadResID("spawn_effect", headers, values);
            BuffEffect = ReadResID("effect", headers, values);
            BuffDieEffect = ReadResID("die_effect", headers, values);
        }

        /// <summary>
        /// A null or empty name gives ResourceID.INVALID without asking the ResourceManager; any
        /// other name is looked up among ResourceIDDef's ids with the false flag passed through.
        /// </summary>
        private static ResourceID ReadResID(string key, string[] headers, string[] values)
        {
            string name = ReadString(key, headers, values);
            if (string.IsNullOrEmpty(name))
            {
                return ResourceID.INVALID;
            }
            return ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), name, false);
        }
    }
}
