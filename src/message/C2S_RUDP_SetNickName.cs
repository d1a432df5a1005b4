/*
 * Carries a UInt16 ID followed by a string written with the base WriteString and read back with
 * ReadString, so both ends share one string encoding; the ID must come first in both methods.
 */
using SolneZa;
using System;

namespace message
{
    internal class C2S_RUDP_SetNickName : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;
        public String NickName;

        public C2S_RUDP_SetNickName()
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
