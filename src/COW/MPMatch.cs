/*
 * Each simulation tick, after the base match logic runs, this match sends the state of the locally
 * hosted, living players over an unreliable UDP channel, on even tick counts only. SimulationTick
 * calls SendPlayersState, which checks the tick parity and passes every player, cast to
 * PlayerNetwork, to SendPlayerState. That method checks the conditions again and packs the
 * player's ID, position, facing direction, target direction and velocity.
 */
using UnityEngine;
using SolneZa;
using message;

namespace COW
{
    class MPMatch : Match
    {
        public void SendPlayerState(Player player)
        {
            if (player != null)
            {
                if (player.IsLocalHosted == true && player.IsDead == false && GameFacade.CurrentGameSimulationTimer().TickCount % 2 == 0)
                {
                    message.C2S_UDP_PlayerState_Req req = new message.C2S_UDP_PlayerState_Req();
                    req.PlayerState = new message.PSyncedPlayerState();
                    // Only the low 8 bits of PlayerID go on the wire, so IDs must fit in a byte.
                    req.PlayerState.PlayerID = (byte)player.PlayerID;
                    req.PlayerState.Position = ProtoUtil.PackVector3(player.Position);
                    // Rotation is sent as the forward direction vector it produces, not as a
                    // quaternion.
                    Vector3 dir = player.Rotation * Vector3.forward;
                    req.PlayerState.Rotation = ProtoUtil.PackVector3(dir);
                    req.PlayerState.TargetDirection = ProtoUtil.PackVector2(player.GetTargetDirection());
                    req.PlayerState.Velocity = ProtoUtil.PackVector3(player.GetVelocity());


                    // Stamps the message with the same even tick that the state was read on.
                    req.TickCount = GameFacade.CurrentGameSimulationTimer().TickCount;
                    GameFacade.Send((uint)MatchUDPMessageID.UDP_PLAYER_STATE_SYNC, req, (int)ChannelType.Unreliable);
                }
            }
        }

        public void SendPlayersState()
        {
            if (GameFacade.CurrentGameSimulationTimer().TickCount % 2 == 0)
            {
                IteratePlayerDo((Player player) =>
                {
                    // The as-cast gives null for players that are not PlayerNetwork, and
                    // SendPlayerState then skips them.
                    SendPlayerState(player as PlayerNetwork);
                });
            }
        }

        public override void SimulationTick(float gameTime, float deltaTime)
        {
            base.SimulationTick(gameTime, deltaTime);
            this.SendPlayersState();
        }
    }
}
