/*
 * Behavior-tree leaf that takes a DOACTION request and, only while the owner is inside a trigger,
 * copies the request's moving direction into the player's physics data; it reports success either
 * way.
 */
namespace COW
{
    internal class BEV_DoAction : BEV_Base
    {
        public BEV_DoAction() {}

        protected override bool onEvaluate(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            return (scopeData.TargetRequest != null && scopeData.TargetRequest.GetRequestType() == EPlayerRequestType.DOACTION);
        }

        protected override int onExecute(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player owner = scopeData.Owner;
            Player.PhysXData info = scopeData.PhysXdata;
            // Outside a trigger the request is consumed without touching physics data.
            if (!owner.IsInTrigger())
            {
                return BEV_STATUS_SUCCESS;
            }
            info.MovingDirection = scopeData.TargetRequest.MovingDirection;
            return BEV_STATUS_SUCCESS;
        }
    }
}
