/*
 * Holds the messages of a drop or throw: a request to start, a notice of which player starts, and
 * two reports of where the held item ends, either at a position or in a holder's slot. Classes
 * with a PVector3Int write it through its own Serialize. When reading, they subtract the bytes it
 * consumed from their own budget.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Request to start dropping what is held; IsFar throws it.
    /// </summary>
    class C2S_RUDP_Fire_Drop_Req : UDPClientMessageBase
    {
        public bool IsFar;

        public C2S_RUDP_Fire_Drop_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // BinaryWriter writes a bool as one byte, so this request body is one byte.
            writer.Write(IsFar);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            IsFar = ReadBoolean(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The held pickup lands at Position (thrown when IsFar).
    /// </summary>
    class C2S_RUDP_Pickup_DropEnd_Req : UDPClientMessageBase
    {
        public bool        IsFar;
        public PVector3Int Position;

        public C2S_RUDP_Pickup_DropEnd_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(IsFar);
            // A null Position becomes a zero vector stored back in the field, so the body is 1 + 6
            // = 7 bytes.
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
            IsFar = ReadBoolean(reader, ref maxReadBytes);
            // A new vector is created on each read, replacing whatever object the field held
            // before.
            Position = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }

    /// <summary>
    /// The held item is put into holder UniqueID at slot SlotDropOn (255: any slot), from Position.
    /// </summary>
    class C2S_RUDP_Pickup_DropEnd2_Req : UDPClientMessageBase
    {
        public ushort      UniqueID;
        public PVector3Int Position;
        public byte        SlotDropOn;

        public C2S_RUDP_Pickup_DropEnd2_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
            // SlotDropOn comes after the six-byte position, so the layout is UniqueID (2),
            // Position (6), slot (1), 9 bytes in all.
            writer.Write(SlotDropOn);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            Position = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            // Subtracts the 6 bytes that the position's own UnSerialize consumed before the slot
            // byte is read.
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            SlotDropOn = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID starts dropping (IsFar: throwing) what it holds.
    /// </summary>
    class S2C_RUDP_Fire_Drop_Res : UDPClientMessageBase
    {
        public byte PlayerID;
        public bool IsFar;

        public S2C_RUDP_Fire_Drop_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The body is two bytes: PlayerID, then IsFar as one byte.
            writer.Write(PlayerID);
            writer.Write(IsFar);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            IsFar = ReadBoolean(reader, ref maxReadBytes);
        }
    }
}
