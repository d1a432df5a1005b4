/*
 * Announces a spawned entity: a two-byte unique id, a one-byte level, then an SL_InteractEntity
 * that serializes itself. The nested entity is written after the fixed fields and read back at the
 * same place.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that an entity spawns into box UniqueID (a field gets level Level).
    /// </summary>
    class S2C_RUDP_Interact_Spawn_NTF : UDPClientMessageBase
    {
        public ushort            UniqueID;
        public byte              Level;
        public SL_InteractEntity InteractEntityInfo;

        public S2C_RUDP_Interact_Spawn_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(Level);
            // A null entity is swapped for a default one so the message is still written in full.
            // The field keeps that default afterwards.
            if (InteractEntityInfo == null)
            {
                InteractEntityInfo = new SL_InteractEntity();
            }
            InteractEntityInfo.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            Level = ReadByte(reader, ref maxReadBytes);
            InteractEntityInfo = new SL_InteractEntity();
            // Measures the nested entity's bytes by stream position, because its UnSerialize does
            // not take the budget.
            ms_position = reader.BaseStream.Position;
            InteractEntityInfo.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
