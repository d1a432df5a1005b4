/*
 * A two-state machine for offline NPCs. Idle halts the NPC. Move starts a path to the NPC's stored
 * target, and once the path follower is neither moving nor waiting on a path request, it reports
 * the stop and returns to Idle. States reach the NPC through the NPCAI that owns them, and
 * OfflineNPC drives the machine each update and switches to Move when commanded.
 */
using UnityEngine;

namespace Winter
{
    class NPCState : StateBase
    {
        /// <summary>
        /// Set from Time.time on every entry, so it holds seconds since game start at the moment
        /// this state became current.
        /// </summary>
        protected float EnterTimeSeconds;
        protected NPCAI AI
        {
            get
            {
                // Null if the state was added to a machine other than NPCAI.
                return Owner as NPCAI;
            }
        }

        protected OfflineNPC OwnerNPC
        {
            get
            {
                return AI.Owner;
            }
        }

        public NPCState(StateMachine _Owner, int id)
            :base(_Owner, id)
        {

        }
        ///
        /// Notify the state , it's enter this states now
        /// @PrevStateID : the state that exit for enter this state
        /// 
        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);

            EnterTimeSeconds = Time.time;
        }
        ///
        /// @NextID , the state will enter , after exit this state
        /// 
        public override void OnExit(int NextID)
        {
            base.OnExit(NextID);
        }

        public override void OnUpdate(float fDt)
        {
        }
    }

    class NPCStateIdle : NPCState
    {
        public NPCStateIdle(StateMachine _Owner, ENPCState id)
            : base(_Owner, (int)id)
        { }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);

            // Entering Idle halts any path in progress, including one left by Move.
            OwnerNPC.InterruptMoving();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
        }
    }

    class NPCStateMove : NPCState
    {
        public NPCStateMove(StateMachine _Owner, ENPCState id)
            : base(_Owner, (int)id)
        { }

        public override void OnEnter(int PrevStateID)
        {
            base.OnEnter(PrevStateID);

            // Interrupts any earlier path first so the new request starts from a stopped follower.
            OwnerNPC.InterruptMoving();

            // Move the owner to target position
            OwnerNPC.MoveToTarget();
        }

        public override void OnExit(int NextStateID)
        {
            base.OnExit(NextStateID);
        }

        public override void OnUpdate(float fDt)
        {
            // IsMoving counts a pending path request as moving, so the state does not end in the
            // frames before a path is returned.
            if(!OwnerNPC.IsMoving())
            {
                // OnStopMove runs before the switch, so the target reset and job callback happen
                // before Idle's OnEnter interrupts movement.
                OwnerNPC.OnStopMove();

                // Stop move, go back to the idle state
                AI.GotoState(ENPCState.Idle);
            }
        }
    }

    public class NPCAI : StateMachine
    {
        public OfflineNPC Owner;

        public NPCAI(OfflineNPC owner)
            : base(2)
        {
            Owner = owner;

            // States are added under their ENPCState values cast to int, which is the ID that
            // GotoState and IsInState compare against.
            this.AddState(new NPCStateIdle(this, ENPCState.Idle));
            this.AddState(new NPCStateMove(this, ENPCState.Move));
        }

        public override void Update(float fDt)
        {
            base.Update(fDt);
        }

        public void GotoState(ENPCState state)
        {
            base.GotoState((int)state);
        }

        public bool IsInState(ENPCState state)
        {
            return this.CurrentStateID == (int)state;
        }
    }
}
