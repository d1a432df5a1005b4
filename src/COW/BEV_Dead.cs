/*
 * Behaviour leaf chosen while the owning player is dead; its execution does nothing and reports
 * success.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    /// <summary>
    /// 死亡状态进入条件
    /// </summary>
    class BEV_Dead : BEV_Base
    {
        protected override bool onEvaluate(TBTWorkingData wData)
        {
            var wctx = wData.As<PlayerBevWorkingData>();
            return wctx.Owner.IsDead;
        }

        protected override int onExecute(TBTWorkingData wData)
        {
            return TBTReturnCode.SUCCEED;
        }
    }
}
