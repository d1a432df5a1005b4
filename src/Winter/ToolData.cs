/*
 * Describes a gathering tool as a row of item data: its type, per-level stats held in
 * three-element arrays, durability, timing, weight, resources and drop counts. ParseData reads
 * each column by header and copies array columns into the preallocated three-slot fields through
 * SetArrayValues. It resolves resource names to IDs through the ResourceManager singleton and
 * finishes with ParseCommonData. GetID, GetName and GetPrimaryKey return the ID and name from the
 * base item data.
 */
using System;
using TsiU;
using UnityEngine;
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// 采集工具
    /// </summary>
    [Serializable]
    public class ToolData : ItemDataBase
    {
        /// <summary>
        /// Most stat arrays below are allocated with three slots. Parsing only overwrites the slots
        /// a column supplies and leaves the rest at their current values.
        /// </summary>
        public EToolType ToolType = EToolType.ETool_Invalid;
        /// <summary>
        /// 工具强度最大值
        /// </summary>
        public int[] MaxStrenth = new int[3];

        /// <summary>
        /// 工具强度最小值
        /// </summary>
        public int[] MinStrenth = new int[3];

        /// <summary>
        /// 工具攻击距离
        /// </summary>
        public float[] AttackDistance = new float[3];

        /// <summary>
        /// 攻击宽度 - 扇形攻击宽度
        /// </summary>
        public float[] AttackWidth = new float[3];

        /// <summary>
        /// 攻击角度 - 扇形攻击角度
        /// </summary>
        public float[] AttackAngle = new float[3];

        /// <summary>
        /// 工具耐久度。会用于初始化工具entity.
        /// -1不会消耗耐久度的。
        /// </summary>
        public short Durability;
        /// <summary>
        /// 动作时间
        /// 例如，文件工具的Duration是攻击动作实际持续时间。
        /// 锄头和道之的攻击动作中有显示攻击碰撞盒的帧数，
        /// 本Duration是多发生攻击动作之后，单位应处于非攻击状态的时间
        /// 攻击动作之后，玩家角色能进行会被取消的动作的最小时间
        /// </summary>
        public float[] Duration = new float[3];
        /// <summary>
        /// 工具CD使用时间
        /// </summary>
        public float CDDruation;
        /// <summary>
        /// 工具QUEUE使用时间
        /// </summary>
        public float QueueDuration;
        /// <summary>
        /// 动作播放速度
        /// </summary>
        public float Speed;

        /// <summary>
        /// 工具重量
        /// 暂时用于控制角色移动装备时的速度倍率
        /// </summary>
        public float[] Weight = new float[3];

        // 动作
        // #### ToolRes ####
        // * 工具物件实例资源
        public ResourceID ToolRes = ResourceID.INVALID;
        // #### ToolHand ####
        // * 持工具的手数。<= 1为单手持物，> 1为双手持物。
        public EToolHand ToolHand = EToolHand.Tool_1H;
        // #### ChargeDropCount ####
        // * 工具生命值对应的物质掉落数量
        public int[] ChargeDropCount = new int[3];
        // 特效
        public ResourceID[] ToolEffect = new ResourceID[3];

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

        // SS: 武器服务器/客户端共用
        public void SetArrayValues<T>(T[] from, T[] to)
        {
            // A null source leaves the destination untouched, so a column that yields no array
            // keeps the field's prior contents.
            if (null == from)
            {
                return;
            }
            
            // Only the shorter length is copied. A five-value column fills three slots and drops
            // the extra two, while a two-value column fills slots 0 and 1 and leaves slot 2 as it
            // was.
            int count = Math.Min(from.Length, to.Length);

            System.Array.Copy(from, to, count);
        }

        // EXPORT-AUTO {"source": "csv", "output": "ParseInGameData/ToolDataGenerator.cs", "temple": "Tools/ExportDataTemplate/ExportClass.cs.ftl", "base_class": "ItemDataBase", "class_field": "Excel2csvConfig_ToolData"}
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = (uint)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            {
                string typeStr = ReadString("type", headers, values, "ETool_Invalid");
                // Enum.Parse throws for a string that is neither a member name nor a number. A
                // numeric string such as "7" parses even when no member has that value, and
                // IsDefined then sends it to ETool_Invalid.
                EToolType type = (EToolType)System.Enum.Parse(typeof(EToolType), typeStr);
                if (System.Enum.IsDefined(typeof(EToolType), type))
                {
                    ToolType = type;
                }
                else
                {
                    ToolType = EToolType.ETool_Invalid;
                }
            }
            {
                int[] array = null;
                array = ReadIntArray("maxstrenth", headers, values);
                SetArrayValues(array, MaxStrenth);
            }
            {
                int[] array = null;
                array = ReadIntArray("minstrenth", headers, values);
                SetArrayValues(array, MinStrenth);
            }
            {
                float[] array = null;
                array = ReadFloatArray("attackdistance", headers, values);
                SetArrayValues(array, AttackDistance);
            }
            {
                float[] array = null;
                array = ReadFloatArray("attackwidth", headers, values);
                SetArrayValues(array, AttackWidth);
            }
            {
                float[] array = null;
                array = ReadFloatArray("attackangle", headers, values);
                SetArrayValues(array, AttackAngle);
            }
            // The int from the column is narrowed to short, with 10 as the fallback.
            Durability = (short)ReadInt("durability", headers, values, 10);
            CDDruation = ReadFloat("CD_duration", headers, values, 0f);
            QueueDuration = ReadFloat("Q_duration", headers, values, 0f);
            {
                float[] array = null;
                array = ReadFloatArray("duration", headers, values);
                SetArrayValues(array, Duration);
            }
            // Speed uses 1 as its fallback, unlike the 0 used for the CD and queue durations.
            Speed = ReadFloat("speed", headers, values, 1f);
            {
                float[] array = null;
                array = ReadFloatArray("weight", headers, values);
                SetArrayValues(array, Weight);
            }
            Anim = ReadString("anim", headers, values, string.Empty);
            Icon = ReadString("icon", headers, values, "default");
            {
                string resName = ReadString("res", headers, values, string.Empty);
                // The res name is looked up against the ResourceIDDef type to get the ResourceID
                // stored in ToolRes.
                ToolRes = TsiU.TSingleton<SolneZa.ResourceManager>.instance.GetResourceIDByName(
                    typeof(ResourceIDDef), resName, true);
            }
            // Prices, capacity, level, lock flag and source IDs fill fields inherited from
            // ItemDataBase.
            PriceForBuying = ReadInt("price_buy", headers, values, 0);
            ShopListPriority = ReadInt("shoplistpriority", headers, values, 0);
            PriceForSelling = ReadInt("price_sell", headers, values, 0);
            Capacity = ReadInt("capacity", headers, values, 0);
            Level = ReadInt("level", headers, values, 1);
            // Any nonzero has_lock value counts as locked, including negative numbers.
            HasLock = ReadInt("has_lock", headers, values, 0) != 0;
            SourceIDs = ReadIntArray("source", headers, values);
            {
                int HandCount = ReadInt("tool_hand", headers, values, 1);
                // A hand count of 1 or less, including 0 or negative values, selects one-handed,
                // and 2 or more selects two-handed.
                if (HandCount <= 1)
                {
                    ToolHand = EToolHand.Tool_1H;
                }
                else
                {
                    ToolHand = EToolHand.Tool_2H;
                }
            }
            {
                int[] array = null;
                array = ReadIntArray("charge_drop_count", headers, values);
                SetArrayValues(array, ChargeDropCount);
            }
            {
                string[] array = null;
                array = ReadStringArray("effect", headers, values);
                // Each of the three effect slots takes the resource ID for the matching name.
                // Slots with no name become ResourceID.INVALID, as do all three when
                // ReadStringArray returns null, so with two names slot 2 is INVALID.
                for (int i = 0; i < 3; ++i)
                {
                    if (null != array && i < array.Length)
                    {
                        ToolEffect[i] = TsiU.TSingleton<SolneZa.ResourceManager>.instance.GetResourceIDByName(
                                    typeof(ResourceIDDef), array[i], true);
                    }
                    else
                    {
                        ToolEffect[i] = ResourceID.INVALID;
                    }
                }
            }
            // Shared item fields are parsed last, after every tool-specific column.
            ParseCommonData(headers, values);
        }
        // EXPORT-END
    }
}
