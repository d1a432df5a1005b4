/*
 * Wraps one SL_Field with its map byte. MapID is written first and the field's own Serialize
 * follows, with a default SL_Field substituted and kept when FieldInfo is null. UnSerialize reads
 * in the same order and always creates a new SL_Field, charging the bytes it consumed to
 * remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleField : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Field FieldInfo;

        public SL_SingleField()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if (FieldInfo == null)
                FieldInfo = new SL_Field();
            FieldInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader,ref remaining_size);
            Int64 sub_msg_start_position = 0;
            FieldInfo = new SL_Field();
            sub_msg_start_position = reader.BaseStream.Position;
            FieldInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
