/*
 * Holds the two AI roster notices, one for adding and one for removing an AI player. Both use the
 * same nine-byte layout: the eight-byte UserID, then the one-byte PlayerID.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that an AI player UserID joins as PlayerID.
    /// </summary>
    class S2C_RUDP_Add_AI : UDPClientMessageBase
    {
        public ulong UserID;
        public byte  PlayerID;

        public S2C_RUDP_Add_AI()
        {
        }

        /// <summary>
        /// The field order here must match UnSerialize; swapping UserID and PlayerID would misread
        /// every byte.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UserID);
            writer.Write(PlayerID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UserID = ReadUInt64(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that the AI player UserID (PlayerID) leaves.
    /// </summary>
    class S2C_RUDP_Del_AI : UDPClientMessageBase
    {
        public ulong UserID;
        public byte  PlayerID;

        public S2C_RUDP_Del_AI()
        {
        }

        /// <summary>
        /// Uses the same layout as S2C_RUDP_Add_AI, so the two notices cannot be told apart by
        /// their bytes alone.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UserID);
            writer.Write(PlayerID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UserID = ReadUInt64(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
