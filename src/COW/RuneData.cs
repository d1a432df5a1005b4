/*
 * Reads one rune table row: ID, name, level, rune type, a list of effect types with matching
 * numeric values, piece cost and value, and a valid flag.
 */
using System;
using System.Collections.Generic;

namespace COW {
    public class RuneData : SolneZa.CSVBaseData {
        public uint ID;
        public string Name;
        public int Level;
        public RuneType eRuneType;
        /// <summary>
        /// Both lists start empty at construction and ParseData only appends, so parsing the same
        /// instance twice doubles their entries.
        /// </summary>
        public List<RuneEffectType> EffectTypes = new List<RuneEffectType>();
        public List<float> EffectValues = new List<float>();
        public int PieceCost;
        public int PieceValue;
        public bool Valid;

        public RuneData() {

        }

        public override uint GetID() {
            return ID;
        }

        public override string GetName() {
            return Name;
        }

        public override string GetPrimaryKey() {
            return ID.ToString();
        }

        public override void ParseData(long index, int fieldCount, string[] headers, string[] values) {
            // As in HeroData, the ID keeps only its low 16 bits through the ushort cast.
            ID = (ushort)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, string.Empty);
            Level = ReadInt("level", headers, values, 1);
            eRuneType = (RuneType)Enum.Parse(typeof(RuneType), ReadString("type", headers, values, string.Empty));
            string effectStr = ReadString("effect", headers, values, string.Empty);
            // Splits on commas and trims each part, so "A, B" becomes "A" and "B". An empty cell
            // yields one empty string, which Enum.Parse rejects. Nothing checks that this count
            // matches the number of effect values.
            string[] effectArr = effectStr.Split(',');
            foreach (string v in effectArr) {
                string vv = v.Trim();
                EffectTypes.Add((RuneEffectType)Enum.Parse(typeof(RuneEffectType), vv));
            }
            string effectValueStr = ReadString("effect_value", headers, values, string.Empty);
            // Split the same way as the effect cell, for example "0.5, 2" becomes [0.5, 2].
            // Values are read with the invariant culture, and an empty cell throws.
            string[] effectValueArr = effectValueStr.Split(',');
            foreach (string v in effectValueArr) {
                string vv = v.Trim();
                EffectValues.Add(float.Parse(vv, System.Globalization.CultureInfo.InvariantCulture));
            }

            // composite fills PieceCost and decomposite fills PieceValue, each falling back to 1,
            // and valid falls back to true.
            PieceCost = ReadInt("composite", headers, values, 1);
            PieceValue = ReadInt("decomposite", headers, values, 1);
            Valid = ReadBoolean("valid", headers, values, true);
        }
    }
}
