/*
 * Server talk message: a byte player ID followed by a string written with WriteString, so the ID
 * must be read before ReadString takes the content.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_GSTalk : UDPClientMessageBase
    {
        public byte PlayerID;
        public string Content;

        public S2C_RUDP_GSTalk()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            WriteString(writer, Content);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            Content = ReadString(reader, ref maxReadBytes);
        }

    }
}
