/*
 * Server notice of one animal's impression value: a ushort ID followed by a signed short, four
 * bytes in all; unlike the client message it carries no method byte.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Animal_Impression_NTF : UDPClientMessageBase
    {
        public ushort UniqueID;
        public short  Impression;

        public S2C_RUDP_Animal_Impression_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(Impression);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            Impression = ReadInt16(reader, ref maxReadBytes);
        }

    }
}
