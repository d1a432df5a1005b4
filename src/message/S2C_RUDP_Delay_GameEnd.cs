using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that the match end moves TimeMs milliseconds later.
    /// </summary>
    class S2C_RUDP_Delay_GameEnd : UDPClientMessageBase
    {
        public uint TimeMs;

        public S2C_RUDP_Delay_GameEnd()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(TimeMs);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            TimeMs = ReadUInt32(reader, ref maxReadBytes);
        }
    }
}
