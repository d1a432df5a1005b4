/*
 * Client notice that a pickup has landed: a byte map ID, a ushort unique ID and a PVector3Int
 * position, written in that order and read back in the same order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Pickup_Landed_NTF : UDPClientMessageBase
    {
        public byte        MapID;
        public ushort      UniqueID;
        public PVector3Int Position;

        public C2S_RUDP_Pickup_Landed_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            writer.Write(UniqueID);
            // A null Position is written as a default vector and left set on the object
            // afterwards.
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            MapID = ReadByte(reader, ref maxReadBytes);
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            long ms_position;
            Position = new PVector3Int();
            // The vector reads without the budget, so its consumed bytes are measured from the
            // stream position and deducted.
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }

    }
}
