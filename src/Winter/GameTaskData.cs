/*
 * Holds one row of the game task table: an ID, a name, the items a task consumes, the items it
 * checks for, gold, experience and item rewards, and two unlock IDs. ParseData fills every field
 * from a CSV row by header name. Each of the three item columns is split by ParseIDCountArray into
 * three parallel arrays of IDs, counts and levels. GetID, GetName and GetPrimaryKey expose the
 * parsed ID and name, and the key is the ID as a decimal string.
 */
using TsiU;
using SolneZa;

namespace Winter
{
    // ## 7.4 游戏任务 ##
    public class GameTaskData : CSVBaseData
    {
        // #### ID ####
        // * 唯一ID
        // #### Name ####
        // * 活动名称
        public uint ID;
        public string Name;
        // #### JSON: ContentConsume ####
        // * （JSON）任务需要消耗的物资/工具
        // * 格式（多个收集物品时以逗号分开）：物资ID:数量
        // * 备选：任务是需要收集玩家身上的全部物资/工具总数
        public ushort[] ContentConsumeIDArray = null;
        /// <summary>
        /// Entry i of the ID, count and level arrays describes the same item. One ParseIDCountArray
        /// call fills all three together, so they must be read with a shared index.
        /// </summary>
        public int[] ContentConsumeCountArray = null;
        public byte[] ContentConsumeLevelArray = null;
        // #### JSON: ContentCheck ####
        // * （JSON）任务检测目标
        // * 格式（多个收集物品时以逗号分开）：物资ID:数量
        // * 备选：任务是需要收集玩家身上的全部物资/工具总数
        public ushort[] ContentCheckIDArray = null;
        public int[] ContentCheckCountArray = null;
        public byte[] ContentCheckLevelArray = null;
        // #### RewardGold ####
        // * 任务获得游戏内金币
        public int RewardGold;
        // #### RewardExp ####
        // * 任务获得经验值
        public int RewardExp;
        // #### RewardItem ####
        // * （JSON）任务获得道具（工具和物资）
        // * 格式（多个收集物品时以逗号分开）：物资ID:数量
        public ushort[] RewardItemArray = null;
        public int[] RewardItemCount = null;
        public byte[] RewardItemLevel = null;
        // #### RewardUnlockItem ####
        // * 任务获完成得解锁工具（工具、食材、食谱）（装备有地图层次要求的工具，服务器端需要检测下限，否则客户端会挂掉）
        // * 格式：ID
        public uint RewardUnlockItem;
        // #### RewardUnlockChem ####
        // * 任务完成获得解锁空手合成
        // * 格式：ID
        public uint RewardUnlockChem;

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

        // EXPORT-AUTO {"source": "csv", "output": "ParseInGameData/GameTaskDataGenerator.cs", "temple": "Tools/ExportDataTemplate/ExportClass.cs.ftl", "base_class": "CSVBaseData", "class_field": "Excel2csvConfig_GameTaskData"}
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            // Each Read call looks up a column by its header name. The last argument is the
            // fallback passed for that column, here 1 for the ID and an empty string for the name.
            ID = (uint)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            {
                string content = ReadString("content_consume", headers, values, string.Empty);
                // The three arrays are passed by ref, which lets ParseIDCountArray assign new
                // arrays to these fields in place of their null initial values.
                ParseIDCountArray(content, ref ContentConsumeIDArray, ref ContentConsumeCountArray, ref ContentConsumeLevelArray);
            }
            {
                string content = ReadString("content_check", headers, values, string.Empty);
                ParseIDCountArray(content, ref ContentCheckIDArray, ref ContentCheckCountArray, ref ContentCheckLevelArray);
            }
            RewardGold = ReadInt("reward_gold", headers, values, 0);
            RewardExp = ReadInt("reward_exp", headers, values, 0);
            {
                string content = ReadString("reward_items", headers, values, string.Empty);
                ParseIDCountArray(content, ref RewardItemArray, ref RewardItemCount, ref RewardItemLevel);
            }
            // The unlock columns are read as int and cast to uint, with 0 as the fallback.
            RewardUnlockItem = (uint)ReadInt("reward_unlock_item", headers, values, 0);
            RewardUnlockChem = (uint)ReadInt("reward_unlock_chem", headers, values, 0);
        }
        // EXPORT-END
    }
}
