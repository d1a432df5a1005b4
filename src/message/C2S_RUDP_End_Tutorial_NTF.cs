/*
 * Client notice with no payload beyond a two-byte Size header, which Serialize fills with the
 * measured message length and UnSerialize uses to skip any bytes after it.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_End_Tutorial_NTF : UDPClientMessageBase
    {
        public ushort Size;

        public C2S_RUDP_End_Tutorial_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            // Only the header is written, so max is 2: the writer steps back 2, overwrites the
            // header with 2 and then moves 0 bytes forward.
            ushort max = (ushort)(writer.BaseStream.Position - ms_position);
            Size = max;
            writer.Seek(-max, SeekOrigin.Current);
            writer.Write(max);
            writer.Seek(max - 2, SeekOrigin.Current);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Size = ReadUInt16(reader, ref maxReadBytes);
            maxReadBytes = (ushort)(Size - 2);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }
}
