/*
 * Serializes one player's movement snapshot as PlayerID followed by four packed vectors, in a
 * fixed order that both methods share. Each vector is written and read by its own Serialize and
 * UnSerialize, so the layout is 1 + 6 + 6 + 4 + 6 = 23 bytes.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// One player's movement at a tick: packed position, facing (a forward vector), target
    /// direction (x, z) and velocity.
    /// </summary>
    class PSyncedPlayerState : UDPClientMessageBase
    {
        public byte        PlayerID;
        public PVector3Int Position;
        public PVector3Int Rotation;
        public PVector2Int TargetDirection;
        public PVector3Int Velocity;

        public PSyncedPlayerState()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            // A null vector is replaced by a zero vector and stored back in the field, so after
            // Serialize all four fields are non-null and the receiver gets 23 bytes.
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
            if (Rotation == null)
            {
                Rotation = new PVector3Int();
            }
            Rotation.Serialize(writer);
            if (TargetDirection == null)
            {
                TargetDirection = new PVector2Int();
            }
            TargetDirection.Serialize(writer);
            if (Velocity == null)
            {
                Velocity = new PVector3Int();
            }
            Velocity.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            Position = new PVector3Int();
            // Each nested UnSerialize keeps its own budget, so the bytes it consumed are measured
            // from the stream position and subtracted from maxReadBytes. For example, a
            // PVector3Int advances the stream by 6.
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            Rotation = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Rotation.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            TargetDirection = new PVector2Int();
            ms_position = reader.BaseStream.Position;
            TargetDirection.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            Velocity = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Velocity.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
