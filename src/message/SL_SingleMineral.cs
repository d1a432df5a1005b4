/*
 * Pairs a map byte with one SL_Mineral. MapID is written before the mineral's own Serialize
 * output, and a null MineralInfo becomes a default instance kept in the field. On read, a new
 * SL_Mineral parses itself after MapID and its byte count is charged to remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleMineral : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Mineral MineralInfo;

        public SL_SingleMineral()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if(MineralInfo==null)
                MineralInfo = new SL_Mineral();
            MineralInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            MineralInfo = new SL_Mineral();
            sub_msg_start_position = reader.BaseStream.Position;
            MineralInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
