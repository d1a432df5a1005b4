using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The hooked fish got away from the local player.
    /// </summary>
    class C2S_RUDP_Fishing_Failed_Req : UDPClientMessageBase
    {
        public C2S_RUDP_Fishing_Failed_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
        }

        public override void UnSerialize(BinaryReader reader)
        {
        }
    }

    /// <summary>
    /// Server notice that player PlayerID's fish got away.
    /// </summary>
    class S2C_RUDP_Fishing_Failed_Res : UDPClientMessageBase
    {
        public byte PlayerID;

        public S2C_RUDP_Fishing_Failed_Res()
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
