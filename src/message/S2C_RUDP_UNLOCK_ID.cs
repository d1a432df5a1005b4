/*
 * Server notice carrying one ushort unlock ID as its entire two-byte payload, read back with
 * ReadUInt16.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_UNLOCK_ID : UDPClientMessageBase
    {
        public ushort UnlockID;

        public S2C_RUDP_UNLOCK_ID()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UnlockID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UnlockID = ReadUInt16(reader, ref maxReadBytes);
        }

    }
}
