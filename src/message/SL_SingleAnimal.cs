/*
 * Wraps one SL_Animal with its map byte. MapID is written first, followed by the animal's own
 * Serialize output, and a null AnimalInfo is written as a default instance kept in the field.
 * UnSerialize reads in the same order, creating a fresh SL_Animal and charging its bytes to
 * remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_SingleAnimal : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public SL_Animal AnimalInfo;

        public SL_SingleAnimal()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            if(AnimalInfo==null)
                AnimalInfo = new SL_Animal();
            AnimalInfo.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            AnimalInfo = new SL_Animal();
            sub_msg_start_position = reader.BaseStream.Position;
            AnimalInfo.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
