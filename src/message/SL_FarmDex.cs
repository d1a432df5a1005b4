/*
 * Writes and reads a binary record of owned item IDs and animal IDs. The record starts with a
 * UInt16 total size, followed by each list as an Int32 count and then UInt16 entries. Serialize
 * writes a placeholder size and the lists, then seeks back to patch in the real byte count.
 * UnSerialize reads that size, uses it to bound both counts, and skips whatever bytes the lists
 * did not consume.
 */
using System;
using System.IO;

namespace message
{
    // 农场图鉴记录同步用
    class SL_FarmDex : SolneZa.UDPClientMessageBase
    {
        public UInt16 Size;
        public UInt16[] ItemIDs; //已拥有的道具ID
        public UInt16[] AnimalIDs; //已拥有动物ID

        public SL_FarmDex()
        {
            
        }

        //序列化写
        public override void Serialize(BinaryWriter writer)
        {
            // Needs a seekable stream and non-null ItemIDs and AnimalIDs.
            long begin_pos = writer.BaseStream.Position;

            writer.Write(Size);

            //道具列表写起来
            writer.Write((int)(ItemIDs.Length));
            for (int i = 0; i < ItemIDs.Length; i++)
            {
                writer.Write(ItemIDs[i]);
            }

            //动物列表序列化写起来
            writer.Write((int)(AnimalIDs.Length));
            for (int i = 0; i < AnimalIDs.Length; i++)
            {
                writer.Write(AnimalIDs[i]);
            }

            // Example with 2 items and 1 animal: 2 + 4 + 4 + 4 + 2 = 16 bytes. The writer seeks
            // back 16, writes 16 over the placeholder, then seeks forward 14 to the end.
            UInt16 size = (UInt16)(writer.BaseStream.Position - begin_pos);
            Size = size;
            writer.Seek(-size, SeekOrigin.Current);
            writer.Write(size);
            writer.Seek(size - sizeof(UInt16), SeekOrigin.Current); //回到原始位置去
        }

        //序列化读
        public override void UnSerialize(BinaryReader reader)
        {
            UInt16 remain_size = UInt16.MaxValue; ;

            Size = ReadUInt16(reader, ref remain_size);

            // The remaining budget excludes the size field itself, so a Size of 16 leaves 14
            // bytes.
            remain_size = (UInt16)(Size - sizeof(UInt16));
            {
                Int32 itemIDLen = ReadInt32(reader, ref remain_size);
                // A count larger than the remaining bytes could hold throws InvalidDataException
                // before any array is allocated.
                if (itemIDLen < 0 || itemIDLen > remain_size / sizeof(UInt16))
                    throw new InvalidDataException("SL_FarmDex item count out of range: " + itemIDLen);
                ItemIDs = new UInt16[itemIDLen];
                for(int i =0;i< itemIDLen; i++)
                {
                    ItemIDs[i] = ReadUInt16(reader, ref remain_size);
                }
            }

            {
                Int32 len = ReadInt32(reader, ref remain_size);
                if (len < 0 || len > remain_size / sizeof(UInt16))
                    throw new InvalidDataException("SL_FarmDex animal count out of range: " + len);
                AnimalIDs = new UInt16[len];
                for (int i = 0; i < len; i++)
                {
                    AnimalIDs[i] = ReadUInt16(reader, ref remain_size);
                }
            }

            // Skips any bytes the record declared beyond the two lists.
            reader.BaseStream.Seek(remain_size, SeekOrigin.Current);
        }

    }
}
