/*
 * Server notice listing task IDs: a four-byte int count, then each ID as a two-byte ushort.
 * UnSerialize rejects a count that is negative or larger than half the remaining budget before
 * allocating the array.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_TASK_NTF : UDPClientMessageBase
    {
        public ushort [] TaskIDs;

        public S2C_RUDP_TASK_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // TaskIDs must be set before writing because its Length is read directly.
            writer.Write(TaskIDs.Length);
            foreach(ushort o in TaskIDs)
            {
                writer.Write(o);
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            int i32_count = 0;
            i32_count = ReadInt32(reader, ref maxReadBytes);
            if (i32_count < 0 || i32_count > maxReadBytes / sizeof(ushort))
            {
                throw new InvalidDataException("TaskIDs count out of range: " + i32_count);
            }
            TaskIDs = new ushort[i32_count];
            for(int i = 0; i < i32_count; i++)
            {
                TaskIDs[i] = ReadUInt16(reader, ref maxReadBytes);
            }
        }

    }
}
