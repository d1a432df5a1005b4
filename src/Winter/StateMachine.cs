/*
 * A finite state machine that stores StateBase objects in a fixed array indexed by each state's ID
 * and forwards updates to the current one. States are registered with AddState. GotoState then
 * runs the old state's OnExit before the new state's OnEnter, and each callback is told the other
 * state's ID. CurrentStateID starts at 0, so a state with ID 0 must be added before GotoState or
 * Update is called.
 */
using UnityEngine;
using TsiU;
using SolneZa;

namespace Winter
{
    /// <summary>
    /// 有限状态机 - 状态机
    /// </summary>
    public class StateMachine
    {
        private StateBase[] States;

        public int CurrentStateID;

        /// <summary>
        /// The count fixes the valid IDs to 0 through count - 1, and any ID outside that range
        /// throws when the array is indexed.
        /// </summary>
        public StateMachine(int count)
        {
            States = new StateBase[count];

            for(int i = 0; i < count; i++)
            {
                States[i] = null;
            }
        }

        private StateBase CurrentState
        {
            get
            {
                return States[CurrentStateID];
            }
        }

        /// <summary>
        /// 取状态
        /// </summary>
        /// <param name="id">Identifier.</param>
        public StateBase GetState(int id)
        {
            return States[id];
        }

        /// <summary>
        /// 往状态机里加入一个状态。
        /// </summary>
        /// <param name="state">要加入的状态</param>
        public void AddState(StateBase state)
        {
            // A state whose ID is already taken replaces the earlier one.
            this.States[state.ID] = state;
        }

        /// <summary>
        /// 切换状态
        /// </summary>
        /// <param name="stateID">State I.</param>
        public void GotoState(int stateID)
        {
            int oldStateID = CurrentState.ID;

            // Going to the current state does nothing, so neither OnExit nor OnEnter fires.
            if (oldStateID == stateID)
                return;

            CurrentState.OnExit(stateID);
            // The ID is switched between the two callbacks, so OnExit runs on the old state and
            // OnEnter on the new one. For a move from 2 to 5, state 2 gets OnExit(5) and state 5
            // gets OnEnter(2).
            CurrentStateID = stateID;
            CurrentState.OnEnter(oldStateID);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="fDt">DeltaTimeInMs.</param>
        public virtual void Update(float fDt)
        {
            CurrentState.OnUpdate(fDt);
        }
    }

    /// <summary>
    /// 有限状态机 - 状态
    /// </summary>
    public abstract class StateBase
    {
        public StateBase(StateMachine _Owner, int id)
        {
            Owner = _Owner;
            ID = id;
        }

        /// <summary>
        /// 标识
        /// </summary>
        /// <value>The I.</value>
        public int ID
        {
            get;
            set;
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <returns>The state.</returns>
        /// <param name="id">Identifier.</param>
        protected StateBase GetState(int id)
        {
            return Owner.GetState(id);
        }

        /// <summary>
        /// If log state.
        /// </summary>
        protected bool mLogState = false;

        public abstract void OnUpdate(float fDt);
        public virtual void OnEnter(int PreviousStateID)
        {
            if (mLogState)
            {
                BSLog.GeneralLog("{0} Enter: {1}", GetIDStr(), GetType().Name);
            }
        }
        public virtual void OnExit(int NextStateID)
        {
            if (mLogState) 
            {
                BSLog.GeneralLog("{0} Exit: {1}",  GetIDStr(), GetType().Name);
            }
        }

        protected virtual string GetIDStr()
        {
            return string.Empty;
        }

        protected StateMachine Owner;
    }
}
