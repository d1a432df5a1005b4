using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that the match is over, won by team WinningTeam.
    /// </summary>
    class S2C_RUDP_MatchEnd_Res : UDPClientMessageBase
    {
        public byte WinningTeam;

        public S2C_RUDP_MatchEnd_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(WinningTeam);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            WinningTeam = ReadByte(reader, ref maxReadBytes);
        }
    }
}
