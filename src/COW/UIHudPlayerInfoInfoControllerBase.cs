/*
 * Adds player binding to the attackable HUD: BindPlayer resolves the player from the current match
 * by ID and binds it as the entity. UpdateInfo adds to the base check by returning false when no
 * match exists or the match is not running, and records the latest HP.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UIHudPlayerInfoInfoControllerBase : UIHudAttackableInfoControllerBase
    {
        protected UILabel hpNumber;                                     //血量
        protected PlayerID m_BindPlayerID;                              //BindPlayer的ID
        internal Player m_BindPlayer;
        private Match match;
        private int lastHp = -1;

        public UIHudPlayerInfoInfoControllerBase()
        {
        }

        public virtual void BindPlayer(PlayerID pID)
        {
            m_BindPlayerID = pID;
            m_BindPlayer = GameFacade.CurrentMatch().GetPlayer(m_BindPlayerID);
            base.BindEntity(m_BindPlayer);
        }

        protected override bool UpdateInfo()
        {
            if (!base.UpdateInfo())
            {
                return false;
            }
            if (match == null)
            {
                match = GameFacade.CurrentMatch();
                if (match == null)
                {
                    // Disabling the component stops Unity from calling LateUpdate, so this
                    // controller stops polling when there is no match.
                    base.enabled = false;
                    return false;
                }
            }
            if (!match.IsRunning())
            {
                return false;
            }

            if (this.lastHp != m_BindPlayer.CurHP)
            {
                lastHp = m_BindPlayer.CurHP;
            }

            return true;
        }
    }
}
