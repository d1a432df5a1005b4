/*
 * Carries a map move both ways. The client sends the target map id and a spawn position, and the
 * server tells others in two bytes which player went to which map. The request nests a PVector3Int
 * after the map id, while the notice holds only one-byte fields.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The local player moves to map MapID at InitPosition; 255 with a zero position is leaving.
    /// </summary>
    class C2S_RUDP_MapChange_Req : UDPClientMessageBase
    {
        public byte        MapID;
        public PVector3Int InitPosition;

        public C2S_RUDP_MapChange_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            // A null position is sent as a default PVector3Int, and the field keeps it after the
            // call.
            if (InitPosition == null)
            {
                InitPosition = new PVector3Int();
            }
            InitPosition.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            MapID = ReadByte(reader, ref maxReadBytes);
            InitPosition = new PVector3Int();
            // The position's consumed bytes are measured by stream position and taken off the
            // budget, because its UnSerialize is not given one.
            ms_position = reader.BaseStream.Position;
            InitPosition.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID moved to map MapID.
    /// </summary>
    class S2C_RUDP_MapChange_Res : UDPClientMessageBase
    {
        public byte PlayerID;
        public byte MapID;

        public S2C_RUDP_MapChange_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(MapID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            MapID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
