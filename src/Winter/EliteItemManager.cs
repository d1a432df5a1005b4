using System.Collections.Generic;
using SolneZa;
using TsiU;
using UnityEngine;

namespace Winter
{
    /// <summary>
    /// Looks up the elites (rare variants) of items and interact entities from the elite table.
    /// </summary>
    public class EliteItemManager : TSingleton<EliteItemManager>
    {
        private readonly Dictionary<EEliteType, Dictionary<ushort, List<EliteItemData>>> mElites =
            new Dictionary<EEliteType, Dictionary<ushort, List<EliteItemData>>>();

        /// <summary>
        /// Groups the elite rows by kind and base id. Runs once.
        /// </summary>
        public void Init()
        {
            if (mElites.Count > 0)
            {
                return;
            }
            mElites[EEliteType.EItem] = new Dictionary<ushort, List<EliteItemData>>();
            mElites[EEliteType.EInteractEntity] = new Dictionary<ushort, List<EliteItemData>>();
            List<EliteItemData> rows = ConfigDataManager.instance.GetDataList<EliteItemData>();
            if (rows == null)
            {
                return;
            }
            foreach (EliteItemData row in rows)
            {
                List<EliteItemData> list;
                if (!mElites[row.EliteType].TryGetValue(row.BaseID, out list))
                {
                    list = new List<EliteItemData>();
                    mElites[row.EliteType].Add(row.BaseID, list);
                }
                list.Add(row);
            }
        }

        /// <summary>
        /// One of baseID's elites, chosen by their Ratio weights, as its ItemID; baseID itself
        /// when it has none.
        /// </summary>
        public ushort GetRandomElite(ushort baseID, EEliteType type)
        {
            List<EliteItemData> list = GetElites(baseID, type);
            if (list == null || list.Count == 0)
            {
                return baseID;
            }
            float total = 0f;
            foreach (EliteItemData row in list)
            {
                total += row.Ratio;
            }
            float pick = Random.Range(0f, total);
            foreach (EliteItemData row in list)
            {
                pick -= row.Ratio;
                if (pick <= 0f)
                {
                    return row.ItemID;
                }
            }
            return list[list.Count - 1].ItemID;
        }

        /// <summary>
        /// The model of the elite whose ItemID is eliteItemID; INVALID when there is none.
        /// </summary>
        public ResourceID GetEliteMesh(ushort eliteItemID, EEliteType type)
        {
            Dictionary<ushort, List<EliteItemData>> byBase;
            if (!mElites.TryGetValue(type, out byBase))
            {
                return ResourceID.INVALID;
            }
            foreach (List<EliteItemData> list in byBase.Values)
            {
                foreach (EliteItemData row in list)
                {
                    if (row.ItemID == eliteItemID)
                    {
                        return row.Mesh;
                    }
                }
            }
            return ResourceID.INVALID;
        }

        /// <summary>
        /// The elite table ids of baseID's elites; null when it has none.
        /// </summary>
        public List<ushort> GetEliteIDs(ushort baseID, EEliteType type)
        {
            List<EliteItemData> list = GetElites(baseID, type);
            if (list == null)
            {
                return null;
            }
            List<ushort> ids = new List<ushort>(list.Count);
            foreach (EliteItemData row in list)
            {
                ids.Add((ushort)row.ID);
            }
            return ids;
        }

        private List<EliteItemData> GetElites(ushort baseID, EEliteType type)
        {
            Dictionary<ushort, List<EliteItemData>> byBase;
            List<EliteItemData> list;
            if (mElites.TryGetValue(type, out byBase) && byBase.TryGetValue(baseID, out list))
            {
                return list;
            }
            return null;
        }
    }
}
