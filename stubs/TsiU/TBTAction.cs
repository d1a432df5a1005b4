// Stand-in for TsiU's behaviour tree core: TBTWorkingData (per-agent data and node state),
// TBTAction (a node: precondition, Evaluate, Update, Transition), TBTActionLeaf, TBTPreconditionLeaf.
// A tree is shared by many agents, so every node keeps its running state in the working data.
using System.Collections.Generic;

namespace TsiU
{
    public static class TBTReturnCode
    {
        public const int EXECUTING = 0;
        public const int SUCCEED = 1;
    }

    /// <summary>State a node keeps for one agent.</summary>
    public class TBTActionContext
    {
    }

    public class TBTWorkingData
    {
        internal readonly Dictionary<int, TBTActionContext> Contexts = new Dictionary<int, TBTActionContext>();

        public T As<T>() where T : TBTWorkingData
        {
            return (T)this;
        }
    }

    public abstract class TBTPreconditionLeaf
    {
        public abstract bool IsTrue(TBTWorkingData wData);
    }

    public abstract class TBTAction
    {
        static int s_NextId;

        readonly int m_Id = ++s_NextId;
        readonly List<TBTAction> m_Children = new List<TBTAction>();
        TBTPreconditionLeaf m_Precondition;

        public TBTAction AddChild(TBTAction child)
        {
            m_Children.Add(child);
            return this;
        }

        public TBTAction SetPrecondition(TBTPreconditionLeaf precondition)
        {
            m_Precondition = precondition;
            return this;
        }

        /// <summary>True when the node may run now: its precondition holds and its own test passes.</summary>
        public bool Evaluate(TBTWorkingData wData)
        {
            return (m_Precondition == null || m_Precondition.IsTrue(wData)) && onEvaluate(wData);
        }

        /// <summary>Runs the node once; answers a TBTReturnCode.</summary>
        public int Update(TBTWorkingData wData)
        {
            return onUpdate(wData);
        }

        /// <summary>Leaves whatever the node was running.</summary>
        public void Transition(TBTWorkingData wData)
        {
            onTransition(wData);
        }

        protected virtual bool onEvaluate(TBTWorkingData wData)
        {
            return true;
        }

        protected virtual int onUpdate(TBTWorkingData wData)
        {
            return TBTReturnCode.SUCCEED;
        }

        protected virtual void onTransition(TBTWorkingData wData)
        {
        }

        protected int ChildCount
        {
            get { return m_Children.Count; }
        }

        protected TBTAction GetChild(int index)
        {
            return m_Children[index];
        }

        protected T getContext<T>(TBTWorkingData wData) where T : TBTActionContext, new()
        {
            TBTActionContext ctx;
            if (!wData.Contexts.TryGetValue(m_Id, out ctx))
            {
                ctx = new T();
                wData.Contexts[m_Id] = ctx;
            }
            return (T)ctx;
        }
    }

    /// <summary>A node without children: onEvaluate decides, onExecute does the work.</summary>
    public abstract class TBTActionLeaf : TBTAction
    {
        protected const int BEV_STATUS_SUCCESS = TBTReturnCode.SUCCEED;

        class LeafContext : TBTActionContext
        {
            public object UserData;
        }

        protected sealed override int onUpdate(TBTWorkingData wData)
        {
            return onExecute(wData);
        }

        protected virtual int onExecute(TBTWorkingData wData)
        {
            return TBTReturnCode.SUCCEED;
        }

        /// <summary>The leaf's own data for this agent, made on first use.</summary>
        protected T getUserContexData<T>(TBTWorkingData wData) where T : class, new()
        {
            LeafContext ctx = getContext<LeafContext>(wData);
            if (ctx.UserData == null)
            {
                ctx.UserData = new T();
            }
            return (T)ctx.UserData;
        }
    }
}
