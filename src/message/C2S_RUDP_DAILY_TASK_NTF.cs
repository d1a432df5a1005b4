/*
 * Client message naming one daily task by a byte index; the whole payload is that single byte,
 * read back with ReadByte.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_DAILY_TASK_NTF : UDPClientMessageBase
    {
        public byte DailyTaskIndex;

        public C2S_RUDP_DAILY_TASK_NTF()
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
