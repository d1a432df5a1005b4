/*
 * Defines a per-map ground payload, sent as a map byte plus a length-prefixed raw byte array, and
 * the three-byte GroundInfoChanged record used for single cell changes. For the array, Serialize
 * writes the Int32 count and then each byte, and UnSerialize checks the count against the bytes
 * left in the stream before allocating and reading byte by byte.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_GroundInfo_NTF : SolneZa.UDPClientMessageBase
    {
        //地图id
        public Byte   MapID;
        public Byte[] Data;

        public S2C_RUDP_GroundInfo_NTF()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            // Data must be non-null; the count is written as an Int32, so a 300-byte array costs 4
            // + 300 bytes after MapID.
            writer.Write(Data.Length);
            foreach (var v_Data in Data)
                writer.Write(v_Data);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int32 array_DataLength = ReadArrayLength(reader, ref remaining_size);
            Data = new Byte[array_DataLength];
            for (int i = 0; i < array_DataLength;i++)
            {
                Data[i] = ReadByte(reader, ref remaining_size);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            // A negative count or one that exceeds the remaining stream bytes throws
            // EndOfStreamException before allocation, so the buffer size is bounded by the stream
            // length.
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
    internal class GroundInfoChanged : SolneZa.UDPClientMessageBase
    {
        //x坐标
        public SByte X;
        //z坐标
        public SByte Z;
        //改變后的地形類型
        public Byte   GroundType;

        public GroundInfoChanged()
        {
        }
        /// <summary>
        /// Always three bytes: two signed bytes, then the unsigned type byte.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Z);
            writer.Write(GroundType);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            X = ReadSByte(reader, ref remaining_size);
            Z = ReadSByte(reader, ref remaining_size);
            GroundType = ReadByte(reader, ref remaining_size);
        }
    }
}
