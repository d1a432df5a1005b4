/*
 * Defines two pickup messages that both start with a map byte followed by a nested SL_Pickup.
 * SL_SinglePickup stops there, while SL_SinglePickup_Throw continues with two Booleans, a player
 * byte, a UInt16 owner ID and an Int16 angle, seven more bytes after the pickup. Both replace a
 * null PickupInfo with a default on write and always build a new one on read.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SinglePickup : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Pickup PickupInfo;

        public SL_SinglePickup()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if (PickupInfo == null)
                PickupInfo = new SL_Pickup();
            PickupInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            PickupInfo = new SL_Pickup();
            sub_msg_start_position = reader.BaseStream.Position;
            PickupInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
    internal class SL_SinglePickup_Throw : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Pickup PickupInfo;
        /*
		拾取自动吸取信息
		*/
        public Boolean AutoGather;
        /*
		是否是远距离抛出
		*/
        public Boolean IsFar;
        public Byte PlayerID;
        public UInt16 OwnerID;
        /// <summary>
        /// Angle is a signed 16-bit value holding -32768 to 32767; no unit conversion or wrapping
        /// is applied here.
        /// </summary>
        public Int16 Angle;

        public SL_SinglePickup_Throw()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if (PickupInfo == null)
                PickupInfo = new SL_Pickup();
            PickupInfo.Serialize(writer);
            writer.Write(AutoGather);
            writer.Write(IsFar);
            writer.Write(PlayerID);
            writer.Write(OwnerID);
            writer.Write(Angle);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            PickupInfo = new SL_Pickup();
            sub_msg_start_position = reader.BaseStream.Position;
            PickupInfo.UnSerialize(reader);
            // SL_Pickup's size is taken from the stream position, because the five trailing fields
            // can only be reached once it has finished reading.
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
            AutoGather = ReadBoolean(reader, ref remaining_size);
            IsFar = ReadBoolean(reader, ref remaining_size);
            PlayerID = ReadByte(reader, ref remaining_size);
            OwnerID = ReadUInt16(reader, ref remaining_size);
            Angle = ReadInt16(reader, ref remaining_size);
        }
    }
}
