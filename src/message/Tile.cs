/*
 * Defines a building-drop request and its response, both ending in a nested PVector3Int. The
 * request writes a UInt16 ID and then the position, while the response puts a player byte in
 * front, so the same fields sit at different offsets in the two layouts. Each writes a default
 * PVector3Int when Position is null and keeps it, and each reads a fresh one, charging its bytes
 * to remaining_size.
 */
using SolneZa;
using System;

namespace message
{
    /// <summary>
    /// 建筑物放置
    /// </summary>
    internal class C2S_RUDP_DropBuilding_Req : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;
        public PVector3Int Position;

        public C2S_RUDP_DropBuilding_Req()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
            if (Position == null)
                Position = new PVector3Int();
            Position.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            Position = new PVector3Int();
            sub_msg_start_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
    internal class S2C_RUDP_DropBuilding_Res : SolneZa.UDPClientMessageBase
    {
        public Byte   PlayerID;
        public UInt16 UniqueID;
        public PVector3Int Position;

        public S2C_RUDP_DropBuilding_Res()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(UniqueID);
            if (Position == null)
                Position = new PVector3Int();
            Position.Serialize(writer);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            // PlayerID is read first here; the request has no such byte, so its UniqueID sits one
            // byte earlier.
            PlayerID = ReadByte(reader, ref remaining_size);
            UniqueID = ReadUInt16(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            Position = new PVector3Int();
            sub_msg_start_position = reader.BaseStream.Position;
            Position.UnSerialize(reader);
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
        }
    }
}
