/*
 * Carries a UInt16 ID, a UInt16 buff data ID and a one-byte source type, five bytes in all,
 * written and read in that order with no length prefixes, so reordering one method shifts every
 * later field.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_Single_Buff : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;
        public UInt16 BuffDataID;
        //来源类型
        public Byte   SourceType;

        public S2C_RUDP_Single_Buff()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(BuffDataID);
            writer.Write(SourceType);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
            BuffDataID = ReadUInt16(reader, ref remaining_size);
            SourceType = ReadByte(reader, ref remaining_size);
        }
    }
}
