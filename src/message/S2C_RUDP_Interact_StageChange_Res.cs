using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that the entity in UniqueID goes to stage StageID; EliteItemID above 0
    /// replaces its elite item.
    /// </summary>
    class S2C_RUDP_Interact_StageChange_Res : UDPClientMessageBase
    {
        public ushort UniqueID;
        public byte   StageID;
        public ushort EliteItemID;

        public S2C_RUDP_Interact_StageChange_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
            writer.Write(StageID);
            writer.Write(EliteItemID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
            StageID = ReadByte(reader, ref maxReadBytes);
            EliteItemID = ReadUInt16(reader, ref maxReadBytes);
        }
    }
}
