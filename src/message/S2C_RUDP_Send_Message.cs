/*
 * Carries a quick game message both ways: the client sends only the message id, and the server
 * relays it with the sending player's id placed in front. Each Serialize writes its fields in the
 * order its UnSerialize reads them, one byte per field.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// A quick game message (GameMessageDef id MsgID) to the other players.
    /// </summary>
    class C2S_RUDP_Send_Message : UDPClientMessageBase
    {
        public byte MsgID;

        public C2S_RUDP_Send_Message()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MsgID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            // The read budget starts at the ushort maximum, 65535, and is passed by ref to each
            // base-class read.
            ushort maxReadBytes = UInt16.MaxValue;
            MsgID = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Quick game message MsgID sent by player PlayerID.
    /// </summary>
    class S2C_RUDP_Send_Message : UDPClientMessageBase
    {
        public byte PlayerID;
        public byte MsgID;

        public S2C_RUDP_Send_Message()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // PlayerID goes first and MsgID second, so the server form is two bytes while the
            // client form is one.
            writer.Write(PlayerID);
            writer.Write(MsgID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            MsgID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
