/*
 * Server reply naming one pickup by ushort unique ID, mirroring the client request's two-byte
 * layout and read back with ReadUInt16.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Pickup_Die_Res : UDPClientMessageBase
    {
        public ushort   UniqueID;

        public S2C_RUDP_Pickup_Die_Res()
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
