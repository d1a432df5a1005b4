/*
 * Holds four small animal messages that share one pattern: Serialize writes the fields in
 * declaration order and UnSerialize reads them back in that order. Three of them carry only UInt16
 * IDs and are fixed-size. The two output-start classes share a name stem but not a layout, because
 * C2S_RUDP_Animal_OutputStart appends a nested PVector3Int whose own methods decide its bytes.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_Animal_OutputStart : SolneZa.UDPClientMessageBase
    {
        public UInt16 AnimalUniqueID;

        public S2C_RUDP_Animal_OutputStart()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(AnimalUniqueID);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            AnimalUniqueID = ReadUInt16(reader, ref remaining_size);
        }
    }
    internal class C2S_RUDP_Animal_OutputStart : SolneZa.UDPClientMessageBase
    {
        public UInt16 AnimalUniqueID;
        public PVector3Int Position;

        public C2S_RUDP_Animal_OutputStart()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(AnimalUniqueID);
            // A null Position is replaced with a default instance and kept in the field, so
            // Serialize always emits the nested bytes that UnSerialize expects after the ID.
            if (Position == null)
                Position = new PVector3Int();
            Position.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            ushort remaining_size = UInt16.MaxValue;
            AnimalUniqueID = ReadUInt16(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            Position = new PVector3Int();
            sub_msg_start_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            // The nested reader takes no budget, so its consumed byte count is charged to
            // remaining_size by hand, the same way other nested fields in this document are
            // handled.
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
    internal class S2C_RUDP_Animal_OutputEnd : SolneZa.UDPClientMessageBase
    {
        public UInt16 AnimalUniqueID;

        public S2C_RUDP_Animal_OutputEnd()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(AnimalUniqueID);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            AnimalUniqueID = ReadUInt16(reader, ref remaining_size);
        }
    }
    /// <summary>
    /// Two UInt16 fields, four bytes in all, read back in the order they are written.
    /// </summary>
    internal class S2C_RUDP_Animal_Eat : SolneZa.UDPClientMessageBase
    {
        public UInt16          AnimalUniqueID;
        public UInt16          FoodContainerID;

        public S2C_RUDP_Animal_Eat()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(AnimalUniqueID);
            writer.Write(FoodContainerID);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            AnimalUniqueID = ReadUInt16(reader, ref remaining_size);
            FoodContainerID = ReadUInt16(reader, ref remaining_size);
        }
    }
}
