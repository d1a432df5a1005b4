using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Request to start collecting from the focused box; the server knows the player from the
    /// session.
    /// </summary>
    class C2S_RUDP_Fire_Collect_Req : UDPClientMessageBase
    {
        public C2S_RUDP_Fire_Collect_Req()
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
    /// Server notice that player PlayerID starts collecting.
    /// </summary>
    class S2C_RUDP_Fire_Collect_Res : UDPClientMessageBase
    {
        public byte PlayerID;

        public S2C_RUDP_Fire_Collect_Res()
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
