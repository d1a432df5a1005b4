/*
 * Carries one console command string to the game server. Serialize writes it with the base class's
 * string helper, and UnSerialize reads it back with the matching helper, starting from a full
 * UInt16 budget.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// A console command for the game server to run.
    /// </summary>
    class C2S_RUDP_DBG_Remote_Console : UDPClientMessageBase
    {
        public string RemoteCommand;

        public C2S_RUDP_DBG_Remote_Console()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            WriteString(writer, RemoteCommand);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            RemoteCommand = ReadString(reader, ref maxReadBytes);
        }
    }
}
