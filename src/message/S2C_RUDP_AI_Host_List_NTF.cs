/*
 * Server notice listing which player hosts each AI unit. Serialize writes the entry count as a
 * four-byte int, then each AI_Host_Info in turn. UnSerialize checks the count against the byte
 * budget before allocating, then fills the array entry by entry and deducts each entry's consumed
 * bytes from the budget.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_AI_Host_List_NTF : UDPClientMessageBase
    {
        public AI_Host_Info [] HostInfoList;

        public S2C_RUDP_AI_Host_List_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // HostInfoList must be set before this call, since its Length is read directly.
            writer.Write(HostInfoList.Length);
            foreach(var o in HostInfoList)
            {
                o.Serialize(writer);
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            int i32_count = 0;
            i32_count = ReadInt32(reader, ref maxReadBytes);
            // Each entry is a ushort plus a byte, 3 bytes, so a budget of 300 admits at most 100
            // entries; negative counts are refused too.
            if (i32_count < 0 || i32_count > maxReadBytes / (sizeof(ushort) + sizeof(byte)))
            {
                throw new InvalidDataException("HostInfoList count out of range: " + i32_count);
            }
            HostInfoList = new AI_Host_Info[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                HostInfoList[i] = new AI_Host_Info();
                ms_position = reader.BaseStream.Position;
                HostInfoList[i].UnSerialize(reader);
                maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            }
        }

    }
    class AI_Host_Info : UDPClientMessageBase
    {
        public ushort   AI_UniqueID;
        public byte     PlayerID;

        public AI_Host_Info()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(AI_UniqueID);
            writer.Write(PlayerID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            AI_UniqueID = ReadUInt16(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
