/*
 * Reports inventory changes and durability. Two notices send a list of changed slots, one for a
 * player and one for a piece of furniture, and a third sends one slot's durability. The list
 * notices write an owner id, an Int32 count and then each Inventory_Slot_Item through its own
 * Serialize. Reading checks the count before allocating and measures each item's bytes by stream
 * position to keep the budget current. The two list notices differ only in the width of the owner
 * id: one byte for a player and two for furniture.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The changed slots of player PlayerID's inventory: an Int32 count, then the slots.
    /// </summary>
    class S2C_RUDP_Player_InventoryChange_NTF : UDPClientMessageBase
    {
        public byte                  PlayerID;
        public Inventory_Slot_Item[] SlotItems;

        public S2C_RUDP_Player_InventoryChange_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            // A null list is written as count 0 and arrives as an empty array, not null.
            writer.Write(SlotItems == null ? 0 : SlotItems.Length);
            if (SlotItems != null)
            {
                foreach (var o in SlotItems)
                {
                    o.Serialize(writer);
                }
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // The count is capped at the remaining budget, one item per byte. With 65530 bytes
            // left, a count of 70000 throws InvalidDataException before any array is made, and so
            // does any negative count.
            if (i32_count < 0 || i32_count > maxReadBytes)
            {
                throw new InvalidDataException("SlotItems count out of range: " + i32_count);
            }
            SlotItems = new Inventory_Slot_Item[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                SlotItems[i] = new Inventory_Slot_Item();
                // Each item's consumed bytes are measured by stream position and subtracted, so
                // the budget covers all items together.
                ms_position = reader.BaseStream.Position;
                SlotItems[i].UnSerialize(reader);
                maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            }
        }
    }

    /// <summary>
    /// The changed slots of furniture InteractID's inventory: an Int32 count, then the slots.
    /// </summary>
    class S2C_RUDP_Furniture_InventoryChange_NTF : UDPClientMessageBase
    {
        public ushort                InteractID;
        public Inventory_Slot_Item[] SlotItems;

        public S2C_RUDP_Furniture_InventoryChange_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The owner id here is two bytes, one wider than the player id in the player notice.
            writer.Write(InteractID);
            writer.Write(SlotItems == null ? 0 : SlotItems.Length);
            if (SlotItems != null)
            {
                foreach (var o in SlotItems)
                {
                    o.Serialize(writer);
                }
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            InteractID = ReadUInt16(reader, ref maxReadBytes);
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // This is the same bound as for players: a count that is negative or above the
            // remaining budget throws.
            if (i32_count < 0 || i32_count > maxReadBytes)
            {
                throw new InvalidDataException("SlotItems count out of range: " + i32_count);
            }
            SlotItems = new Inventory_Slot_Item[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                SlotItems[i] = new Inventory_Slot_Item();
                ms_position = reader.BaseStream.Position;
                SlotItems[i].UnSerialize(reader);
                maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            }
        }
    }

    /// <summary>
    /// The durability left of the item in slot Slot of player PlayerID.
    /// </summary>
    class S2C_Inventory_Durability_NTF : UDPClientMessageBase
    {
        public byte PlayerID;
        public byte Slot;
        public byte Durability;

        public S2C_Inventory_Durability_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // All three fields are one byte each, so durability ranges from 0 to 255.
            writer.Write(PlayerID);
            writer.Write(Slot);
            writer.Write(Durability);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            Slot = ReadByte(reader, ref maxReadBytes);
            Durability = ReadByte(reader, ref maxReadBytes);
        }
    }
}
