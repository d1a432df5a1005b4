/*
 * Server notice attaching a pickup to an interactor slot: two ushort IDs and a byte slot, five
 * bytes read back in the order written.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Pickup_Attach : UDPClientMessageBase
    {
        public ushort InteractID;
        public ushort PickupID;
        /// <summary>
        /// One byte, so slot numbers run from 0 to 255.
        /// </summary>
        public byte   Slot;

        public S2C_RUDP_Pickup_Attach()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(InteractID);
            writer.Write(PickupID);
            writer.Write(Slot);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            InteractID = ReadUInt16(reader, ref maxReadBytes);
            PickupID   = ReadUInt16(reader, ref maxReadBytes);
            Slot       = ReadByte(reader, ref maxReadBytes);
        }

    }
}
