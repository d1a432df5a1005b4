/*
 * Precondition that passes only when the owner in the behaviour working data reports itself as the
 * local player.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    /// <summary>
    /// 行为树条件：当前是本地玩家
    /// </summary>
    class BEVCON_IsLocalPlayer : TBTPreconditionLeaf
    {
        public override bool IsTrue(TBTWorkingData wData)
        {
            Player owner = wData.As<PlayerBevWorkingData>().Owner;
            return owner.IsLocalPlayer();
        }
    }
}
