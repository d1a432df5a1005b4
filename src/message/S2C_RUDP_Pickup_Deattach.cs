/*
 * Server notice detaching what sits in an interactor's slot, with a gather flag, a player ID, an
 * owner ID and a signed angle. The layout is 2+1+1+1+2+2, nine bytes, and UnSerialize must keep
 * the same field order as Serialize.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Pickup_Deattach : UDPClientMessageBase
    {
        public ushort InteractID;
        public byte   Slot;
        public bool   AutoGather;
        public byte   PlayerID;
        public ushort OwnerID;
        /// <summary>
        /// Signed short, so negative angles are carried as is.
        /// </summary>
        public short  Angle;

        public S2C_RUDP_Pickup_Deattach()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(InteractID);
            writer.Write(Slot);
            writer.Write(AutoGather);
            writer.Write(PlayerID);
            writer.Write(OwnerID);
            writer.Write(Angle);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            InteractID = ReadUInt16(reader, ref maxReadBytes);
            Slot       = ReadByte(reader, ref maxReadBytes);
            AutoGather = ReadBoolean(reader, ref maxReadBytes);
            PlayerID   = ReadByte(reader, ref maxReadBytes);
            OwnerID    = ReadUInt16(reader, ref maxReadBytes);
            Angle      = ReadInt16(reader, ref maxReadBytes);
        }

    }
}
