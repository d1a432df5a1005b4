/*
 * Server notice with only a Size header; Serialize patches it with the measured length and
 * UnSerialize skips any bytes the header says follow it.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Start_Tutorial_NTF : UDPClientMessageBase
    {
        public ushort Size;

        public S2C_RUDP_Start_Tutorial_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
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
            // Size counts itself, so 2 bytes are removed; a Size of 2 skips nothing and a Size of
            // 6 skips 4.
            maxReadBytes = (ushort)(Size - 2);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }
}
