/*
 * Sends a map byte, an update-reason byte and a list of GroundInfoChanged records from the ground
 * info file. Each record serializes itself, so the list costs a four-byte count plus three bytes
 * per record; for two changes the whole message is 1 + 1 + 4 + 6 = 12 bytes. UnSerialize creates
 * each record before asking it to read.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_Ground_Update_NTF : SolneZa.UDPClientMessageBase
    {
        //地图id
        public Byte MapID;
        public Byte UpdateReason;
        public GroundInfoChanged[] GroundData;

        public S2C_RUDP_Ground_Update_NTF()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            writer.Write(UpdateReason);
            writer.Write(GroundData.Length);
            foreach (GroundInfoChanged v_GroundData in GroundData)
            {
                v_GroundData.Serialize(writer);
            }
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            UpdateReason = ReadByte(reader, ref remaining_size);
            Int64 array_start_GroundData = 0;
            Int32 array_len_GroundData = ReadArrayLength(reader, ref remaining_size);
            GroundData = new GroundInfoChanged[array_len_GroundData];
            for (int i = 0; i < array_len_GroundData; i++)
            {
                GroundData[i] = new GroundInfoChanged();
                array_start_GroundData = reader.BaseStream.Position;
                GroundData[i].UnSerialize(reader);
                // Each record's bytes are measured from the stream position and charged to
                // remaining_size, because the record's UnSerialize takes no budget.
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_start_GroundData);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
}
