/*
 * Behaviour leaf that toggles crouching in response to a crouch request. It acts only while the
 * physics state is Walking; toggling swaps the horizontal speed between crouch and run speed,
 * starts or ends the crouch animation, copies the request's moving direction and zeroes vertical
 * speed.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    class BEV_Crouch : BEV_Base
    {
        protected override bool onEvaluate(TBTWorkingData wData)
        {
            var wctx = wData.As<PlayerBevWorkingData>();
            return wctx.TargetRequest != null && wctx.TargetRequest.GetRequestType() == EPlayerRequestType.CROUCH;
        }

        protected override int onExecute(TBTWorkingData wData)
        {
            var StateCtx = wData.As<PlayerBevWorkingData>();

            Player.PhysXData PhysXData = StateCtx.PhysXdata;

            // Crouch requests outside the Walking state are consumed as successes with no change.
            if (PhysXData.PhysXState != AttackableEntity.EPhysXState.Walking)
            {
                return TBTReturnCode.SUCCEED;
            }

            bool isCrouching = PhysXData.IsCrouching;

            if (isCrouching && !CanUnCrouch())
            {
                return TBTReturnCode.SUCCEED;
            }

            Player owner = StateCtx.Owner;

            PhysXData.IsCrouching = !PhysXData.IsCrouching;
            if (PhysXData.IsCrouching)
            {
                PhysXData.HSpeed = owner.Attributes.GetCrouchSpeed();
                StateCtx.AnimComponent.BeginCrouch();
            }
            else
            {
                PhysXData.HSpeed = owner.Attributes.GetRunSpeed();
                StateCtx.AnimComponent.EndCrouch();
            }

            // The cast matches the CROUCH type that onEvaluate tests for.
            PlayerRequestCrouch req = StateCtx.TargetRequest as PlayerRequestCrouch;
            PhysXData.MovingDirection = req.MovingDirection;
            PhysXData.VSpeed = 0;

            return TBTReturnCode.SUCCEED;
        }

        private bool CanUnCrouch()
        {
            return true;
        }
    }
}
