/*
 * Behavior-tree leaf for RELOADWEAPON requests: it copies the request's moving direction into
 * physics data, then asks the owner to reload and reports success.
 */
namespace COW
{
    internal class BEV_ReloadWeapon : BEV_Base
    {
        public BEV_ReloadWeapon() {}

        protected override bool onEvaluate(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            return (scopeData.TargetRequest != null && scopeData.TargetRequest.GetRequestType() == EPlayerRequestType.RELOADWEAPON);
        }

        protected override int onExecute(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player.PhysXData info = scopeData.PhysXdata;
            info.MovingDirection = scopeData.TargetRequest.MovingDirection;
            Player owner = scopeData.Owner;
            // Reloading uses no request field besides its type.
            owner.ReloadWeapon();
            return BEV_STATUS_SUCCESS;
        }
    }
}
