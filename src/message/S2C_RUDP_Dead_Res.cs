/*
 * Carries a death notice as four bytes: the victim's PlayerID, the KillerID, then the two-byte
 * WeaponDataID. UnSerialize reads the fields in the order Serialize writes them, so reordering the
 * fields in one method without the other breaks decoding.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that player PlayerID was killed by KillerID with weapon WeaponDataID.
    /// </summary>
    class S2C_RUDP_Dead_Res : UDPClientMessageBase
    {
        public byte   PlayerID;
        public byte   KillerID;
        public ushort WeaponDataID;

        public S2C_RUDP_Dead_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(PlayerID);
            writer.Write(KillerID);
            writer.Write(WeaponDataID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            PlayerID = ReadByte(reader, ref maxReadBytes);
            KillerID = ReadByte(reader, ref maxReadBytes);
            WeaponDataID = ReadUInt16(reader, ref maxReadBytes);
        }
    }
}
