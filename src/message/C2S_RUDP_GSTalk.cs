/*
 * Client talk message whose only field is a string, written with the WriteString helper and read
 * back with its ReadString counterpart.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_GSTalk : UDPClientMessageBase
    {
        public string Content;

        public C2S_RUDP_GSTalk()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            WriteString(writer, Content);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Content = ReadString(reader, ref maxReadBytes);
        }

    }
}
