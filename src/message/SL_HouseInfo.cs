/*
 * Describes a home as nested records: the home notification holds a user ID and a list of houses,
 * each house holds a list of floors, and each floor holds four arrays. Serialize descends the
 * tree, writing each array's Int32 count before its elements, and UnSerialize rebuilds it in the
 * same order, creating each child before letting it read itself and charging the child's consumed
 * bytes to the parent's remaining_size. SL_HomeMapInfo is a separate flat three-byte record.
 * Arrays and their elements must be non-null before Serialize, because nothing here substitutes
 * defaults for them.
 */
using SolneZa;
using System;

namespace message
{
    internal class SL_FloorInfo : SolneZa.UDPClientMessageBase
    {
        /// <summary>
        /// Written as a signed byte, so floor indices range from -128 to 127.
        /// </summary>
        public SByte  FloorIndex;
        //房间内部又被分成若干个区域, 每个区域记录其所属于的房间
        //如果不是房间, 则是0
        //由于各层的地图数量都是一样的, 故使用数组
        public Byte[] RoomList;
        /// <summary>
        /// Each of the four arrays carries its own Int32 count, and neither method checks that the
        /// counts match.
        /// </summary>
        public Byte[] MapIDList;
        public UInt16[] WallPaper;
        public UInt16[] GroundPaper;

        public SL_FloorInfo()
        {
        }
        /// <summary>
        /// Writes FloorIndex, then each array's count and elements; byte arrays cost one byte per
        /// element and the UInt16 arrays two, so a floor with four entries in every array takes 1 +
        /// 16 + 4 + 4 + 8 + 8 = 41 bytes.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(FloorIndex);
            writer.Write(RoomList.Length);
            foreach (var v_RoomList in RoomList)
                writer.Write(v_RoomList);
            writer.Write(MapIDList.Length);
            foreach (var v_MapIDList in MapIDList)
                writer.Write(v_MapIDList);
            writer.Write(WallPaper.Length);
            foreach (var v_WallPaper in WallPaper)
                writer.Write(v_WallPaper);
            writer.Write(GroundPaper.Length);
            foreach (var v_GroundPaper in GroundPaper)
                writer.Write(v_GroundPaper);
        }
        /// <summary>
        /// Reads in exactly the Serialize order and allocates every array anew, so contents from an
        /// earlier read do not survive.
        /// </summary>
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            FloorIndex = ReadSByte(reader, ref remaining_size);
            Int32 array_RoomListLength = ReadArrayLength(reader, ref remaining_size);
            RoomList = new byte[array_RoomListLength];
            for (int i = 0; i < array_RoomListLength;i++)
            {
                RoomList[i] = ReadByte(reader, ref remaining_size);
            }
            Int32 array_MapIDListLen = ReadArrayLength(reader, ref remaining_size);
            MapIDList = new Byte[array_MapIDListLen];
            for (int i = 0; i < array_MapIDListLen; i++)
            {
                MapIDList[i] = ReadByte(reader, ref remaining_size);
            }
            Int32 array_WallPaperLength = ReadArrayLength(reader, ref remaining_size);
            WallPaper = new UInt16[array_WallPaperLength];
            for (int i = 0; i < array_WallPaperLength; i++)
            {
                WallPaper[i] = ReadUInt16(reader, ref remaining_size);
            }
            Int32 array_GroundPaperLength = ReadArrayLength(reader, ref remaining_size);
            GroundPaper = new UInt16[array_GroundPaperLength];
            for (int i = 0; i < array_GroundPaperLength; i++)
            {
                GroundPaper[i] = ReadUInt16(reader, ref remaining_size);
            }
        }
        private Int32 ReadArrayLength(System.IO.BinaryReader reader, ref UInt16 remaining_size)
        {
            Int32 length = ReadInt32(reader, ref remaining_size);
            // The count is compared with the bytes left in the stream; for the byte arrays that
            // matches their size exactly, while for the UInt16 arrays a count of 10 passes with 12
            // bytes left even though the elements need 20.
            if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new System.IO.EndOfStreamException();
            return length;
        }
    }
    internal class SL_HouseInfo : SolneZa.UDPClientMessageBase
    {
        public UInt16 BuildingID;
        //建筑数据层表格中的记录
        public Byte   BuildingDataID;
        public Byte   Level;
        public SL_FloorInfo[] FloorList;

        public SL_HouseInfo()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(BuildingID);
            writer.Write(BuildingDataID);
            writer.Write(Level);
            // The floor count comes first and each floor then writes its own variable-length
            // record, so the house's total size is known only after every floor is written.
            writer.Write(FloorList.Length);
            foreach (SL_FloorInfo v_FloorList in FloorList)
            {
                v_FloorList.Serialize(writer);
            }
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            BuildingID = ReadUInt16(reader, ref remaining_size);
            BuildingDataID = ReadByte(reader, ref remaining_size);
            Level = ReadByte(reader, ref remaining_size);
            Int64 array_start_FloorList = 0;
            Int32 array_len_FloorList = ReadArrayLength(reader, ref remaining_size);
            FloorList = new SL_FloorInfo[array_len_FloorList];
            for (int i = 0; i < array_len_FloorList; i++)
            {
                FloorList[i] = new SL_FloorInfo();
                // The position is sampled before each floor reads itself, so that floor's variable
                // byte count can be charged to remaining_size.
                array_start_FloorList = reader.BaseStream.Position;
                FloorList[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_start_FloorList);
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
    /// <summary>
    /// A fixed three-byte record of map ID, building data ID and building level; no other type in
    /// this file nests it.
    /// </summary>
    internal class SL_HomeMapInfo : SolneZa.UDPClientMessageBase
    {
        public Byte MapID;
        public Byte BuildingDataID;
        public Byte BuildingLevel;

        public SL_HomeMapInfo()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapID);
            writer.Write(BuildingDataID);
            writer.Write(BuildingLevel);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            MapID = ReadByte(reader, ref remaining_size);
            BuildingDataID = ReadByte(reader, ref remaining_size);
            BuildingLevel = ReadByte(reader, ref remaining_size);
        }
    }
    internal class S2C_RUDP_HomeInfo_NTF : SolneZa.UDPClientMessageBase
    {
        /// <summary>
        /// UserID is eight bytes, read with ReadUInt64, and precedes the house list.
        /// </summary>
        public UInt64         UserID;
        public SL_HouseInfo[] HomeHouseInfo;

        public S2C_RUDP_HomeInfo_NTF()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UserID);
            writer.Write(HomeHouseInfo.Length);
            foreach (SL_HouseInfo v_HomeHouseInfo in HomeHouseInfo)
            {
                v_HomeHouseInfo.Serialize(writer);
            }
        }
        /// <summary>
        /// Rebuilds the whole tree: each house creates its floors, and each floor its arrays. Each
        /// level keeps its own remaining_size, starting at 65535, and charges its children's bytes
        /// only to that.
        /// </summary>
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UserID = ReadUInt64(reader, ref remaining_size);
            Int64 array_start_HomeHouseInfo = 0;
            Int32 array_len_HomeHouseInfo = ReadArrayLength(reader, ref remaining_size);
            HomeHouseInfo = new SL_HouseInfo[array_len_HomeHouseInfo];
            for (int i = 0; i < array_len_HomeHouseInfo; i++)
            {
                HomeHouseInfo[i] = new SL_HouseInfo();
                array_start_HomeHouseInfo = reader.BaseStream.Position;
                HomeHouseInfo[i].UnSerialize(reader);
                remaining_size -= (UInt16)(reader.BaseStream.Position - array_start_HomeHouseInfo);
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
