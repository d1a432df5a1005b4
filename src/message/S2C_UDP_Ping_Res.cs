using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// Client ping: its Environment.TickCount at sending, which the server echoes back.
    /// </summary>
    class C2S_UDP_Ping_Req : UDPClientMessageBase
    {
        public int SendTickCount;

        public C2S_UDP_Ping_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(SendTickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            SendTickCount = ReadInt32(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// Server echo of a ping: the client tick of C2S_UDP_Ping_Req, so the round trip is measured on
    /// one clock.
    /// </summary>
    class S2C_UDP_Ping_Res : UDPClientMessageBase
    {
        public int SendTickCount;

        public S2C_UDP_Ping_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(SendTickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            SendTickCount = ReadInt32(reader, ref maxReadBytes);
        }
    }
}
