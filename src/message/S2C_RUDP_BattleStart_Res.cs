/*
 * Carries the battle room id as a single eight-byte unsigned value; Serialize writes it and
 * UnSerialize reads it back, and the message holds nothing else.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice to move to the battle room RoomID.
    /// </summary>
    class S2C_RUDP_BattleStart_Res : UDPClientMessageBase
    {
        public ulong RoomID;

        public S2C_RUDP_BattleStart_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(RoomID);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            RoomID = ReadUInt64(reader, ref maxReadBytes);
        }
    }
}
