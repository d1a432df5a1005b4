/*
 * Server notice of a landed pickup with the same layout as the client version: byte map ID, ushort
 * unique ID, then the PVector3Int position.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Pickup_Landed_NTF : UDPClientMessageBase
    {
        public byte        MapID;
        public ushort      UniqueID;
        public PVector3Int Position;

        public S2C_RUDP_Pickup_Landed_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            writer.Write(UniqueID);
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
            // stream position and deducted here.
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }

    }
}
