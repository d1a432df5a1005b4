/*
 * Client message holding a single byte level, written and read as one byte, so only values 0 to
 * 255 can be sent.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Charge_Level : UDPClientMessageBase
    {
        public byte     Level;

        public C2S_RUDP_Charge_Level()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Level);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Level = ReadByte(reader, ref maxReadBytes);
        }       

    }
}
