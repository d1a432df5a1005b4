/*
 * Server message tying a fish to a player along with a byte FakeBiteTimes count: ushort fish ID,
 * byte player ID, byte count, four bytes read back in that order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_WildFish_Fisherman_Info : UDPClientMessageBase
    {
        public ushort   FishID;
        public byte     PlayerID;
        public byte     FakeBiteTimes;

        public S2C_WildFish_Fisherman_Info()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(FishID);
            writer.Write(PlayerID);
            writer.Write(FakeBiteTimes);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            FishID = ReadUInt16(reader, ref maxReadBytes);
            PlayerID = ReadByte(reader, ref maxReadBytes);
            FakeBiteTimes = ReadByte(reader, ref maxReadBytes);
        }
    }
}
