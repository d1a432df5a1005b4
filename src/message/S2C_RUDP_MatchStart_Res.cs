using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that the match starts in PendingTime milliseconds; ServerTickCount is its tick
    /// now.
    /// </summary>
    class S2C_RUDP_MatchStart_Res : UDPClientMessageBase
    {
        public uint PendingTime;
        public int  ServerTickCount;

        public S2C_RUDP_MatchStart_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PendingTime);
            writer.Write(ServerTickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PendingTime = ReadUInt32(reader, ref maxReadBytes);
            ServerTickCount = ReadInt32(reader, ref maxReadBytes);
        }
    }
}
