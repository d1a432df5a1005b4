/*
 * Server notice that a player shows a face: a byte player ID followed by the face name string,
 * written by WriteString and read by ReadString.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_PlayerShow_Face : UDPClientMessageBase
    {
        public byte     PlayerID;
        public string   FaceName;

        public S2C_RUDP_PlayerShow_Face()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            WriteString(writer, FaceName);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            FaceName = ReadString(reader, ref maxReadBytes);
        }

    }
}
