/*
 * Defines a nine-byte skill experience entry and a message that sends a player byte plus a
 * length-prefixed list of those entries. The list is written as a four-byte count followed by each
 * entry's own Serialize output; on read, each entry is created, reads itself, and has its consumed
 * bytes charged to remaining_size. Three entries, for example, take 1 + 4 + 27 = 32 bytes.
 */
using SolneZa;
using System;

namespace message
{
    internal class PSingleSkillExp : SolneZa.UDPClientMessageBase
    {
        public Byte ExpID;
        /// <summary>
        /// ExpValueOld is written before ExpValue and read back in that order; each is a four-byte
        /// UInt32.
        /// </summary>
        public UInt32 ExpValueOld;
        public UInt32 ExpValue;

        public PSingleSkillExp()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(ExpID);
            writer.Write(ExpValueOld);
            writer.Write(ExpValue);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            ushort remaining_size = UInt16.MaxValue;
            ExpID = ReadByte(reader, ref remaining_size);
            ExpValueOld = ReadUInt32(reader, ref remaining_size);
            ExpValue = ReadUInt32(reader, ref remaining_size);
        }
    }
    internal class S2C_RUDP_UpdateSkills : SolneZa.UDPClientMessageBase
    {
        public Byte PlayerID;
        public PSingleSkillExp[] SkillsValue;

        public S2C_RUDP_UpdateSkills()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(PlayerID);
            // SkillsValue and each of its elements must be non-null; the count written is the
            // array length as an Int32.
            writer.Write(SkillsValue.Length);
            foreach (PSingleSkillExp v_SkillsValue in SkillsValue)
            {
                v_SkillsValue.Serialize(writer);
            }
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref remaining_size);
            Int64 array_start_SkillsValue = 0;
            Int32 array_len_SkillsValue = ReadArrayLength(reader, ref remaining_size);
            SkillsValue = new PSingleSkillExp[array_len_SkillsValue];
            for (int i = 0; i < array_len_SkillsValue; i++)
            {
                SkillsValue[i] = new PSingleSkillExp();
                array_start_SkillsValue = reader.BaseStream.Position;
                SkillsValue[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_start_SkillsValue);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            // The bound is in bytes, not entries: a count of 10 passes with 20 bytes left in the
            // stream even though ten entries need 90.
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
}
