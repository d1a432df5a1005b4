/*
 * Pairs a map byte with one SL_WildFish. Serialize writes MapID and then the fish's own bytes,
 * putting a default SL_WildFish into the field when it is null. UnSerialize reads MapID, lets a
 * new SL_WildFish parse itself and charges its consumed bytes to remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleWildFish : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_WildFish WildFishInfo;

        public SL_SingleWildFish()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if (WildFishInfo == null)
                WildFishInfo = new SL_WildFish();
            WildFishInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            ushort remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            WildFishInfo = new SL_WildFish();
            sub_msg_start_position = reader.BaseStream.Position;
            WildFishInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
