/*
 * Server notice carrying one byte count, so values range from 0 to 255 and the payload is that
 * single byte.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF : UDPClientMessageBase
    {
        public byte Count;

        public S2C_RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Count);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Count = ReadByte(reader, ref maxReadBytes);
        }

    }
}
