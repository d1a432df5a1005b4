/*
 * Server notice that a player shows a dance: a byte player ID followed by a ushort dance ID, three
 * bytes read back in that order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_PlayerShow_Dance : UDPClientMessageBase
    {
        public byte     PlayerID;
        public ushort   DanceID;

        public S2C_RUDP_PlayerShow_Dance()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(DanceID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            DanceID = ReadUInt16(reader, ref maxReadBytes);
        }

    }
}
