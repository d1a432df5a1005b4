/*
 * Tells clients that a player left the match. The single byte written is the player id, so ids
 * range from 0 to 255, and it is read back through the budgeted ReadByte helper.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Server notice that player PlayerID left the match.
    /// </summary>
    class S2C_RUDP_PlayerQuit_Res : UDPClientMessageBase
    {
        public byte PlayerID;

        public S2C_RUDP_PlayerQuit_Res()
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
