/*
 * Client message naming a face by string, written with WriteString and read with ReadString, so
 * the two helpers must stay paired.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_PlayerShow_Face : UDPClientMessageBase
    {
        public string   FaceName;

        public C2S_RUDP_PlayerShow_Face()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            WriteString(writer, FaceName);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            FaceName = ReadString(reader, ref maxReadBytes);
        }

    }
}
