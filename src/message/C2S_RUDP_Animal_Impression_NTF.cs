/*
 * Client notice of one animal's impression: a ushort ID, a signed short impression and a byte
 * method, five bytes read back in the order written.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Animal_Impression_NTF : UDPClientMessageBase
    {
        public ushort UniqueID;
        /// <summary>
        /// Signed short, so values from -32768 to 32767 pass through ReadInt16 unchanged.
        /// </summary>
        public short  Impression;
        public byte   Method;

        public C2S_RUDP_Animal_Impression_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(Impression);
            writer.Write(Method);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            Impression = ReadInt16(reader, ref maxReadBytes);
            Method = ReadByte(reader, ref maxReadBytes);
        }

    }
}
