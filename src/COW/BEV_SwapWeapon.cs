/*
 * Behavior-tree leaf for SWAPWEAPON requests: it copies the request's moving direction into
 * physics data, then swaps the owner's weapon by the request's index delta and reports success.
 */
namespace COW
{
    internal class BEV_SwapWeapon : BEV_Base
    {
        public BEV_SwapWeapon() {}

        protected override bool onEvaluate(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            return (scopeData.TargetRequest != null && scopeData.TargetRequest.GetRequestType() == EPlayerRequestType.SWAPWEAPON);
        }

        protected override int onExecute(TsiU.TBTWorkingData wData)
        {
            PlayerBevWorkingData scopeData = wData.As<PlayerBevWorkingData>();
            Player.PhysXData info = scopeData.PhysXdata;
            info.MovingDirection = scopeData.TargetRequest.MovingDirection;
            Player owner = scopeData.Owner;
            // DeltaWeaponIndex is passed on unchanged; the owner decides how it maps to a weapon.
            owner.SwapWeapon(scopeData.TargetRequest.DeltaWeaponIndex);
            return BEV_STATUS_SUCCESS;
        }
    }
}
