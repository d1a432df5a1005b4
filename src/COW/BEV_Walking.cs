/*
 * Behavior-tree leaf for WALKING requests that writes heading, horizontal speed and a zeroed
 * vertical speed into physics data. Running speed scales with both the owner's and the request's
 * speed factors, while crouching uses the plain crouch speed.
 */
using UnityEngine;

namespace COW
{
    internal class BEV_Walking : BEV_Base
    {
        public BEV_Walking() {}

        protected override bool onEvaluate(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            return (scopeData.TargetRequest != null && scopeData.TargetRequest.GetRequestType() == EPlayerRequestType.WALKING);
        }

        protected override int onExecute(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player.PhysXData info = scopeData.PhysXdata;
            Player owner = scopeData.Owner;
            PlayerRequestWalking walkRequest = (scopeData.TargetRequest as PlayerRequestWalking);
            // With FixPlayerRotation set, the previous moving direction is kept and only speed
            // changes.
            if (!owner.FixPlayerRotation)
            {
                info.MovingDirection = walkRequest.MovingDirection;
            }
            if (!info.IsCrouching)
            {
                // Example: run speed 6, owner factor 1.5 and request factor 0.5 give HSpeed 4.5.
                info.HSpeed = owner.Attributes.GetRunSpeed() * owner.SpeedFactor() * walkRequest.SpeedFactor;
            }
            else
            {
                info.HSpeed = owner.Attributes.GetCrouchSpeed();
            }
            info.VSpeed = 0.0f;
            return BEV_STATUS_SUCCESS;
        }

        private bool CanUnCrouch()
        {
            return true;
        }
    }
}
