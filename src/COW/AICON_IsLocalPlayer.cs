/*
 * Precondition that passes only when the player owning the AI working data reports itself as the
 * local player.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    /// <summary>
    /// AI行为树条件：当前是本地玩家
    /// </summary>
    class AICON_IsLocalPlayer : TBTPreconditionLeaf
    {
        public override bool IsTrue(TBTWorkingData wData)
        {
            Player owner = wData.As<PlayerAIWorkingData>().Owner;
            return owner.IsLocalPlayer();
        }
    }
}
