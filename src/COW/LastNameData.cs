/*
 * Holds one name-table row. ParseData fills ID from the id cell and Name from the name cell, empty
 * when absent, and the getters return them, with the ID also serving as the string primary key.
 */
namespace COW {
    internal class LastNameData : SolneZa.CSVBaseData {
        public uint ID;
        public string Name;

        public LastNameData() {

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
            ID = (uint)ReadInt("id", headers, values);
            Name = ReadString("name", headers, values, string.Empty);
        }
    }
}
