/*
 * Holds one row of cave generation settings read from a CSV table, keyed by level: grid size, main
 * path length, the branch count range, the cell and link resources, and weighted spawn lists for
 * minerals, monsters and branch-end treasures. ParseData fills the fields from named columns. It
 * narrows id arrays to ushort or uint and pairs each id with the ratio at the same position. Each
 * ratio list is summed separately, and a sum above 1 only logs an error; the data is kept as read.
 * The level number serves as ID, name and primary key.
 */
using SolneZa;
using TsiU;
using UnityEngine;


namespace Winter
{
    [System.Serializable]
    public class CaveSpawnData : CSVBaseData
    {
        /// <summary>
        /// Used as the row's ID, name and primary key, so each level can have only one row of
        /// settings.
        /// </summary>
        public uint Level = 1;

        public uint CellSize = 10;
        public uint LinkSize = 10;

        /// <summary>
        /// These values are used only when ParseData does not run. Once it runs, a blank or missing
        /// resource column becomes ResourceID.INVALID through Cast2ResID.
        /// </summary>
        public ResourceID CellRes = COW.ResourceIDDef.INGAME_EXCELL_12_12;
        public ResourceID LinkRes = COW.ResourceIDDef.INGAME_EXLINK_8_6;

        public uint MainPathLength = 7;
        public uint Width = 4;
        public uint Height = 4;
        public uint MinBranchCount = 2;
        public uint MaxBranchCount = 5;
        
        // Mineral
        public ushort[] MineralIDs;
        /// <summary>
        /// Parallel to MineralIDs and always the same length. Ids with no matching ratio get 0 and
        /// so have no weight in the sum.
        /// </summary>
        public float[] MineralRatios;
        public uint MinMineralCount;
        public uint MaxMineralCount;

        // Monsters
        public uint[] MonsterIDs;
        public float[] MonsterRatios;
        public float MonsterSpawnRatio;
        public uint MinMonsterCount;
        public uint MaxMonsterCount;

        // Treasure
        public float TreasureSpawnRatio;
        public ushort[] TreasureIDs;
        public float[] TreasureRatios;



        public override uint GetID()
        {
            return Level;
        }
        public override string GetName()
        {
            return Level.ToString();
        }
        public override string GetPrimaryKey()
        {
            return Level.ToString();
        }
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            Level = ReadUInt("level_id", headers, values, 1);

            CellSize = ReadUInt("cell_size", headers, values, 1);
            LinkSize = ReadUInt("link_size", headers, values, 1);

            MainPathLength = ReadUInt("main_path_len", headers, values, 1);
            Width = ReadUInt("width_of_cell", headers, values, 1);
            Height = ReadUInt("height_of_cell", headers, values, 1);
            MinBranchCount = ReadUInt("min_branch_count", headers, values, 1);
            MaxBranchCount = ReadUInt("max_branch_count", headers, values, 1);

            var cell_res_name = ReadString("cell_res", headers, values, null);
            CellRes = Cast2ResID(cell_res_name);

            var link_res_name = ReadString("link_res", headers, values, null);
            LinkRes = Cast2ResID(link_res_name);

            int[] mineral_type_values_ = ReadIntArray("mineral_ids", headers, values);
            float[] mineral_ration = ReadFloatArray("mineral_ratios", headers, values);
            float total_ratio_ = 0f;
            // When the id column is empty, MineralIDs and MineralRatios keep their previous
            // values, which are null on a fresh object, and total_ratio_ stays 0.
            if (mineral_type_values_ != null && mineral_type_values_.Length > 0)
            {
                MineralIDs = new ushort[mineral_type_values_.Length];
                MineralRatios = new float[mineral_type_values_.Length];
                for (int i = 0; i < mineral_type_values_.Length; i++)
                {
                    // The cast keeps only the low 16 bits, so an id of 70000 becomes 4464.
                    MineralIDs[i] = (ushort)mineral_type_values_[i];
                    // Extra ids with no ratio get 0. For example, ids [3,5,9] with ratios
                    // [0.5,0.3] give ratios [0.5,0.3,0] and a total of 0.8. Ratios beyond the id
                    // count are ignored.
                    if (i < mineral_ration.Length)
                    {
                        MineralRatios[i] = mineral_ration[i];
                        total_ratio_ += mineral_ration[i];
                    }
                    else
                    {
                        MineralRatios[i] = 0f;
                    }
                }
            }
            // This is only a warning. Ratios summing to 1.2 are still stored unchanged.
            if (total_ratio_ > 1f)
            {
                BSLog.GeneralError("[CaveSpawnData]mineral_ratios is beyond 1.0!");
            }

            MinMineralCount = ReadUInt("mineral_min_count", headers, values, 0);
            MaxMineralCount = ReadUInt("mineral_max_count", headers, values, 0);

            int[] monster_ids_ = ReadIntArray("monster_ids", headers, values);
            float[] monster_ratios_ = ReadFloatArray("monster_ratios", headers, values);
            // Reset so that the monster list is checked on its own and not added to the mineral
            // total.
            total_ratio_ = 0f;
            if (monster_ids_ != null && monster_ids_.Length > 0)
            {
                MonsterIDs = new uint[monster_ids_.Length];
                MonsterRatios = new float[monster_ids_.Length];
                for (int i = 0; i < monster_ids_.Length; i++)
                {
                    MonsterIDs[i] = (uint)monster_ids_[i];
                    if (i < monster_ratios_.Length)
                    {
                        MonsterRatios[i] = monster_ratios_[i];
                        total_ratio_ += monster_ratios_[i];
                    }
                    else
                    {
                        MonsterRatios[i] = 0f;
                    }
                }
            }
            if (total_ratio_ > 1f)
            {
                BSLog.GeneralError("[CaveSpawnData]monster_ratios is beyond 1.0!");
            }

            MonsterSpawnRatio = ReadFloat("monster_spawn_ratio", headers, values, 0);
            MinMonsterCount = ReadUInt("monster_min_count", headers, values, 0);
            MaxMonsterCount = ReadUInt("monster_max_count", headers, values, 0);

            int[] treasre_ids_ = ReadIntArray("branch_end_treasure_ids", headers, values);
            float[] treasure_ratios_ = ReadFloatArray("branch_end_treasure_ratios", headers, values);
            // Reset again so the treasure total is checked on its own as well.
            total_ratio_ = 0f;
            if (treasre_ids_ != null && treasre_ids_.Length > 0)
            {
                TreasureIDs = new ushort[treasre_ids_.Length];
                TreasureRatios = new float[treasre_ids_.Length];
                for (int i = 0; i < treasre_ids_.Length; i++)
                {
                    TreasureIDs[i] = (ushort)treasre_ids_[i];
                    if (i < treasure_ratios_.Length)
                    {
                        TreasureRatios[i] = treasure_ratios_[i];
                        total_ratio_ += treasure_ratios_[i];
                    }
                    else
                    {
                        TreasureRatios[i] = 0f;
                    }
                }
            }
            if (total_ratio_ > 1f)
            {
                BSLog.GeneralError("[CaveSpawnData]branch_end_treasure_ratios is beyond 1.0!");
            }


            TreasureSpawnRatio = ReadFloat("treasure_ratio", headers, values, 0);
        }

        /// <summary>
        /// Null or empty names give ResourceID.INVALID without a lookup. Any other name is resolved
        /// against the constants of COW.ResourceIDDef through ResourceManager.
        /// </summary>
        protected static ResourceID Cast2ResID(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return ResourceID.INVALID;
            }

            return ResourceManager.instance.GetResourceIDByName(typeof(COW.ResourceIDDef), value, false);
        }
    }
}
