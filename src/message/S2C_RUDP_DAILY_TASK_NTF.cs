/*
 * Server notice naming a daily task by byte index, with the same one-byte layout as the client
 * message of the same name.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_DAILY_TASK_NTF : UDPClientMessageBase
    {
        public byte DailyTaskIndex;

        public S2C_RUDP_DAILY_TASK_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(DailyTaskIndex);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            DailyTaskIndex = ReadByte(reader, ref maxReadBytes);
        }

    }
}
