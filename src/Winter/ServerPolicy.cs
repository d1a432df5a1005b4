/*
 * Allows an interaction only outside online games, and then only when the inherited preconditions
 * pass.
 */
using SolneZa;
using COW;

namespace Winter
{   
    public class ServerPolicy: IPolicy
    {
        public ServerPolicy()
        {
        }
        public override bool CanRun(Player p, ItemBase item)
        {
            return false == GameFacade.IsOnlineGame() && PreconditionCheck(p, item);
        }
    }
}
