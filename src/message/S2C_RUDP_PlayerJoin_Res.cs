/*
 * Describes a player joining the match and how that player is sent. PPlayerJoinInfo packs
 * identity, team, look, position and the held item, and S2C_RUDP_PlayerJoin_Res wraps one of them
 * with a server tick. The wrapper hands off to the nested object's own Serialize and UnSerialize.
 * It then measures by stream position how many bytes were read so its budget stays in step. When
 * PPlayerJoinInfo is read it starts its own 65535-byte budget, separate from the wrapper's.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// A player as the join notice carries it: identity, team, look, position and what is in hand.
    /// </summary>
    class PPlayerJoinInfo : UDPClientMessageBase
    {
        public ulong       UserID;
        public byte        PlayerID;
        public byte        TeamID;
        public ushort      HeroID;
        public string      NickName;
        public PVector3Int Position;
        public byte        Gender;
        public byte        EyeID;
        public byte        SkinID;
        public byte        HairID;
        public byte        ClothesID;
        public ushort      CurrentItemDataID;
        public byte        CurrentItemCount;
        public byte        CurrentInventorySlot;
        public byte        FishingState;

        public PPlayerJoinInfo()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // UserID leads as 8 bytes, then the player and team ids as one byte each.
            writer.Write(UserID);
            writer.Write(PlayerID);
            writer.Write(TeamID);
            // HeroID is a ushort here, so it takes 2 bytes, while the join request carries it as a
            // 4-byte int.
            writer.Write(HeroID);
            WriteString(writer, NickName);
            // A null position is replaced by a default PVector3Int and stays in the field.
            if (Position == null)
            {
                Position = new PVector3Int();
            }
            Position.Serialize(writer);
            writer.Write(Gender);
            writer.Write(EyeID);
            writer.Write(SkinID);
            writer.Write(HairID);
            writer.Write(ClothesID);
            // The held item, its count and its slot close the record together with the fishing
            // state: 2 + 1 + 1 + 1 bytes.
            writer.Write(CurrentItemDataID);
            writer.Write(CurrentItemCount);
            writer.Write(CurrentInventorySlot);
            writer.Write(FishingState);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            UserID = ReadUInt64(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
            TeamID = ReadByte(reader, ref maxReadBytes);
            HeroID = ReadUInt16(reader, ref maxReadBytes);
            NickName = ReadString(reader, ref maxReadBytes);
            Position = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            Gender = ReadByte(reader, ref maxReadBytes);
            EyeID = ReadByte(reader, ref maxReadBytes);
            SkinID = ReadByte(reader, ref maxReadBytes);
            HairID = ReadByte(reader, ref maxReadBytes);
            ClothesID = ReadByte(reader, ref maxReadBytes);
            CurrentItemDataID = ReadUInt16(reader, ref maxReadBytes);
            CurrentItemCount = ReadByte(reader, ref maxReadBytes);
            CurrentInventorySlot = ReadByte(reader, ref maxReadBytes);
            FishingState = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that a player (the local one too) is in the match, at server tick TickCount.
    /// </summary>
    class S2C_RUDP_PlayerJoin_Res : UDPClientMessageBase
    {
        public PPlayerJoinInfo Player;
        public uint            TickCount;

        public S2C_RUDP_PlayerJoin_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // A null player is sent as a default PPlayerJoinInfo, so the tick that follows is
            // still where the reader expects it.
            if (Player == null)
            {
                Player = new PPlayerJoinInfo();
            }
            Player.Serialize(writer);
            writer.Write(TickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            Player = new PPlayerJoinInfo();
            // The player's bytes are measured by stream position and subtracted before TickCount
            // is read from the remaining budget.
            ms_position = reader.BaseStream.Position;
            Player.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            TickCount = ReadUInt32(reader, ref maxReadBytes);
        }
    }
}
