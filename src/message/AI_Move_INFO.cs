/*
 * Carries an AI unit's ushort ID and a PVector3Int target, with one identical wire layout in both
 * directions: the ID, then the vector's own encoding. UnSerialize reads fields in the order
 * Serialize writes them, so the two must change together.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_AI_Move_INFO : UDPClientMessageBase
    {
        public ushort       AI_UniqueID;
        public PVector3Int Target;

        public C2S_RUDP_AI_Move_INFO()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(AI_UniqueID);
            // A null Target is replaced by a default vector before writing, so the field is left
            // non-null after Serialize returns.
            if (Target == null)
            {
                Target = new PVector3Int();
            }
            Target.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            AI_UniqueID = ReadUInt16(reader, ref maxReadBytes);
            long ms_position;
            Target = new PVector3Int();
            // The vector reads without the byte budget, so the bytes it consumed are measured from
            // the stream position and taken off the budget.
            ms_position = reader.BaseStream.Position;
            Target.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }

    class S2C_RUDP_AI_Move_INFO : UDPClientMessageBase
    {
        public ushort       AI_UniqueID;
        public PVector3Int Target;

        public S2C_RUDP_AI_Move_INFO()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(AI_UniqueID);
            // Same null substitution as the client message, so both directions always write a full
            // vector.
            if (Target == null)
            {
                Target = new PVector3Int();
            }
            Target.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            AI_UniqueID = ReadUInt16(reader, ref maxReadBytes);
            long ms_position;
            Target = new PVector3Int();
            ms_position = reader.BaseStream.Position;
            Target.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
