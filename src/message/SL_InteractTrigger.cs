/*
 * Holds a one-byte local ID and a length-prefixed list of UInt16 element IDs. Serialize writes the
 * ID, the Int32 count and each element; UnSerialize reads them back in that order after
 * ReadArrayLength rejects negative counts and counts beyond the stream's remaining bytes.
 */
using System;

using SolneZa;

namespace message
{
    internal class SL_InteractTrigger : SolneZa.UDPClientMessageBase
    {
        //trigger local id 当前为byte, 意味着最多256个
        public byte    LocalID;
        public UInt16[] BoxElementIDs;

        public SL_InteractTrigger()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(LocalID);
            // BoxElementIDs must be non-null; an empty array still writes a four-byte zero count,
            // so the smallest message is five bytes.
            writer.Write(BoxElementIDs.Length);
            foreach (var v in BoxElementIDs)
                writer.Write(v);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            ushort remaining_size = UInt16.MaxValue;
            LocalID = ReadByte(reader, ref remaining_size);
            Int32 array_length = ReadArrayLength(reader, ref remaining_size);
            BoxElementIDs = new UInt16[array_length];
            for (int i = 0; i < array_length;i++)
            {
                BoxElementIDs[i] = ReadUInt16(reader, ref remaining_size);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
}
