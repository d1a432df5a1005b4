/*
 * Same layout as C2S_RUDP_SetNickName: a UInt16 ID, then a string through the base WriteString and
 * ReadString helpers, though a change to one type does not carry over to the other.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_SetNickName : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;
        public String NickName;

        public S2C_RUDP_SetNickName()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
            WriteString(writer, NickName);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
            NickName = ReadString(reader, ref remaining_size);
        }
    }
}
