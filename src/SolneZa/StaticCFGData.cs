/*
 * Keeps one parsed config table with an ID-to-row index. The non-generic base lets the manager
 * hold every table in one list and call IsValidId or GetItemName without knowing the row type; the
 * base versions report every ID as invalid.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;
using COW;

namespace SolneZa
{
    public class StaticCfgData
    {
        public string m_strName;
        public StaticCfgData() { }
        public virtual bool IsValidId(uint InId)
        {
            return false;
        }

        public virtual string GetItemName(uint InId) { return "N/A"; }
    }

    public class StaticCfgData<T> : StaticCfgData where T:CSVBaseData
    {
        public List<T> m_listData;
        public Dictionary<uint, T> m_dictIdToDataItem = new Dictionary<uint, T>();

        public StaticCfgData() { }

        /// <summary>
        /// Fills the index from m_listData, so m_listData must be set first; a repeated row ID
        /// throws.
        /// </summary>
        public void Init()
        {
            m_strName = typeof(T).Name;
            foreach (var dataItem in m_listData)
            {
                m_dictIdToDataItem.Add(dataItem.GetID(), dataItem); 
            }
        }

        /// <summary>
        /// Returns null when the ID is missing from the index.
        /// </summary>
        public T GetDataItemByID(uint InId)
        {
            T tData = null;
            if(m_dictIdToDataItem != null && m_dictIdToDataItem.TryGetValue(InId, out tData))
            {
                return tData;
            }
            return null;
        }

        public override string GetItemName(uint InId) {
            T dataItem = GetDataItemByID(InId);
            return dataItem != null? dataItem.GetName() : "N/A";
        }

        public override bool IsValidId(uint InId)
        {
            return GetDataItemByID(InId) != null;
        }
    }
}
