/*
 * Shop messages between client and server, most keyed by a ushort box ID. The plain ones write
 * their fields in order with no header. The open notices, the inventory-full notice and the
 * egg-spawn and default-item messages instead start with a ushort Size. Serialize fills that Size
 * in after writing the body. UnSerialize uses it as the byte budget for the body and skips
 * whatever budget is left once its own fields are read.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class C2S_RUDP_Shop_Start : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        /// <summary>
        /// Written with the WriteString helper and read with ReadString after the two-byte box ID.
        /// </summary>
        public string ShopName;

        public C2S_RUDP_Shop_Start()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
            WriteString(writer, ShopName);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            ShopName = ReadString(reader, ref maxReadBytes);
        }
    }

    class C2S_RUDP_Shop_End : UDPClientMessageBase
    {
        public ushort BoxUniqueID;

        public C2S_RUDP_Shop_End()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Five bytes: box ID, slot index and a two-byte unsigned price, so prices run from 0 to 65535.
    /// </summary>
    class C2S_RUDP_Shop_SetPrice : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        public byte   SlotIndex;
        public ushort Price;

        public C2S_RUDP_Shop_SetPrice()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
            writer.Write(SlotIndex);
            writer.Write(Price);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            SlotIndex = ReadByte(reader, ref maxReadBytes);
            Price = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Box ID and slot index only, three bytes read back in that order.
    /// </summary>
    class C2S_RUDP_Shop_Buy : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        public byte   SlotIndex;

        public C2S_RUDP_Shop_Buy()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
            writer.Write(SlotIndex);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            SlotIndex = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The string goes last, read by ReadString after the box ID.
    /// </summary>
    class C2S_RUDP_Shop_LeaveMessage : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        public string Message;

        public C2S_RUDP_Shop_LeaveMessage()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
            WriteString(writer, Message);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            Message = ReadString(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Collects from one box as a whole; the _Single variant below adds a slot index so a single
    /// slot is targeted.
    /// </summary>
    class C2S_RUDP_Shop_Collect_Money : UDPClientMessageBase
    {
        public ushort BoxUniqueID;

        public C2S_RUDP_Shop_Collect_Money()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    class C2S_RUDP_Shop_Collect_Money_Single : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        public byte   SlotIndex;

        public C2S_RUDP_Shop_Collect_Money_Single()
        {

        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(BoxUniqueID);
            writer.Write(SlotIndex);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            SlotIndex = ReadByte(reader, ref maxReadBytes);
        }
    }

    class C2S_RUDP_Shop_Open_NTF : UDPClientMessageBase
    {
        public ushort Size;
        public bool   IsOpen;

        public C2S_RUDP_Shop_Open_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The start position is kept so the bytes written can be measured once the body is
            // out.
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            writer.Write(IsOpen);
            // Here the header and the flag give max = 3: the writer steps back 3, rewrites the
            // header as 3 and then moves 1 forward, past the flag, back to the end.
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
            // Size includes its own two bytes, so a Size of 3 leaves a one-byte budget for IsOpen.
            maxReadBytes = (ushort)(Size - 2);
            IsOpen = ReadBoolean(reader, ref maxReadBytes);
            // Skips the budget still left after the reads, so the stream ends up past the whole
            // body.
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }

    class S2C_RUDP_Shop_Open_NTF : UDPClientMessageBase
    {
        public ushort BoxUniqueID;
        public ushort Size;
        public bool   IsOpen;

        public S2C_RUDP_Shop_Open_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            // BoxUniqueID goes after Size on the wire even though it is declared first; the header
            // must stay first for the back-patch to land on it.
            writer.Write(BoxUniqueID);
            writer.Write(IsOpen);
            // Header, box ID and flag give max = 5: step back 5, write 5, then move 3 forward to
            // the end.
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
            BoxUniqueID = ReadUInt16(reader, ref maxReadBytes);
            IsOpen = ReadBoolean(reader, ref maxReadBytes);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }

    /// <summary>
    /// 玩家背包满了
    /// </summary>
    class S2C_RUDP_Player_Inventory_Full_NTF : UDPClientMessageBase
    {
        public ushort Size;
        public byte   Reason;

        public S2C_RUDP_Player_Inventory_Full_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            writer.Write(Reason);
            // With a one-byte Reason, max is 3, patched into the header the same way as the shop
            // open notice.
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
            // Leaves a budget of Size minus the header, one byte for Reason when Size is 3.
            maxReadBytes = (ushort)(Size - 2);
            Reason = ReadByte(reader, ref maxReadBytes);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }


    /// <summary>
    /// Combines the Size header with a string and a nested vector, so its length varies with the
    /// name and is only known after writing.
    /// </summary>
    class C2S_RUDP_Egg_Spawn_Animal_Req : UDPClientMessageBase
    {
        public ushort Size;
        public string Name;
        public byte MapID;
        public PVector3Int SpawnPos;

        public C2S_RUDP_Egg_Spawn_Animal_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            WriteString(writer, Name);
            writer.Write(MapID);
            // A null SpawnPos is written as a default vector and left set on the object.
            if (SpawnPos == null)
            {
                SpawnPos = new PVector3Int();
            }
            SpawnPos.Serialize(writer);
            // Measured after the string and vector, so the header holds the real length; for
            // instance, a 20-byte body after the header gives Size 22.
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
            Name = ReadString(reader, ref maxReadBytes);
            MapID = ReadByte(reader, ref maxReadBytes);
            long ms_position;
            SpawnPos = new PVector3Int();
            // The vector reads without the budget, so its bytes are measured and taken off before
            // the remaining budget is skipped.
            ms_position = reader.BaseStream.Position;
            SpawnPos.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }
 
    class S2C_RUDP_Seed_Charge_DefItem_Change_NTF : UDPClientMessageBase
    {
        public ushort Size;
        public ushort DefItem;

        public S2C_RUDP_Seed_Charge_DefItem_Change_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            long ms_position = writer.BaseStream.Position;
            writer.Write(Size);
            writer.Write(DefItem);
            // Header plus the ushort DefItem gives max = 4: step back 4, write 4, then move 2
            // forward.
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
            // A Size of 4 leaves two bytes for DefItem and nothing to skip.
            maxReadBytes = (ushort)(Size - 2);
            DefItem = ReadUInt16(reader, ref maxReadBytes);
            reader.BaseStream.Seek(maxReadBytes, SeekOrigin.Current);
        }

    }
}
