/*
 * Writes one building as a self-sized record: a UInt16 total length, a map byte and the nested
 * SL_Building. Serialize writes a placeholder length and then the body, seeks back to patch in the
 * real length and seeks forward again, so the writer's stream must support seeking. UnSerialize
 * uses the length to set its budget and skips whatever is left of it at the end.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleBuilding : SolneZa.UDPClientMessageBase
    {
        public UInt16 Size;
        public Byte   MapID;
        public SL_Building BuildingInfo;  

        public SL_SingleBuilding()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            Int64 cur_pos = writer.BaseStream.Position;
            writer.Write(Size);
            writer.Write(MapID);
            if (BuildingInfo == null)
                BuildingInfo = new SL_Building();
            BuildingInfo.Serialize(writer);
            // The count includes the two length bytes: a one-byte MapID and a 10-byte building
            // give 13, so the writer seeks back 13 to the start, writes 13, and seeks ahead 11 to
            // the end; the record must stay under 65536 bytes to fit this UInt16.
            UInt16 write_end_pos = (UInt16)(writer.BaseStream.Position - cur_pos);
            Size = write_end_pos;
            writer.Seek((Int32)(-write_end_pos), System.IO.SeekOrigin.Current);
            writer.Write(write_end_pos);
            writer.Seek((Int32)(write_end_pos - 2), System.IO.SeekOrigin.Current);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue; 
            Size = ReadUInt16(reader, ref remaining_size);
            remaining_size = (UInt16)(Size - 2);//消除Size自身的影响
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            BuildingInfo = new SL_Building();
            sub_msg_start_position = reader.BaseStream.Position;
            BuildingInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
            reader.BaseStream.Seek(remaining_size, System.IO.SeekOrigin.Current);//防止因为添加而出错, 添加后(版本兼容), 会跳过额外添加的数据
        }
    }
}
