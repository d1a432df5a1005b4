/*
 * Server reply to a room-enable request. It echoes the building ID, signed floor index and room
 * index and adds the room's byte map ID; the five bytes are read back in the order written.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Enable_HouseRoom_Res : UDPClientMessageBase
    {
        public ushort BuildingID;
        /// <summary>
        /// Read with ReadSByte so negative floor numbers survive the round trip.
        /// </summary>
        public sbyte  FloorIndex;
        public byte   RoomIndex;
        public byte   RoomMapID;

        public S2C_RUDP_Enable_HouseRoom_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BuildingID);
            writer.Write(FloorIndex);
            writer.Write(RoomIndex);
            writer.Write(RoomMapID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BuildingID = ReadUInt16(reader, ref maxReadBytes);
            FloorIndex = ReadSByte(reader, ref maxReadBytes);
            RoomIndex  = ReadByte(reader, ref maxReadBytes);
            RoomMapID  = ReadByte(reader, ref maxReadBytes);
        }

    }
}
