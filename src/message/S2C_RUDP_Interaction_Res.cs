/*
 * Holds the interaction messages: a single-target request, a multi-target request, an item-based
 * request and the server's notice of an interaction. Each class writes its fields in declared
 * order and reads them back in the same order through the base Read helpers, and every read starts
 * from a 65535-byte budget. The list request is the only one with variable length: an Int32 count
 * precedes its ids. When it is read, the count is checked against the budget before the array is
 * allocated.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The local player interacts with UniqueID using the item in slot InventorySlotID.
    /// </summary>
    class C2S_RUDP_Interaction_Player_Req : UDPClientMessageBase
    {
        public ushort UniqueID;
        public byte   InventorySlotID;

        public C2S_RUDP_Interaction_Player_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Three bytes on the wire: unique id (2) then slot (1).
            writer.Write(UniqueID);
            writer.Write(InventorySlotID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            InventorySlotID = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The local player interacts with each of UniqueIDs (an Int32 count, then the ids) using the
    /// item in slot InventorySlotID.
    /// </summary>
    class C2S_RUDP_Interaction_PlayerList_Req : UDPClientMessageBase
    {
        public ushort[] UniqueIDs;
        public byte     InventorySlotID;

        public C2S_RUDP_Interaction_PlayerList_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // A null array is sent as count 0, so the receiver gets an empty array rather than
            // null.
            writer.Write(UniqueIDs == null ? 0 : UniqueIDs.Length);
            if (UniqueIDs != null)
            {
                foreach (var o in UniqueIDs)
                {
                    writer.Write(o);
                }
            }
            // The slot byte follows the ids, so its offset depends on the count. With 3 ids it
            // sits at 4 + 3 × 2 = 10.
            writer.Write(InventorySlotID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // Each id takes two bytes, so no more ids can fit than half the remaining budget; for
            // a budget of 65531 that is 32765. A negative or larger count throws
            // InvalidDataException before the array is allocated.
            if (i32_count < 0 || i32_count > maxReadBytes / sizeof(ushort))
            {
                throw new InvalidDataException("UniqueIDs count out of range: " + i32_count);
            }
            UniqueIDs = new ushort[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                UniqueIDs[i] = ReadUInt16(reader, ref maxReadBytes);
            }
            InventorySlotID = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Player OperatorID does interaction InteractionType on UniqueID with ItemCount of item
    /// ItemDataID.
    /// </summary>
    class C2S_RUDP_Interaction_Item_Req : UDPClientMessageBase
    {
        public ushort UniqueID;
        public byte   OperatorID;
        public byte   InteractionType;
        public ushort ItemDataID;
        public byte   ItemCount;

        public C2S_RUDP_Interaction_Item_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Seven bytes in all: unique id (2), operator (1), type (1), item id (2), count (1).
            writer.Write(UniqueID);
            writer.Write(OperatorID);
            writer.Write(InteractionType);
            writer.Write(ItemDataID);
            writer.Write(ItemCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            OperatorID = ReadByte(reader, ref maxReadBytes);
            InteractionType = ReadByte(reader, ref maxReadBytes);
            ItemDataID = ReadUInt16(reader, ref maxReadBytes);
            ItemCount = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID did interaction InteractionType on UniqueID.
    /// </summary>
    class S2C_RUDP_Interaction_Res : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort UniqueID;
        public byte   InteractionType;

        public S2C_RUDP_Interaction_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Four bytes: player id (1), unique id (2), type (1). Here the player comes first,
            // unlike in the requests.
            writer.Write(PlayerID);
            writer.Write(UniqueID);
            writer.Write(InteractionType);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            InteractionType = ReadByte(reader, ref maxReadBytes);
        }
    }
}
