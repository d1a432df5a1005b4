/*
 * Client-side policy that permits an interaction whenever the inherited level, charge and
 * group-index preconditions all pass.
 */
using SolneZa;
using COW;

namespace Winter
{
    /// <summary>
    /// 客户端的交互逻辑
    /// </summary>
    public class ClientPolicy : IPolicy
    {
        public ClientPolicy()
        {
        }
        public override bool CanRun(Player p, ItemBase item)
        {
            return PreconditionCheck(p, item);
        }
    }
}
