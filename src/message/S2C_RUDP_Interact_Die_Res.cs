/*
 * Tells clients that an entity is gone. The message carries only the entity's two-byte unique id,
 * written with BinaryWriter and read back through the budgeted ReadUInt16 helper.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that the entity in UniqueID is gone.
    /// </summary>
    class S2C_RUDP_Interact_Die_Res : UDPClientMessageBase
    {
        public ushort UniqueID;

        public S2C_RUDP_Interact_Die_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(UniqueID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref maxReadBytes);
        }
    }
}
