/*
 * Carries two single bytes, a player ID and a slot, so the message is always two bytes and both
 * methods must keep PlayerID first.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_WaterCan_Filled_NTF : SolneZa.UDPClientMessageBase
    {
        public Byte PlayerID;
        public Byte Slot;

        public S2C_RUDP_WaterCan_Filled_NTF()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(Slot);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref remaining_size);
            Slot = ReadByte(reader, ref remaining_size);
        }
    }
}
