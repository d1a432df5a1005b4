/*
 * Builds the player AI tree once and caches it in a static field, so every caller shares one tree:
 * a parallel node over a local-player-only user-control branch and the idle leaf.
 */
using UnityEngine;
using TsiU;

namespace COW
{
    static class PlayerAITreeFactory
    {
        static TBTAction m_PlayerTree;

        public static TBTAction GetTree()
        {
            if(m_PlayerTree != null)
            {
                return m_PlayerTree;
            }

            m_PlayerTree = new TBTActionParallel();

            //本地操作分支
            m_PlayerTree.AddChild(new TBTActionPrioritizedSelector()
                .AddChild(new AI_UserControl()
                    .SetPrecondition(new AICON_IsLocalPlayer())
                )
            ).AddChild(new AI_Idle());

            return m_PlayerTree;
        }
    }
}
