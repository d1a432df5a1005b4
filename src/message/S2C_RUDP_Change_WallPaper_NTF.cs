/*
 * Server notice of a wallpaper change, sent as a ushort item data ID followed by a byte room map
 * ID, three bytes read back in the same order.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    class S2C_RUDP_Change_WallPaper_NTF : UDPClientMessageBase
    {
        public ushort ItemDataID;
        public byte   RoomMapID;

        public S2C_RUDP_Change_WallPaper_NTF()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(ItemDataID);
            writer.Write(RoomMapID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            ItemDataID = ReadUInt16(reader, ref maxReadBytes);
            RoomMapID  = ReadByte(reader, ref maxReadBytes);
        }

    }
}
