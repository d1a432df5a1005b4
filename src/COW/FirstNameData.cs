/*
 * Holds one first-name table row. ParseData reads the id and name columns by header name, and the
 * ID doubles as the primary key in decimal text.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    /// <summary>
    /// 第一个名字表
    /// </summary>
    class FirstNameData : CSVBaseData
    {
        /// <summary>
        /// 一个名字的Id
        /// </summary>
        public uint ID;

        /// <summary>
        /// 第一个名字
        /// </summary>
        public string Name;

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
            // id is read with a default argument of 0 and cast to uint.
            ID = (uint)ReadInt("id", headers, values, 0);
            Name = ReadString("name", headers, values, "");
        }
    }
}
