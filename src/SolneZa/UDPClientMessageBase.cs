using System;
using System.IO;
using System.Text;

namespace SolneZa
{
    /// <summary>
    /// Base of the game server's binary messages. A reader starts with a byte budget (the message's
    /// remaining length); each Read* takes its size off that budget, and a field the budget no
    /// longer covers (a shorter message of an older version) reads as its default without
    /// touching the stream.
    /// </summary>
    public class UDPClientMessageBase
    {
        public virtual void Serialize(BinaryWriter writer)
        {
        }

        public virtual void UnSerialize(BinaryReader reader)
        {
        }

        /// <summary>
        /// A UInt16 byte count, then the UTF-8 bytes; null goes out as an empty string.
        /// </summary>
        public static void WriteString(BinaryWriter writer, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }

        public static string ReadString(BinaryReader reader, ref ushort remaining)
        {
            ushort length = ReadUInt16(reader, ref remaining);
            if (length > remaining)
                return string.Empty;
            remaining -= length;
            return Encoding.UTF8.GetString(reader.ReadBytes(length));
        }

        private static bool Take(ref ushort remaining, int size)
        {
            if (remaining < size)
                return false;
            remaining -= (ushort)size;
            return true;
        }

        public static byte ReadByte(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 1) ? reader.ReadByte() : (byte)0;
        }

        public static sbyte ReadSByte(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 1) ? reader.ReadSByte() : (sbyte)0;
        }

        public static bool ReadBoolean(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 1) && reader.ReadBoolean();
        }

        public static short ReadInt16(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 2) ? reader.ReadInt16() : (short)0;
        }

        public static ushort ReadUInt16(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 2) ? reader.ReadUInt16() : (ushort)0;
        }

        public static int ReadInt32(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 4) ? reader.ReadInt32() : 0;
        }

        public static uint ReadUInt32(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 4) ? reader.ReadUInt32() : 0u;
        }

        public static ulong ReadUInt64(BinaryReader reader, ref ushort remaining)
        {
            return Take(ref remaining, 8) ? reader.ReadUInt64() : 0ul;
        }
    }
}
