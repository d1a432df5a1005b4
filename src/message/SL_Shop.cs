/*
 * Defines a shop record and the trade records it holds. SL_Shop writes scalar fields, a
 * length-prefixed price list, a length-prefixed list of SL_InventoryItem, two UInt32 times and a
 * length-prefixed list of SL_TradeRecord, and UnSerialize reads them in that same order. Each
 * trade record in turn nests one inventory item. Nested items serialize themselves, so their byte
 * counts come from the stream position rather than fixed sizes.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_Shop : SolneZa.UDPClientMessageBase
    {
        public UInt16           UniqueID;
        /// <summary>
        /// ShopName goes through the base WriteString and ReadString helpers, so its size on the
        /// wire is whatever those helpers produce.
        /// </summary>
        public String           ShopName;
        //store用户的ID
        public UInt64           ShopOwnerID;
        /// <summary>
        /// BinaryWriter writes a Boolean as a single byte.
        /// </summary>
        public Boolean          IsOpen;
        /// <summary>
        /// Prices and InventoryBackup are separate arrays with separate counts; nothing here ties a
        /// price to an inventory slot or requires equal lengths.
        /// </summary>
        public UInt16[]         Prices;
        public SL_InventoryItem[]      InventoryBackup;
        public UInt32           StartTime;
        public UInt32           EndTime;
        public SL_TradeRecord[]     TradeRecords;

        public SL_Shop()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
            WriteString(writer, ShopName);
            writer.Write(ShopOwnerID);
            writer.Write(IsOpen);
            // Prices, InventoryBackup, TradeRecords and their elements must be non-null before
            // Serialize; unlike ItemInfo in SL_TradeRecord, they get no default.
            writer.Write(Prices.Length);
            foreach (var v_Prices in Prices)
                writer.Write(v_Prices);
            writer.Write(InventoryBackup.Length);
            foreach (SL_InventoryItem v_InventoryBackup in InventoryBackup)
            {
                v_InventoryBackup.Serialize(writer);
            }
            // StartTime and EndTime sit between the two object lists, so a reader must finish
            // every inventory item before reaching them.
            writer.Write(StartTime);
            writer.Write(EndTime);
            writer.Write(TradeRecords.Length);
            foreach (SL_TradeRecord v_TradeRecords in TradeRecords)
            {
                v_TradeRecords.Serialize(writer);
            }
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
            ShopName = ReadString(reader, ref remaining_size);
            ShopOwnerID = ReadUInt64(reader, ref remaining_size);
            IsOpen = ReadBoolean(reader, ref remaining_size);
            Int32 array_PricesLength = ReadArrayLength(reader, ref remaining_size);
            Prices = new UInt16[array_PricesLength];
            for (int i = 0; i < array_PricesLength;i++)
            {
                Prices[i] = ReadUInt16(reader, ref remaining_size);
            }
            // Each inventory item's consumed bytes are measured from the stream position and
            // charged to remaining_size, since SL_InventoryItem.UnSerialize takes no budget.
            Int64 array_InventoryBackupStart = 0;
            Int32 array_InventoryBackupLen = ReadArrayLength(reader, ref remaining_size);
            InventoryBackup = new SL_InventoryItem[array_InventoryBackupLen];
            for (int i = 0; i < array_InventoryBackupLen; i++)
            {
                InventoryBackup[i] = new SL_InventoryItem();
                array_InventoryBackupStart = reader.BaseStream.Position;
                InventoryBackup[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_InventoryBackupStart);
            }
            StartTime = ReadUInt32(reader, ref remaining_size);
            EndTime = ReadUInt32(reader, ref remaining_size);
            Int64 array_start_TradeRecords = 0;
            Int32 array_len_TradeRecords = ReadArrayLength(reader, ref remaining_size);
            TradeRecords = new SL_TradeRecord[array_len_TradeRecords];
            for (int i = 0; i < array_len_TradeRecords; i++)
            {
                TradeRecords[i] = new SL_TradeRecord();
                array_start_TradeRecords = reader.BaseStream.Position;
                TradeRecords[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_start_TradeRecords);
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
    internal class SL_TradeRecord : SolneZa.UDPClientMessageBase
    {
        //这个记录所属于的条目
        public byte               ItemSlot;
        /// <summary>
        /// Serialize writes a default SL_InventoryItem when this is null and keeps it in the field;
        /// UnSerialize always makes a new one.
        /// </summary>
        public SL_InventoryItem        ItemInfo;
        public UInt16              Price;
        public UInt32              TradeTime;
        public UInt64              BuyerID;
        public Boolean             MoneyCollected;

        public SL_TradeRecord()
        {
        }
        /// <summary>
        /// Fixed fields surround the nested item: one slot byte before it, then a two-byte Price,
        /// four-byte TradeTime, eight-byte BuyerID and one-byte MoneyCollected after it, which is
        /// 16 bytes plus whatever the item writes.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(ItemSlot);
            if(ItemInfo==null)
                ItemInfo = new SL_InventoryItem();
            ItemInfo.Serialize(writer);
            writer.Write(Price);
            writer.Write(TradeTime);
            writer.Write(BuyerID);
            writer.Write(MoneyCollected);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            ItemSlot = ReadByte(reader, ref remaining_size);
            Int64 sub_msg_start_position = 0;
            ItemInfo = new SL_InventoryItem();
            sub_msg_start_position = reader.BaseStream.Position;
            ItemInfo.UnSerialize(reader);
            // The item's size varies, so it is measured from the stream position before the
            // trailing fixed fields are read.
            remaining_size -= (UInt16)(reader.BaseStream.Position - sub_msg_start_position);
            Price = ReadUInt16(reader, ref remaining_size);
            TradeTime = ReadUInt32(reader, ref remaining_size);
            BuyerID = ReadUInt64(reader, ref remaining_size);
            MoneyCollected = ReadBoolean(reader, ref remaining_size);
        }
    }
}
