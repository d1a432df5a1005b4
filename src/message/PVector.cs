using System.IO;
using SolneZa;

namespace message
{
    /// <summary>
    /// A position packed to hundredths (see ProtoUtil), three signed 16-bit axes.
    /// </summary>
    public class PVector3Int : UDPClientMessageBase
    {
        public short X;
        public short Y;
        public short Z;

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Y);
            writer.Write(Z);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort leftBytes = ushort.MaxValue;
            X = ReadInt16(reader, ref leftBytes);
            Y = ReadInt16(reader, ref leftBytes);
            Z = ReadInt16(reader, ref leftBytes);
        }
    }

    /// <summary>
    /// A ground position packed to hundredths: x and z only.
    /// </summary>
    public class PVector2Int : UDPClientMessageBase
    {
        public short X;
        public short Z;

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Z);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort leftBytes = ushort.MaxValue;
            X = ReadInt16(reader, ref leftBytes);
            Z = ReadInt16(reader, ref leftBytes);
        }
    }
}
