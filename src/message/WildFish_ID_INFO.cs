/*
 * Two small fish messages: PWildFish_ID carries only a ushort fish ID, and PWildFish_State_Change
 * adds a byte state ID after it, three bytes read back in that order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class PWildFish_ID : UDPClientMessageBase
    {
        public ushort   FishID;

        public PWildFish_ID()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(FishID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            FishID = ReadUInt16(reader, ref maxReadBytes);           
        }
    }
    /// <summary>
    /// Starts with the same two-byte fish ID as PWildFish_ID, so either class finds the fish ID at
    /// the same offset.
    /// </summary>
    class PWildFish_State_Change : UDPClientMessageBase
    {
        public ushort   FishID;
        public byte     StateID;

        public PWildFish_State_Change()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(FishID);
            writer.Write(StateID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            FishID = ReadUInt16(reader, ref maxReadBytes);
            StateID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
