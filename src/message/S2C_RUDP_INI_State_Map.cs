/*
 * Sends the saved state of one map to a joining player: a one-byte map id followed by an SL_Map
 * that writes and reads itself.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The saved state of map MapID, sent when a player enters it.
    /// </summary>
    class S2C_RUDP_INI_State_Map : UDPClientMessageBase
    {
        public byte   MapID;
        public SL_Map SL_MapData;

        public S2C_RUDP_INI_State_Map()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(MapID);
            // A null map state is replaced by a default SL_Map, so something is still written. The
            // field keeps that default afterwards.
            if (SL_MapData == null)
            {
                SL_MapData = new SL_Map();
            }
            SL_MapData.Serialize(writer);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            MapID = ReadByte(reader, ref maxReadBytes);
            SL_MapData = new SL_Map();
            // SL_Map.UnSerialize takes no budget, so the bytes it consumed are measured from the
            // stream position and taken off maxReadBytes. This needs a stream whose Position can
            // be read.
            ms_position = reader.BaseStream.Position;
            SL_MapData.UnSerialize(reader);
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
        }
    }
}
