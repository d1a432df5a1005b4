/*
 * Carries a UInt16 ID and a length-prefixed list of SL_InventoryItem. Serialize writes the Int32
 * count and then each item's own output. UnSerialize checks the count against the bytes left in
 * the stream, then creates each item, lets it read itself and charges its consumed bytes to
 * remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_StorageBox : SolneZa.UDPClientMessageBase
    {
        public UInt16          UniqueID;
        public SL_InventoryItem[]     InventoryItems;

        public SL_StorageBox()
        {

        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
            // InventoryItems and every element must be non-null; an empty box still costs six
            // bytes, two for the ID and four for a zero count.
            writer.Write(InventoryItems.Length);
            foreach (SL_InventoryItem v_InventoryItems in InventoryItems)
            {
                v_InventoryItems.Serialize(writer);
            }
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
            Int64 array_start_position = 0;
            Int32 array_length = ReadArrayLength(reader, ref remaining_size);
            InventoryItems = new SL_InventoryItem[array_length];
            for (int i = 0; i < array_length; i++)
            {
                InventoryItems[i] = new SL_InventoryItem();
                array_start_position = reader.BaseStream.Position;
                InventoryItems[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position-array_start_position);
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
