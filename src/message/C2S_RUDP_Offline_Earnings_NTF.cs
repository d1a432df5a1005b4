/*
 * Writes and reads one message made of a nested player record followed by four length-prefixed
 * arrays: UInt16 IDs, strings, and two Int16 arrays. Serialize and UnSerialize walk the fields in
 * the same order, and that order is the whole wire format, so a field added or moved must change
 * both methods together. Each array is preceded by its element count as a four-byte Int32, which
 * UnSerialize reads through ReadArrayLength before allocating the array.
 */
using SolneZa;
using System;

namespace message
{
    internal class C2S_RUDP_Offline_Earnings_NTF : SolneZa.UDPClientMessageBase
    {
        /// <summary>
        /// Serialize writes a default SL_Player in place of null and keeps that instance in this
        /// field; UnSerialize always replaces it with a fresh one.
        /// </summary>
        public SL_Player PlayerInfo;
        /// <summary>
        /// The four arrays carry independent counts on the wire, and nothing here requires them to
        /// be the same length; each must be non-null before Serialize, which reads its Length with
        /// no default substituted.
        /// </summary>
        public UInt16[] AnimalDataIDs;
        public String[] AnimalNames;
        public Int16[] AnimalMaxImpressions;
        public Int16[] AnimalSizes;

        public C2S_RUDP_Offline_Earnings_NTF()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            if (PlayerInfo == null)
                PlayerInfo = new SL_Player();
            PlayerInfo.Serialize(writer);
            writer.Write(AnimalDataIDs.Length);
            foreach (var v_AnimalDataIDs in AnimalDataIDs)
                writer.Write(v_AnimalDataIDs);
            writer.Write(AnimalNames.Length);
            foreach (var v_AnimalNames in AnimalNames)
                WriteString(writer, v_AnimalNames);
            writer.Write(AnimalMaxImpressions.Length);
            foreach (var v_AnimalMaxImpressions in AnimalMaxImpressions)
                writer.Write(v_AnimalMaxImpressions);
            writer.Write(AnimalSizes.Length);
            foreach (var v_AnimalSizes in AnimalSizes)
                writer.Write(v_AnimalSizes);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            Int64 sub_msg_start_position = 0;
            PlayerInfo = new SL_Player();
            sub_msg_start_position = reader.BaseStream.Position;
            PlayerInfo.UnSerialize(reader);
            // The nested UnSerialize takes no budget argument, so the bytes it consumed, measured
            // from the stream position before and after, are charged to remaining_size here.
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
            Int32 array_AnimalDataIDsLength = ReadArrayLength(reader, ref remaining_size);
            AnimalDataIDs = new UInt16[array_AnimalDataIDsLength];
            for (int i = 0; i < array_AnimalDataIDsLength;i++)
            {
                AnimalDataIDs[i] = ReadUInt16(reader, ref remaining_size);
            }
            Int32 array_AnimalNamesLength = ReadArrayLength(reader, ref remaining_size);
            AnimalNames = new String[array_AnimalNamesLength];
            for (int i = 0; i < array_AnimalNamesLength;i++)
            {
                AnimalNames[i] = ReadString(reader, ref remaining_size);
            }
            Int32 array_AnimalMaxImpressionsLength = ReadArrayLength(reader, ref remaining_size);
            AnimalMaxImpressions = new Int16[array_AnimalMaxImpressionsLength];
            for (int i = 0; i < array_AnimalMaxImpressionsLength; i++)
            {
                AnimalMaxImpressions[i] = ReadInt16(reader, ref remaining_size);
            }
            Int32 array_AnimalSizesLength = ReadArrayLength(reader, ref remaining_size);
            AnimalSizes = new Int16[array_AnimalSizesLength];
            for (int i = 0; i < array_AnimalSizesLength; i++)
            {
                AnimalSizes[i] = ReadInt16(reader, ref remaining_size);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            // Rejects a negative count and any count larger than the bytes left in the stream; for
            // example, with a 100-byte stream at position 40, a count of 60 passes and 61 throws
            // before anything is allocated.
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
}
