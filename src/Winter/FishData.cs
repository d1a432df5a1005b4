using SolneZa;

namespace Winter
{
    /// <summary>
    /// A fish of the fish table: its spawn weight in each of the three waters (small, medium,
    /// big; 0 for never) and its length range, in the order message.EFishType counts them.
    /// </summary>
    public class FishData : CSVBaseData
    {
        public uint ID;
        public string Name;
        public float[] SpawnWeights = new float[3];
        public float MinLength;
        public float MaxLength;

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
            float[] weights = ReadFloatArray("spawn_weights", headers, values);
            if (weights != null)
            {
                System.Array.Copy(weights, SpawnWeights, System.Math.Min(weights.Length, SpawnWeights.Length));
            }
            MinLength = ReadFloat("min_length", headers, values, 0f);
            MaxLength = ReadFloat("max_length", headers, values, MinLength);
        }
    }
}
