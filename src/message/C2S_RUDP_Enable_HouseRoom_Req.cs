/*
 * Client request to enable one room in a building, sent as a ushort building ID, a signed floor
 * index, a byte room index and the room's centre as a PVector3Int. UnSerialize reads them in the
 * same order: two ID bytes, one floor byte and one room byte, then the vector's own encoding.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Enable_HouseRoom_Req : UDPClientMessageBase
    {
        public ushort BuildingID;
        /// <summary>
        /// Signed byte read with ReadSByte, so floors from -128 to 127 can be sent.
        /// </summary>
        public sbyte  FloorIndex;
        public byte   RoomIndex;
        public PVector3Int RoomCenter;

        public C2S_RUDP_Enable_HouseRoom_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BuildingID);
            writer.Write(FloorIndex);
            writer.Write(RoomIndex);
            if (RoomCenter == null)
            {
                // A null RoomCenter is written as a default vector and left set on the object
                // afterwards.
                RoomCenter = new PVector3Int();
            }
            RoomCenter.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BuildingID  = ReadUInt16(reader, ref maxReadBytes);
            FloorIndex  = ReadSByte(reader, ref  maxReadBytes);
            RoomIndex   = ReadByte(reader, ref maxReadBytes);
            long ms_position;
            RoomCenter = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            RoomCenter.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }

    }
}
