/*
 * Client request naming one pickup by its ushort unique ID; the payload is just those two bytes,
 * read back with ReadUInt16.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Pickup_Die_Req : UDPClientMessageBase
    {
        public ushort       UniqueID;

        public C2S_RUDP_Pickup_Die_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
        }

    }
}
