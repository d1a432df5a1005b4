/*
 * Per-player blackboard each BEV leaf reads through As: owner, pending request, physics data and
 * frame timing.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    public class PlayerBevWorkingData : TBTWorkingData
    {
        public Player Owner;
        public PlayerRequest TargetRequest;
        public Player.PhysXData PhysXdata;
        public PlayerAnimComponent AnimComponent;
        public float GameTime;
        public float DeltaTime;
    }
}
