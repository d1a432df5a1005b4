/*
 * Carries fishing state in both directions. The request gives the local player's rod slot, state
 * and position with a NeedCheck flag. The notice gives a player's id, state, rod item id and
 * position. Both write Position through PVector3Int and subtract its consumed bytes when reading.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The local player's fishing state with the rod in slot InventorySlot at Position; NeedCheck
    /// asks the server to validate (a new swing).
    /// </summary>
    class C2S_RUDP_Fire_Fishing_Req : UDPClientMessageBase
    {
        public bool        NeedCheck;
        public byte        InventorySlot;
        public byte        FishingState;
        public PVector3Int Position;

        public C2S_RUDP_Fire_Fishing_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The layout is NeedCheck, InventorySlot and FishingState (one byte each), then the
            // six-byte Position, 9 bytes in all.
            writer.Write(NeedCheck);
            writer.Write(InventorySlot);
            writer.Write(FishingState);
            // A null Position is replaced by a zero vector kept in the field, so six position
            // bytes are written.
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            NeedCheck = ReadBoolean(reader, ref maxReadBytes);
            InventorySlot = ReadByte(reader, ref maxReadBytes);
            FishingState = ReadByte(reader, ref maxReadBytes);
            Position = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            // Removes the position's six consumed bytes from the budget; nothing follows, so the
            // budget is not used again.
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }

    /// <summary>
    /// Server notice of player PlayerID's fishing state with rod UsedItemDataID at Position.
    /// </summary>
    class S2C_RUDP_Fire_Fishing_Res : UDPClientMessageBase
    {
        public byte        PlayerID;
        public byte        FishingState;
        public ushort      UsedItemDataID;
        public PVector3Int Position;

        public S2C_RUDP_Fire_Fishing_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(FishingState);
            // Unlike the request, the rod is given by its two-byte item id rather than an
            // inventory slot, giving 1 + 1 + 2 + 6 = 10 bytes.
            writer.Write(UsedItemDataID);
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            FishingState = ReadByte(reader, ref maxReadBytes);
            UsedItemDataID = ReadUInt16(reader, ref maxReadBytes);
            Position = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
