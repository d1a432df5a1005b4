/*
 * Holds one row of the treasure drop table: an ID, a name, whether drops are exclusive, a count
 * jitter, and three parallel per-item arrays of IDs, counts and ratios. ParseData reads the row by
 * header. For exclusive tables it then rescales the ratios so they sum to 1.
 */
using TsiU;
using SolneZa;

namespace Winter
{
    // ## 7.3 宝箱掉落表 ##
    public class TreasureDropData : CSVBaseData
    {
        // #### ID ####
        // * 唯一ID
        // #### Name ####
        // * 活动名称
        public uint ID;
        public string Name;
        // #### Exclusive ####
        // * 宝箱掉落类型
        // * 0.多物品各自概率（x%）
        // * 1.单物品互斥概率（总计100%）
        public bool Exclusive;
        // #### CountJitter ####
        // * 数量浮动值
        public float CountJitter;
        // #### ItemIDArray ####
        // * 物品ID
        public uint[] ItemIDs;
        // #### ItemJitter ####
        // * 数量浮动值（当前存货数量 + 数量浮动值 = 掉落数量）
        public uint[] ItemCounts;
        // #### ItemRatio ####
        // * 宝箱掉落数量（与数量浮动值一起决定掉落数量）
        public float[] ItemRatios;

        // #### GUID ####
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
        
        // EXPORT-AUTO {"source": "csv", "output": "ParseInGameData/TreasureDropDataGenerator.cs", "temple": "Tools/ExportDataTemplate/ExportClass.cs.ftl", "base_class": "CSVBaseData", "class_field": "Excel2csvConfig_TreasureDropData"}
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = (uint)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            // Any value above 0 marks the table exclusive, and 0 or a negative value leaves it
            // non-exclusive.
            Exclusive = ReadInt("exclusive", headers, values, 0) > 0;
            CountJitter = ReadFloat("count_jitter", headers, values, 0f);

            ItemIDs = ReadUIntArray("item_id", headers, values);
            ItemCounts = ReadUIntArray("item_count", headers, values);
            ItemRatios = ReadFloatArray("item_ratio", headers, values);

            // A length mismatch between the three arrays is logged, and parsing continues with the
            // arrays as read.
            if(ItemCounts.Length != ItemIDs.Length ||
                ItemRatios.Length != ItemIDs.Length)
            {
                BSLog.GeneralError("item_id, item_count, item_ratio, count are not same!");
            }

            // Exclusive ratios are divided by their total, so 2, 3 and 5 become 0.2, 0.3 and 0.5.
            // Non-exclusive ratios are kept as read.
            if (Exclusive)
            {
                float ratioTotal = 0.0f;
                for (int i = 0; i < ItemRatios.Length; ++i )
                {
                    ratioTotal += ItemRatios[i];
                }
                for (int i = 0; i < ItemRatios.Length; ++i)
                {
                    ItemRatios[i] = ItemRatios[i] / ratioTotal;
                }
            }
        }
        // EXPORT-END
    }
}
