/*
 * Reads and writes the held-item notice as four bytes: PlayerID, ItemDataID as a two-byte unsigned
 * value, then Count as one byte, so a stack count above 255 cannot be carried. UnSerialize reads
 * the fields in the same order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice of the item (and stack count) player PlayerID now holds.
    /// </summary>
    class S2C_RUDP_3P_Current_Item : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort ItemDataID;
        public byte   Count;

        public S2C_RUDP_3P_Current_Item()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(ItemDataID);
            writer.Write(Count);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            ItemDataID = ReadUInt16(reader, ref maxReadBytes);
            Count = ReadByte(reader, ref maxReadBytes);
        }
    }
}
