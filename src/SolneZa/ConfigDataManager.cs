/*
 * Loads each CSV config table through the resource manager at startup, wraps its rows in a
 * StaticCfgData<T>, and lets callers find a table by row type or by EStaticCfgData. Each table's
 * position in m_listStaticCfgData becomes its EStaticCfgData value, so the order of the
 * LoadCfgData calls in Init decides those values. A 32-bit unique ID packs the table index into
 * its top 8 bits and a row ID into its low 24 bits, and ParseDataUniqueID checks both parts
 * against the loaded tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using SolneZa;
using COW;

namespace SolneZa
{
    class ConfigDataManager : TsiU.TSingleton<ConfigDataManager>
    {
        /// <summary>
        /// Indexed by EStaticCfgData: entry n is the nth table loaded.
        /// </summary>
        List<StaticCfgData> m_listStaticCfgData = new List<StaticCfgData>();
        /// <summary>
        /// Maps each row type to its table index; each type can be loaded only once, because Add
        /// throws on a duplicate key.
        /// </summary>
        Dictionary<Type, EStaticCfgData> m_dictDataTypeToWrapperEntry = new Dictionary<Type, EStaticCfgData>();
        
        public ConfigDataManager() { }
        
        /// <summary>
        /// Loads every table in a fixed order and logs the total time; calling it twice would throw
        /// when a type is added to the dictionary again.
        /// </summary>
        public bool Init()
        {
            var timer_all = new Stopwatch();
            timer_all.Start();

            LoadCfgData<HeroData>(ResourceIDDef.CONFIG_HERODATA);
            LoadCfgData<FirstNameData>(ResourceIDDef.CONFIG_FIRSTNAMEDATA);
            LoadCfgData<LastNameData>(ResourceIDDef.CONFIG_LASTNAMEDATA);
            LoadCfgData<CameraShakeData>(ResourceIDDef.CONFIG_CAMERASHAKE);
            LoadCfgData<Winter.ToolData>(ResourceIDDef.CONFIG_TOOLDATA);
            LoadCfgData<Winter.ItemData>(ResourceIDDef.CONFIG_ITEM);
            LoadCfgData<Winter.FishData>(ResourceIDDef.CONFIG_FISH);
            LoadCfgData<Winter.BuffData>(ResourceIDDef.CONFIG_BUFF);
            LoadCfgData<Winter.ItemSourceData>(ResourceIDDef.CONFIG_ITEMSOURCE);
            LoadCfgData<Winter.ChemReactionData>(ResourceIDDef.CONFIG_CHEMREACTION);
            LoadCfgData<Winter.GameTaskData>(ResourceIDDef.CONFIG_GAMETASK);
            LoadCfgData<Winter.BuildingData>(ResourceIDDef.CONFIG_BUILDING);
            LoadCfgData<Winter.CaveSpawnData>(ResourceIDDef.CONFIG_CAVESPWN);
            LoadCfgData<Winter.TreasureDropData>(ResourceIDDef.CONFIG_TREASUREDROP);
            LoadCfgData<Winter.DayTimeParams>(ResourceIDDef.CONFIG_DAYTIME);
            LoadCfgData<Winter.EliteItemData>(ResourceIDDef.CONFIG_ELITEITEM);
            LoadCfgData<Winter.AvatarData>(ResourceIDDef.CONFIG_AVATAR);

            timer_all.Stop();
            BSLog.GeneralLog("[PF] load config files cost {0} ms", timer_all.ElapsedMilliseconds);

            return true;
        }

        /// <summary>
        /// Returns the row list for type T, or null if no table of that type was loaded.
        /// </summary>
        public List<T> GetDataList<T>() where T:CSVBaseData
        {
            EStaticCfgData CfgType = EStaticCfgData.MAX;
            if(m_dictDataTypeToWrapperEntry.TryGetValue(typeof(T), out CfgType))
            {
                var cfgData = m_listStaticCfgData[(int)CfgType] as StaticCfgData<T>;
                if(cfgData != null)
                    return cfgData.m_listData;
            }

            return null;
        }

        List<T> GetDataList<T>(EStaticCfgData InCfgType) where T: CSVBaseData
        {
            if ((int)InCfgType >= 0 && (int)InCfgType < m_listStaticCfgData.Count)
            {
                var cfgData = m_listStaticCfgData[(int)InCfgType] as StaticCfgData<T>;
                if (cfgData != null)
                    return cfgData.m_listData;
            }
            return null;
        }

        /// <summary>
        /// Looks up one row by its ID in the table for T; it returns null when the type or the ID
        /// is unknown.
        /// </summary>
        public T GetDataItemById<T>(uint InId) where T : CSVBaseData
        {
            EStaticCfgData CfgType = EStaticCfgData.MAX;
            if (m_dictDataTypeToWrapperEntry.TryGetValue(typeof(T), out CfgType))
            {
                var cfgData = m_listStaticCfgData[(int) CfgType] as StaticCfgData<T>;
                if (cfgData != null)
                    return cfgData.GetDataItemByID(InId);
            }

            return null;
        }

        /// <summary>
        /// Splits a unique ID, checks that the row exists, and returns its name; any failure gives
        /// "N/A:" followed by the ID.
        /// </summary>
        public string GetDataItemNameByUniqueId(uint InUniqueId)
        {
            EStaticCfgData dataType = EStaticCfgData.MAX;
            uint internalId = 0;
            if (ParseDataUniqueID(InUniqueId, true, out dataType, out internalId))
            {
                var cfgData = GetCfgDataWrapper<StaticCfgData>(dataType);
                if (cfgData != null) return cfgData.GetItemName(internalId);
            }

            return "N/A:"+InUniqueId;
        }

        /// <summary>
        /// Returns the table at InCfgType cast to WrapperT, or null if the index is out of range or
        /// the cast fails.
        /// </summary>
        public WrapperT GetCfgDataWrapper<WrapperT>(EStaticCfgData InCfgType) where WrapperT:StaticCfgData
        {
            if ((int)InCfgType >= 0 && (int)InCfgType < m_listStaticCfgData.Count)
                     return m_listStaticCfgData[(int)InCfgType] as WrapperT;

            return null;
        }


        public StaticCfgData<DataT> GetCfgDataWrapper<DataT>() where DataT:CSVBaseData
        {
            EStaticCfgData CfgType = EStaticCfgData.MAX;
            if (m_dictDataTypeToWrapperEntry.TryGetValue(typeof(DataT), out CfgType))
            {
                return m_listStaticCfgData[(int)CfgType] as StaticCfgData<DataT>;
            }

            return null;
        }

        /// <summary>
        /// The type goes in bits 24 to 31; table 3 with row 42 gives (3 &lt;&lt; 24) | 42 =
        /// 50331690. The internal ID must stay below 2^24, or it spills into the type bits.
        /// </summary>
        public uint MakeUniqueID(EStaticCfgData InDataType, uint InInternalId)
        {
            return ((uint)InDataType << 24) | InInternalId;
        }

        /// <summary>
        /// Reverses MakeUniqueID: 50331690 gives type 3 and internal ID 42. On failure OutDataType
        /// is MAX; the range check also requires the row to exist.
        /// </summary>
        public bool ParseDataUniqueID(uint InUniqueID, bool InToValidateIdRange, out EStaticCfgData OutDataType, out uint OutInternalDataId)
        {
            OutDataType = EStaticCfgData.MAX;
            uint nDataType = (InUniqueID>>24);
            OutInternalDataId = InUniqueID & 0xFFFFFFu;

            // Type values at or above the number of loaded tables are rejected before they are used as a list index.
            if(nDataType >= (uint)m_listStaticCfgData.Count)
            {
                Debugger.LogWarning("[ConfigDataManager ParseDataUniqueID] Incorrect data type:" + nDataType);
                return false;
            }

            OutDataType = (EStaticCfgData)nDataType;
            if(InToValidateIdRange)
            {
                StaticCfgData Wrapper = m_listStaticCfgData[(int)OutDataType];
                if (!Wrapper.IsValidId(OutInternalDataId))
                {
                    Debugger.LogWarning("[ConfigDataManager ParseDataUniqueID] Incorrect internal id:" + OutInternalDataId);
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Loads a table using the default StaticCfgData&lt;T&gt; wrapper.
        /// </summary>
        void LoadCfgData<T>(ResourceID InRes) where T:CSVBaseData
        {
            LoadCfgData<T, StaticCfgData<T> >(InRes);
        }
       
        /// <summary>
        /// Parses the CSV into a new wrapper, builds its ID index, then records the wrapper at the
        /// next list index under its row type.
        /// </summary>
        void LoadCfgData<T, WrapperT>(ResourceID InRes) where T:CSVBaseData where WrapperT:StaticCfgData<T> ,new ()
        {
            var cfgDataWrapper = new WrapperT();
            LoadCSV<T>(InRes, out cfgDataWrapper.m_listData);
            cfgDataWrapper.Init();

            // The index is taken before Add, so the first table gets 0, the second 1, and so on.
            m_dictDataTypeToWrapperEntry.Add(typeof(T), (EStaticCfgData)m_listStaticCfgData.Count);
            m_listStaticCfgData.Add(cfgDataWrapper);
        }

        void LoadCSV<T>(ResourceID resID, out List<T> OutListData) where T:CSVBaseData
        {
            // Relies on the loaded object's ToString returning the CSV text.
            var resInstance = TsiU.TSingleton<ResourceManager>.instance.CreateResInstance<UnityEngine.Object>(resID, null);
            string csvText = resInstance.ToString();
            OutListData = ParseCSV<T>(csvText);
        }

        /// <summary>
        /// Reads the CSV with its first row as headers, skips the row after it, then turns each
        /// later row into a new T filled by its ParseData.
        /// </summary>
        List<T> ParseCSV<T>(string csvText) where T:CSVBaseData
        {
            TextReader csvReader = new StringReader(csvText);
            CsvReader csv = new CsvReader(csvReader, true);// assume csv must have a unique index or header row            

            int numberOfFields = csv.FieldCount;// get the column's number
            string[] headers = csv.GetFieldHeaders();// get the header of csv
            // This row is read and thrown away; rows are loaded only from the third line of the
            // file onward.
            csv.ReadNextRecord();// jump to the csv's second row
            List<T> listData = new List<T>();
            while (csv.ReadNextRecord())// loop until the end
            {
                long rowIndex = csv.CurrentRecordIndex;
                string[] RowDataStr = new string[numberOfFields];
                csv.CopyCurrentRecordTo(RowDataStr);
                // T needs a public parameterless constructor for Activator.
                var dataRow = Activator.CreateInstance(typeof(T)) as T;
                dataRow.ParseData(rowIndex, numberOfFields, headers, RowDataStr);
                listData.Add(dataRow);
            }

            return listData;
        }
    }
}
