/*
 * Holds two wire records: a map grid's layout and an inventory slot with its item. Each Serialize
 * writes the fields in order and puts in a default nested object where one is null. Each
 * UnSerialize reads the fields in the same order, then makes a fresh nested object and lets it
 * read its own bytes from the same reader.
 */
using System.IO;
using SolneZa;

namespace message
{
    /// <summary>
    /// The grid a map is laid on, as SaveLoadManager.AddMatchGrid fills it.
    /// </summary>
    class SL_MatchGrid : UDPClientMessageBase
    {
        public byte GridType;
        /// <summary>
        /// CellSize is the only two-byte scalar, and the other seven are one byte each, so nine
        /// bytes come before the center's own bytes.
        /// </summary>
        public short CellSize;
        public byte XHalf;
        public byte ZHalf;
        public sbyte Left;
        public sbyte Bottom;
        public sbyte Right;
        public sbyte Upper;
        public PVector3Int CoordCenter;

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(GridType);
            writer.Write(CellSize);
            writer.Write(XHalf);
            writer.Write(ZHalf);
            writer.Write(Left);
            writer.Write(Bottom);
            writer.Write(Right);
            writer.Write(Upper);
            // A null center is written as a default PVector3Int, so the record always ends with a
            // center, and the field stays set to it.
            if (CoordCenter == null) CoordCenter = new PVector3Int();
            CoordCenter.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort leftBytes = ushort.MaxValue;
            GridType = ReadByte(reader, ref leftBytes);
            CellSize = ReadInt16(reader, ref leftBytes);
            XHalf = ReadByte(reader, ref leftBytes);
            ZHalf = ReadByte(reader, ref leftBytes);
            Left = ReadSByte(reader, ref leftBytes);
            Bottom = ReadSByte(reader, ref leftBytes);
            Right = ReadSByte(reader, ref leftBytes);
            Upper = ReadSByte(reader, ref leftBytes);
            CoordCenter = new PVector3Int();
            // The center's bytes are not charged to leftBytes, and nothing is read after it.
            CoordCenter.UnSerialize(reader);
        }
    }

    /// <summary>
    /// One inventory slot and the item in it, as the inventory change notices carry them.
    /// </summary>
    class Inventory_Slot_Item : UDPClientMessageBase
    {
        public byte Slot;
        public SL_InventoryItem InventoryItem;

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Slot);
            // A null item is written as a default SL_InventoryItem after the slot byte, so the
            // reader always finds an item to read.
            if (InventoryItem == null) InventoryItem = new SL_InventoryItem();
            InventoryItem.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort leftBytes = ushort.MaxValue;
            Slot = ReadByte(reader, ref leftBytes);
            InventoryItem = new SL_InventoryItem();
            InventoryItem.UnSerialize(reader);
        }
    }
}
