/*
 * Pairs a map byte with one SL_Furniture. Serialize writes MapID and then the furniture's own
 * bytes, putting a default instance into FurnitureInfo when it is null. UnSerialize mirrors that
 * order with a new SL_Furniture and charges its consumed bytes to remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleFurniture : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Furniture FurnitureInfo;

        public SL_SingleFurniture()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if (FurnitureInfo == null)
                FurnitureInfo = new SL_Furniture();
            FurnitureInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            FurnitureInfo = new SL_Furniture();
            sub_msg_start_position = reader.BaseStream.Position;
            FurnitureInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
