/*
 * Behavior-tree leaf for FIRE requests: it starts or stops the owner's firing according to the
 * request, then copies the request's moving direction into physics data and reports success.
 */
using UnityEngine;

namespace COW
{
    internal class BEV_Fire : BEV_Base
    {
        public BEV_Fire() {}

        protected override bool onEvaluate(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player owner = scopeData.Owner;
            // A flying owner never takes this branch, even with a FIRE request pending.
            if (owner.IsFlying) return false;
            return (scopeData.TargetRequest != null && scopeData.TargetRequest.GetRequestType() == EPlayerRequestType.FIRE);
        }

        protected override int onExecute(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player owner = scopeData.Owner;
            Player.PhysXData info = scopeData.PhysXdata;
            // Evaluation only accepts FIRE requests, which this cast expects to be
            // PlayerRequestFire.
            PlayerRequestFire fireRequest = (scopeData.TargetRequest as PlayerRequestFire);
            if (fireRequest.IsStartFire)
            {
                owner.StartFire();
            }
            else
            {
                owner.StopFire();
            }
            info.MovingDirection = fireRequest.MovingDirection;
            return BEV_STATUS_SUCCESS;
        }
    }
}
