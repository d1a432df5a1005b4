/*
 * Defines S2C_RUDP_Interact_Identity and C2S_RUDP_Interact_Identity with the same two-byte layout:
 * one UInt16 written with BinaryWriter and read back with ReadUInt16. They share no code, so a
 * field added to one must go into that type's own Serialize and UnSerialize and leaves the other
 * unchanged.
 */
using SolneZa;
using System;

namespace message
{
    internal class S2C_RUDP_Interact_Identity : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;

        public S2C_RUDP_Interact_Identity()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
        }
    }
    internal class C2S_RUDP_Interact_Identity : SolneZa.UDPClientMessageBase
    {
        public UInt16 UniqueID;

        public C2S_RUDP_Interact_Identity()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(UniqueID);
        }
        public override void UnSerialize(System.IO.BinaryReader reader)
        {
            UInt16 remaining_size = UInt16.MaxValue;
            UniqueID = ReadUInt16(reader, ref remaining_size);
        }
    }
}
