/*
 * Sends a list of replication bindings. Each PPRIBindInfo pairs RepID with an entity type and a
 * one-byte game id, and S2C_RUDP_BindPRI_Res puts them behind an Int32 count. The list's
 * UnSerialize calls each entry's UnSerialize, which starts its own budget, so the list tracks the
 * consumed bytes itself.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Binds replication id RepID to the entity of type EntityType and game id EntityGameID (a
    /// player id for players).
    /// </summary>
    class PPRIBindInfo : UDPClientMessageBase
    {
        public uint EntityType;
        public byte EntityGameID;
        public uint RepID;

        public PPRIBindInfo()
        {
        }

        /// <summary>
        /// Each entry is 4 + 1 + 4 = 9 bytes: EntityType, EntityGameID, RepID.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(EntityType);
            writer.Write(EntityGameID);
            writer.Write(RepID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            EntityType = ReadUInt32(reader, ref maxReadBytes);
            EntityGameID = ReadByte(reader, ref maxReadBytes);
            RepID = ReadUInt32(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Replication bindings: an Int32 count, then the PPRIBindInfo entries.
    /// </summary>
    class S2C_RUDP_BindPRI_Res : UDPClientMessageBase
    {
        public PPRIBindInfo[] PRIBindInfoList;

        public S2C_RUDP_BindPRI_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // A null list writes count 0 and reads back as an empty array, not null.
            writer.Write(PRIBindInfoList == null ? 0 : PRIBindInfoList.Length);
            if (PRIBindInfoList != null)
            {
                foreach (var o in PRIBindInfoList)
                {
                    o.Serialize(writer);
                }
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // A negative count, or one above the remaining budget, throws InvalidDataException
            // before the array is allocated.
            if (i32_count < 0 || i32_count > maxReadBytes)
            {
                throw new InvalidDataException("PRIBindInfoList count out of range: " + i32_count);
            }
            PRIBindInfoList = new PPRIBindInfo[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                PRIBindInfoList[i] = new PPRIBindInfo();
                ms_position = reader.BaseStream.Position;
                PRIBindInfoList[i].UnSerialize(reader);
                // Subtracts the entry's stream advance from the list's budget; a complete entry
                // advances the stream by 9 bytes.
                maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            }
        }
    }
}
