using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The server's game tick, sent so the client can follow the server clock.
    /// </summary>
    class S2C_UDP_SyncServerTime_Req : UDPClientMessageBase
    {
        public uint ServerGameTickCount;

        public S2C_UDP_SyncServerTime_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(ServerGameTickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            ServerGameTickCount = ReadUInt32(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The client's echo of the server tick it was sent, for the server to time the round trip.
    /// </summary>
    class C2S_UDP_SyncServerTime_Res : UDPClientMessageBase
    {
        public uint ServerGameTickCount;

        public C2S_UDP_SyncServerTime_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(ServerGameTickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            ServerGameTickCount = ReadUInt32(reader, ref maxReadBytes);
        }
    }
}
