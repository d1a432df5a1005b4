/*
 * Carries movement snapshots both ways. The client sends its own PSyncedPlayerState, then its
 * tick. The server answers with its tick, an Int32 count and that many states. UnSerialize builds
 * each nested state and lets it read itself. It then takes the bytes that state consumed, found
 * from the stream position, off the 65535-byte read budget, so later reads and the count check see
 * what is left.
 */
using SolneZa;
using System;
using System.IO;

namespace message
{
    /// <summary>
    /// The local player's movement at simulation tick TickCount.
    /// </summary>
    class C2S_UDP_PlayerState_Req : UDPClientMessageBase
    {
        public PSyncedPlayerState PlayerState;
        public uint               TickCount;

        public C2S_UDP_PlayerState_Req()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            // A null state is replaced by a default one, so the bytes of a state always come
            // before the tick; the field stays set to that default afterwards.
            if (PlayerState == null)
            {
                PlayerState = new PSyncedPlayerState();
            }
            PlayerState.Serialize(writer);
            writer.Write(TickCount);
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            PlayerState = new PSyncedPlayerState();
            ms_position = reader.BaseStream.Position;
            PlayerState.UnSerialize(reader);
            // The nested UnSerialize does not take the budget, so the bytes it read are measured
            // as the change in stream position and subtracted here.
            maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            TickCount = ReadUInt32(reader, ref maxReadBytes);
        }
    }

    /// <summary>
    /// The movement of the match's players at server tick TickCount: an Int32 count, then the
    /// states.
    /// </summary>
    class S2C_UDP_PlayerState_Res : UDPClientMessageBase
    {
        public uint                 TickCount;
        public PSyncedPlayerState[] PlayerStates;

        public S2C_UDP_PlayerState_Res()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(TickCount);
            // A null array is written as a count of 0, which UnSerialize reads back as an empty
            // array, not null.
            writer.Write(PlayerStates == null ? 0 : PlayerStates.Length);
            if (PlayerStates != null)
            {
                foreach (var o in PlayerStates)
                {
                    o.Serialize(writer);
                }
            }
        }

        public override void UnSerialize(BinaryReader reader)
        {
            ushort maxReadBytes = UInt16.MaxValue;
            long ms_position;
            TickCount = ReadUInt32(reader, ref maxReadBytes);
            int i32_count = ReadInt32(reader, ref maxReadBytes);
            // The check runs before the array is allocated, so a count of -1 or 70000 throws at
            // once instead of creating a huge array.
            if (i32_count < 0 || i32_count > maxReadBytes)
            {
                throw new InvalidDataException("PlayerStates count out of range: " + i32_count);
            }
            PlayerStates = new PSyncedPlayerState[i32_count];
            for (int i = 0; i < i32_count; i++)
            {
                PlayerStates[i] = new PSyncedPlayerState();
                ms_position = reader.BaseStream.Position;
                PlayerStates[i].UnSerialize(reader);
                maxReadBytes -= (ushort)(reader.BaseStream.Position - ms_position);
            }
        }
    }
}
