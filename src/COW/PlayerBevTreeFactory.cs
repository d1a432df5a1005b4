/*
 * Builds the player behavior tree once and caches it in a static field, so every caller shares the
 * same node instances.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    internal static class PlayerBevTreeFactory
    {
        private static TBTAction m_PlayerTree;

        public static TBTAction GetTree()
        {
            if (m_PlayerTree != null)
            {
                return m_PlayerTree;
            }
            m_PlayerTree = new TBTActionPrioritizedSelector();
            // BEV_Dead sits ahead of the request branch, whose leaves sit behind
            // BEVCON_HasValidRequest and are added as crouch, walk, action, fire, swap, reload.
            m_PlayerTree
                .AddChild(new BEV_Dead())
                .AddChild(new TBTActionPrioritizedSelector()
                    .SetPrecondition(new BEVCON_HasValidRequest())
                    .AddChild(new BEV_Crouch())
                    .AddChild(new BEV_Walking())
                    .AddChild(new BEV_DoAction())
                    .AddChild(new BEV_Fire())
                    .AddChild(new BEV_SwapWeapon())
                    .AddChild(new BEV_ReloadWeapon())
                );
            return m_PlayerTree;
        }
    }
}
