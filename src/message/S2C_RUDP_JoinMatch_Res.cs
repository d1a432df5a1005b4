/*
 * Holds the join handshake. The client sends its identity, the room and host, two strings, a spawn
 * position and its look. The server answers with a result code, a team and the elapsed match time.
 * Each direction has one fixed field order on the wire. The request also nests a PVector3Int that
 * serializes itself, and the bytes it reads are counted against the read budget by stream
 * position.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Request to join room RoomID hosted by HostUserID, with the player's look, spawn position and
    /// language.
    /// </summary>
    class C2S_RUDP_JoinMatch_Req : UDPClientMessageBase
    {
        public ulong       UserID;
        public ulong       RoomID;
        public ulong       HostUserID;
        public string      NickName;
        public string      Key;
        public byte        MapID;
        public PVector3Int InitPosition;
        public byte        Gender;
        public byte        EyeID;
        public byte        SkinID;
        public byte        HairID;
        public byte        ClothesID;
        public int         HeroID;
        public bool        CatOrDog;
        public byte        Language;

        public C2S_RUDP_JoinMatch_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The three 64-bit ids take the first 24 bytes. Variable-length string data comes
            // after them, so later fields have no fixed offset.
            writer.Write(UserID);
            writer.Write(RoomID);
            writer.Write(HostUserID);
            // Strings go through the base class's WriteString, which must stay paired with
            // ReadString on the reading side.
            WriteString(writer, NickName);
            WriteString(writer, Key);
            writer.Write(MapID);
            // A null position is replaced by a default PVector3Int and left in the field.
            if (InitPosition == null)
            {
                InitPosition = new PVector3Int();
            }
            InitPosition.Serialize(writer);
            writer.Write(Gender);
            writer.Write(EyeID);
            writer.Write(SkinID);
            writer.Write(HairID);
            writer.Write(ClothesID);
            // HeroID is an int here, so it takes 4 bytes. CatOrDog and Language follow as one byte
            // each.
            writer.Write(HeroID);
            writer.Write(CatOrDog);
            writer.Write(Language);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            UserID = ReadUInt64(reader, ref maxReadBytes);
            RoomID = ReadUInt64(reader, ref maxReadBytes);
            HostUserID = ReadUInt64(reader, ref maxReadBytes);
            NickName = ReadString(reader, ref maxReadBytes);
            Key = ReadString(reader, ref maxReadBytes);
            MapID = ReadByte(reader, ref maxReadBytes);
            InitPosition = new PVector3Int();
            // PVector3Int.UnSerialize takes no budget, so the bytes it consumed are measured from
            // the stream position and subtracted.
            ms_position = reader.BaseStream.Position;
            InitPosition.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            Gender = ReadByte(reader, ref maxReadBytes);
            EyeID = ReadByte(reader, ref maxReadBytes);
            SkinID = ReadByte(reader, ref maxReadBytes);
            HairID = ReadByte(reader, ref maxReadBytes);
            ClothesID = ReadByte(reader, ref maxReadBytes);
            HeroID = ReadInt32(reader, ref maxReadBytes);
            CatOrDog = ReadBoolean(reader, ref maxReadBytes);
            Language = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Answer to a join: Reason 0 (SUCCESS) admits the player into team TeamID with MatchTime
    /// milliseconds of the match played.
    /// </summary>
    class S2C_RUDP_JoinMatch_Res : UDPClientMessageBase
    {
        public MatchUDPMessageErrorCode Reason;
        public byte                     TeamID;
        public int                      MatchTime;

        public S2C_RUDP_JoinMatch_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The error code travels as a single byte, and the reader casts it back to
            // MatchUDPMessageErrorCode.
            writer.Write((byte)Reason);
            writer.Write(TeamID);
            writer.Write(MatchTime);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Reason = (MatchUDPMessageErrorCode)ReadByte(reader, ref maxReadBytes);
            TeamID = ReadByte(reader, ref maxReadBytes);
            MatchTime = ReadInt32(reader, ref maxReadBytes);
        }
    }
}
