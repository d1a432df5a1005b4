/*
 * Builds item definitions from CSV rows. ItemData.ParseData fills fields column by column with
 * defaults, then ParseCommonData adds charge times, per-charge-level shapes, shop category
 * membership and the drop resource. Each shape is an sbyte array whose first two entries are
 * cross-center flags and whose remaining entries are x,z box offsets; SetChargeLevel chooses which
 * shape the IShapeData methods read. Parsing also registers each item in ShopManager's category
 * lists, so loading rows changes that shared dictionary. ItemSourceData is a small lookup row
 * whose localized names GetSourceLocalizedNames collects.
 */
using System.Collections.Generic;
using UnityEngine;
using COW;
using SolneZa;

namespace Winter
{
    /// <summary>
    /// Read access to a shape: two centering flags plus box offsets indexed from 0 to GetBoxCount
    /// minus 1.
    /// </summary>
    public interface IShapeData
    {
        bool CenterAtCrossX ();

        bool CenterAtCrossZ ();

        int GetBoxCount ();

        bool GetBoxAt (int i, ref sbyte x, ref sbyte z);

        bool IsFixRotation();
    }

    /// <summary>
    /// Filled only for items with a "charge" column. ShapeCoords holds one entry per charge level,
    /// in the order charge0 to charge2.
    /// </summary>
    public class ShapeContainer
    {
        public List<sbyte[]> ShapeCoords = new List<sbyte[]>();
        public float[] ChargeTimes;
        public int mChargeLevel;
    }

    public abstract class ItemDataBase : CSVBaseData, IShapeData, System.IComparable<ItemDataBase>
    {
        protected ShapeContainer mShapes;
        public System.UInt32 ID = 0;
        public string Name = null;
        public string Anim = null;
        public string Icon = null;
        public int PriceForBuying = 0;
        public int PriceForSelling = 0;
        public int ShopListPriority = 0;
        public int Capacity = 0;
        public int Level = 0;
        public bool HasLock = false;
        public System.UInt16 Unlock_Item = 0;
        public System.UInt16 Unlock_Chem = 0;
        public int[] SourceIDs = null;
        public string[] ShopCategories = null;

        /// <summary>
        /// Null until the first AddEliteItem call.
        /// </summary>
        private List<ushort> EliteItemIDs;

        /// <summary>
        /// Index into mShapes.ShapeCoords. It must stay below that list's count, which is three
        /// after parsing, for the shape methods to work.
        /// </summary>
        private int mChargeLevel;

        /// <summary>
        /// The default pickup resource, kept unless the drop_res_ids column resolves to another
        /// one.
        /// </summary>
        public ResourceID DropID = ResourceIDDef.INGAME_DEFAULT_PICKUP;

        protected ItemDataBase()
        {

        }

        /// <summary>
        /// The key is a prefix plus the ID, so ID 12 looks up "WTOOLITEM_NAME_12".
        /// </summary>
        public System.String GetLocalizedName()
        {
            string locKey = "WTOOLITEM_NAME_" + ID;
            return LocManager.instance.DoLoc(locKey);
        }

        public System.String GetLocalizedDesc()
        {
            string locKey = "WTOOLITEM_DESC_" + ID;
            return LocManager.instance.DoLoc(locKey);
        }

        /// <summary>
        /// Returns one name per source ID in the same order, or null when the item lists no
        /// sources. Each ID needs a matching ItemSourceData entry.
        /// </summary>
        public string[] GetSourceLocalizedNames()
        {
            if (SourceIDs == null)
            {
                return null;
            }
            string[] locNames = new string[SourceIDs.Length];
            for (int i = 0; i < SourceIDs.Length; ++i)
            {
                ItemSourceData sourceData = ConfigDataManager.instance.GetDataItemById<ItemSourceData>((uint)SourceIDs[i]);
                locNames[i] = sourceData.GetLocalizedName();
            }
            return locNames;
        }

        /// <summary>
        /// Orders by ShopListPriority ascending and breaks ties by ID. Example: priorities 1 and 2
        /// put the priority 1 item first; two items at priority 1 with IDs 7 and 3 put ID 3 first.
        /// </summary>
        public int CompareTo(ItemDataBase other)
        {
            if (this.ShopListPriority == other.ShopListPriority)
            {
                return this.ID.CompareTo(other.ID);
            }
            return this.ShopListPriority.CompareTo(other.ShopListPriority);
        }

        /// <summary>
        /// Charge data is all or nothing. Without a "charge" column, mShapes stays null and the
        /// item cannot charge. With one, exactly three shape entries are added, one per charge
        /// level, even when shape columns are missing.
        /// </summary>
        protected void ParseCommonData(System.String[] headers, System.String[] values)
        {
            string chargeTimeStr = ReadString("charge", headers, values);
            if (!string.IsNullOrEmpty(chargeTimeStr))
            {
                mShapes = new ShapeContainer();
                ParseChargeTimes(chargeTimeStr);

                string charge0ShapeDataStr = ReadString("charge0shapedata", headers, values);
                AddChargeShape(charge0ShapeDataStr);

                string charge1ShapeDataStr = ReadString("charge1shapedata", headers, values);
                AddChargeShape(charge1ShapeDataStr);

                string charge2ShapeDataStr = ReadString("charge2shapedata", headers, values);
                AddChargeShape(charge2ShapeDataStr);
            }

            ShopCategories = ReadStringArray("shop_cat",headers,values);
            if(ShopCategories != null && ShopCategories.Length > 0)
            {
                // Empty names are skipped, and a list is created the first time its category
                // appears. A category listed twice in one row adds the item to that list twice.
                foreach(var category in ShopCategories)
                {
                    if(string.IsNullOrEmpty(category) == false)
                    {
                        Dictionary<string, List<ItemDataBase>> shopCatDict = Winter.ShopManager.Instance.ShopCategory;
                        if(shopCatDict.ContainsKey(category))
                        {
                            shopCatDict[category].Add(this);
                        }
                        else
                        {
                            shopCatDict.Add(category, new List<ItemDataBase>());
                            shopCatDict[category].Add(this);
                        }
                    }
                }
            }

            string resIDString = ReadString("drop_res_ids", headers, values);
            if(string.IsNullOrEmpty(resIDString) == false)
            {
                // A name that cannot be resolved falls back to the default pickup.
                DropID = Cast2ResID(resIDString);
                if(DropID == ResourceID.INVALID)
                {
                    DropID = ResourceIDDef.INGAME_DEFAULT_PICKUP;
                }
            }
        }

        /// <summary>
        /// Times are separated by single spaces and parsed with the invariant culture, so "0.5 1.5"
        /// gives [0.5, 1.5] in any locale.
        /// </summary>
        void ParseChargeTimes(string chargeTimeStr)
        {
            if (chargeTimeStr.Length > 0)
            {
                string[] seperators = { " " };
                string[] values = chargeTimeStr.Split(seperators, System.StringSplitOptions.None);
                if(values.Length > 0)
                {
                    mShapes.ChargeTimes = new float[values.Length];
                    for (int i = 0; i < values.Length; i++)
                    {
                        mShapes.ChargeTimes[i] = float.Parse(values[i], System.Globalization.CultureInfo.InvariantCulture);  
                    }
                }
            }
        }

        /// <summary>
        /// A missing or malformed column adds null so later shapes keep their
        /// charge-level index.
        /// </summary>
        void AddChargeShape(string data)
        {
            try
            {
                if (data == null)
                {
                    mShapes.ShapeCoords.Add(null);
                    return;
                }
                data = data.Trim();
                // Each space-separated value becomes one sbyte. A non-numeric value, or one
                // outside -128 to 127, makes sbyte.Parse throw, and the catch handles it.
                string[] shapeChargeCordsTemp = data.Split(' ');
                sbyte[] shapeChargeCords = new sbyte[shapeChargeCordsTemp.Length];
                for (int j = 0; j < shapeChargeCords.Length; j++)
                {
                    shapeChargeCords[j] = sbyte.Parse(shapeChargeCordsTemp[j]);
                }
                mShapes.ShapeCoords.Add(shapeChargeCords);
            }
            catch (System.Exception)
            {
                mShapes.ShapeCoords.Add(null);
            }
        }

        public void SetChargeLevel(int level)
        {
            mChargeLevel = level;
        }

        public float[] GetChargeTimes()
        {
            if (mShapes != null)
            {
                return mShapes.ChargeTimes;
            }
            return null;
        }

        public bool CanCharge
        {
            get
            {
                return GetChargeTimes() != null;
            }
        }

        /// <summary>
        /// The last charge time counts as the maximum: times [0.5, 1.5] give 1.5. Returns 0 when
        /// the item has no charge data.
        /// </summary>
        public float GetChargeMax()
        {
            var s = GetChargeTimes();
            if (s != null)
            {
                int index = s.Length - 1;
                return s[index];
            }
            return 0;
        }

        #region interface IShapeData

        /// <summary>
        /// Reads flag entry 0 of the current shape; any positive value means true.
        /// </summary>
        public bool CenterAtCrossX ()
        {
            if (mShapes == null)
            {
                return false;
            }
            if (mShapes.ShapeCoords [mChargeLevel] == null)
            {
                return false;
            }
            return mShapes.ShapeCoords [mChargeLevel] [0] > 0;
        }

        /// <summary>
        /// Same as CenterAtCrossX but reads flag entry 1.
        /// </summary>
        public bool CenterAtCrossZ ()
        {
            if (mShapes == null)
            {
                return false;
            }
            if (mShapes.ShapeCoords [mChargeLevel] == null)
            {
                return false;
            }
            return mShapes.ShapeCoords [mChargeLevel] [1] > 0;
        }

        /// <summary>
        /// The two leading flags are excluded and the rest counted in pairs. For example, the
        /// 6-entry shape "1 0 0 0 1 0" has (6 - 2) / 2 = 2 boxes.
        /// </summary>
        public int GetBoxCount ()
        {
            if (mShapes == null)
            {
                return 0;
            }
            if (mShapes.ShapeCoords [mChargeLevel] == null)
            {
                return 0;
            }
            return (mShapes.ShapeCoords [mChargeLevel].Length - 2) / 2;
        }

        /// <summary>
        /// Box i sits after the two flags, at entries (i+1)*2 and (i+1)*2+1. In "1 0 0 0 1 0", box
        /// 0 is (0,0) and box 1 is (1,0).
        /// </summary>
        public bool GetBoxAt (int i, ref sbyte x, ref sbyte z)
        {
            if (mShapes == null)
            {
                return false;
            }
            if (i < 0 || i * 2 + 1 >= mShapes.ShapeCoords [mChargeLevel].Length)
            {
                return false;
            }
            x = mShapes.ShapeCoords [mChargeLevel] [(i + 1) * 2];
            z = mShapes.ShapeCoords [mChargeLevel] [(i + 1) * 2 + 1];
            return true;
        }

        public bool IsFixRotation()
        {
            return false;
        }

        #endregion

        public void AddEliteItem(ushort id)
        {
            if (EliteItemIDs == null)
            {
                EliteItemIDs = new List<ushort>();
            }
            EliteItemIDs.Add(id);
        }

        public List<ushort> GetEliteItems()
        {
            return EliteItemIDs;
        }

        /// <summary>
        /// Empty input gives INVALID without a lookup; any other value is resolved as a name in
        /// ResourceIDDef.
        /// </summary>
        protected static ResourceID Cast2ResID(string value)
        {
            if (string.IsNullOrEmpty(value) == true)
            {
                return ResourceID.INVALID;
            }
            return ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), value, false);
        }
    }

    public class ItemData : ItemDataBase
    {
        public EItemType ItemType = EItemType.EItem_Invalid;
        public EItemSubType SubType = EItemSubType.Normal;
        public bool Consumable = false;
        public System.Int32[] HoldCounts = null;
        public ResourceID[] HoldIDs = null;
        public System.Int16 AddHP = 0;
        public System.Int16 AddStamina = 0;
        public float Duration = 0;

        public int[] AllowedItem;
        public EBoxElementGroundReq GroundRequirement = EBoxElementGroundReq.EBEGR_NoLimits;
        public System.UInt16 BuffID = 0;

        public System.UInt16 SpawnID = InteractEntity.InvalidID;

        public System.Int16 MaxFoldCount = 1;

        public int Inventory_MaxFoldCount = -1;

        public ResourceID WallPaperRes = ResourceID.INVALID;

        public System.Collections.Generic.List<float> SpawnScales = null;

        public override System.UInt32 GetID()
        {
            return ID;
        }

        public override System.String GetName()
        {
            return Name;
        }

        public override System.String GetPrimaryKey()
        {
            return ID.ToString();
        }

        /// <summary>
        /// Gets the spawn scale by inventory level.
        /// </summary>
        /// <returns>The spawn scale by level.</returns>
        /// <param name="level">Inventory level. 0 for default</param>
        public float GetSpawnScale(int level)
        {
            // Without per-item scales, the game config decides the scale for every level.
            if(SpawnScales == null)
            {
                return GameFacade.GetGameConfig().GetDefaultSpawnScale(level);
            }

            int index = 0;
            // Levels up to 7 always scale by 1. Levels 8 to 11 use SpawnScales[0] and levels 12 or
            // more use SpawnScales[1], so level 10 reads entry 0. The list needs two entries to
            // serve high levels.
            if(level <= 7)   //0 - 7 
            {
                return 1;
            }
            else
            {

                if(level >= 12)
                {
                    index = 1;
                }
                else
                {
                    index = 0;
                }
            }
            return SpawnScales[index];
        }

        public override void ParseData(long index, int fieldCount, System.String[] headers, System.String[] values)
        {
            ID = (System.UInt32)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            System.String str = ReadString("type", headers, values, "EItem_Invalid");
            // Enum.Parse throws on a name that is not an EItemType member; a numeric string
            // outside the enum falls to EItem_Invalid below.
            EItemType itemType = (EItemType)System.Enum.Parse(typeof(EItemType), str);
            if (System.Enum.IsDefined(typeof(EItemType), itemType))
            {
                ItemType = itemType;
            }
            else
            {
                ItemType = EItemType.EItem_Invalid;
            }
            str = ReadString("subtype", headers, values, "Normal");
            EItemSubType subType = (EItemSubType)System.Enum.Parse(typeof(EItemSubType), str);
            if (System.Enum.IsDefined(typeof(EItemSubType), subType))
            {
                SubType = subType;
            }
            else
            {
                SubType = EItemSubType.Normal;
            }

            Consumable = ReadInt("consumable", headers, values, 0) > 0;

            // The default of -1 becomes 65535 after the ushort cast.
            SpawnID = (ushort)ReadInt("spawnid", headers, values, -1);
            HoldCounts = ReadIntArray("holdcounts", headers, values);

            // A present column always yields three IDs. For example, ["a"] gives the resolved "a"
            // followed by two INVALID entries, and empty strings also become INVALID.
            var ids = ReadStringArray("hold_res_ids", headers, values);
            if (ids != null)
            {
                HoldIDs = new ResourceID[3];
                for (int i = 0; i < 3; i++)
                {
                    if (ids.Length > i && ids[i] != System.String.Empty)
                    {
                        HoldIDs[i] = Cast2ResID(ids[i]);
                    }
                    else
                    {
                        HoldIDs[i] = ResourceID.INVALID;
                    }
                }
            }
            MaxFoldCount = (short)ReadInt("maxfoldcount", headers, values, 1);
            Inventory_MaxFoldCount = ReadInt("inventory_maxfold", headers, values, -1);

            AddHP = (short)ReadInt("addhps", headers, values, 0);
            AddStamina = (short)ReadInt("addstaminas", headers, values, 0);

            Anim = ReadString("anim", headers, values, string.Empty);
            Duration = ReadFloat("duration", headers, values, 1);
            Icon = ReadString("icon", headers, values, "default");

            Capacity = ReadInt("capacity", headers, values, 0);
            PriceForBuying = ReadInt("price_buy", headers, values, 0);
            ShopListPriority = ReadInt("shoplistpriority", headers, values, 0);
            PriceForSelling = ReadInt("price_sell", headers, values, 0);
            Level = ReadInt("level", headers, values, 1);
            HasLock = ReadInt("has_lock", headers, values, 0) != 0;
            Unlock_Item = (System.UInt16)ReadInt("unlock_item", headers, values, 0);
            Unlock_Chem = (System.UInt16)ReadInt("unlock_chem", headers, values, 0);

            SourceIDs = ReadIntArray("source", headers, values);

            AllowedItem = ReadIntArray("allowed_item", headers, values);

            string wallPaperResIDStr = ReadString("wallpaper_res", headers, values);
            WallPaperRes = Cast2ResID(wallPaperResIDStr);

            // Runs after ID and ShopListPriority are set, so the object added to shop category
            // lists already carries the keys CompareTo uses.
            ParseCommonData(headers, values);
            GroundRequirement = (EBoxElementGroundReq)ReadInt ("groundrequirement", headers, values, 0);
            BuffID = (System.UInt16)ReadUInt("buff_id", headers, values, 0);

            // Scales are appended to any existing list instead of replacing it.
            var scales = ReadFloatArray("spawn_scales", headers, values);
            if(scales != null)
            {
                if (this.SpawnScales == null)
                {
                    this.SpawnScales = new List<float>();
                }
                foreach(var scale in scales)
                {
                    this.SpawnScales.Add(scale);
                }
            }
        }
    }

    /// <summary>
    /// One row of item source data, referenced by ItemDataBase.SourceIDs.
    /// </summary>
    public class ItemSourceData : CSVBaseData
    {
        public System.UInt32 ID = 0;
        public System.String Name = null;

        public override System.UInt32 GetID()
        {
            return ID;
        }

        public override System.String GetName()
        {
            return Name;
        }

        public override System.String GetPrimaryKey()
        {
            return ID.ToString();
        }

        public override void ParseData(long index, int fieldCount, System.String[] headers, System.String[] values)
        {
            ID = (System.UInt32)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
        }

        /// <summary>
        /// ID 4, for example, looks up "WITEM_SOURCE_NAME_4".
        /// </summary>
        public System.String GetLocalizedName()
        {
            string locKey = "WITEM_SOURCE_NAME_" + ID;
            return LocManager.instance.DoLoc(locKey);
        }
    }
}
