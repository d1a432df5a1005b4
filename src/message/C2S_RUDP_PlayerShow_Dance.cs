/*
 * Client message asking to show a dance, identified by a ushort dance ID that makes up the entire
 * two-byte payload.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_PlayerShow_Dance : UDPClientMessageBase
    {
        public ushort   DanceID;

        public C2S_RUDP_PlayerShow_Dance()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(DanceID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            DanceID = ReadUInt16(reader, ref maxReadBytes);
        }

    }
}
