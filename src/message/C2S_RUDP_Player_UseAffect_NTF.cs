/*
 * Holds two notices of where a used item takes effect on map MapID: one for a single cell and one
 * for a list of cells. Each UnSerialize reads the fields in the order Serialize wrote them, so the
 * two methods must change together.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The used item affects cell (FocusCellX, FocusCellZ) of map MapID.
    /// </summary>
    class C2S_RUDP_Player_UseAffect_NTF : UDPClientMessageBase
    {
        /// <summary>
        /// The wire layout is three single bytes: MapID, then X and Z as signed bytes, so each
        /// coordinate must lie in -128..127.
        /// </summary>
        public byte  MapID;
        public sbyte FocusCellX;
        public sbyte FocusCellZ;

        public C2S_RUDP_Player_UseAffect_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            writer.Write(FocusCellX);
            writer.Write(FocusCellZ);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            MapID = ReadByte(reader, ref maxReadBytes);
            FocusCellX = ReadSByte(reader, ref maxReadBytes);
            FocusCellZ = ReadSByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The used item affects the cells of map MapID: an Int32 count, then x, z pairs.
    /// </summary>
    class C2S_RUDP_Player_UseAffectList_NTF : UDPClientMessageBase
    {
        public byte    MapID;
        public sbyte[] FocusCellCoords;

        public C2S_RUDP_Player_UseAffectList_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            // The count is the number of sbytes, not of cells: cells (2, -1) and (3, 0) write
            // count 4, then 2, -1, 3, 0. A null array writes count 0 and reads back as an empty
            // array, not null.
            writer.Write(FocusCellCoords == null ? 0 : FocusCellCoords.Length);
            if (FocusCellCoords != null)
            {
                foreach (var o in FocusCellCoords)
                {
                    writer.Write(o);
                }
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            MapID = ReadByte(reader, ref maxReadBytes);
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // A negative or oversize count throws InvalidDataException before the array is
            // allocated; sizeof(sbyte) is 1, so the bound is maxReadBytes itself.
            if (i32_count < 0 || i32_count > maxReadBytes / sizeof(sbyte))
            {
                throw new InvalidDataException("FocusCellCoords count out of range: " + i32_count);
            }
            FocusCellCoords = new sbyte[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                FocusCellCoords[i] = ReadSByte(reader, ref maxReadBytes);
            }
        }
    }
}
