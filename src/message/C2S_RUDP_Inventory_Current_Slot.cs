using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The selected inventory slot: sent when the local player selects one, and sent back by the
    /// server to set it.
    /// </summary>
    class C2S_RUDP_Inventory_Current_Slot : UDPClientMessageBase
    {
        public byte Slot;

        public C2S_RUDP_Inventory_Current_Slot()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Slot);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            Slot = ReadByte(reader, ref maxReadBytes);
        }
    }
}
