/*
 * Binds replicated entities to the current match. An entity counts as local whenever the game is
 * not online, and registration and unregistration reach the game only when it is a MatchGame;
 * otherwise they do nothing.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public abstract class COWReplicationEntity : ReplicationEntity
    {
        protected override bool IsLocalEntity()
        {
            return !GameFacade.IsOnlineGame();
        }

        protected override void RegisterEntity()
        {
            var match = GameFacade.CurrentGame as MatchGame;
            if (match != null)
            {
                match.RegisterRepEntity(this);
            }
        }
        
        protected override void UnRegisterEntity()
        {
            var match = GameFacade.CurrentGame as MatchGame;
            if (match != null)
            {
                match.UnRegisterRepEntity(this);
            }
        }
    }
}
