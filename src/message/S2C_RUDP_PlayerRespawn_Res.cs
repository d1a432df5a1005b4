/*
 * Announces a respawn with a tick, a player id and a position that serializes itself. The tick
 * comes first on the wire, before the player id, and the position is written last.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that player PlayerID respawns at Position at tick TickCount.
    /// </summary>
    class S2C_RUDP_PlayerRespawn_Res : UDPClientMessageBase
    {
        public uint        TickCount;
        public byte        PlayerID;
        public PVector3Int Position;

        public S2C_RUDP_PlayerRespawn_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(TickCount);
            writer.Write(PlayerID);
            // A null position is sent as a default PVector3Int and is left in the field.
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            TickCount = ReadUInt32(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
            Position = new PVector3Int();
            // The bytes the position consumed are measured by stream position and taken off the
            // budget.
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
