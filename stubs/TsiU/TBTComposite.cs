// Stand-in for TsiU's composite behaviour-tree nodes: TBTActionPrioritizedSelector (the first child
// that evaluates true runs) and TBTActionParallel (every child that evaluates true runs, in order).
namespace TsiU
{
    public class TBTActionPrioritizedSelector : TBTAction
    {
        class SelectorContext : TBTActionContext
        {
            public int Current = -1;
            public int Last = -1;
        }

        protected override bool onEvaluate(TBTWorkingData wData)
        {
            SelectorContext ctx = getContext<SelectorContext>(wData);
            ctx.Current = -1;
            for (int i = 0; i < ChildCount; ++i)
            {
                if (GetChild(i).Evaluate(wData))
                {
                    ctx.Current = i;
                    return true;
                }
            }
            return false;
        }

        protected override int onUpdate(TBTWorkingData wData)
        {
            SelectorContext ctx = getContext<SelectorContext>(wData);
            if (ctx.Current < 0)
            {
                return TBTReturnCode.SUCCEED;
            }
            if (ctx.Last >= 0 && ctx.Last != ctx.Current)
            {
                GetChild(ctx.Last).Transition(wData);
            }
            ctx.Last = ctx.Current;
            int code = GetChild(ctx.Current).Update(wData);
            if (code != TBTReturnCode.EXECUTING)
            {
                ctx.Last = -1;
            }
            return code;
        }

        protected override void onTransition(TBTWorkingData wData)
        {
            SelectorContext ctx = getContext<SelectorContext>(wData);
            if (ctx.Last >= 0)
            {
                GetChild(ctx.Last).Transition(wData);
            }
            ctx.Last = -1;
            ctx.Current = -1;
        }
    }

    public class TBTActionParallel : TBTAction
    {
        class ParallelContext : TBTActionContext
        {
            public bool[] Passed = new bool[0];
            public bool[] Running = new bool[0];
        }

        ParallelContext GetParallelContext(TBTWorkingData wData)
        {
            ParallelContext ctx = getContext<ParallelContext>(wData);
            if (ctx.Passed.Length != ChildCount)
            {
                ctx.Passed = new bool[ChildCount];
                ctx.Running = new bool[ChildCount];
            }
            return ctx;
        }

        protected override bool onEvaluate(TBTWorkingData wData)
        {
            ParallelContext ctx = GetParallelContext(wData);
            bool any = false;
            for (int i = 0; i < ChildCount; ++i)
            {
                ctx.Passed[i] = GetChild(i).Evaluate(wData);
                any |= ctx.Passed[i];
            }
            return any;
        }

        protected override int onUpdate(TBTWorkingData wData)
        {
            ParallelContext ctx = GetParallelContext(wData);
            bool executing = false;
            for (int i = 0; i < ChildCount; ++i)
            {
                if (ctx.Passed[i])
                {
                    ctx.Running[i] = GetChild(i).Update(wData) == TBTReturnCode.EXECUTING;
                    executing |= ctx.Running[i];
                }
                else if (ctx.Running[i])
                {
                    GetChild(i).Transition(wData);
                    ctx.Running[i] = false;
                }
            }
            return executing ? TBTReturnCode.EXECUTING : TBTReturnCode.SUCCEED;
        }

        protected override void onTransition(TBTWorkingData wData)
        {
            ParallelContext ctx = GetParallelContext(wData);
            for (int i = 0; i < ChildCount; ++i)
            {
                GetChild(i).Transition(wData);
                ctx.Running[i] = false;
            }
        }
    }
}
