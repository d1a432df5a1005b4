/*
 * Carries a caught fish both ways. The client reports the fish item id and its level, and the
 * server relays the same two values with the catching player's id in front. In each class,
 * Serialize and UnSerialize walk the fields in one fixed order, and that order is the wire layout.
 * Changing one method without the other misaligns every later field.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The local player caught fish FishItemDataID of level FishLevel.
    /// </summary>
    class C2S_RUDP_Fishing_Success_Req : UDPClientMessageBase
    {
        public ushort FishItemDataID;
        public byte   FishLevel;

        public C2S_RUDP_Fishing_Success_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The layout is item id (2 bytes) then level (1 byte), 3 bytes in all.
            writer.Write(FishItemDataID);
            writer.Write(FishLevel);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            FishItemDataID = ReadUInt16(reader, ref maxReadBytes);
            FishLevel = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID caught fish FishItemDataID of level FishLevel.
    /// </summary>
    class S2C_RUDP_Fishing_Success_Res : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort FishItemDataID;
        public byte   FishLevel;

        public S2C_RUDP_Fishing_Success_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The notice puts the player id first, so it is 4 bytes: 1 + 2 + 1.
            writer.Write(PlayerID);
            writer.Write(FishItemDataID);
            writer.Write(FishLevel);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            FishItemDataID = ReadUInt16(reader, ref maxReadBytes);
            FishLevel = ReadByte(reader, ref maxReadBytes);
        }
    }
}
