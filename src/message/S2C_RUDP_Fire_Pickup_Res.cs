/*
 * Defines a two-way pickup exchange. The client's request carries a two-byte pickup id, and the
 * server's notice carries a one-byte player id. Each class writes its fields with BinaryWriter and
 * reads them back in the same order through the base class's budgeted Read helpers.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Request to start picking up pickup PickupID.
    /// </summary>
    class C2S_RUDP_Fire_Pickup_Req : UDPClientMessageBase
    {
        public ushort PickupID;

        public C2S_RUDP_Fire_Pickup_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // BinaryWriter writes a ushort as two little-endian bytes.
            writer.Write(PickupID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            // The read budget starts at 65535 and is passed by reference to the Read helpers.
            ushort maxReadBytes = UInt16.MaxValue;
            PickupID = ReadUInt16(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server notice that player PlayerID starts picking something up.
    /// </summary>
    class S2C_RUDP_Fire_Pickup_Res : UDPClientMessageBase
    {
        public byte PlayerID;

        public S2C_RUDP_Fire_Pickup_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
        }
    }
}
