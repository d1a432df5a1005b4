using SolneZa;

namespace Winter
{
    /// <summary>
    /// A recipe of the chem reaction table: at the work stations WorkStationIDs (interact entity
    /// ids; none means every station), MaterialIDs x MaterialCounts and GoldCost make TargetCount
    /// of item TargetID (TargetID 0 gives TargetCount gold), taking TimeCost seconds online. The
    /// material arrays always hold REACTION_MAT_COUNT_MAX slots; id 0 is an empty slot.
    /// </summary>
    public class ChemReactionData : CSVBaseData
    {
        public const int REACTION_MAT_COUNT_MAX = 3;

        public uint ID;
        public string Name;
        public int[] WorkStationIDs = new int[0];
        public int[] MaterialIDs = new int[REACTION_MAT_COUNT_MAX];
        public uint[] MaterialCounts = new uint[REACTION_MAT_COUNT_MAX];
        public int TargetID;
        public int TargetCount = 1;
        public int GoldCost;
        public float TimeCost;
        public bool HasLock;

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

        public bool BelongToWorkStation(ushort workStationInteractID)
        {
            if (WorkStationIDs.Length == 0)
            {
                return true;
            }
            return System.Array.IndexOf(WorkStationIDs, (int)workStationInteractID) >= 0;
        }

        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = ReadUInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            WorkStationIDs = ReadIntArray("work_station", headers, values) ?? new int[0];
            int[] ids = ReadIntArray("material_ids", headers, values) ?? new int[0];
            uint[] counts = ReadUIntArray("material_counts", headers, values) ?? new uint[0];
            System.Array.Copy(ids, MaterialIDs, System.Math.Min(ids.Length, REACTION_MAT_COUNT_MAX));
            System.Array.Copy(counts, MaterialCounts, System.Math.Min(counts.Length, REACTION_MAT_COUNT_MAX));
            TargetID = ReadInt("target_id", headers, values, 0);
            TargetCount = ReadInt("target_count", headers, values, 1);
            GoldCost = ReadInt("gold_cost", headers, values, 0);
            TimeCost = ReadFloat("time_cost", headers, values, 0f);
            HasLock = ReadInt("has_lock", headers, values, 0) != 0;
        }
    }
}
