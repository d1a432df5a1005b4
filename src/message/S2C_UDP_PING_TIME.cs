/*
 * Pairs the client's ping report with the server's relay of it. The client form is one ushort of
 * milliseconds. The server form puts the reporting player's byte id before that same two-byte
 * value, making three bytes read back in the order they were written.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The client's measured ping in milliseconds, capped at 65535.
    /// </summary>
    class C2S_UDP_PING_TIME : UDPClientMessageBase
    {
        /// <summary>
        /// A ushort is written as two little-endian bytes, so the value can only range from 0 to
        /// 65535.
        /// </summary>
        public ushort TimeMs;

        public C2S_UDP_PING_TIME()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(TimeMs);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            TimeMs = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Another player's measured ping in milliseconds.
    /// </summary>
    class S2C_UDP_PING_TIME : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort TimeMs;

        public S2C_UDP_PING_TIME()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(TimeMs);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            TimeMs = ReadUInt16(reader, ref maxReadBytes);
        }
    }
}
