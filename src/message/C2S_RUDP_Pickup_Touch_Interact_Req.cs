/*
 * Carries four fixed-size fields, two UInt16 values and two bytes, for six bytes in all; nothing
 * on the wire labels the fields, so Serialize and UnSerialize must keep the same order.
 */
using SolneZa;
using System;

namespace message
{
    internal class C2S_RUDP_Pickup_Touch_Interact_Req : SolneZa.UDPClientMessageBase
    {
        public UInt16 PickupUniqueID;
        public Byte   ConsumeCount;
        public UInt16 InteractUniqueID;
        public Byte   SlotDropOn;

        public C2S_RUDP_Pickup_Touch_Interact_Req()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(PickupUniqueID);
            writer.Write(ConsumeCount);
            writer.Write(InteractUniqueID);
            writer.Write(SlotDropOn);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            // With no length prefixes to check, remaining_size starts at its maximum and is simply
            // passed through the typed reads.
            UInt16 remaining_size = UInt16.MaxValue;
            PickupUniqueID = ReadUInt16(reader, ref remaining_size);
            ConsumeCount = ReadByte(reader, ref remaining_size);
            InteractUniqueID = ReadUInt16(reader, ref remaining_size);
            SlotDropOn = ReadByte(reader, ref remaining_size);
        }
    }
}
