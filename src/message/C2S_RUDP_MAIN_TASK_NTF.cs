/*
 * Client notice carrying one ushort task ID, written as two bytes by BinaryWriter and read back
 * with the ReadUInt16 helper.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_MAIN_TASK_NTF : UDPClientMessageBase
    {
        public ushort TaskID;

        public C2S_RUDP_MAIN_TASK_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(TaskID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            TaskID = ReadUInt16(reader, ref maxReadBytes);
        }

    }
}
