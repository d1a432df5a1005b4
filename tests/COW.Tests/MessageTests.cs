/*
 * Checks the binary form of SolneZa.UDPClientMessageBase messages. Write serializes a message into
 * a fresh memory stream; Read fills a blank message of the given type from bytes. The tests cover
 * a full round trip, the size header that lets a reader skip trailing fields, and reads that stop
 * when their byte budget runs out.
 */
using System.IO;
using message;
using Xunit;

namespace COW.Tests
{
    public class MessageTests
    {
        static byte[] Write(SolneZa.UDPClientMessageBase msg)
        {
            var stream = new MemoryStream();
            msg.Serialize(new BinaryWriter(stream));
            return stream.ToArray();
        }

        static T Read<T>(byte[] bytes) where T : SolneZa.UDPClientMessageBase, new()
        {
            var msg = new T();
            msg.UnSerialize(new BinaryReader(new MemoryStream(bytes)));
            return msg;
        }

        static SL_BoxElement Box(ushort id)
        {
            // Fixed values with non-empty trigger IDs and a negative coordinate, so the round trip
            // exercises arrays and signed values.
            return new SL_BoxElement { UniqueID = id, RotType = 3, BuffList = new SL_BuffInfo[0], TriggerBoxElementIDs = new ushort[] { 7, 8 }, CenterPosition = new PVector3Int { X = 100, Y = -50, Z = 25 } };
        }

        [Fact]
        public void MapWithAFieldAndAnAnimalSurvivesARoundTrip()
        {
            // Every collection is set, the unused ones as zero-length arrays.
            var map = new SL_Map
            {
                MatchGrid = new SL_MatchGrid { GridType = 1, CellSize = 2, XHalf = 10, ZHalf = 12, Left = -10, Bottom = -12, Right = 10, Upper = 12, CoordCenter = ProtoUtil.PackVector3(new UnityEngine.Vector3(1.5f, 0, -2.25f)) },
                Animals = new[] { new SL_Animal { UniqueID = 4, NickName = "Moo 牛", Impression = 30, TimeToNextEat = 600, InteractEntityInfo = new SL_InteractEntity { ID = 9, StageIndex = 2 } } },
                Fields = new[] { new SL_Field { BoxElementInfo = Box(5), HoldingPickupID = new ushort[] { 11 }, Level = 2, EmptyTime = 99 } },
                Furnitures = new SL_Furniture[0], Minerals = new SL_Mineral[0], Pickups = new SL_Pickup[0], Buildings = new SL_Building[0],
                StorageBoxes = new SL_StorageBox[0], Shops = new SL_Shop[0], WildFishes = new SL_WildFish[0],
                InteractTriggers = new SL_InteractTrigger[0], InteractorInfos = new SL_InteractorListInfo[0],
            };
            byte[] bytes = Write(map);
            SL_Map back = Read<SL_Map>(bytes);

            Assert.Equal(-12, back.MatchGrid.Bottom);
            // PackVector3 gives 1.5 back as 150 and −2.25 as −225, so the packed form counts
            // hundredths.
            Assert.Equal(150, back.MatchGrid.CoordCenter.X);
            Assert.Equal(-225, back.MatchGrid.CoordCenter.Z);
            Assert.Single(back.Animals);
            Assert.Equal("Moo 牛", back.Animals[0].NickName);
            Assert.Equal(600u, back.Animals[0].TimeToNextEat);
            Assert.Equal(2, back.Animals[0].InteractEntityInfo.StageIndex);
            Assert.Single(back.Fields);
            Assert.Equal(5, back.Fields[0].BoxElementInfo.UniqueID);
            Assert.Equal(new ushort[] { 7, 8 }, back.Fields[0].BoxElementInfo.TriggerBoxElementIDs);
            Assert.Equal(-50, back.Fields[0].BoxElementInfo.CenterPosition.Y);
            Assert.Equal(new ushort[] { 11 }, back.Fields[0].HoldingPickupID);
            Assert.Equal(99u, back.Fields[0].EmptyTime);
            Assert.Empty(back.InteractorInfos);
            // Writing the read-back map gives the same bytes as the original.
            Assert.Equal(bytes, Write(back));
        }

        [Fact]
        public void SizeHeaderIsPatchedAndLetsAReaderSkipUnknownTrailingBytes()
        {
            var building = new SL_SingleBuilding { MapID = 3, BuildingInfo = new SL_Building { BuildingDataID = 6, BoxElementInfo = Box(21) } };
            byte[] bytes = Write(building);
            // Size equals the written length and sits in the first two bytes, low byte first.
            Assert.Equal(bytes.Length, building.Size);
            Assert.Equal(bytes.Length, bytes[0] | bytes[1] << 8);

            // A newer sender appends a field this reader doesn't know; Size covers it.
            byte[] longer = new byte[bytes.Length + 4 + 1];
            bytes.CopyTo(longer, 0);
            ushort newSize = (ushort)(bytes.Length + 4);
            // Patches the header so it claims the four extra bytes as part of the message.
            longer[0] = (byte)newSize; longer[1] = (byte)(newSize >> 8);
            longer[longer.Length - 1] = 0xAB;
            var reader = new BinaryReader(new MemoryStream(longer));
            var back = new SL_SingleBuilding();
            back.UnSerialize(reader);
            Assert.Equal(3, back.MapID);
            Assert.Equal(21, back.BuildingInfo.BoxElementInfo.UniqueID);
            // The next byte is the marker, so UnSerialize consumed exactly Size bytes and skipped
            // the four unknown ones.
            Assert.Equal(0xAB, reader.ReadByte());
        }

        [Fact]
        public void ReadersStopAtTheBudgetAndLeaveMissingFieldsAtTheirDefaults()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            SolneZa.UDPClientMessageBase.WriteString(writer, "hay");
            writer.Write((ushort)500);
            writer.Write(0x01020304u);
            var reader = new BinaryReader(new MemoryStream(stream.ToArray()));

            // The budget of 9 covers the string (5 bytes) and the ushort (2 bytes), but not the
            // uint that follows.
            ushort budget = 9;
            Assert.Equal("hay", SolneZa.UDPClientMessageBase.ReadString(reader, ref budget));
            Assert.Equal(4, budget);
            // Consumes 2 bytes, leaving a budget of 2.
            Assert.Equal(500, SolneZa.UDPClientMessageBase.ReadUInt16(reader, ref budget));
            // A uint needs 4 bytes but only 2 remain in the budget, so it returns 0 without
            // reading. The ulong that follows does the same.
            Assert.Equal(0u, SolneZa.UDPClientMessageBase.ReadUInt32(reader, ref budget));
            Assert.Equal(0ul, SolneZa.UDPClientMessageBase.ReadUInt64(reader, ref budget));
            Assert.Equal(2, budget);
            // Only 5 + 2 = 7 bytes were read from the stream.
            Assert.Equal(7L, reader.BaseStream.Position);

        }
    }
}
