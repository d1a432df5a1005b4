/*
 * Ends a take from either a ground pickup or a holder's inventory slot, and relays the result. The
 * two requests name the player and what was taken, and the server's notice adds how many remain in
 * the pickup. Every class writes its fields in declared order and reads them in that order through
 * the budgeted Read helpers.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Player PlayerID finished picking up pickup PickupID.
    /// </summary>
    class C2S_RUDP_Pickup_PickEnd_Req : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort PickupID;

        public C2S_RUDP_Pickup_PickEnd_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Three bytes: player id (1), pickup id (2).
            writer.Write(PlayerID);
            writer.Write(PickupID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            PickupID = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Player PlayerID finished taking the item in slot Slot of holder OwnerID.
    /// </summary>
    class C2S_RUDP_InventoryItem_PickEnd_Req : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort OwnerID;
        public byte   Slot;

        public C2S_RUDP_InventoryItem_PickEnd_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Four bytes: player id (1), holder id (2), slot (1).
            writer.Write(PlayerID);
            writer.Write(OwnerID);
            writer.Write(Slot);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            OwnerID = ReadUInt16(reader, ref maxReadBytes);
            Slot = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID took from pickup PickupID, leaving Count (0: the pickup
    /// is gone).
    /// </summary>
    class S2C_RUDP_Pickup_PickEnd_Res : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort PickupID;
        public byte   Count;

        public S2C_RUDP_Pickup_PickEnd_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // Four bytes: player id (1), pickup id (2), remaining count (1). With one byte, the
            // count is limited to 0–255.
            writer.Write(PlayerID);
            writer.Write(PickupID);
            writer.Write(Count);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            // Fields are read in the order they were written. Reading Count before PickupID would
            // mix up their bytes.
            PlayerID = ReadByte(reader, ref maxReadBytes);
            PickupID = ReadUInt16(reader, ref maxReadBytes);
            Count = ReadByte(reader, ref maxReadBytes);
        }
    }
}
