/*
 * Base policy that decides whether a player may use an item, gated by up to three optional
 * comparisons. Subclasses override CanRun and call PreconditionCheck. That method compares the
 * tool's level, the player's charge level and the player's interaction index in its group against
 * the configured thresholds.
 */
namespace Winter
{
    /// <summary>
    /// 服务器端逻辑需要实现的接口
    /// </summary>
    public class IPolicy
    {
        public enum EConditionOP
        {
            None,
            Equal,
            Larger,
            Less,
        };

        public EConditionOP LevelOP = EConditionOP.None;
        public int Level;

        public EConditionOP ChargeOp = EConditionOP.None;
        public int Charge;

        public EConditionOP GIndexOp = EConditionOP.None;
        public int GIndex;
        public IPolicy()
        {
        }
        /// <summary>
        /// An op of None always passes. Otherwise v1 must equal, exceed or fall below v2, so Larger
        /// with v1 = 3 and v2 = 3 fails.
        /// </summary>
        bool CheckOperation(EConditionOP op, int v1, int v2)
        {
            if(op == EConditionOP.Equal && v1 != v2)
                return false;
            if(op == EConditionOP.Larger && v1 <= v2)
                return false;
            if(op == EConditionOP.Less && v1 >= v2)
                return false;
            return true;
        }
        protected bool PreconditionCheck(COW.Player p, ItemBase item)
        {   // 等级检查
            // The level and charge checks run only for a non-null item whose data ID is a tool ID
            // and which is a ToolEntity. Any other item skips both checks and passes them.
            if (EConditionOP.None != LevelOP && null != item && ItemBase.IsToolID(item.GetDataID()))
            {
                ToolEntity toolEntity = item as ToolEntity;
                if(null != toolEntity)
                {
                    if(false == CheckOperation(LevelOP, toolEntity.GetLevel(),Level))
                        return false;
                }
            }
            if (EConditionOP.None != ChargeOp && null != item && ItemBase.IsToolID(item.GetDataID()))
            {
                ToolEntity toolEntity = item as ToolEntity;
                if(null != toolEntity)
                {
                    // The charge comparison uses the player's use-charge level, not a value taken
                    // from the tool.
                    if(false == CheckOperation(ChargeOp, p.GetUseChargeLevel(),Charge))
                        return false;
                }
            }
            // The group-index check applies even when item is null.
            if (EConditionOP.None != GIndexOp)
            {
                if(false == CheckOperation(GIndexOp, p.InteractIdxInGroup, GIndex))
                    return false;
            }
            return true;
        }
        public virtual EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item)
        {
            return default(EInteractType);
        }
        // 判定接口，判定item的失败不能返回true
        public virtual bool CanRun(COW.Player p, ItemBase item)
        {
            return false;
        }
        public virtual void Init()
        {
        }
    }
}
