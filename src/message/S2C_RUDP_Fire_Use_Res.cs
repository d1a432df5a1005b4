using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Request to use the item in slot InventorySlot (255: the free hand).
    /// </summary>
    class C2S_RUDP_Fire_Use_Req : UDPClientMessageBase
    {
        public byte InventorySlot;

        public C2S_RUDP_Fire_Use_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(InventorySlot);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            InventorySlot = ReadByte(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID uses item UsedItemDataID (0 or 65535: the free hand).
    /// </summary>
    class S2C_RUDP_Fire_Use_Res : UDPClientMessageBase
    {
        public byte   PlayerID;
        public ushort UsedItemDataID;

        public S2C_RUDP_Fire_Use_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(UsedItemDataID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            UsedItemDataID = ReadUInt16(reader, ref maxReadBytes);
        }
    }
}
