/*
 * Pairs a ushort unique ID with a list of 64-bit user IDs, written as the ID, a four-byte int
 * count and then eight bytes per entry; UnSerialize follows the same order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class SL_InteractorListInfo : UDPClientMessageBase
    {
        public ushort UniqueID;
        public ulong [] InteractorUserIDList;

        public SL_InteractorListInfo()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(InteractorUserIDList.Length);
            foreach (ulong id in InteractorUserIDList)
            {
                writer.Write(id);
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            int i32_count = 0;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            i32_count = ReadInt32(reader, ref maxReadBytes);
            // Each entry takes 8 bytes, so a remaining budget of 800 allows at most 100 IDs;
            // negative counts are refused before the array is allocated.
            if (i32_count < 0 || i32_count > maxReadBytes / sizeof(ulong))
            {
                throw new InvalidDataException("InteractorUserIDList count out of range: " + i32_count);
            }
            InteractorUserIDList = new ulong[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                InteractorUserIDList[i] = ReadUInt64(reader, ref maxReadBytes);
            }
        }

    }

}
